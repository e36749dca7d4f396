/*
 * Computes the four world-space corners of a rectangle centred on a Transform and spanned along
 * its right and forward axes, then gives their per-axis bounds; one Create overload returns a new
 * instance, the other refills an existing one.
 */
using UnityEngine;

public class RectPoints	{
	public Vector3 topLeft, topRight, btmLeft, btmRight;

	public RectPoints ()	{
	}

	/// <summary>
	/// The result is taken axis by axis, so when the rectangle is rotated it can match no single
	/// corner.
	/// </summary>
	public Vector3 OverallMin ()	{
		Vector3 minn = topLeft;
		minn = Vector3.Min(minn, topRight);
		minn = Vector3.Min(minn, btmLeft);
		minn = Vector3.Min(minn, btmRight);
		return minn;
	}

	public Vector3 OverallMax ()	{
		Vector3 maxn = topLeft;
		maxn = Vector3.Max(maxn, topRight);
		maxn = Vector3.Max(maxn, btmLeft);
		maxn = Vector3.Max(maxn, btmRight);
		return maxn;
	}

	/// <summary>
	/// Example: at the origin with no rotation, halfWidth 1 and halfLength 2 give topLeft (-1,0,2)
	/// and btmRight (1,0,-2).
	/// </summary>
	public static RectPoints Create(Transform trans, float halfWidth, float halfLength)	{
		RectPoints	rectpoints;
		Vector3	right	= trans.right * halfWidth;
		Vector3	forward = trans.forward * halfLength;
		Vector3	pos		= trans.position;
		rectpoints = new RectPoints();
		rectpoints.topLeft = pos + (-right) + forward;
		rectpoints.topRight = pos + right + forward;
		rectpoints.btmLeft = pos + (-right) + (-forward);
		rectpoints.btmRight = pos + right + (-forward);
		return rectpoints;
	}

	/// <summary>
	/// Writes into the caller's instance instead of allocating, so result must not be null.
	/// </summary>
	public static void Create(RectPoints result, Transform trans, float halfWidth, float halfLength)	{
		Vector3	right	= trans.right * halfWidth;
		Vector3	forward = trans.forward * halfLength;
		Vector3	pos		= trans.position;
		result.topLeft = pos + (-right) + forward;
		result.topRight = pos + right + forward;
		result.btmLeft = pos + (-right) + (-forward);
		result.btmRight = pos + right + (-forward);
	}
}
