/*
 * Holds one grid tile's circles in a fixed-size array, with the live circles packed into slots 0
 * to numCircles - 1. Removal swaps the last live circle into the gap and clears the freed slot, so
 * order is not kept.
 */
using UnityEngine;
using System;

[Serializable]
public class CollisionTile
{
	public CircleCollision[] circleCollisions;
	public Vector3 worldPos;
	public int numCircles = 0;

	public void RemoveCircle(CircleCollision collision)
	{
		for (int i = 0; i < numCircles; ++i)
		{
			if (circleCollisions[i] == collision)
			{
				Utils.ArraySwap(circleCollisions, i, --numCircles);
				circleCollisions[numCircles] = null;
				return;
			}
		}
	}

	public int AddCircle(CircleCollision collision)
	{
		var ret = numCircles++;
		circleCollisions[ret] = collision;

		return ret;
	}
}
