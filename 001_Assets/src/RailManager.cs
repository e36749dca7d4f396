/*
 * Central registry for a level's rails, paths and rail systems: Awake flattens the serialized rail
 * systems into railMap and pathMap, whose indexes serve as rail and path ids, and Initialize then
 * sets up systems, rails, paths, path switches, resource spawn points and a shared vertex buffer
 * in that order before hooking touch input. Most public queries look a rail up through
 * GetRailFromId, which rejects out-of-range, null and inactive rails, forward the call to that
 * EntityRail and return a fallback value when the lookup fails. Touch and long-tap handling
 * project the screen point onto the y = 0 plane, pick the nearest rail within
 * RailCollisionSegmentWidth and record lastSpawnRailId and lastRailDeployedToId, which ReDrawPath
 * and the highlight methods read to select rails along the RightNextRail chain. SwapUnits
 * exchanges the placement of the two entities held in unitsToSwap.
 */
using System.Collections.Generic;
using UnityEngine;

public class RailManager : InitializationSingleton< RailManager >
{
    /// <summary>
    /// Largest world distance between a tapped ground point and a rail for the tap to count as
    /// touching it, checked by RailInSegmentRange; a tap landing 0.3 from the nearest rail is
    /// rejected.
    /// </summary>
    public const float RailCollisionSegmentWidth = 0.25f;

    public const int MaxCircleCollisionsInRailSegment = 20;

    public static int attackerId = 0;

    public static int defenderId = 1;

    #region Public_Variables

    /// <summary>
    /// Source for railMap and pathMap; a system's index here is the id passed to its SetupSystem
    /// and accepted by GetRailSystemFromId.
    /// </summary>
    public EntityRailSystem[] entityRailSystems;

    /// <summary>
    /// Two slots that must both hold entities before SwapUnits runs; ResetSwapData empties them
    /// again.
    /// </summary>
    public EntityBase[] unitsToSwap = new EntityBase[ 2 ];

    #endregion

    #region private Variables

    /// <summary>
    /// Every rail reachable from the rail systems, with each rail's index used as its rail id by
    /// GetRailFromId, GetRailInfoFromId and the loops that scan all rails.
    /// </summary>
    EntityRail[] railMap;

    /// <summary>
    /// Every path of every rail system in traversal order, with each path's index used as its path
    /// id by GetPathFromId and InitializePaths.
    /// </summary>
    EntityPath[] pathMap;

    /// <summary>
    /// Set from outside through IsSwappingUnits and cleared by ResetSwapData after a swap.
    /// </summary>
    bool swapping;

    /// <summary>
    /// Shared buffer handed out by GetRailPointArray, sized once in BuildPointArray.
    /// </summary>
    Vector3[] vertices;

    /// <summary>
    /// Shared buffer, sized in InitializePaths to the rail count of the longest path, that
    /// ActivePathIdAtRail passes to GetActivePath and IsPath.
    /// </summary>
    EntityRail[] pathRailMap;

    /// <summary>
    /// Rail id of the rail that owns the current spawn point; path highlighting starts from this
    /// rail.
    /// </summary>
    int lastSpawnRailId;

    /// <summary>
    /// Rail id of the rally rail, or -1 when no rally rail is set; ProcessTouch, ReDrawPath and
    /// OnLongTap branch on this value.
    /// </summary>
    int lastRailDeployedToId = -1;

    /// <summary>
    /// One list per rail of the points resources may be placed between, filled by
    /// CollectResourceSpawnPoints; each list holds at least two points.
    /// </summary>
    List< List< RailPoint > > rightOfRailEntityList = new List< List< RailPoint > >();

    #endregion

    public bool IsSwappingUnits
    {
        get { return swapping; }
        set { swapping = value; }
    }

    public int LastRailDeployedToId
    {
        get { return lastRailDeployedToId; }
        set { lastRailDeployedToId = value; }
    }

    public int LastSpawnRailId
    {
        get { return lastSpawnRailId; }
        set { lastSpawnRailId = value; }
    }

    /// <summary>
    /// The maps are built in Awake so that railMap and pathMap already exist when Initialize and
    /// the id lookups run.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BuildPathAndRailMaps();
    }

    /// <summary>
    /// The order matters: rails get their ids in SetupRails before SetupPathSwitches runs on them,
    /// InitializePaths sizes pathRailMap before any path query, and ReDrawPath comes last because
    /// it needs active rails. ClearAllCallbacks removes the touch handler added here.
    /// </summary>
    public override void Initialize()
    {
        SetupRailSystems();
        SetupRails();
        InitializePaths();
        SetupPathSwitches();
        CollectResourceSpawnPoints();
        BuildPointArray();
        ReDrawPath();

        InputManager.Instance.onNothingTouched += ProcessTouch;
    }

    /// <summary>
    /// Walks systems, then their paths, then each path's rails; paths are appended as found, and
    /// rails go through AddUnique because the same rail can sit on several paths.
    /// </summary>
    void BuildPathAndRailMaps()
    {
        EntityRail rail;
        EntityPath path;

        List< EntityPath > tempPathList = new List< EntityPath >();
        List< EntityRail > tempRailList = new List< EntityRail >();

        for ( int i = 0; i < entityRailSystems.Length; ++i )
        {
            EntityRailSystem system = entityRailSystems[ i ];
            for ( int j = 0; j < system.entityPaths.Length; ++j )
            {
                path = system.entityPaths[ j ];
                tempPathList.Add( path );
                for ( int k = 0; k < path.pathRails.Length; ++k )
                {
                    rail = path.pathRails[ k ];
                    tempRailList.AddUnique( rail );
                }
            }
        }
        pathMap = tempPathList.ToArray();
        railMap = tempRailList.ToArray();
    }

    /// <summary>
    /// Reads rails from this object's child hierarchy rather than from railMap, and for each rail
    /// keeps the run of points that resource spawning may use.
    /// </summary>
    void CollectResourceSpawnPoints()
    {
        EntityRail[] entityRailList = GetComponentsInChildren< EntityRail >();

        for ( int i = 0; i < entityRailList.Length; i++ )
        {
            EntityRail entityRail = entityRailList[ i ];
            RailPoint[] points = entityRail.GetComponentsInChildren< RailPoint >();

            // The first point is dropped when nothing joins the rail on its left and the last when
            // nothing joins on its right, so a rail with 6 points and no neighbours on either side
            // scans points 1 to 4.
            int start = 0, end = points.Length;
            if ( entityRail.leftEntities.Length == 0 )
                start = 1;
            if ( entityRail.rightEntities.Length == 0 )
                --end;

            List< RailPoint > filteredPoints = new List< RailPoint >();

            for ( int j = start; j < end; j++ )
            {
                RailPoint point = points[ j ];
                if ( !point.ignoreForVisualCreation && !point.dontSpawnResourcesToRight )
                {
                    filteredPoints.Add( point );
                }
            }

            // RandomResourceSpawnPoint interpolates between two neighbouring points, so a list
            // with fewer than two points is never stored.
            if ( filteredPoints.Count > 1 )
                rightOfRailEntityList.Add( filteredPoints );
        }
    }

    /// <summary>
    /// Picks a random rail list, then a random pair of neighbouring points, then a random spot on
    /// the straight line between them. Requires CollectResourceSpawnPoints to have stored at least
    /// one list.
    /// </summary>
    public Vector3 RandomResourceSpawnPoint()
    {
        List< RailPoint > points = rightOfRailEntityList[ Random.Range( 0, rightOfRailEntityList.Count ) ];
        // The integer Random.Range excludes its upper bound, so with 5 points num runs from 0 to 2
        // and num + 1 stays inside the list; with exactly 2 points Range(0, 0) returns 0.
        int num = Random.Range( 0, points.Count - 2 );
        Vector3 x = points[ num ].transform.position;
        Vector3 y = points[ num + 1 ].transform.position;

        return Vector3.Lerp( x, y, Random.Range( 0f, 1f ) );
    }

    /// <summary>
    /// Each system receives its index in entityRailSystems as its id.
    /// </summary>
    void SetupRailSystems()
    {
        for ( int i = 0; i < entityRailSystems.Length; ++i )
        {
            EntityRailSystem system = entityRailSystems[ i ];
            system.SetupSystem( i );
        }
    }

    /// <summary>
    /// Paths that are null or inactive get no id and do not count toward the buffer size.
    /// </summary>
    void InitializePaths()
    {
        int railMapSize = 0;
        for ( int i = 0; i < pathMap.Length; ++i )
        {
            EntityPath path = pathMap[ i ];
            if ( IsPathNull( path ) )
                continue;
            path.IntializePath( i );

            // With paths of 3, 7 and 5 rails, railMapSize ends at 7.
            railMapSize = Mathf.Max( railMapSize, path.pathRails.Length );
        }

        pathRailMap = new EntityRail[ railMapSize ];
    }

    /// <summary>
    /// Activates each rail's GameObject and marks it Active before SetupRail, passing its railMap
    /// index; GetRailFromId returns null for any rail left inactive.
    /// </summary>
    void SetupRails()
    {
        for ( int i = 0; i < railMap.Length; ++i )
        {
            EntityRail rail = railMap[ i ];

            if ( rail == null )
                Debug.LogError( "Rail Manager rail at " + i + " can't be null - go manually setup the rail systems again" );
            else
            {
                rail.gameObject.SetActive( true );
                rail.Active = true;
                rail.SetupRail( i );
            }
        }
    }

    /// <summary>
    /// Runs after SetupRails, so every rail has already been set up before any rail links its path
    /// switches.
    /// </summary>
    void SetupPathSwitches()
    {
        for ( int i = 0; i < railMap.Length; ++i )
        {
            EntityRail rail = railMap[ i ];
            rail.SetupPathSwitches();
        }
    }

    /// <summary>
    /// Sizes the shared vertex buffer at twice the point count of the largest system, so a largest
    /// system of 40 points gives 80 entries.
    /// </summary>
    void BuildPointArray()
    {
        int maxSize = 0;
        for ( int i = 0; i < entityRailSystems.Length; ++i )
        {
            EntityRailSystem system = entityRailSystems[ i ];
            maxSize = Mathf.Max( maxSize, system.PointCount );
        }
        
        vertices = new Vector3[ maxSize * 2 ];
    }

    /// <summary>
    /// Returns the same array on every call, so callers share and overwrite one buffer.
    /// </summary>
    public Vector3[] GetRailPointArray()
    {
        return vertices;
    }

    #region NonRailCollisions

    /// <summary>
    /// Collisions not attached to any rail, queried only by OverlapNonRailCollisions.
    /// </summary>
    List< CircleCollision > nonRailCollisons = new List< CircleCollision >();

    public void AddNonRailCollision( CircleCollision circle )
    {
        nonRailCollisons.Add( circle );
    }

    public void RemoveNonRailCollision( CircleCollision circle )
    {
        nonRailCollisons.RemoveUnordered( circle );
    }

    #endregion NonRailCollisions

    public void AddUnitToRail( int railId, EntityBase entity, int teamId )
    {
        EntityRail rail = railMap[ railId ];
        rail.AddUnitToRail( entity, teamId );
    }

    public void RemoveUnitFromRail( int railId, EntityBase entity, int teamId )
    {
        EntityRail rail = railMap[ railId ];
        rail.RemoveUnitFromRail( entity, teamId );
    }

    /// <summary>
    /// Uses the rail id and team id stored on the entity instead of taking them as arguments.
    /// </summary>
    public void RemoveUnitFromRail( EntityBase entity )
    {
        EntityRail rail = railMap[ entity.railPosition.railId ];
        rail.RemoveUnitFromRail( entity, entity.teamData.teamId );
    }

    #region RailQueries

    /// <summary>
    /// Tests circles in the XZ plane, ignoring height, and skips collisions whose GameObject layer
    /// is not in layerMask. Hits are written from resultStart onward, and the return value is the
    /// next free index rather than a hit count: resultStart 3 with two hits returns 5.
    /// </summary>
    public int OverlapNonRailCollisions( Vector3 worldPos, float radius, CircleCollision[] results, int layerMask, int resultStart = 0 )
    {
        //Get the start spot of the results array
        int curIndex = resultStart;

        Vector2 epos = worldPos.ToVec2Xz();

        //check the segment list
        for ( int segIndex = 0; segIndex < nonRailCollisons.Count; ++segIndex )
        {
            CircleCollision collision = nonRailCollisons[ segIndex ];

            Vector2 cpos = collision.transform.position.ToVec2Xz();
            if ( collision.gameObject.LayerNotInMask( layerMask ) )
                continue;

            bool collisionFound = epos.CircleToCircle( radius, cpos, collision.radius );
            if ( collisionFound )
            {
                results[ curIndex++ ] = collision;
                // Stops once the results array is full, so hits after that are dropped.
                if ( curIndex == results.Length )
                    break;
            }
        }

        return curIndex;
    }

    #endregion

    #region RailInfoQueries

    /// <summary>
    /// Asks the rail for its active path using the shared pathRailMap buffer and returns the PathId
    /// of the first path in pathMap that IsPath accepts for that result; -1 when the rail is
    /// missing or inactive, or when no path matches.
    /// </summary>
    public int ActivePathIdAtRail( int railId )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail == null )
            return -1;
        int curPath = rail.GetActivePath( pathRailMap );

        for ( int pathIndex = 0; pathIndex < pathMap.Length; ++pathIndex )
        {
            EntityPath path = pathMap[ pathIndex ];
            if ( path.IsPath( pathRailMap, curPath ) )
                return path.PathId;
        }

        return -1;
    }

    /// <summary>
    /// Like the other Overlap methods, returns overlapParams.startIndex unchanged when the rail is
    /// missing or inactive, so callers that chain start indexes keep a consistent position.
    /// </summary>
    public int OverlapPath( int pathId, int startRailId, OverlapRailParams overlapParams )
    {
        EntityRail startRail = GetRailFromId( startRailId );
        if ( startRail == null )
            return overlapParams.startIndex;
        var res = startRail.OverlapPath( pathId, overlapParams );
        return res;
    }

    public int OverlapActivePath( int railId, OverlapRailParams overlapParams )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail == null )
            return overlapParams.startIndex;
        return rail.OverlapActivePath( overlapParams );
    }

    public int OverlapActivePathInFront( EntityBase entity, OverlapRailParams overlapParams )
    {
        EntityRail rail = GetRailFromId( entity.railPosition.railId );
        if ( rail == null )
            return overlapParams.startIndex;
        return rail.OverlapActivePathInFront( entity.teamData.teamId, overlapParams );
    }

    public int OverlapRail( int railId, OverlapRailParams overlapParams )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail == null )
            return overlapParams.startIndex;
        
        return rail.OverlapRail( overlapParams );
    }

    public int OverlapRailInFront( int railId, OverlapRailDirectionParams overlapParams )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail == null )
            return overlapParams.startIndex;
        
        return rail.OverlapRailInFront( overlapParams );
    }

    /// <summary>
    /// Fills results from index 0 across every active rail: for each rail the entity's position is
    /// projected onto it in tempRailPosData, and when that projected point lies within range,
    /// Utils.OverlapRail appends hits from the current index. The returned index therefore combines
    /// hits from all nearby rails.
    /// </summary>
    public int OverlapRailsInRange( EntityBase entity, float range, CircleCollision[] results, int resultLayerMask )
    {
        int resultIndex = 0;
        
        for ( int i = 0; i < GetNumberOfRails(); ++i )
        {
            EntityRail rail = GetRailFromId( i );
            if ( rail )
            {
                if ( ConvertToRail( entity, i, tempRailPosData ) && Vector3.Distance( tempRailPosData.closestPosOnRail, entity.transform.position ) < range )
                {
                    resultIndex = Utils.OverlapRail( rail.RailId, tempRailPosData.percentageOnRail, range, results, resultLayerMask, resultIndex );
                }
            }
        }

        return resultIndex;
    }

    #endregion

    #region Information

    public int GetNumberOfRails()
    {
        return railMap.Length;
    }

    public int GetNumberOfPaths()
    {
        return pathMap.Length;
    }

    public int GetNumberOfRailSystems()
    {
        return entityRailSystems.Length;
    }

    /// <summary>
    /// False when the rail is missing or inactive; otherwise the rail decides.
    /// </summary>
    public bool CanSpawnOnRail( int railId, int playerId, int numToSpawn )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail )
        {
            return rail.CanSpawnOnRail( playerId, numToSpawn );
        }
        
        return false;
    }

    /// <summary>
    /// Scratch data overwritten by each ConvertToRail call from OverlapRailsInRange.
    /// </summary>
    RailPositionData tempRailPosData = new RailPositionData();
    
    /// <summary>
    /// railId is written into positionData before the rail fills the rest, so the data names the
    /// rail it was projected onto.
    /// </summary>
    public void PositionOnRail( int railId, Vector3 pos, RailPositionData positionData )
    {
        EntityRail rail = GetRailFromId( railId );
        
        positionData.railId = railId;
        rail.PositionOnRail( pos, positionData );
    }
    
    public void UpdateCollision( CircleCollision collision, RailPositionData positionData )
    {
        EntityRail rail = GetRailFromId( positionData.railId );
        
        if ( rail )
        {
            rail.UpdateCollisionOnRail( collision, positionData );
        }
    }

    public void UpdateCollision( CircleCollision collision, int railId )
    {
        EntityRail rail = GetRailFromId( railId );
        
        if ( rail )
        {
            rail.UpdateCollisionOnRail( collision );
        }
    }

    public void RemoveCollisionFromEdge( CircleCollision collision, int railId )
    {
        EntityRail rail = GetRailFromId( railId );

        if ( rail )
        {
            rail.RemoveCollisionFromEdge( collision );
        }
    }

    /// <summary>
    /// Returns failPercent, which defaults to 0, when the rail is missing or inactive.
    /// </summary>
    public float PercentOnRail( int railId, Vector3 pos, float failPercent = 0 )
    {
        EntityRail rail = GetRailFromId( railId );

        float posPercent = failPercent;
        if ( rail )
        {
            posPercent = rail.PercentOnRail( pos );
        }

        return posPercent;
    }

    /// <summary>
    /// Returns a default-constructed PathPointInfo when the rail is missing or inactive.
    /// </summary>
    public PathPointInfo ClosestPointInfoOnRail( int railId, Vector3 point )
    {
        EntityRail rail = GetRailFromId( railId );

        if ( rail )
        {
            return rail.ClosestPointInfoOnRail( point );
        }
        else
        {
            return new PathPointInfo();
        }
    }

    /// <summary>
    /// Returns 0 clumps for a missing or inactive rail; the default layerMask of int.MaxValue has
    /// bits 0 to 30 set.
    /// </summary>
    public int CircleClumpsOnRail( int railId, int clumpCircleCount, float clumpHalfWidth, CircleClump[] results, int layerMask = int.MaxValue )
    {
        EntityRail rail = GetRailFromId( railId );
        if ( rail )
        {
            return rail.CircleClumpsOnRail( clumpCircleCount, clumpHalfWidth, results, layerMask );
        }

        return 0;
    }

    // Whether a savior is at work on the rail.
    public bool RailActive( int railId )
    {
        // FindObjectsOfType scans the scene on every call, and the result is true only when the
        // rail is active and one of the found objects reports this RailId.
        EntityRail rail = GetRailFromId( railId );

        return rail && System.Array.Exists( FindObjectsOfType< SaviorAlongRailBase >(), savior => savior.RailId == railId );
    }
    
    /// <summary>
    /// Asks each rail in railMap for a spawn point for this team with numToSpawn 0 and collects the
    /// distinct rail ids of those points. Rails that resolve to the same spawn point contribute one
    /// id, and inactive rails are skipped because GetSpawnPoint returns null for them.
    /// </summary>
    public int[] GetAllSpawnPoints( int teamId )
    {
        List< int > resultsList = new List< int >();
        
        foreach ( EntityRail rail in railMap )
        {
            RailSpawnPoint point = GetSpawnPoint( rail.RailId, teamId, 0 );

            if ( point == null )
            {
                continue;
            }
            if ( resultsList.Count == 0 || !resultsList.Contains( point.RailId ) )
            {
                resultsList.Add( point.RailId );
            }
        }
        
        return resultsList.ToArray();
    }
    
    public RailSpawnPoint GetSpawnPoint( int railId, int playerId, int numToSpawn )
    {
        EntityRail rail = GetRailFromId( railId );

        if ( rail )
        {
            return rail.GetSpawnPoint( playerId, numToSpawn );
        }
        
        return null;
    }
    
    /// <summary>
    /// Returns the last entry of the rail's spawn point list for this player without asking
    /// CanSpawnOnRail; null when the rail is missing or inactive or the list is empty.
    /// </summary>
    public RailSpawnPoint GetSpawnPointWithoutCheck( int railId, int playerId )
    {
        EntityRail rail = GetRailFromId( railId );

        if ( rail )
        {
            List< RailSpawnPoint > spList = rail.GetSpawnPointList( playerId );

            if ( spList.Count > 0 )
            {
                return spList[ spList.Count - 1 ];
            }
        }
        
        return null;
    }

    /// <summary>
    /// The lookup most queries use; null for negative or too-large ids, null entries and inactive
    /// rails.
    /// </summary>
    public EntityRail GetRailFromId( int railId )
    {
        if ( railId < 0 )
            return null;
        if ( railId >= railMap.Length )
            return null;
        EntityRail rail = railMap[ railId ];
        if ( rail == null )
            return null;
        return rail.Active ? rail : null;
    }

    /// <summary>
    /// Unlike GetRailFromId, this does not check whether the path is active.
    /// </summary>
    public EntityPath GetPathFromId( int pathId )
    {
        if ( pathId < 0 )
            return null;
        if ( pathId >= pathMap.Length )
            return null;
        
        EntityPath path = pathMap[ pathId ];
        return path;
    }

    public EntityRailSystem GetRailSystemFromId( int systemId )
    {
        if ( systemId < 0 )
            return null;
        if ( systemId >= entityRailSystems.Length )
            return null;
        EntityRailSystem system = entityRailSystems[ systemId ];
        
        return system.Active ? system : null;
    }
    
    /// <summary>
    /// Same bounds checks as GetRailFromId but returns inactive rails too; ConvertToRail depends on
    /// this.
    /// </summary>
    EntityRail GetRailInfoFromId( int a_railId )
    {
        if ( a_railId < 0 )
            return null;
        if ( a_railId >= railMap.Length )
            return null;
        return railMap[ a_railId ];
    }

    public bool EntityOnAPath( EntityBase entity )
    {
        EntityRail rail = GetRailFromId( entity.railPosition.railId );
        return rail != null;
    }

    /// <summary>
    /// Returns true when me is not on an active rail. Otherwise returns true only if other's active
    /// rail lies on one of the paths associated with my rail, and false when other is not on an
    /// active rail.
    /// </summary>
    public bool EntityOnMyPath( EntityBase me, EntityBase other )
    {
        EntityRail myRail = GetRailFromId( me.railPosition.railId );
        
        if ( myRail == null )
            return true;

        EntityRail otherRail = GetRailFromId( other.railPosition.railId );
        if ( otherRail )
        {
            for ( int i = 0; i < myRail.AssoicatedPaths.Count; ++i )
            {
                int pathId = myRail.AssoicatedPaths[ i ];
                EntityPath path = GetPathFromId( pathId );
                bool isOnPath = path.RailOnPath( otherRail );
                if ( isOnPath )
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion Information

    #region MouseClick

    /// <summary>
    /// Exchanges the two entities' rail ids, travel targets and transforms. Unit 0's transform
    /// values are cached first because unit 0 is overwritten before unit 1 receives them.
    /// </summary>
    public void SwapUnits()
    {
        EntityMovement otherMove0 = unitsToSwap[ 0 ].GetComponent< EntityMovement >();
        EntityMovement otherMove1 = unitsToSwap[ 1 ].GetComponent< EntityMovement >();

        Transform t0 = unitsToSwap[ 0 ].transform;
        Transform t1 = unitsToSwap[ 1 ].transform;

        Vector3 tempPos = t0.position;
        Vector3 tempScale = t0.localScale;
        Vector3 tempOrientation = t0.localEulerAngles;

        // Despite the variable names, unit1MoveData belongs to unitsToSwap[0] and unit2MoveData to
        // unitsToSwap[1]; the rail ids used below come from each entity's EntityMovement MoveData.
        var unit1MoveData = otherMove0.MoveData;
        var unit2MoveData = otherMove1.MoveData;
        var tempTravelToRailIdUnit0 = unitsToSwap[ 0 ].travelToRailId;
        var tempTravelToRailIdUnit1 = unitsToSwap[ 1 ].travelToRailId;
        var tempRailUnit0 = unit1MoveData.railId;
        var tempRailUnit1 = unit2MoveData.railId;
        
        unitsToSwap[ 0 ].travelToRailId = tempTravelToRailIdUnit1;
        unitsToSwap[ 0 ].railPosition.railId = tempRailUnit1;
        unitsToSwap[ 0 ].transform.position = t1.position;
        unitsToSwap[ 0 ].transform.localScale = t1.localScale;
        unitsToSwap[ 0 ].transform.localEulerAngles = t1.localEulerAngles;
        unitsToSwap[ 0 ].TransformUpdated();
        
        unitsToSwap[ 1 ].travelToRailId = tempTravelToRailIdUnit0;
        unitsToSwap[ 1 ].railPosition.railId = tempRailUnit0;
        unitsToSwap[ 1 ].transform.position = tempPos;
        unitsToSwap[ 1 ].transform.localScale = tempScale;
        unitsToSwap[ 1 ].transform.localEulerAngles = tempOrientation;
        unitsToSwap[ 1 ].TransformUpdated();

        // Rail membership moves only when the units were on different rails, and both moves pass
        // team id 0.
        if ( tempRailUnit0 != tempRailUnit1 )
        {
            EntityRail rail0 = GetRailFromId( tempRailUnit0 );
            EntityRail rail1 = GetRailFromId( tempRailUnit1 );

            rail0.RemoveUnitFromRail( unitsToSwap[ 0 ], 0 );
            rail1.AddUnitToRail( unitsToSwap[ 0 ], 0 );
            
            rail1.RemoveUnitFromRail( unitsToSwap[ 1 ], 0 );
            rail0.AddUnitToRail( unitsToSwap[ 1 ], 0 );
        }

        // Clears both slots and the swapping flag, so each swap needs unitsToSwap filled again.
        ResetSwapData();
    }

    public void ResetSwapData()
    {
        unitsToSwap[ 0 ] = unitsToSwap[ 1 ] = null;
        swapping = false;
    }

    /// <summary>
    /// Returns -1, with railPos left at Vector3.zero, when no active rail exists.
    /// </summary>
    public int ClosestRailIdToPoint( Vector3 point, out Vector3 railPos )
    {
        EntityRail rail = ClosestRail( point, out railPos );
        return rail ? rail.RailId : -1;
    }

    /// <summary>
    /// Casts the first point of the current spawn rail with as, so the result is null when that
    /// point is not a RailSpawnPoint.
    /// </summary>
    public RailSpawnPoint GetCurrentSpawnPoint()
    {
        var result = GetRailFromId( lastSpawnRailId ).points[ 0 ] as RailSpawnPoint;
        return result;
    }

    /// <summary>
    /// Resolves the player's team through BattleManager before asking the rail; pathId stays -1
    /// when the rail is missing or inactive.
    /// </summary>
    public RailSpawnPoint ClosestSpawnPoint( int railId, int playerId, Vector3 pos, out int pathId )
    {
        EntityRail rail = GetRailFromId( railId );

        pathId = -1;
        if ( rail )
        {
            TeamData teamData = BattleManager.Instance.GetPlayerTeamData( playerId );
            return rail.ClosestSpawnPoint( playerId, teamData.teamId, pos, out pathId );
        }
        
        return null;
    }

    /// <summary>
    /// Returns 0 points when the rail is missing or inactive.
    /// </summary>
    public int GetPathPointsBefore( int railId, Vector3 point, float distanceBefore, Vector3[] segmentResults, int resultStart = 0 )
    {
        EntityRail rail = GetRailFromId( railId );
        
        if ( rail )
        {
            return rail.GetRailPointsBefore( point, distanceBefore, segmentResults, resultStart );
        }

        return 0;
    }
    public int GetPathPointsAfter( int railId, Vector3 point, float distanceAfter, Vector3[] segmentResults, int resultStart = 0 )
    {
        EntityRail rail = GetRailFromId( railId );
        
        if ( rail )
        {
            return rail.GetRailPointsAfter( point, distanceAfter, segmentResults, resultStart );
        }

        return 0;
    }

    /// <summary>
    /// Linear scan over the active rails using GetDistanceToRail; because the comparison is strict,
    /// the first rail wins a tie. Only the winning rail computes a closest point.
    /// </summary>
    EntityRail ClosestRail( Vector3 point, out Vector3 closestPoint )
    {
        closestPoint = Vector3.zero;
        float closestDist = float.MaxValue;
        EntityRail closeRail = null;
        for ( int i = 0; i < railMap.Length; ++i )
        {
            EntityRail rail = GetRailFromId( i );
            if ( rail == null )
                continue;
                
            float dist = rail.GetDistanceToRail( point );
            if ( dist < closestDist )
            {
                closestDist = dist;
                closeRail = rail;
            }
        }

        if ( closeRail)
            closestPoint = closeRail.ClosestPointOnRail( point );

        return closeRail;
    }

    #endregion MouseClick

    #region EditorHelper

    /// <summary>
    /// Only active rails are reset, since GetRailFromId skips the others.
    /// </summary>
    public void UnselectAllRails()
    {
        for ( int i = 0; i < GetNumberOfRails(); ++i )
        {
            EntityRail rail = GetRailFromId( i );
            if ( rail == null )
                continue;
            rail.visualController.UnselectRail();
        }
    }

    /// <summary>
    /// Highlights from lastSpawnRailId, not from the rail passed in; highLight false draws the
    /// selected look, true the highlighted look.
    /// </summary>
    public void SelectRail( EntityRail rail, bool activate, bool highLight = false )
    {
        int spawnId = lastSpawnRailId;
        
        HighLightPath( spawnId, highLight );
    }

    /// <summary>
    /// Finds the spawn point closest to the rail's first point for player 0, makes its rail the
    /// spawn rail and draws the path from there in the highlighted style. Returns early, changing
    /// nothing, when no spawn point is found.
    /// </summary>
    public void SelectRailHighlight( EntityRail rail, bool activate )
    {
        int pathId = -1;
        RailSpawnPoint p = ClosestSpawnPoint( rail.RailId, 0, rail.points[ 0 ].transform.position, out pathId );

        if ( p == null )
        {
            return;
        }

        int spawnId = p.RailId;

        lastSpawnRailId = spawnId;

        HighLightPath( spawnId, true );
    }

    public void HighLightRail( int railId, bool activate )
    {
        EntityRail rail = GetRailFromId( railId );

        SelectRailHighlight( rail, activate );
    }
    
    public int ClosestRailToPoint( Vector3 point )
    {
        float closestDist;
        return ClosestRailToPoint( point, out closestDist );
    }
    /// <summary>
    /// Scans railMap directly and skips inactive rails; when none qualifies it returns -1 and
    /// closestDist stays float.MaxValue.
    /// </summary>
    public int ClosestRailToPoint( Vector3 point, out float closestDist )
    {
        float closestIntersectedDist = float.MaxValue;
        closestDist = closestIntersectedDist;
        EntityRail closeRail = null;
        for ( int i = 0; i < railMap.Length; ++i )
        {
            EntityRail rail = railMap[ i ];
            
            if ( !rail.Active )
                continue;
            
            float dist = rail.GetDistanceToRail( point );

            if ( dist >= closestDist )
                continue;
            closestDist = dist;
            closeRail = rail;
        }

        int railId = closeRail ? closeRail.RailId : -1;
        return railId;
    }

    /// <summary>
    /// Projects the screen point onto the ground plane and returns the nearest active rail with its
    /// distance; when the projection fails the result is -1 with intersectDistance at
    /// float.MaxValue, which RailInSegmentRange rejects.
    /// </summary>
    public int ClosestRailToMouse( Vector2 touch, out float intersectDistance )
    {
        intersectDistance = float.MaxValue;
        
        Vector3 railPos;
        if ( !MouseToRail( touch, out railPos ) )
            return -1;
        
        int railId = ClosestRailToPoint( railPos, out intersectDistance );
        return railId;
    }

    /// <summary>
    /// Handler for onNothingTouched, registered in Initialize. Touches over the UI or while the
    /// state machine is not at its top state are ignored.
    /// </summary>
    public void ProcessTouch( Vector2 touch )
    {
        if ( UICamera.isOverUI )
            return;

        if ( !StateMachineManager.Instance.IsAtTop() )
            return;

        // Despite its name, worldPos carries the screen position with z set to 0; the out float
        // argument selects the Vector2 overload of ClosestRailToMouse, so the vector converts back
        // to two components.
        Vector3 worldPos = new Vector3( touch.x, touch.y, 0 );
        
        float intersectDistance;
        int railId = ClosestRailToMouse( worldPos, out intersectDistance );
        // Only taps within RailCollisionSegmentWidth of a rail select it.
        if ( RailInSegmentRange( railId, intersectDistance ) )
        {
            EntityRail rail = GetRailFromId( railId );
            
            if ( rail.Selectable() )
            {
                rail.switchToThisRail( true );

                int pathId;
                Vector3 touchWorldPos;
                MouseToRail( worldPos, out touchWorldPos );
                // The spawn point is searched near where the touch meets the ground, not near the
                // rail's start.
                RailSpawnPoint p = ClosestSpawnPoint( rail.RailId, 0, touchWorldPos, out pathId );

                if ( p == null )
                {
                    Debug.LogError( "Could not find Closest Spawn point to Rail " + rail.RailId );
                    return;
                }

                lastSpawnRailId = p.RailId;

                // Once a rally rail exists, only rails with a LeftNextRail get the path redrawn;
                // with no rally rail every selectable touched rail does.
                if ( lastRailDeployedToId >= 0 )
                {
                    if ( rail.LeftNextRail != null )
                    {
                        SelectRail( rail, true );
                    }
                }
                else
                {
                    SelectRail( rail, true );
                }
            }
        }
    }

    /// <summary>
    /// Trigger action that sets the spawn rail directly from the given id and draws the path; it
    /// does nothing when the singleton does not exist or the rail is missing or inactive.
    /// </summary>
    [Triggers.Action( "Rails","Select Rail","Select rail id [0:int]" )]
    static public void SelectRailById( int railId )
    {
        if ( !Exists )
            return;
        EntityRail rail = Instance.GetRailFromId( railId );
        if ( rail != null )
        {
            Instance.SetLastSpawnRailId( railId );
            Instance.SelectRail( rail, true );
        }
    }

    void SetLastSpawnRailId( int railId )
    {
        lastSpawnRailId = railId;
    }

    /// <summary>
    /// For each path associated with other, walks the rails in order and returns true as soon as
    /// the invoked rail follows the swap rail, and false as soon as the swap rail follows the
    /// invoked rail. With rail ids [3, 5, 7], swap 5 and invoked 7 give true, while swap 7 and
    /// invoked 5 give false. Paths where neither order occurs are passed over, and false is
    /// returned after the last one.
    /// </summary>
    bool RailsConnectedViaPaths( EntityRail other, int pathSwapRailId, int pathInvokedId  )
    {
        var assoicatedPaths = other.AssoicatedPaths;
        foreach ( var id in assoicatedPaths )
        {
            var path = GetPathFromId( id );
            bool foundSwap = false;
            bool foundInvoke = false;
            for ( var j = 0; j < path.pathRails.Length; j++ )
            {
                if ( path.pathRails[ j ].RailId == pathInvokedId )
                {
                    foundInvoke = true;
                    if ( foundSwap )
                        return true;
                }
                if ( path.pathRails[ j ].RailId == pathSwapRailId )
                {
                    foundSwap = true;
                    if ( foundInvoke )
                        return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A negative id means no rail was found; 0.25 is the accepted gap.
    /// </summary>
    static bool RailInSegmentRange( int railId, float distance )
    {
        return railId >= 0 && distance <= RailCollisionSegmentWidth;
    }


    /// <summary>
    /// A long tap on a selectable rail makes it the rally rail. Tapping the current rally rail
    /// again leaves the id unchanged, which clears the rally rail, redraws the spawn path and moves
    /// the rally marker away.
    /// </summary>
    protected void OnLongTap( Tap tap )
    {
        Vector3 worldPos = new Vector3( tap.pos.x, tap.pos.y, 0 );
        float intersectDistance;
        int railId = ClosestRailToMouse( worldPos, out intersectDistance );
        if ( RailInSegmentRange( railId, intersectDistance ) )
        {
            EntityRail rail = GetRailFromId( railId );
            
            if ( rail.Selectable() )
            {
                var oldId = lastRailDeployedToId;
                Vector3 tapWorldPos;
                MouseToRail( worldPos, out tapWorldPos );
                SetRallyRail( railId, tapWorldPos );

                var newId = lastRailDeployedToId;
                

                if ( oldId == newId )
                {
                    lastRailDeployedToId = -1;
                    ReDrawPath();
                    SingletonMonobehavior< BattleManager >.Instance.RallyMarker = new Vector3( -100, -100, -100 );
                }
            }
        }
    }

    /// <summary>
    /// Takes the spawn point nearest pos, asking the rail with player 0 and team 1, and makes its
    /// rail the spawn rail. The rally marker goes on the rail's first point, or the second one when
    /// the first is ignored for visuals. The path is then drawn in the selected style.
    /// </summary>
    public void SetRallyRail( int railToSpawnToId, Vector3 pos )
    {
        EntityRail rail = GetRailFromId( railToSpawnToId );
        if ( rail != null )
        {
            int pathId;
            Vector3 railMarkerPosition;
            RailSpawnPoint rp = rail.ClosestSpawnPoint( 0, 1, pos, out pathId );
            lastSpawnRailId = rp.railPosition.railId;
            if ( rail.GetPoint( 0 ).ignoreForVisualCreation )
            {
                railMarkerPosition = rail.GetPointTransform( 1 ).position;
            }
            else
            {
                railMarkerPosition = rail.GetPointTransform( 0 ).position;
            }
            BattleManager.Instance.RallyMarker = railMarkerPosition;
        }
        lastRailDeployedToId = rail.RailId;

        HighLightPath( lastSpawnRailId );
    }

    /// <summary>
    /// Clears every rail's visuals before drawing the chain that starts at spawnId.
    /// </summary>
    public void HighLightPath( int spawnId, bool highLight = false )
    {
        UnselectAllRails();
        HighLightPathHelper( GetRailFromId( spawnId ), highLight );
    }

    /// <summary>
    /// With a rally rail set, draws from the spawn point nearest the rally rail's first point
    /// through to the rally rail; without one, draws the plain chain from lastSpawnRailId.
    /// </summary>
    public void ReDrawPath()
    {
        UnselectAllRails();

        //if already deployed, highlight it and get back the path for highlighting the route
        if ( lastRailDeployedToId >= 0 )
        {
            EntityRail rail = GetRailFromId( lastRailDeployedToId );
            int railId;
            // The out value is the path id from ClosestSpawnPoint, not a rail id, and it is not
            // read afterwards.
            RailSpawnPoint rp = rail.ClosestSpawnPoint( 0, 1, rail.points[ 0 ].transform.position, out railId );
            HighLightRallyPath( rp.RailId, lastRailDeployedToId );
        }
        else
        {
            HighLightPathHelper( GetRailFromId( lastSpawnRailId ) );
        }
    }

    /// <summary>
    /// Selects each rail from the spawn rail onward. Until the rally rail is found, each rail's
    /// rightEntities are searched for it; on a match the walk jumps to the rally rail without
    /// advancing, so the rally rail is selected next, and after that the walk follows RightNextRail
    /// until it ends. It does not clear earlier selections, so ReDrawPath clears them first.
    /// </summary>
    public void HighLightRallyPath( int spawnRailId, int rallyRailId )
    {
        int ind = spawnRailId;
        if ( ind < 0 )
        {
            Debug.LogError( "Not disabled" );
            return;
        }

        EntityRail rail = GetRailFromId( spawnRailId );
        bool foundTarget = false;
        bool foundPath = false;
        while ( rail != null )
        {
            rail.visualController.SelectRail();
            if ( !foundPath )
            {
                foreach ( EntityRail railInPath in rail.rightEntities )
                {
                    if ( railInPath.RailId == rallyRailId )
                    {
                        rail = railInPath;
                        foundPath = foundTarget = true; 
                    }
                }
            }
            if ( foundTarget )
            {
                foundTarget = false;
                continue;
            }
            rail = rail.RightNextRail;
            
        }
    }
    
    /// <summary>
    /// Follows RightNextRail from the spawn rail to the end of the chain, using the highlighted
    /// look when highLight is true and the selected look otherwise. Logs an error and draws nothing
    /// when the start rail is missing or inactive.
    /// </summary>
    public void HighLightPathHelper( EntityRail spawnRail, bool highLight = false )
    {
        UnselectAllRails();

        if ( spawnRail == null )
        {
            Debug.LogError( "Not disabled" );
            return;
        }

        while ( spawnRail != null )
        {
            if ( highLight )
            {
                spawnRail.visualController.HighLightRail();
            }
            else
            {
                spawnRail.visualController.SelectRail();
            }
            
            spawnRail = spawnRail.RightNextRail;
        }
    }

    /// <summary>
    /// Unlike the touch handlers, this applies no distance limit; any active rail can be returned.
    /// railPos stays Vector3.zero and -1 is returned when the ground projection fails.
    /// </summary>
    public int ClosestRailToMouse( Vector3 touch, out Vector3 railPos )
    {
        railPos = Vector3.zero;
        Vector3 eyeTouchPos = Vector3.zero;
        if ( !MouseToRail( touch, out eyeTouchPos ) )
            return -1;

        return ClosestRailIdToPoint( eyeTouchPos, out railPos );
    }

    /// <summary>
    /// Casts a ray from the camera NGUI uses for layer 0 through the screen point and intersects it
    /// with the plane through the origin whose normal is up, which is y = 0. The return value is
    /// whatever RayPlaneIntersection reports.
    /// </summary>
    bool MouseToRail( Vector3 touch, out Vector3 eyeTouchPos )
    {
        Camera cam = NGUITools.FindCameraForLayer( 0 );
        var ray = cam.ScreenPointToRay( touch );
        return UtilsMath.RayPlaneIntersection( out eyeTouchPos, ray, Vector3.up, Vector3.zero );
    }

    /// <summary>
    /// Computes where the entity would sit on another rail without moving it: results starts as a
    /// copy of the entity's railPosition, and the current rail then projects the entity's position
    /// onto the next rail. Both rails need only exist in railMap, not be active. Returns false,
    /// leaving results untouched, when either is missing.
    /// </summary>
    public bool ConvertToRail( EntityBase entity, int newRailId, RailPositionData results )
    {
        EntityRail curRail = GetRailInfoFromId( entity.railPosition.railId );
        if ( curRail == null )
        {
            return false;
        }

        EntityRail nextRail = GetRailInfoFromId( newRailId );

        if ( nextRail == null )
        {
            return false;
        }

        results.Assign( entity.railPosition );
        curRail.PositionOnAnotherRail( newRailId, nextRail, entity.transform.position, results );

        return true;
    }

    /// <summary>
    /// Entities not on an active rail just get their forward vector back.
    /// </summary>
    public Vector3 MoveEntityAlongRail( EntityBase entity, RailCollisionMoveData moveData )
    {
        EntityRail entityRail = GetRailFromId( entity.railPosition.railId );
        if ( entityRail == null )
            return entity.transform.forward;

        // A pending rail override is dropped, and the entity's notification hidden, when no route
        // to that rail can be found in the current direction of travel.
        if ( moveData.overrideRailId != -1 && entityRail.searchForNextRailToRail( EntityRail.MoveForwards( moveData ), moveData.overrideRailId ) == null )
        {
            moveData.overrideRailId = -1;
            entity.hideNotification();
        }

        return entityRail.MoveTransformAlongRail( entity.transform, moveData );
    }
    
    /// <summary>
    /// The old rail is looked up before PositionOnRail overwrites entity.railPosition, so the
    /// entity leaves the rail it was actually on. When the new rail is missing or inactive, the
    /// entity is only removed from the old one.
    /// </summary>
    public void SwitchRails( EntityBase entity, int newRailId )
    {
        EntityRail oldRail = GetRailFromId( entity.railPosition.railId );
        
        EntityRail newRail = GetRailFromId( newRailId );

        if ( oldRail != null )
            oldRail.RemoveUnitFromRail( entity, entity.teamData.teamId );

        if ( newRail != null )
        {
            newRail.PositionOnRail( entity.transform.position, entity.railPosition );
        }

        if ( newRail != null )
            newRail.AddUnitToRail( entity, entity.teamData.teamId );
    }
    
    #endregion RailMovement

    #region Helpers

    /// <summary>
    /// Inactive paths count as null, so InitializePaths skips them.
    /// </summary>
    bool IsPathNull( EntityPath path )
    {
        return path == null || !path.Active();
    }

    bool IsRailNull( EntityRail a_rail )
    {
        return a_rail == null || !a_rail.Active;
    }

    #endregion

    #region EditorTools
    
    /// <summary>
    /// Walks systems, paths and rails in the same order as BuildPathAndRailMaps and uses the same
    /// AddUnique, so for the same setup the result lines up with railMap.
    /// </summary>
    public EntityRail[] EditorGetRails()
    {
        List< EntityRail > rails = new List< EntityRail >();

        for ( int i = 0; i < entityRailSystems.Length; ++i )
        {
            EntityRailSystem system = entityRailSystems[ i ];
            for ( var j = 0; j < system.entityPaths.Length; j++ )
            {
                var path = system.entityPaths[ j ];
                for ( var k = 0; k < path.pathRails.Length; k++ )
                {
                    EntityRail rail = path.pathRails[ k ];
                    rails.AddUnique( rail );
                }
            }
        }

        return rails.ToArray();
    }

    #endregion

    /// <summary>
    /// Undoes the onNothingTouched subscription made in Initialize, checking Exists first so that
    /// no InputManager instance is fetched when none exists.
    /// </summary>
    internal void ClearAllCallbacks()
    {
        if ( InputManager.Exists )
        {
            InputManager.Instance.onNothingTouched -= ProcessTouch;
        }
    }
}
