using UnityEngine;

/// <summary>
/// SaviorButton which costs nothing to uses, but has a reuse time.
/// </summary>
public class SaviorUsageButton : SaviorButton
{
    public override void AssignSavior(int newPlayerId, TeamSaviorInfo newSaviorInfo)
    {
        base.AssignSavior(newPlayerId, newSaviorInfo);

        // Broadcast after the base call, so the name it sends is the SaviorButton_ name set there.
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandBattleUIButtonDrawn(gameObject.name));
    }
}
