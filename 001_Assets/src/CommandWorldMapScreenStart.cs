/*
 * A command with no parameters, sent under CommandId.WorldMapStart.
 */
using UnityEngine;

public class CommandWorldMapScreenStart : UserCommand
{
	public CommandWorldMapScreenStart() : base(CommandId.WorldMapStart) {}
}
