/*
 * Data holders for circle-overlap queries along rails. OverlapResults holds a result buffer, layer
 * mask and start index, and its subclasses add a rail position with forward and backward reach and
 * a direction id. CollisionRailSegment keeps its circles in the first numCircles slots of its
 * array.
 */
using System;
using UnityEngine;

#region Overlap check data
public class OverlapResults
{
	public CircleCollision[] results;
	public int layerMask;
	public int startIndex;

	public void SetResultInfo(CircleCollision[] newResults, int newMask = int.MinValue, int newStartIndex = 0)
	{
		results = newResults;
		layerMask = newMask;
		startIndex = newStartIndex;
	}
};

public class OverlapRailParams : OverlapResults
{
	public float percentageOnRail;
	public float forwardDistance;
	public float backwardDistance;

	public void SetArea(float percOnRail, float halfWidth)
	{
		percentageOnRail = percOnRail;
		forwardDistance = halfWidth;
		backwardDistance = halfWidth;
	}

	public void SetArea(float percOnRail, float forwardDist, float backwardDist)
	{
		percentageOnRail = percOnRail;
		forwardDistance = forwardDist;
		backwardDistance = backwardDist;
	}
};

public class OverlapRailDirectionParams : OverlapRailParams
{
	public int directionId;
};

[Serializable]
public class CollisionRailSegment
{
	public CircleCollision[] circleCollisions;
	public int numCircles;

	/// <summary>
	/// Only the first matching reference among the used slots is removed, and no match leaves the
	/// segment unchanged.
	/// </summary>
	public void RemoveCircle(CircleCollision collision)
	{
		for (int i = 0; i < numCircles; ++i)
		{
			if (circleCollisions[i] != collision)
				continue;

			RemoveCircle(i);
			break;
		}
	}

	/// <summary>
	/// The last used circle is swapped into index and the freed end slot is nulled, so order is not
	/// kept.
	/// </summary>
	public void RemoveCircle(int index)
	{
		Utils.ArraySwap( circleCollisions, index, --numCircles);

		circleCollisions[numCircles] = null;
	}

	/// <summary>
	/// The returned slot index is the old count, and the array must already have room for it.
	/// </summary>
	public int AddCircle(CircleCollision collision)
	{
		int index;
		index = numCircles++;
		circleCollisions[index] = collision;
		return index;
	}
}
#endregion
