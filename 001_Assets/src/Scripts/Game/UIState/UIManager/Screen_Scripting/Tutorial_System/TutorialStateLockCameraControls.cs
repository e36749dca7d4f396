/*
 * Broadcasts a camera lock built from its two flags as soon as the step is entered, then advances
 * the tutorial straight away.
 */
using UnityEngine;

public class TutorialStateLockCameraControls : TutorialState
{
	public bool lockCanMove;
	public bool lockCanZoom;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//broadcast camera controls lock
		CommandLockCameraControls broadcastCmd = new CommandLockCameraControls(lockCanMove, lockCanZoom);
		CommandController.Instance.BroadcastCommand(broadcastCmd);

		MoveToNextState();
	}
}
