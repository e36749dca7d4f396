/*
 * Carries a player's new level as an unsigned value.
 */
using UnityEngine;

public class CommandPlayerLevelUp : UserCommand
{
	public uint newLevel;

	public CommandPlayerLevelUp(uint newlyUnlocked) : base(CommandId.PlayerLevelUp) {
        newLevel = newlyUnlocked;
    }
}
