/*
 * Carries the id of a resource clicker that has finished.
 */
using UnityEngine;

public class CommandResourceClickerFinished : UserCommand
{
	public int clickerId;

	public CommandResourceClickerFinished(int id) : base(CommandId.ClickerFinished){
		clickerId = id;
	}
}
