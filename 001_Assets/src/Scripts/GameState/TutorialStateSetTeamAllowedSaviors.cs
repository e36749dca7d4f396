/*
 * Tutorial step that, on entry, sets the saviors the chosen team may use to allowedSaviors.list,
 * then advances at once. A missing BattleManager is logged and skipped.
 */
using UnityEngine;

public class TutorialStateSetTeamAllowedSaviors : TutorialState
{
    [Range(0, 1)]
    public int teamId;

    public PlayableSaviorsList allowedSaviors;

    public override void OnEnterState()
    {
        base.OnEnterState();

        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            SingletonMonobehavior<BattleManager>.Instance.SetTeamAllowedSaviors(teamId, allowedSaviors.list);
        }
        else
        {
            Debug.LogError(name + ": BattleManager does not exist");
        }

        MoveToNextState();
    }
}
