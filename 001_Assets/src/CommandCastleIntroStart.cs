/*
 * Carries a delay in delayStart for starting the castle intro.
 */
using UnityEngine;

public class CommandCastleIntroStart : UserCommand 
{
	public float delayStart;

	public CommandCastleIntroStart(float timeToDelay) : base(CommandId.IntroStart) {
		delayStart = timeToDelay;
	}
}
