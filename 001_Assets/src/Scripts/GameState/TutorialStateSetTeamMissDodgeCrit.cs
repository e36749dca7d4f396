/*
 * Tutorial step that, on entry, writes the miss, dodge and crit flags onto the chosen team's
 * TeamData, then advances at once.
 */
using UnityEngine;

public class TutorialStateSetTeamMissDodgeCrit : TutorialState
{
    [Range(0, 1)]
    public int teamId;
    /// <summary>
    /// All three flags default to true, so a step only needs to untick the behaviours it turns off.
    /// </summary>
    public bool unitsCanMiss = true;
    public bool unitsCanDodge = true;
    public bool unitsCanCrit = true;

    public override void OnEnterState()
    {
        base.OnEnterState();

        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            TeamData data = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(teamId);
            data.canMiss = unitsCanMiss;
            data.canDodge = unitsCanDodge;
            data.canCrit = unitsCanCrit;
        }
        else
        {
            Debug.LogError(name + ": BattleManager does not exist");
        }

        MoveToNextState();
    }
}
