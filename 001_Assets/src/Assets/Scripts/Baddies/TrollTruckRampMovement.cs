/*
 * Draws a ramp outline in the editor as gizmo lines by sampling an animation curve and mapping
 * each sample to a point in the object's local plane, then into world space.
 */
using System.Collections.Generic;

using UnityEngine;

public class TrollTruckRampMovement : MonoBehaviour
{
	public AnimationCurve curve;
	public float domain = 10f;
	public float range = 2f;
	[Range(10, 1000)]
	public int lineDetail = 10;

	void OnDrawGizmos()
	{
		float step = 1f / lineDetail;

		var points = GetPoints(step).GetEnumerator();
		if (!points.MoveNext())
			return;

		var lp = points.Current;
		while (points.MoveNext())
		{
			var point = points.Current;
			Gizmos.DrawLine(lp, point);
			lp = point;
		}
	}

	public Vector3 Evaluate(float t)
	{
		// With domain 10, a t of 0.25 gives an x of -5 and samples the curve at -0.5.
		var x = Mathf.Lerp(-domain, domain, t);
		var parametric = curve.Evaluate((t - 0.5f) * 2.0f);
		return transform.TransformPoint(new Vector3(x, parametric * range, 0f));
	}

	public IEnumerable<Vector3> GetPoints(float detail)
	{
		foreach(float t in Curve(detail))
		{
			yield return Evaluate(t);
		}
	}

	public IEnumerable<float> Curve(float detail)
	{
		float t = 0f;

		// The curve input 1 - t stays above 0, so input 0 is never sampled.
		while(t < 1f)
		{
			yield return curve.Evaluate(1 - t);
			t += detail;
		}
	}
	
}
