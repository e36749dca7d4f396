/*
 * Carries the id of a resource clicker that was spawned.
 */
using UnityEngine;

public class CommandResourceClickerSpawned : UserCommand 
{
	public int clickerId;

	public CommandResourceClickerSpawned(int id) : base(CommandId.ResourceClickerSpawned){
		clickerId = id;
	}
}
