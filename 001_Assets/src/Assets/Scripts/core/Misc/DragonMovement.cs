/*
 * Draws a path shaped by two animation curves as editor gizmo lines. OnDrawGizmos sets a step of
 * 1/lineDetail, walks the world points from GetPoints and draws a line from each point to the
 * next. GetPoints runs every value from Curve (enterCurve read backwards, then exitCurve read
 * forwards) through Evaluate, which maps the value into the object's local plane and then into
 * world space.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DragonMovement : MonoBehaviour
{
	public Transform dragon;
	public AnimationCurve enterCurve;
	public AnimationCurve exitCurve;

	public float domain = 10f;
	public float range = 2f;

	[Range(10, 1000)]
	public int lineDetail = 10;


	void OnDrawGizmos()
	{
		float step = 1.0f / (float)this.lineDetail;
		IEnumerator<Vector3> iter = this.GetPoints( step ).GetEnumerator();
		
		if ( !iter.MoveNext() )
		{
			return;
		}

		Vector3 first = iter.Current;

		while ( iter.MoveNext() )
		{
			Vector3 second = iter.Current;

			Gizmos.DrawLine( first, second );

			first = second;
		}
	}


	/// <summary>
	/// Example: t=0.5 gives x=0 and y=(enterCurve(0)+exitCurve(0))*range, before the local-to-world
	/// transform.
	/// </summary>
	public Vector3 Evaluate( float t )
	{
		float x = Mathf.Lerp( -this.domain , this.domain , t );
		float y = this.enterCurve.Evaluate( 1f - t*2 ) + this.exitCurve.Evaluate( (t-0.5f)*2 );

		return this.transform.TransformPoint( new Vector3( x , y*this.range , 0 ) );
	}

	public IEnumerable<Vector3> GetPoints( float detail )
	{
		for ( float t = 0; t <= 1f; t += detail )
		{
			foreach ( float val in this.Curve( detail ) )
			{
				yield return this.Evaluate( val );
			}
		}
	}

	public IEnumerable<float> Curve( float detail )
	{
		float i = 0;

		while ( i < 1 )
		{
			yield return enterCurve.Evaluate( 1-i );
			
			i += detail;
		}

		float j = 0;

		while (j < 1f)
		{
			yield return exitCurve.Evaluate( j );
			j += detail;
		}
	}
}
