/*
 * Carries a player id and spawn position for drawing a resource clicker.
 */
using UnityEngine;

public class CommandDrawResourceClicker : UserCommand
{
    public Vector3 spawnPos;
	public CommandDrawResourceClicker(int playerId, Vector3 position) : base(playerId,CommandId.DrawResourceClicker) {
		spawnPos = position;
	}
}
