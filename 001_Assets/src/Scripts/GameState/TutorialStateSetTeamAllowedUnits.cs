/*
 * Tutorial step that runs the base entry logic and advances immediately to the next state.
 */
using UnityEngine;

public class TutorialStateSetTeamAllowedUnits : TutorialState
{
    [Range(0, 1)]
    public int teamId;

    public PlayableEntitiesList allowedUnits;

    public override void OnEnterState()
    {
        base.OnEnterState();

        MoveToNextState();
    }
}
