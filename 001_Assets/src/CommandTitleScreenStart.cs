/*
 * A command with no parameters, sent under CommandId.TitleScreenStart.
 */
using UnityEngine;

public class CommandTitleScreenStart : UserCommand 
{
	public CommandTitleScreenStart() : base(CommandId.TitleScreenStart) {}
}
