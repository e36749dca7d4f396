/*
 * Tutorial step that, on entry, sets the given player's castle health to healthPercent of its
 * total, then advances.
 */
using UnityEngine;

public class TutorialStateSetPlayerCastleHealth : TutorialState
{
    public int playerId;

    [Range(0f, 1f)]
    public float healthPercent;

    public override void OnEnterState()
    {
        base.OnEnterState();

        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            CastleController castle = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCastle(playerId);
            EntityBase entity = castle.CastleEntity;
            // Example: a total of 2000 with healthPercent 0.25 gives 500. A missing BattleManager
            // is logged and the step still advances.
            float health = entity.GetTotalHealth() * healthPercent;
            entity.SetHealth(health, false);
        }
        else
        {
            Debug.LogError(name + ": BattleManager does not exist");
        }

        MoveToNextState();
    }
}
