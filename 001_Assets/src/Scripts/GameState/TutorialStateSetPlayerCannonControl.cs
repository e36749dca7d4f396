/*
 * Tutorial step that, on entry, sets whether the given player's castle cannon may attack, then
 * advances immediately. Without a BattleManager it logs an error and still advances.
 */
using UnityEngine;

public class TutorialStateSetPlayerCannonControl : TutorialState
{
    public int playerId;
    public bool canAttack;

    public override void OnEnterState()
    {
        base.OnEnterState();

        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            CastleController castle = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCastle(playerId);
            castle.SetCannonCanAttack(canAttack);
        }
        else
        {
            Debug.LogError(name + ": BattleManager does not exist");
        }

        MoveToNextState();
    }
}
