/*
 * A route is modelled as an ordered array of rails. IntializePath must run first: it sums rail
 * lengths and point counts, links each rail to its neighbours under the path id, and flattens all
 * rail points into one array with distances for PercentOnPath. Queries then walk the rails in
 * order, and ClosestSpawnPoint takes its inputs from a ClosestPathSpawnParams object and writes
 * its results back to it, searching from the starting rail toward one end of the path.
 */
using System;
using UnityEngine;

public class ClosestPathSpawnParams
{
	//input
	public int playerId;
	public bool playerDirForward;
	public Vector3 startingPos;
	public EntityRail startingRail;

	//output
	public float resultPathDist;
	public RailSpawnPoint resultSpawnPoint;
};
#region EntityPath
[Serializable]
public class EntityPath
{
	public EntityRail[] pathRails;

	public int PathId { get { return pathId; } }
	public int PointCount { get; private set; }
	public float Length { get; private set; }

	private Transform[] pointTransforms;
	private float[] pointDistances;
	private int pathId;

	#region interface
	public bool Active()
	{
		for (int i = 0; i < pathRails.Length; ++i)
		{
			EntityRail rail = pathRails[i];
			if (rail == null || !rail.Active)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Each rail's FindFarthestUnitOnPath result is added to a running sum, which is returned at
	/// the first rail whose result is below its length. For example, lengths 10 and 20 with results
	/// 10 and 5 give 15. If every rail returns at least its length, the result is float.MaxValue.
	/// </summary>
	public float FindClosestUnitOnPath(int teamId, ref EntityBase unit)
	{
		float closestDist = 0;
		EntityRail[] rails = pathRails;
		for (int i = 0; i < rails.Length; ++i)
		{
			EntityRail rail = rails[i];
			float railDist = rail.FindFarthestUnitOnPath(teamId, ref unit);
			closestDist += railDist;
			if (railDist < rail.Length)
				return closestDist ;
		}

		return float.MaxValue;
	}

	public void IntializePath(int pathIdentifier)
	{
		pathId = pathIdentifier;
		this.Length = 0;
		this.PointCount = 0;
		EntityRail prevRail = null;
		for (int i = 0; i < pathRails.Length; ++i)
		{
			EntityRail rail = pathRails[i];
			EntityRail nextRail = null;
			if (i + 1 < pathRails.Length)
				nextRail = pathRails[i + 1];

			this.Length += rail.Length;
			this.PointCount += rail.PointCount;
			// The first rail gets a null previous rail and the last rail gets a null next rail.
			rail.AddPath(pathId, prevRail, nextRail);
			prevRail = rail;
		}

		pointTransforms = new Transform[this.PointCount];
		int pointId = 0;
		for (int i = 0; i < pathRails.Length; ++i)
		{
			EntityRail rail = pathRails[i];
			for (int j = 0; j < rail.PointCount; ++j)
			{
				pointTransforms[pointId++] = rail.GetPointTransform(j);
			}
		}
		pointDistances = UtilsMath.PathDistanceArray(pointTransforms);
	}

	public bool RailInPath(int railId)
	{
		for (int i = 0; i < pathRails.Length; ++i)
		{
			EntityRail rail = pathRails[i];
			if (rail.RailId == railId)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Rails are compared by reference and in order, and rails must hold at least numRails entries.
	/// </summary>
	public bool IsPath(EntityRail[] rails, int numRails)
	{
		if (pathRails.Length != numRails)
			return false;

		for (int i = 0; i < pathRails.Length; ++i)
		{
			if (pathRails[i] != rails[i])
				return false;
		}
		return true;
	}

	public float PercentOnPath(Vector3 pos)
	{
		return UtilsMath.GetClosestPercentageOnPath(pointTransforms, pointDistances, pos);
	}

	public bool RailOnPath(EntityRail rail)
	{
		EntityRail lastRail = null;
		EntityRail[] rails = pathRails;
		for (int i = 0; i < rails.Length; ++i)
		{
			lastRail = rails[i];
			if (lastRail == rail)
				return true;
		}
		return false;
	}

	public void ClosestSpawnPoint(ClosestPathSpawnParams closestParams)
	{
		int startIndex;
		closestParams.resultSpawnPoint = null;

		// A starting rail that is not on this path yields float.MaxValue and no spawn point.
		startIndex = GetRailIndexOnPath(closestParams.startingRail);
		if (startIndex == -1)
		{
			closestParams.resultPathDist = float.MaxValue;
			return;
		}

		// The flag is inverted inside closestParams itself, so a forward-facing player is searched
		// backward along the path, and the other way round.
		closestParams.playerDirForward = !closestParams.playerDirForward;
		if (closestParams.playerDirForward)
			ClosestSpawnPointForward(startIndex, closestParams);
		else
			ClosestSpawnPointBackward(startIndex, closestParams);
	}

	/// <summary>
	/// The walk goes from the starting rail toward the path end until a rail has a spawn point for
	/// the player. Unselectable rails add a fixed 100000. Spawnless rails add their remaining
	/// length if they are the first rail, or their full length later. For example, starting at 40%
	/// of a 10-unit rail with no spawn adds 6, and a spawn 3 units into the next rail then gives 9.
	/// If no spawn is found, resultSpawnPoint stays null and the accumulated total is still stored.
	/// </summary>
	private void ClosestSpawnPointForward(int startIndex, ClosestPathSpawnParams closestParams)
	{
		float closestDist = 0;
		bool firstRun = true;
		for (int i = startIndex; i < pathRails.Length; ++i)
		{
			EntityRail closestRail = pathRails[i];

			if (!closestRail.Selectable())
			{
				closestDist += 100000;
				continue;
			}

			RailSpawnPoint railSpawn = closestRail.GetSpawnPoint(closestParams.playerId);
			if (railSpawn == null)
			{
				if (firstRun)
				{
					firstRun = false;
					float startingPercentage = closestRail.PercentOnRail(closestParams.startingPos);
					float dist = startingPercentage * closestRail.Length;
					closestDist += (closestRail.Length - dist);
				}
				else
				{
					closestDist += closestRail.Length;
				}
				continue;
			}
			else if (firstRun)
			{
				firstRun = false;
				float startingPercentage = closestRail.PercentOnRail(closestParams.startingPos);
				float dist = startingPercentage * closestRail.Length;
				float spawnDist = railSpawn.railPosition.distanceOnRail;
				closestDist += UtilsMath.Distance(spawnDist, dist);
			}
			else
			{
				float spawnDist = railSpawn.railPosition.distanceOnRail;
				closestDist += spawnDist;
			}
			closestParams.resultSpawnPoint = railSpawn;
			break;
		}

		closestParams.resultPathDist = closestDist;
	}

	/// <summary>
	/// This mirrors the forward walk but heads toward the path start, measuring toward each rail's
	/// start. The first rail adds the starting distance, later spawnless rails add their full
	/// length, and a later spawn adds length minus its distance. For example, 4 units into a
	/// 10-unit rail, then a spawn at 5 on an 8-unit rail, gives 4 + 3 = 7.
	/// </summary>
	private void ClosestSpawnPointBackward(int startIndex, ClosestPathSpawnParams closestParams)
	{
		float closestDist = 0;
		bool firstRun = true;
		for (int i = startIndex; i >= 0; --i)
		{
			EntityRail closestRail = pathRails[i];

			if (!closestRail.Selectable())
			{
				closestDist += 100000;
				continue;
			}

			RailSpawnPoint railSpawn = closestRail.GetSpawnPoint(closestParams.playerId);
			if (railSpawn == null)
			{
				if (firstRun)
				{
					firstRun = false;
					float startingPercentage = closestRail.PercentOnRail(closestParams.startingPos);
					float dist = startingPercentage * closestRail.Length;
					closestDist += dist;
				}
				else
				{
					closestDist += closestRail.Length;
				}
				continue;
			}
			else if (firstRun)
			{
				firstRun = false;
				float startingPercentage = closestRail.PercentOnRail(closestParams.startingPos);
				float dist = startingPercentage * closestRail.Length;
				float spawnDist = railSpawn.railPosition.distanceOnRail;
				closestDist += UtilsMath.Distance(spawnDist, dist);
			}
			else
			{
				float spawnDist = railSpawn.railPosition.distanceOnRail;
				closestDist += (closestRail.Length - spawnDist);
			}
			closestParams.resultSpawnPoint = railSpawn;
			break;
		}

		closestParams.resultPathDist = closestDist;
	}

	private int GetRailIndexOnPath(EntityRail searchRail)
	{
		for (int i = 0; i < pathRails.Length; ++i)
		{
			if (pathRails[i] == searchRail)
				return i;
		}

		return -1;
	}
	#endregion
};
#endregion
