/*
 * Carries a target point for the world map camera and a callback stored as onFinishedMove.
 */
using UnityEngine;

public class CommandWorldMapMoveCameraTo : UserCommand
{
	public Vector3 point;
	public System.Action onFinishedMove;

	public CommandWorldMapMoveCameraTo(Vector3 pointToMoveTo, System.Action onFinshed) : base(CommandId.WorldMapMoveCameraToPoint){
		point = pointToMoveTo;
		onFinishedMove = onFinshed;
	}
}
