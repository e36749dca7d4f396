/*
 * Carries the id of a finished automatic camera move.
 */
using UnityEngine;

public class CommandCameraFinishedAutoMove : UserCommand
{
	public int moveId;
	
	public CommandCameraFinishedAutoMove(int id) : base(CommandId.CameraFinishedAutoMove){
		moveId = id;
	}
}
