/*
 * A command with no parameters, sent under CommandId.TutorialMustClickToSpawn.
 */
using UnityEngine;

public class CommandTutorialMustClickToSpawn : UserCommand
{
	public CommandTutorialMustClickToSpawn() : base(CommandId.TutorialMustClickToSpawn) { }
}
