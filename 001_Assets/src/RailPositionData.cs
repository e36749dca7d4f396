/*
 * A position on a rail is recorded, and a subclass extends it with movement and collision
 * settings. Each Assign copies every field from another instance, and the derived one calls the
 * base copy first.
 */
using System;
using UnityEngine;

#region Rail Data
[Serializable]
public class RailPositionData
{
	public int railId;
	public Vector3 closestPosOnRail;
	public float percentageOnRail;
	public float distanceOnRail;

	public void Assign(RailPositionData data)
	{
		railId = data.railId;
		closestPosOnRail = data.closestPosOnRail;
		percentageOnRail = data.percentageOnRail;
		distanceOnRail = data.distanceOnRail;
	}
}

public class RailCollisionMoveData : RailPositionData
{
	public CircleCollision collision;
	public int directionId;
	public int nextPointId;
	public float moveSpeed;
	public float moveLookAheadDist;
	public float moveMaxTurnDegrees;
	public int collisionMask = int.MinValue;
	public int overrideRailId = -1;

	/// <summary>
	/// collision is copied as a reference, so both instances then point at the same
	/// CircleCollision.
	/// </summary>
	public void Assign(RailCollisionMoveData data)
	{
		base.Assign(data);
		collision = data.collision;
		collisionMask = data.collisionMask;
		directionId = data.directionId;
		nextPointId = data.nextPointId;
		moveSpeed = data.moveSpeed;
		moveLookAheadDist = data.moveLookAheadDist;
		moveMaxTurnDegrees = data.moveMaxTurnDegrees;
		overrideRailId = data.overrideRailId;
	}
}
#endregion
