/*
 * After Initialize, each frame asks RailManager for circle clumps on one rail among objects on the
 * Player1 and Player2 layers, storing the returned count and filling the clumps array. Gizmos then
 * draw each found clump as a circle colored by its layer.
 */
using UnityEngine;

public class TestClumps : InitializationBehavior
{
	public int railId;

	public int numCircleClumps;

	public int circleCount = 4;

	public float clumpWidth = 0.7f;

	public CircleClump[] clumps = new CircleClump[10];

	private bool mInitialized;

	public override void Initialize()
	{
		mInitialized = true;
	}

	private void OnDrawGizmos()
	{
		// Only the first numCircleClumps entries are drawn, using the count last returned by
		// UpdateClumps.
		for (var i = 0; i < numCircleClumps; i += 1)
		{
			var clump = clumps[i];

			bool isLayer1 = clump.layerOfClump == 14;
			bool isLayer2 = clump.layerOfClump == 15;

			if (isLayer1 && isLayer2)
			{
				Gizmos.color = Color.white;
			}
			else if (isLayer1)
			{
				Gizmos.color = Color.red;
			}
			else if (isLayer2)
			{
				Gizmos.color = Color.green;
			}
			else
			{
				Gizmos.color = Color.black;
			}

			// The circle's radius is half the clump's own width.
			Utils.GizmosDrawCircleXz(clumps[i].centroidOfCircles, clump.clumpWidth / 2f);
		}
	}

	private void Update()
	{
		if (mInitialized)
		{
			UpdateClumps();
		}
	}

	private void UpdateClumps()
	{
		var layerMask =
			Layer.Player1.GetBit() | Layer.Player2.GetBit()
		;

		numCircleClumps = RailManager.Instance.CircleClumpsOnRail(railId, circleCount, clumpWidth, clumps, layerMask);
	}
}
