/*
 * A command with no parameters, sent under CommandId.SpawnUnitNanny.
 */
using UnityEngine;

public class CommandSpawnUnitNanny : UserCommand 
{
	public CommandSpawnUnitNanny() : base(CommandId.SpawnUnitNanny) {}
}
