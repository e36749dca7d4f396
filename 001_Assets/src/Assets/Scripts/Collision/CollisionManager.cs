/*
 * Splits the XZ plane into a grid of square tiles, TileSize wide, starting at btmLeft and stored
 * row by row in tiles, and answers spatial queries against the circles each tile holds. Circles
 * register by their center through GetTileFromPosition. Most queries turn their points into tile
 * indexes, clamp a window of nearby tiles to the grid and test each circle there with the
 * UtilsMath helpers. Awake must run before any query because it creates the Vector3ToVec2
 * converter, and every static entry point goes through Instance.
 */
using UnityEngine;

public class CollisionManager : SingletonMonobehavior<CollisionManager>
{
	/// <summary>
	/// MaxCircleRadius 0.425 is half of this, so a circle registered by its center reaches at most
	/// half a tile into a neighbour; the queries' one-tile margin covers that.
	/// </summary>
	public const float TileSize = 0.85f;

	public int maxCircleCollisionsInTile = 50;
	[HideInNormalInspector]
	public float halfTileSize;
	/// <summary>
	/// World XZ of the grid's lower-left corner; its y holds the world z.
	/// </summary>
	[HideInNormalInspector]
	public Vector2 btmLeft;
	[NotEditableAttribute]
	public int numTilesX = 1;
	[NotEditableAttribute]
	public int numTilesZ = 1;

	[HideInInspector]
	public CollisionTile[] tiles = null;

	Vec3ToVec2 Vector3ToVec2;


	protected override void Awake()
	{
		base.Awake();

        // Maps world points to 2D, with the 2D y carrying the world z, as btmLeft.y is paired with
        // z throughout.
        Vector3ToVec2 = new Vec3ToVec2(UtilsMath.ToVec2Xz);
	}


	void OnDrawGizmos()
	{
		if (tiles == null)
			return;

		for (int i = 0, len = tiles.Length; i < len; ++i)
		{
			var currTile = tiles[i];
			if (currTile == null)
				continue;

			// The first tile's outline uses whatever Gizmos color is current; after the black set
			// below, every later outline and circle is black.
			do
			{
				var topLeft = new Vector3(currTile.worldPos.x - halfTileSize, 0, currTile.worldPos.z + halfTileSize);
				var topRight = new Vector3(currTile.worldPos.x + halfTileSize, 0, currTile.worldPos.z + halfTileSize);
				var botLeft = new Vector3(currTile.worldPos.x - halfTileSize, 0, currTile.worldPos.z - halfTileSize);
				var botRight = new Vector3(currTile.worldPos.x + halfTileSize, 0, currTile.worldPos.z - halfTileSize);

				Gizmos.DrawLine(topLeft, botLeft);
				Gizmos.DrawLine(topLeft, topRight);
				Gizmos.DrawLine(botLeft, botRight);
				Gizmos.DrawLine(topRight, botRight);

				Gizmos.color = Color.black;

				for (int j = 0; j < currTile.numCircles; ++j)
				{
					var currCircle = currTile.circleCollisions[j];
					Utils.GizmosDrawCircleXz(currCircle.transform.position, currCircle.radius, true);
				}
			} while(false);
		}
	}




	public void RemoveCircle(CircleCollision circle)
	{
		// The tile comes from the circle's present position, so the circle is only removed if it
		// is still in the tile it was last registered in; CollisionTile.RemoveCircle does nothing
		// when the circle is absent.
		var tile = GetTileFromPosition(circle.transform.position);
		tile.RemoveCircle(circle);
	}



	public Vector3 GetPositionFromIndexes(int xIndex, int zIndex)
	{
		var pos = Vector3.zero;
		do
		{
			// Returns the tile's center. With btmLeft (0, 0) and halfTileSize 0.425, xIndex 2
			// gives 2 * 0.85 + 0.425 = 2.125.
			pos.x = xIndex * TileSize + btmLeft.x + halfTileSize;
			pos.z = zIndex * TileSize + btmLeft.y + halfTileSize;
		} while(false);

		return pos;
	}


	public CollisionTile GetTileFromPosition(Vector3 worldPos)
	{
		var returnTile = default(CollisionTile);
		do
		{
			Vector2 pos = Vector3ToVec2(worldPos);
			// The cast truncates toward zero, so a point less than one tile left of or below
			// btmLeft still gets index 0, whereas the query methods use FloorToInt and get -1.
			// Example: x = 2.0 with btmLeft.x 0 gives 2.0 / 0.85 = 2.35, index 2.
			int xIndex = (int)((pos.x - btmLeft.x) / TileSize);
			int zIndex = (int)((pos.y - btmLeft.y) / TileSize);

			returnTile = SafeIndexTiles(xIndex, zIndex);
		} while(false);

		return returnTile;
	}


	public CollisionTile SafeIndexTiles(int xIndex, int zIndex)
	{
		var returnTile = default(CollisionTile);
		// Returns null rather than throwing for anything off the grid.
		if (IndexesInvalid(xIndex, zIndex))
			returnTile = null;
		else
			returnTile = IndexTiles(xIndex, zIndex);

		return returnTile;
	}


	public CollisionTile IndexTiles(int xIndex, int zIndex)
	{
		// No range check; callers must pass indexes inside the grid.
		return tiles[zIndex * numTilesX + xIndex];
	}


	public bool IndexesInvalid(int xIndex, int zIndex)
	{
		return (xIndex < 0 || zIndex < 0 || xIndex >= numTilesX || zIndex >= numTilesZ);
	}


    public static bool Linecast(Vector3 lineStart, Vector3 lineEnd, int layerMask)
    {
        // Returns true if the XZ segment between the points touches any circle whose layer is in
        // layerMask.
        return Instance.LinecastInternal(lineStart, lineEnd, layerMask);
    }

    bool LinecastInternal(Vector3 lineStart, Vector3 lineEnd, int layerMask)
    {
        var position2d = Vector3ToVec2(lineStart);
        var position2d2 = Vector3ToVec2(lineEnd);

        var startIndexX = Mathf.FloorToInt((position2d.x - btmLeft.x) / TileSize); 
        var startIndexZ = Mathf.FloorToInt((position2d.y - btmLeft.y) / TileSize); 

        var endIndexX = Mathf.FloorToInt((position2d2.x - btmLeft.x) / TileSize);
        var endIndexZ = Mathf.FloorToInt((position2d2.y - btmLeft.y) / TileSize);

        // Usually gets back to 9 immediate sqrt(1) tile neighbors

        var minX = Mathf.Max(0, Mathf.Min(startIndexX, endIndexX) - 1);
        // The window spans the start and end tiles plus one ring, clamped to the grid. A start in
        // tile (2, 3) and an end in (4, 3) scan x 1 to 5 and z 2 to 4. If both points lie beyond
        // the same edge, min exceeds max, nothing is scanned and the result is false.
        var maxX = Mathf.Min(Mathf.Max(startIndexX, endIndexX) + 1, (numTilesX - 1));
        var minZ = Mathf.Max(0, Mathf.Min(startIndexZ, endIndexZ) - 1);
        var maxZ = Mathf.Min(Mathf.Max(startIndexZ, endIndexZ) + 1, (numTilesZ - 1));

        for (int i = minX; i <= maxX; ++i)
        {
            for (int j = minZ; j <= maxZ; ++j)
            {
                var currTile = IndexTiles(i, j);

                for (int k = 0; k < currTile.numCircles; ++k)
                {
                    var currCircle = currTile.circleCollisions[k];

	                var circlePosition = Vector3ToVec2(currCircle.transform.position);

                    // This can happen in some edge cases with floating point error where the start or end positions don't intersect any tiles, so don't hit any circles.
                    // This very occasionally causes a small issue in large battles where units can jump between positions very quickly, but not the end of the world.
					if(circlePosition == position2d || circlePosition == position2d2)
                        continue;

					// Skip circles whose layer is not in the collision layermask
					if (Utils.LayerNotInMask(currCircle.gameObject, layerMask))
						continue;

					// Returns at the first hit, so which circle was hit is not reported.
					if (UtilsMath.CircleToLineSegment(circlePosition, currCircle.radius, position2d, position2d2))
                        return true;
                }
            }
        }


        return false;
    }

    public static int OverlapCircle(Vector3 worldPos, float radius, CircleCollision[] results, int layerMask, int resultStart = 0, bool ignoreSelf = true)
    {
        // Writes circles overlapping the query circle into results from resultStart on and returns
        // the filled count including resultStart.
        return Instance.OverlapCircleInternal(worldPos, radius, results, layerMask, resultStart, ignoreSelf);
    }

	int OverlapCircleInternal(Vector3 worldPos, float radius, CircleCollision[] results, int layerMask, int resultStart, bool ignoreSelf)
	{
	    var numHits = 0;
	    Vector2 position2d = Vector3ToVec2(worldPos);

	    // The window grows with the radius: radius 0.4 gives 0 + 1 = 1, a 3 by 3 window, and
	    // radius 1.0 gives floor(1.18) + 1 = 2, a 5 by 5 window.
	    var circleRange = Mathf.FloorToInt(radius / TileSize) + 1;

	    int currXIndex = Mathf.FloorToInt((position2d.x - btmLeft.x) / TileSize);
	    int currZIndex = Mathf.FloorToInt((position2d.y - btmLeft.y) / TileSize);

	    var startXIndex = System.Math.Max(0, currXIndex - circleRange);
	    var maxXIndex = System.Math.Min(currXIndex + circleRange, numTilesX - 1);
	    var startZIndex = System.Math.Max(0, currZIndex - circleRange);
	    var maxZIndex = System.Math.Min(currZIndex + circleRange, numTilesZ - 1);

	    numHits = resultStart;
	    for (int i = startXIndex; i <= maxXIndex; ++i)
	    {
	        for (int j = startZIndex; j <= maxZIndex; ++j)
	        {
	            var currTile = IndexTiles(i, j);

	            for (int k = 0; k < currTile.numCircles; ++k)
	            {
	                var currCircle = currTile.circleCollisions[k];

	                var circlePosition = Vector3ToVec2(currCircle.transform.position);

	                // Self is detected by exact equality of XZ position, so any other circle
	                // sitting exactly on worldPos is skipped too.
	                bool thisIsSelf = ignoreSelf && (circlePosition == position2d);
					bool maskContainsCircle = Utils.LayerNotInMask(currCircle.gameObject, layerMask);
					if (thisIsSelf || maskContainsCircle)
	                    continue;

	                if (UtilsMath.CircleToCircle(position2d, radius, circlePosition, currCircle.radius))
	                {
	                    results[numHits++] = currCircle;

	                    // Stops as soon as results is full, so later overlaps are dropped without
	                    // notice.
	                    if (numHits == results.Length)
	                        return numHits;
	                }
	            }
	        }
	    }

	    return numHits;
	}


    /// <summary>
    /// Scans every tile and collects circles of the given team for which plane.GetSide is false,
    /// that is, not on the side the plane's normal points to. Each circle must have a myEntity with
    /// teamData.
    /// </summary>
    public static int FindCollisionsRightOfPlane(int team, Plane plane, CircleCollision[] results)
    {
        var numHits = 0;

        foreach (CollisionTile currTile in SingletonMonobehavior<CollisionManager>.Instance.tiles)
        {
            if (currTile.numCircles > 0)
                for (int i = 0; i < currTile.numCircles; i++)
                    if (!plane.GetSide(currTile.circleCollisions[i].transform.position) && currTile.circleCollisions[i].myEntity.teamData.teamId == team)
                        results[numHits++] = currTile.circleCollisions[i];
        }

        return numHits;
    }


    public static bool PointCast(Vector3 worldPos, int layerMask, bool ignoreSelf = true)
    {
        return Instance.PointCastInternal(worldPos, layerMask, ignoreSelf);
    }

	bool PointCastInternal(Vector3 worldPos, int layerMask, bool ignoreSelf)
	{
	    Vector2 position2d = Vector3ToVec2(worldPos);

	    // A fixed two-tile margin, a 5 by 5 window, independent of any circle's radius.
	    var circleRange = 2;
	    var currXIndex = Mathf.FloorToInt((position2d.x - btmLeft.x) / TileSize);
	    var currZIndex = Mathf.FloorToInt((position2d.y - btmLeft.y) / TileSize);

	    var startXIndex = System.Math.Max(0, currXIndex - circleRange);
	    var maxXIndex = System.Math.Min(currXIndex + circleRange, numTilesX - 1);
	    var startZIndex = System.Math.Max(0, currZIndex - circleRange);
	    var maxZIndex = System.Math.Min(currZIndex + circleRange, numTilesZ - 1);

	    for (int i = startXIndex; i <= maxXIndex; ++i)
	    {
	        for (int j = startZIndex; j <= maxZIndex; ++j)
	        {
	            var currTile = IndexTiles(i, j);

	            for (int k = 0; k < currTile.numCircles; ++k)
	            {
	                var currCircle = currTile.circleCollisions[k];

					var circlePosition = Vector3ToVec2(currCircle.transform.position);
					if (ignoreSelf && circlePosition == position2d)
						continue;

					// Skip circles whose layer is not in the collision layermask
					if (Utils.LayerNotInMask(currCircle.gameObject, layerMask))
	                    continue;

					// The point counts as inside when its distance to the center is strictly below
					// that circle's radius; a point exactly on the edge misses.
					if (Vector2.Distance(position2d, circlePosition) < currCircle.radius)
					{
						return true;
					}
				}
			}
		}

	    return false;
	}
}
