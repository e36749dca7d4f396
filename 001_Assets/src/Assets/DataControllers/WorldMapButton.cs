/*
 * Plain data: a level's id, order and position, and a Vec3 that copies a Vector3's floats.
 */
using UnityEngine;

public class WorldMapButton
{
	public int levelId;
	public int levelOrder;
	public Vector3 pos;
}

public class Vec3
{
	public float x;
	public float y;
	public float z;

	public Vec3()
	{
	}

	public Vec3(Vector3 value)
	{
		x = value.x;
		y = value.y;
		z = value.z;
	}

	public static implicit operator Vec3(Vector3 v)
	{
		return new Vec3(v);
	}
}
