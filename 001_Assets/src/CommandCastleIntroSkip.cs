/*
 * A command with no parameters, sent under CommandId.IntroSkip.
 */
using UnityEngine;

public class CommandCastleIntroSkip : UserCommand 
{
	public CommandCastleIntroSkip() : base(CommandId.IntroSkip) {}
}
