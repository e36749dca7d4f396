/*
 * Each instance is one rail: a chain of child RailPoint transforms with cumulative distances,
 * linked to neighbouring rails at its start (left) and its end (right). SetParentRailSystem must
 * be called before SetupRail, because setup reads the parent's per-team unit cap.
 * SetupPathSwitches then picks default neighbours from the pairs that AddPath registered. Callers
 * move units through MoveTransformAlongRail, which projects the unit onto the rail, hands it to
 * the next rail at either end, steers toward a look-ahead point and pushes it back out of
 * collisions. The same bucketed CollisionRailSegment array serves the overlap queries and clump
 * detection, and LateUpdate recomputes each team's frontier from the units registered with
 * AddUnitToRail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntityRail : MonoBehaviour {
    /// <summary>
    /// Per-layer state for the sliding window in CircleClumpsOnRail: count is the number of circles
    /// of that layer inside the window, and startIndex is the first bucket of the clump currently
    /// open, or -1 when none is open.
    /// </summary>
    protected class ClumpDetectionLayerInfo {
        public int count;
        public int startIndex;

        /// <summary>
        /// Called for every layer at the start of each clump scan, so counts from an earlier scan
        /// never carry over.
        /// </summary>
        public void Reset() {
            count = 0;
            startIndex = -1;
        }
    }

    /// <summary>
    /// Snapshot of one unit, written by the progress pass in UpdateTeamProgress: its rail
    /// percentage, its team id and its damage type.
    /// </summary>
    public class UnitProgressInfo {
        public float percent;
        public int teamId;
        public DamageType type;
    }

    /// <summary>
    /// A projected position closer than this to the end point in the direction of travel counts as
    /// arrived, and the movement is handed to the next rail.
    /// </summary>
    private const float distanceUntilArrival = 0.2f;
    /// <summary>
    /// Length of one collision bucket. A rail of length 2.6 gets ceil(2.6 / 0.25) = 11 buckets.
    /// </summary>
    private const float collisionSegmentLength = 0.25f;
    /// <summary>
    /// Padding added to collision test distances and to overlap windows, so circles whose centres
    /// lie just outside a window are still found.
    /// </summary>
    private const float collisionCircleRadius = 0.425f;

    /// <summary>
    /// Assigned in SetupRail. It is the key a CircleCollision uses to record its percentage on this
    /// rail.
    /// </summary>
    [SerializeField]
    [NotEditable]
    private int railId = 0;

    /// <summary>
    /// A unit moves only when the angle between its current forward and the direction to its
    /// look-ahead point is below this value. Otherwise it only turns during that step.
    /// </summary>
    protected static float moveTurnAngle = 45f;

    /// <summary>
    /// Rails joined at this rail's start (point 0) and at its end (last point). Forward travel
    /// continues through rightEntities and backward travel through leftEntities.
    /// </summary>
    public EntityRail[] leftEntities;
    public EntityRail[] rightEntities;
    /// <summary>
    /// Neighbours currently selected at each end. They are set by SetupPathSwitches and
    /// switchToRail, and GetNextRail prefers them over the raw neighbour arrays.
    /// </summary>
    private EntityRail leftNextRail;
    private EntityRail rightNextRail;
    private bool activeRail = true;

    [HideInInspector]
    public VisualRailController visualController;

    [HideInInspector]
    public GameObject PathingDirectionVisual;

    /// <summary>
    /// Points in the order GetComponentsInChildren returns them. Index 0 is the rail start and the
    /// last index is the rail end.
    /// </summary>
    private RailPoint[] railPoints;
    /// <summary>
    /// The visual range spans from the first to the last point that is not flagged
    /// ignoreForMiniMap. Its start distance and its length let ConvertToVisualPercent rescale
    /// full-rail percentages.
    /// </summary>
    private int visualRailStartIndex = 0;
    private int numVisualPoints = 0;
    private float visualRailStartDist;
    private float visualRailLength;

    /// <summary>
    /// Indexed directly by player id and by team id, so ids must lie below the counts that
    /// BattleManager reported during setup.
    /// </summary>
    private PlayerRailData[] playerDatas;
    private TeamRailData[] teamDatas;
    /// <summary>
    /// Sized to two teams times maxUnitsPerTeam and refilled by the progress pass. Only the first
    /// totalUnitsOnRail entries are current.
    /// </summary>
    private UnitProgressInfo[] unitProgressArray;
    private int totalUnitsOnRail = 0;

    /// <summary>
    /// pointDistances[i] is used as the distance along the rail from point 0 to point i, so its
    /// last entry is segLength.
    /// </summary>
    protected Transform[] pointTransforms;
    protected int lastPointIndex = 0;
    protected float[] pointDistances;
    protected float segLength;

    /// <summary>
    /// Scratch state for one movement step. Each call to MoveTransformForward or
    /// MoveTransformBackwards overwrites it before reading it.
    /// </summary>
    private MoveOnRailInfo currMoveInfo = new MoveOnRailInfo();

    /// <summary>
    /// One bucket per collisionSegmentLength of rail. Each bucket holds up to 20 circles, handed
    /// over through UpdateCollisionOnRail, and is scanned by the trigger, overlap and clump
    /// queries.
    /// </summary>
    protected CollisionRailSegment[] collisionSegments;
    /// <summary>
    /// Indexed by Unity layer, which ranges from 0 to 31, hence the 32 entries created in
    /// SetupCollisionChecker.
    /// </summary>
    private ClumpDetectionLayerInfo[] clumpLayerCounts;

    /// <summary>
    /// Maps a path id to the previous rail (left) and the next rail (right) on that path. AddPath
    /// fills it, and path-specific navigation reads it.
    /// </summary>
    public Dictionary<int, Pair<EntityRail, EntityRail> > pathPairs = new Dictionary<int, Pair<EntityRail, EntityRail> >();
    
    /// <summary>
    /// Ids of the paths this rail belongs to, kept free of duplicates by AddPath.
    /// </summary>
    private List<int> assoicatedPaths = new List<int>(3);

    private EntityRailSystem parentRailSystem;

    /// <summary>
    /// Reused for every ClosestSpawnPoint call and handed to each path's query, which writes its
    /// results back into it.
    /// </summary>
    private ClosestPathSpawnParams closestPathSpawnParams = new ClosestPathSpawnParams();

    public EntityRail RightNextRail {
        get {
            return rightNextRail;
        }
    }

    public EntityRail LeftNextRail {
        get {
            return leftNextRail;
        }
    }

    public int RailId {
        get {
            return railId;
        }
    }

    public float Length {
        get {
            return segLength;
        }
    }

    /// <summary>
    /// Valid only after InitializePoints has run, because pointTransforms is null until then.
    /// </summary>
    public int PointCount {
        get {
            return pointTransforms.Length;
        }
    }

    public int VisualPointCount {
        get {
            return numVisualPoints;
        }
    }

    /// <summary>
    /// Entries at or beyond NumberOfUnitsOnRail hold values from an earlier frame.
    /// </summary>
    public UnitProgressInfo[] UnitProgress {
        get {
            return unitProgressArray;
        }
    }

    public int NumberOfUnitsOnRail {
        get {
            return totalUnitsOnRail;
        }
    }

    /// <summary>
    /// Reads the parent system, so it needs SetParentRailSystem first.
    /// </summary>
    public int MaxUnitsPerSide {
        get {
            return parentRailSystem.maxUnitsPerTeam;
        }
    }

    public bool Active {
        get {
            return activeRail;
        }

        set {
            activeRail = value;
        }
    }

    public List<int> AssoicatedPaths {
        get {
            return assoicatedPaths;
        }
    }

    public RailPoint[] points {
        get {
            return railPoints;
        }
    }

    protected void Awake() {
        visualController = GetComponent<VisualRailController>();
    }

    /// <summary>
    /// Gizmos are drawn only after InitializePoints has cached the transforms.
    /// </summary>
    protected virtual void OnDrawGizmos() {
        if (pointTransforms != null) {
            Utils.GizmosDrawWirePath(pointTransforms);
        }
    }

    public void SetParentRailSystem(EntityRailSystem system) {
        parentRailSystem = system;
    }

    public EntityRailSystem GetParentRailSystem() {
        return parentRailSystem;
    }

    /// <summary>
    /// The order matters. The player, team and progress arrays need the parent system and
    /// BattleManager. InitializePoints must come before the collision and visual setup, because
    /// both read segLength and pointDistances. The final loop gives each point its index and rail
    /// id.
    /// </summary>
    public virtual void SetupRail(int railIdentifier) {
        railId = railIdentifier;

        InitalizePlayerData();
        InitalizeTeamData();
        InitalizeUnitProgress();
        InitializePoints();
        SetupCollisionChecker();
        SetupVisualPoint();

        for (int i = 0; i < railPoints.Length; i++) {
            RailPoint point = railPoints[i];

            point.Initialize(i, railId, this);
        }
    }

    /// <summary>
    /// Picks the default neighbour at each end. The loop over pathPairs gathers the distinct left
    /// and right rails of every path; after it, only leftEntities and rightEntities decide
    /// leftNextRail and rightNextRail.
    /// </summary>
    public void SetupPathSwitches() {
        List<int> switchPoints = new List<int>(2);
        List<EntityRail> leftSwitches = new List<EntityRail>(2);

        List<int> downPoints = new List<int>(2);
        List<EntityRail> rightSwitches = new List<EntityRail>(2);

        //find switches
        foreach (var pair in pathPairs) {
            int pairId = pair.Key;
            Pair<EntityRail, EntityRail> paths = pair.Value;

            if (paths.left != null) {
                bool addedSwtich = Utils.AddUnique(leftSwitches, paths.left);
                if (addedSwtich) {
                    switchPoints.Add(pairId);
                }
            }

            if (paths.right == null) {
                continue;
            }

            bool addedTarget = Utils.AddUnique(rightSwitches, paths.right);
            if (!addedTarget) {
                continue;
            }

            downPoints.Add(pairId);
        }

        //add default path
        for (int i = 0; i < leftEntities.Length; i++) {
            // The left default is the first left neighbour whose right end is open. If none is
            // open, leftNextRail keeps its previous value.
            if (leftEntities[i].isRightOpen()) {
                leftNextRail = leftEntities[i];
                break;
            }
        }

        //add default path
        int openSwitchNum = 0;
        // The right default is the open, selectable neighbour at which the scan stops. With
        // neighbours A, B and C all open, A is chosen first and then replaced by B; because B is
        // the second open one, a direction indicator is created and the loop ends. With only A
        // open, A is chosen and no indicator is created.
        EntityRail entity = null;
        for (int i = 0; i < rightEntities.Length; i++) {
            entity = rightEntities[i];
            if (entity.isLeftOpen() && entity.Selectable()) {
                openSwitchNum += 1;
                rightNextRail = entity;
                if (openSwitchNum > 1) {
                    PathingDirectionVisual = Instantiate(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.prefabDirectionIndicator);
                    if (PathingDirectionVisual != null) {
                        PathingDirectionVisual.transform.parent = gameObject.transform;
                        // The indicator is parented to this rail and placed at the last point's
                        // local position, then turned toward the chosen rail's point 1. That rail
                        // therefore needs at least two points.
                        PathingDirectionVisual.transform.localPosition = railPoints[railPoints.Length - 1].transform.localPosition;
                        PathingDirectionVisual.transform.LookAt(rightNextRail.railPoints[1].transform);
                    }

                    break;
                }
            }
        }
    }

    private void InitalizeUnitProgress() {
        // Two slots per unit cap, one set for each team, filled by the progress helpers through
        // the running totalUnitsOnRail counter.
        unitProgressArray = new UnitProgressInfo[parentRailSystem.maxUnitsPerTeam * 2];
        for (int i = 0; i < unitProgressArray.Length; i++) {
            unitProgressArray[i] = new UnitProgressInfo();
        }
    }

    private void InitalizeTeamData() {
        // One entry per team, with the entity list pre-sized to the per-team cap. Progress starts
        // at 0 on both the full rail and the visual rail.
        int teamCount = SingletonMonobehavior<BattleManager>.Instance.GetTeamCount();
        teamDatas = new TeamRailData[teamCount];
        for (int i = 0; i < teamCount; i++) {
            teamDatas[i] = new TeamRailData() {
                entities = new List<EntityBase>(parentRailSystem.maxUnitsPerTeam),
                progressOnRail = 0f,
                progressOnVisualRail = 0f,
                teamData = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(i)
            };
        }
    }

    /// <summary>
    /// Caches each point's transform and the cumulative distances. For points at (0,0,0), (3,0,0)
    /// and (3,4,0), the distances are used as [0, 3, 7] and segLength is 7.
    /// </summary>
    public void InitializePoints() {
        //grab all transforms and get distances between them
        RailPoint[] points = GetComponentsInChildren<RailPoint>();

        railPoints = points;
        pointTransforms = new Transform[railPoints.Length];
        for (int i = 0; i < railPoints.Length; i++) {
            pointTransforms[i] = railPoints[i].GetComponent<Transform>();
        }
        // Index of the end point. Movement compares positions against it to detect arrival.
        lastPointIndex = pointTransforms.Length - 1;

        pointDistances = UtilsMath.PathDistanceArray(pointTransforms);
        segLength = pointDistances[lastPointIndex];
    }

    private void SetupCollisionChecker() {
        // A rail of length 10 gets 40 buckets. Each bucket receives a fresh 20-slot circle array,
        // and the clump table gets one entry per Unity layer.
        int layerCount = Mathf.CeilToInt(segLength / collisionSegmentLength);

        collisionSegments = new CollisionRailSegment[layerCount];
        for (int i = 0; i < layerCount; i++) {
            collisionSegments[i] = new CollisionRailSegment() {
                circleCollisions = new CircleCollision[20]
            };
        }

        clumpLayerCounts = new ClumpDetectionLayerInfo[32];
        for (int i = 0; i < clumpLayerCounts.Length; i++) {
            clumpLayerCounts[i] = new ClumpDetectionLayerInfo();
        }
    }

    private void InitalizePlayerData() {
        // One entry per player in the battle. Each spawn list starts empty, so HasSpawnPoint is
        // false until AddSpawnPoint runs.
        playerDatas = new PlayerRailData[SingletonMonobehavior<BattleManager>.Instance.GetPlayerCount()];
        for (int i = 0; i < playerDatas.Length; i++) {
            playerDatas[i] = new PlayerRailData() {
                spawnPoints = new List<RailSpawnPoint>(1)
            };
        }
    }

    /// <summary>
    /// Finds the first and last points not flagged ignoreForMiniMap. With six points where points 0
    /// and 5 are flagged, start is 1, end is 4, numVisualPoints is 4 and visualRailLength is
    /// pointDistances[4] - pointDistances[1]. If every point is flagged, both searches fall back to
    /// the whole rail.
    /// </summary>
    private void SetupVisualPoint() {
        visualRailStartIndex = 0;
        for (int i = 0; i < railPoints.Length; i++) {
            RailPoint point = railPoints[i];
            if (!point.ignoreForMiniMap) {
                visualRailStartIndex = i;
                break;
            }
        }

        int visualRailEndIndex = railPoints.Length - 1;
        for (int i = railPoints.Length - 1; i >= 0; i--) {
            RailPoint point = railPoints[i];
            if (point.ignoreForMiniMap == false) {
                visualRailEndIndex = i;
                break;
            }
        }

        numVisualPoints = (visualRailEndIndex - visualRailStartIndex) + 1;

        visualRailStartDist = pointDistances[visualRailStartIndex];
        float visualEndDist = pointDistances[visualRailEndIndex];
        visualRailLength = visualEndDist - visualRailStartDist;
    }

    /// <summary>
    /// The base rail is open at both ends and selectable. The virtual overrides are the hooks that
    /// GetNextRail, the path lookups and the switch logic consult.
    /// </summary>
    public virtual bool isLeftOpen() {
        return true;
    }

    public virtual bool isRightOpen() {
        return true;
    }

    public virtual bool Selectable() {
        return true;
    }

    /// <summary>
    /// No bounds check. visualIndex counts from the first visual point, so valid values run from 0
    /// to VisualPointCount - 1.
    /// </summary>
    public RailPoint GetVisualPoint(int visualIndex) {
        int pointId = visualRailStartIndex + visualIndex;
        return railPoints[pointId];
    }

    /// <summary>
    /// Returns null instead of throwing for an index outside the rail.
    /// </summary>
    public RailPoint GetPoint(int pointId) {
        if (pointId < 0 || pointId >= PointCount) {
            return null;
        }

        return railPoints[pointId];
    }

    /// <summary>
    /// Counts from the end, so 0 returns the last point. Out-of-range ids return null.
    /// </summary>
    public RailPoint GetPointFromEnd(int pointId) {
        if (pointId < 0 || pointId >= PointCount) {
            return null;
        }

        return railPoints[(PointCount - 1) - pointId];
    }

    /// <summary>
    /// Writes the world position of every point not flagged ignoreForMiniMap, starting at
    /// startIndex. It returns the next free index, so several rails can be chained into one array.
    /// The caller must size the array.
    /// </summary>
    public int GetMiniMapPoints(Vector3[] results, int startIndex = 0) {
        int resultIndex = startIndex;
        for (int i = 0; i < railPoints.Length; i++) {
            RailPoint point = railPoints[i];
            bool toShow = point.ignoreForMiniMap == false;
            if (toShow) {
                results[resultIndex++] = point.transform.position;
            }
        }

        return resultIndex;
    }

    /// <summary>
    /// The percentage is taken of the visual length, not of the full rail length.
    /// </summary>
    public float DistanceAtPercentage(float percentage) {
        return visualRailLength * percentage;
    }

    /// <summary>
    /// Direction id 0 means forward. At the last point, forward reuses the incoming segment
    /// direction; at point 0, backward reverses the outgoing segment. Both cases need a rail with
    /// at least two points.
    /// </summary>
    public Vector3 GetDirectionAtPoint(int poindId, int directionId) {
        Vector3 pointPosition = GetPointTransform(poindId).position;
        Vector3 dir;
        if (MoveForwards(directionId)) {
            if (poindId == pointTransforms.Length - 1) {
                Vector3 prevPoint = GetPointTransform(poindId - 1).position;
                dir = pointPosition - prevPoint;
            } else {
                Vector3 nextPoint = GetPointTransform(poindId + 1).position;
                dir = nextPoint - pointPosition;
            }
        } else {
            if (poindId == 0) {
                Vector3 nextPoint = GetPointTransform(poindId + 1).position;
                dir = pointPosition - nextPoint;
            } else {
                Vector3 prevPoint = GetPointTransform(poindId - 1).position;
                dir = prevPoint - pointPosition;
            }
        }

        return dir.normalized;
    }

    public Transform GetPointTransform(int pointId) {
        return pointTransforms[pointId];
    }

    /// <summary>
    /// Same result as GetDirectionAtPoint, selected by a bool instead of a direction id, and read
    /// straight from the cached transforms.
    /// </summary>
    public Vector3 PathDirectionAtPoint(int pointId, bool backwards = false) {
        Vector3 pointPosition = pointTransforms[pointId].position;
        Vector3 dir;
        if (backwards) {
            if (pointId == 0) {
                dir = pointPosition - pointTransforms[pointId + 1].position;
            } else {
                dir = pointTransforms[pointId - 1].position - pointPosition;
            }
        } else {
            if (pointId == pointTransforms.Length - 1) {
                dir = pointPosition - pointTransforms[pointId - 1].position;
            } else {
                dir = pointTransforms[pointId + 1].position - pointPosition;
            }
        }

        dir.Normalize();

        return dir;
    }
    
    /// <summary>
    /// Only the most recently added spawn point is checked, and it must not be null.
    /// </summary>
    protected bool HasSpawnPoint(int playerdId) {
        List<RailSpawnPoint> spawnPoints = playerDatas[playerdId].spawnPoints;
        return spawnPoints.Count > 0 && spawnPoints[spawnPoints.Count - 1] != null;
    }

    /// <summary>
    /// The caller must first confirm with HasSpawnPoint that a latest spawn point exists.
    /// </summary>
    private float GetPlayerClosestptrPercent(int playerId) {
        List<RailSpawnPoint> spawnPoints = playerDatas[playerId].spawnPoints;
        return PercentOnRail(spawnPoints[spawnPoints.Count - 1].transform.position);
    }

    public float PercentOnRail(Vector3 pos) {
        float percentage = UtilsMath.GetClosestPercentageOnPath(pointTransforms, pointDistances, pos);
        return percentage;
    }

    /// <summary>
    /// Direction 0 travels toward the last point. Any other value travels toward point 0.
    /// </summary>
    private static bool MoveForwards(int directionId) {
        return directionId == 0;
    }

    public static bool MoveForwards(RailCollisionMoveData data) {
        return MoveForwards(data.directionId);
    }

    /// <summary>
    /// No duplicate check is made. Each add should be matched by one RemoveUnitFromRail on the same
    /// team.
    /// </summary>
    public void AddUnitToRail(EntityBase unit, int teamId) {
        TeamRailData teamData = GetTeamRailData(teamId);
        teamData.entities.Add(unit);
    }

    public void RemoveUnitFromRail(EntityBase unit, int teamId) {
        TeamRailData teamData = GetTeamRailData(teamId);
        teamData.entities.RemoveUnordered(unit);
    }

    /// <summary>
    /// Dictionary.Add throws if this rail already has a pair for pathId. The path id itself is
    /// recorded at most once.
    /// </summary>
    public void AddPath(int pathId, EntityRail prevRail, EntityRail nextRail) {
        Pair<EntityRail, EntityRail> newPair = new Pair<EntityRail, EntityRail>() {
            left = prevRail,
            right = nextRail
        };

        pathPairs.Add(pathId, newPair);
        assoicatedPaths.AddUnique(pathId);
    }

    /// <summary>
    /// Rescales a full-rail percentage onto the visual range. With segLength 10, visual start 1 and
    /// visual length 7, an input of 0.5 gives 5 - 1 = 4 and 4 / 7 ≈ 0.57. Positions before or after
    /// the visual range clamp to 0 or 1.
    /// </summary>
    public float ConvertToVisualPercent(float fullPathPercent) {
        float distanceOnPath = fullPathPercent * segLength;
        float distRelativeToVisual = distanceOnPath - visualRailStartDist;
        float percentOnVisual = distRelativeToVisual / visualRailLength;

        return Mathf.Clamp01(percentOnVisual);
    }

    public float GetDistanceToRail(Vector3 point) {
        return UtilsMath.ClosestDistanceToPath(pointTransforms, point);
    }

    public Vector3 ClosestPointOnRail(Vector3 point) {
        return UtilsMath.ClosestPointOnPath(pointTransforms, point);
    }

    public void AddSpawnPoint(RailSpawnPoint point, int playerId) {
        List<RailSpawnPoint> points = GetPlayerPoints(playerId);
        points.Add(point);
    }

    public List<RailSpawnPoint> GetSpawnPointList(int playerId) {
        List<RailSpawnPoint> points = GetPlayerPoints(playerId);
        return points;
    }

    /// <summary>
    /// Returns the latest spawn point whenever one exists, without asking the parent system. The
    /// single-argument overload does ask it.
    /// </summary>
    public RailSpawnPoint GetSpawnPoint(int playerId, int numToSpawn) {
        List<RailSpawnPoint> points = GetPlayerPoints(playerId);
        if (points.Count == 0) {
            return null;
        }

        return points[points.Count - 1];
    }

    /// <summary>
    /// Returns null unless both this rail and the parent system allow spawning for the player.
    /// </summary>
    public RailSpawnPoint GetSpawnPoint(int playerId) {
        if (CanSpawnOnRail(playerId) == false) {
            return null;
        }

        List<RailSpawnPoint> points = GetPlayerPoints(playerId);
        return points[points.Count - 1];
    }

    public bool CanSpawnOnRail(int playerId) {
        // Spawning needs a latest spawn point on this rail and the parent system's permission.
        return HasSpawnPoint(playerId) && parentRailSystem.CanSpawnOnRail(playerId);
    }

    public bool CanSpawnOnRail(int playerId, int numToSpawn) {
        return HasSpawnPoint(playerId) && parentRailSystem.CanSpawnOnRail(playerId, numToSpawn);
    }

    public int TeamUnitsOnRail(int teamId) {
        TeamRailData teamData = GetTeamRailData(teamId);
        return teamData.entities.Count;
    }

    /// <summary>
    /// Counts the team's units whose type differs from type.
    /// </summary>
    public int TeamUnitsOnRailExcludingType(int teamId, EntityType type) {
        TeamRailData teamData = GetTeamRailData(teamId);

        int unitCount = 0;
        for (int i = 0; i < teamData.entities.Count; i++) {
            EntityType unitType = teamData.entities[i].type;
            if (unitType == type) {
                continue;
            }

            unitCount += 1;
        }

        return unitCount;
    }

    /// <summary>
    /// Walks backward from this rail, filling the array, and reverses that part so the rearmost
    /// rail comes first. It then walks forward again from this rail, which already sits in the last
    /// filled slot. For a chain A–B–C called on B, the backward walk gives [B, A], the reverse
    /// gives [A, B], and the forward walk rewrites B at index 1 and adds C, returning 3.
    /// </summary>
    public int GetActivePath(EntityRail[] railsOnPath) {
        int currentInsert = AddRailOnPath(railsOnPath, 0, false);
        System.Array.Reverse(railsOnPath, 0, currentInsert);
        return AddRailOnPath(railsOnPath, currentInsert - 1, true);
    }

    /// <summary>
    /// Recursion stops only at a rail that has no next rail in that direction, so the links must
    /// not form a loop. The array must hold every rail on the path.
    /// </summary>
    private int AddRailOnPath(EntityRail[] parthArray, int insert, bool moveForwards) {
        parthArray[insert] = this;
        insert += 1;

        EntityRail nextRail = GetNextRail(moveForwards);
        if (nextRail == null) {
            return insert;
        }

        return nextRail.AddRailOnPath(parthArray, insert, moveForwards);
    }

    /// <summary>
    /// Queries every associated path with the shared parameter object and keeps the spawn point
    /// with the smallest resultPathDist. pathId stays -1, and the method returns null, when no path
    /// yields a point.
    /// </summary>
    public RailSpawnPoint ClosestSpawnPoint(int playerId, int directionId, Vector3 pos, out int pathId) {
        closestPathSpawnParams.playerId = playerId;
        closestPathSpawnParams.playerDirForward = MoveForwards(directionId);
        closestPathSpawnParams.startingPos = pos;
        closestPathSpawnParams.startingRail = this;

        RailSpawnPoint point = null;
        float closestDist = float.MaxValue;

        RailManager railManager = SingletonMonobehavior<RailManager>.Instance;

        pathId = -1;
        for (int i = 0; i < assoicatedPaths.Count; i++) {
            int id = assoicatedPaths[i];
            EntityPath path = railManager.GetPathFromId(id);
            path.ClosestSpawnPoint(closestPathSpawnParams);

            if (closestPathSpawnParams.resultSpawnPoint != null 
                && closestPathSpawnParams.resultPathDist < closestDist) {
                point = closestPathSpawnParams.resultSpawnPoint;
                closestDist = closestPathSpawnParams.resultPathDist;
                pathId = path.PathId;
            }
        }

        return point;
    }

    /// <summary>
    /// Walks backward from the projection of point, toward lower point indices, until
    /// distanceBefore is used up, interpolating the final position. Example: with distanceBefore
    /// 1.5, the projection 1 unit after point i and point i-1 2 units further back, point i is
    /// added with 0.5 left, then a point a quarter of the way toward i-1 is added and the loop
    /// ends. Returns the next free index.
    /// </summary>
    public int GetRailPointsBefore(Vector3 point, float distanceBefore, Vector3[] segmentResults, int resultStart = 0) {
        int resultIndex = resultStart;
        PathPointInfo pointresult = ClosestPointInfoOnRail(point);

        Vector3 prevPoint = pointresult.closestPointOnPath;
        segmentResults[resultIndex++] = prevPoint;

        for (int i = pointresult.closestSegmentStartIndex; distanceBefore > 0 && i >= 0; i--) {
            Vector3 currPoint = pointTransforms[i].position;

            float dist = Vector3.Distance(prevPoint, currPoint);
            if (dist >= distanceBefore) {
                float partialPercent = distanceBefore / dist;
                currPoint = Vector3.Lerp(prevPoint, currPoint, partialPercent);
            }

            prevPoint = currPoint;
            segmentResults[resultIndex++] = prevPoint;

            distanceBefore -= dist;
        }

        // Any distance left at the rail start continues on the previous rail, which re-projects
        // the last position reached and appends to the same array.
        EntityRail nextRail = GetNextRail(false);
        if (distanceBefore > 0 && nextRail != null) {
            resultIndex = nextRail.GetRailPointsBefore(prevPoint, distanceBefore, segmentResults, resultIndex);
        }

        return resultIndex;
    }

    /// <summary>
    /// Mirror of GetRailPointsBefore toward higher point indices. The walk starts at the end point
    /// of the segment that contains the projection.
    /// </summary>
    public int GetRailPointsAfter(Vector3 point, float distanceAfter, Vector3[] segmentResults, int resultStart = 0) {
        int resultIndex = resultStart;
        PathPointInfo pointresult = ClosestPointInfoOnRail(point);

        Vector3 prevPoint = pointresult.closestPointOnPath;
        segmentResults[resultIndex++] = prevPoint;

        for (int i = pointresult.closestSegmentStartIndex + 1; distanceAfter > 0 && i < pointTransforms.Length; i++) {
            Vector3 currPoint = pointTransforms[i].position;

            float dist = Vector3.Distance(prevPoint, currPoint);
            if (dist >= distanceAfter) {
                float partialPercent = distanceAfter / dist;
                currPoint = Vector3.Lerp(prevPoint, currPoint, partialPercent);
            }

            prevPoint = currPoint;
            segmentResults[resultIndex++] = prevPoint;

            distanceAfter -= dist;
        }

        // Any distance left at the rail end continues on the next rail in the forward direction.
        EntityRail nextRail = GetNextRail(true);
        if (distanceAfter > 0 && nextRail != null) {
            resultIndex = nextRail.GetRailPointsAfter(prevPoint, distanceAfter, segmentResults, resultIndex);
        }

        return resultIndex;
    }

    public PathPointInfo ClosestPointInfoOnRail(Vector3 point) {
        PathPointInfo result = UtilsMath.ClosestPointOnPath(pointTransforms, pointDistances, point);
        return result;
    }

    public TeamRailData GetTeamRailData(int teamId) {
        return teamDatas[teamId];
    }

    List<RailSpawnPoint> GetPlayerPoints(int playerId) {
        return playerDatas[playerId].spawnPoints;
    }

    PlayerRailData GetPlayerData(int playerId) {
        return playerDatas[playerId];
    }

    /// <summary>
    /// data.overrideRailId, when not -1, routes the step toward the path containing that rail
    /// before the default neighbours are considered.
    /// </summary>
    public Vector3 MoveTransformAlongRail(Transform moveTrans, RailCollisionMoveData data) {
        bool moveForward = MoveForwards(data);
        EntityRail nextRail = GetNextRail(moveForward, data.overrideRailId);

        if (moveForward) {
            return MoveTransformForward(moveTrans, data, nextRail);
        } else {
            return MoveTransformBackwards(moveTrans, data, nextRail);
        }
    }

    /// <summary>
    /// data.nextPointId caches the end index of the segment found during the last step. When it is
    /// valid, only the nearby segments are searched; otherwise the whole rail is searched. Near the
    /// end point, the step is handed to the next rail with a reset index and a null next rail, so
    /// the handoff happens at most once per call. Without a next rail, the unit does not move and
    /// its forward is returned.
    /// </summary>
    private Vector3 MoveTransformForward(Transform moveTrans, RailCollisionMoveData data, EntityRail nextRail) {
        data.railId = railId;
        Vector3 entityPos = moveTrans.position;

        int pointRelativeToRail = data.nextPointId;
        int closestPointOnPath = pointRelativeToRail - 1;

        currMoveInfo.resolveCollision = true;
        currMoveInfo.distToMove = data.moveSpeed;
        // The look-ahead is at least as long as the move, so the steering target never falls
        // behind the position reached this step.
        currMoveInfo.distToLookAhead = Mathf.Max(currMoveInfo.distToMove, data.moveLookAheadDist);

        int foundPointIndex;
        if (pointRelativeToRail <= 0 || pointRelativeToRail >= pointTransforms.Length) {
            currMoveInfo.posOnPath = UtilsMath.ClosestPointOnPath(pointTransforms, entityPos, out foundPointIndex);
        } else {
            //points are technically put segments, so useful to have two points relative to rail
            int nextPointRelativeToRail = Mathf.Min(pointRelativeToRail + 1, lastPointIndex);
            // Searches the segments from one before the cached segment to one after it, clamped to
            // the last point.
            currMoveInfo.posOnPath = UtilsMath.ClosestPointOnPath(pointTransforms, closestPointOnPath, nextPointRelativeToRail, entityPos,
                out foundPointIndex);
        }

        Vector3 lastRailPointPos = pointTransforms[lastPointIndex].position;
        bool arrived = Vector3.Distance(currMoveInfo.posOnPath, lastRailPointPos) < distanceUntilArrival;
        if (arrived) {
            if (nextRail != null) {
                data.nextPointId = -1;
                return nextRail.MoveTransformForward(moveTrans, data, null);
            } else {
                return moveTrans.forward;
            }
        }

        // Refreshes the cached segment from the search result, so the next step searches near
        // here.
        pointRelativeToRail = foundPointIndex + 1;
        closestPointOnPath = pointRelativeToRail - 1;

        float segmentStartDist = pointDistances[closestPointOnPath];
        Vector3 segmentStart = pointTransforms[closestPointOnPath].position;

        //fill in data to move along rail, potentially to another rail through all its switches
        currMoveInfo.nextRail = nextRail;
        currMoveInfo.moveForward = true;
        // The distance along the rail is the cumulative distance to the segment start plus the
        // offset into the segment. Example: a segment start at 4 and a projection 0.3 into it give
        // currDist 4.3; a look-ahead of 1 gives lookDist 5.3 and lookPercent 5.3 / segLength.
        currMoveInfo.currDist = segmentStartDist + Vector3.Distance(segmentStart, currMoveInfo.posOnPath);

        currMoveInfo.lookDist = currMoveInfo.currDist + currMoveInfo.distToLookAhead;
        currMoveInfo.lookPercent = currMoveInfo.lookDist / segLength;

        currMoveInfo.lookPosOnPath = UtilsMath.GetPositionOnPath(closestPointOnPath, pointTransforms, pointDistances, currMoveInfo.lookPercent);

        //needed if we change rails to start at the correct point
        data.nextPointId = pointRelativeToRail;

        // Goes through the virtual step, so subclasses can change how the steer and the collision
        // handling are applied.
        return MoveTransformAlongRail(moveTrans, data, currMoveInfo);
    }

    /// <summary>
    /// Mirror of MoveTransformForward. The look-ahead is negative, arrival is tested against point
    /// 0, and the nearby search window reaches one segment back from the cached one.
    /// </summary>
    private Vector3 MoveTransformBackwards(Transform moveTrans, RailCollisionMoveData data, EntityRail nextRail) {
        data.railId = railId;
        Vector3 entityPos = moveTrans.position;

        int pointRelativeToRail = data.nextPointId;
        int closestPointOnPath = pointRelativeToRail - 1;

        currMoveInfo.resolveCollision = true;
        currMoveInfo.distToMove = data.moveSpeed;
        currMoveInfo.distToLookAhead = -Mathf.Max(currMoveInfo.distToMove, data.moveLookAheadDist);

        int foundPointIndex;
        if (pointRelativeToRail <= 0 || pointRelativeToRail >= pointTransforms.Length) {
            currMoveInfo.posOnPath = UtilsMath.ClosestPointOnPath(pointTransforms, entityPos, out foundPointIndex);
        } else {
            //points are technically put segments, so useful to have two points relative to rail
            int prevPointRelativeToRail = Mathf.Max(closestPointOnPath - 1, 0);
            currMoveInfo.posOnPath = UtilsMath.ClosestPointOnPath(pointTransforms, prevPointRelativeToRail, pointRelativeToRail, entityPos,
                out foundPointIndex);
        }

        Vector3 lastRailPointPos = pointTransforms[0].position;
        bool arrived = Vector3.Distance(currMoveInfo.posOnPath, lastRailPointPos) < distanceUntilArrival;
        if (arrived) {
            if (nextRail != null) {
                data.nextPointId = -1;
                return nextRail.MoveTransformBackwards(moveTrans, data, null);
            } else {
                return moveTrans.forward;
            }
        }

        // Distances are measured back from the segment's end point. Example: an end point at
        // cumulative distance 6 and a projection 0.5 before it give currDist 5.5; a look-ahead of
        // -1 gives lookDist 4.5.
        closestPointOnPath = foundPointIndex;
        int segmentEnd = closestPointOnPath + 1;

        float segmentStartDist = pointDistances[segmentEnd];
        Vector3 segmentStart = pointTransforms[segmentEnd].position;

        //fill in data to move along rail, potentially to another rail through all its switches
        currMoveInfo.nextRail = nextRail;
        currMoveInfo.moveForward = false;

        currMoveInfo.currDist = segmentStartDist - Vector3.Distance(segmentStart, currMoveInfo.posOnPath);
        currMoveInfo.lookDist = currMoveInfo.currDist + currMoveInfo.distToLookAhead;
        currMoveInfo.lookPercent = currMoveInfo.lookDist / segLength;
        currMoveInfo.lookPosOnPath = UtilsMath.GetPositionOnPath(pointTransforms, pointDistances, currMoveInfo.lookPercent);

        //needed if we change rails to start at the correct point
        data.nextPointId = segmentEnd;

        // The segment end is cached so the next backward step searches near here.
        return MoveTransformAlongRail(moveTrans, data, currMoveInfo);
    }

    /// <summary>
    /// Rotates forward toward the look-ahead point by at most moveMaxTurnDegrees. The unit advances
    /// by distToMove only when the pre-rotation forward lies within moveTurnAngle of the target.
    /// The returned direction is the rotated forward, whether or not the unit moved.
    /// </summary>
    protected virtual Vector3 MoveTransformAlongRail(Transform moveTrans, RailCollisionMoveData data, MoveOnRailInfo info) {
        Vector3 entityPos = moveTrans.position;
        Vector3 entityForward = moveTrans.forward;
        
        Vector3 diff = info.lookPosOnPath - entityPos;
        diff.Normalize();

        Vector3 forward = UtilsMath.Vector3RotateTo(entityForward, diff, data.moveMaxTurnDegrees);
        float angle = Vector3.Angle(entityForward, diff);

        if (angle < moveTurnAngle) {
            entityPos += forward * info.distToMove;
        }
        
        moveTrans.position = entityPos;

        data.closestPosOnRail = info.posOnPath;

        //set position data
        data.distanceOnRail = info.currDist + info.distToMove;
        data.percentageOnRail = data.distanceOnRail / segLength;

        if (data != null) {
            // Both movement paths set resolveCollision to true. Either way, the collision is then
            // re-bucketed at the new percentage.
            if (info.resolveCollision) {
                ResolveCollision(forward, data, info);
            }
            UpdateCollisionOnRail(data.collision, data);
        }
        
        return forward;
    }

    /// <summary>
    /// A side counts as a switch only when more than one of its neighbours is selectable.
    /// </summary>
    public bool hasSwitch(bool forward) {
        EntityRail[] entities = forward ? rightEntities : leftEntities;

        return Enumerable.Count(entities, a => a.Selectable() == true) > 1;
    }

    /// <summary>
    /// With forward set, walks left from this rail while the chain is unbranched: exactly one
    /// non-tower left neighbour, which in turn has exactly one non-tower right neighbour. It then
    /// points every left neighbour of the rail it reached at that rail. Example: X branches to P
    /// and Q, and P leads to this rail R; the walk moves to P, stops at X because X has two
    /// non-tower right neighbours, and X.rightNextRail becomes P. Always returns true.
    /// </summary>
    public bool switchToThisRail(bool forward) {
        EntityRail rail = this;

        if (forward) {
            while (CountNonTowerRails(rail.leftEntities) == 1) {
                if (rail.leftEntities == null || rail.leftEntities.Length == 0) {
                    break;
                }

                EntityRail first = GetFirstNotTower(rail.leftEntities);
                if (CountNonTowerRails(first.rightEntities) == 1) {
                    rail = first;
                } else {
                    break;
                }
            }

            if (rail.leftEntities != null) {
                for (int i = 0; i < rail.leftEntities.Length; i++) {
                    rail.leftEntities[i].switchToRail(true, rail);
                }
            }
        } else {
            while (CountNonTowerRails(rail.rightEntities) == 1) {
                if (rail.rightEntities == null || rail.rightEntities.Length == 0) {
                    break;
                }

                EntityRail first = GetFirstNotTower(rail.rightEntities);
                if (CountNonTowerRails(first.leftEntities) == 1) {
                    rail = first;
                } else {
                    break;
                }
            }

            if (rail.rightEntities != null) {
                for (int i = 0; i < rail.rightEntities.Length; i++) {
                    rail.rightEntities[i].switchToRail(false, rail);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first entry that is not an EntityTowerRail, or null for a null array or one
    /// holding only tower rails.
    /// </summary>
    private EntityRail GetFirstNotTower(EntityRail[] array) {
        if (array == null) {
            return null;
        }

        for (int i = 0; i < array.Length; i++) {
            if (array[i] is EntityTowerRail) {
                continue;
            }

            return array[i];
        }

        return null;
    }

    /// <summary>
    /// A null array counts as zero, which also ends the walk in switchToThisRail.
    /// </summary>
    private int CountNonTowerRails(EntityRail[] array) {
        if (array == null) {
            return 0;
        }

        int count = 0;
        for (int i = 0; i < array.Length; i++) {
            if (array[i] is EntityTowerRail) {
                continue;
            }

            count += 1;
        }

        return count;
    }

    /// <summary>
    /// Sets the selected neighbour on the given side. If an indicator exists, it is turned toward
    /// the new rail's point 1, but only when that rail has more than one point.
    /// </summary>
    public void switchToRail(bool forward, EntityRail activeRail) {
        if (forward) {
            rightNextRail = activeRail;
        } else {
            leftNextRail = activeRail;
        }

        if (PathingDirectionVisual != null) {
            if (activeRail.railPoints.Length > 1) {
                PathingDirectionVisual.transform.LookAt(activeRail.railPoints[1].transform);
            }
        }
    }

    /// <summary>
    /// Returns null when the target is this rail. Otherwise it checks the associated paths in order
    /// and returns the path-specific neighbour from the first path that contains the target and
    /// whose neighbour is open.
    /// </summary>
    public EntityRail searchForNextRailToRail(bool forward, int targetRailId) {
        if(targetRailId == railId) {
            return null;
        }

        for (int i = 0; i < assoicatedPaths.Count; i++) {
            int id = assoicatedPaths[i];

            EntityPath path = SingletonMonobehavior<RailManager>.Instance.GetPathFromId(id);
            bool hasTarget = path.RailInPath(targetRailId);

            if (hasTarget == false) {
                continue;
            }

            EntityRail nextRail = GetNextRail(id, forward);
            if (nextRail != null) {
                return nextRail;
            }
        }

        return null;
    }

    /// <summary>
    /// The priority order is: the path toward targetRailId, then the selected neighbour if its
    /// facing end is open, then the first open neighbour in array order. Returns null at a dead
    /// end.
    /// </summary>
    private EntityRail GetNextRail(bool forward, int targetRailId = -1) {
        if (targetRailId != -1) {
            EntityRail nextRail = searchForNextRailToRail(forward, targetRailId);
            if (nextRail != null) {
                return nextRail;
            }
        }

        if (forward) {
            if (rightNextRail != null && rightNextRail.isLeftOpen()) {
                return rightNextRail;
            }

            for (int i = 0; i < rightEntities.Length; i++) {
                EntityRail rail = rightEntities[i];
                if (rail.isLeftOpen()) {
                    return rail;
                }
            }
        } else {
            if (leftNextRail != null && leftNextRail.isRightOpen()) {
                return leftNextRail;
            }

            for (int i = 0; i < leftEntities.Length; i++) {
                EntityRail rail = leftEntities[i];
                if (rail.isRightOpen()) {
                    return rail;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses only this rail's pair for the given path. It returns null when the rail is not on that
    /// path or when the neighbour's facing end is closed.
    /// </summary>
    private EntityRail GetNextRail(int pathId, bool forward) {
        Pair<EntityRail, EntityRail> rails;
        bool gotPath = pathPairs.TryGetValue(pathId, out rails);
        if (!gotPath) {
            return null;
        }

        if (forward) {
            if (rails.right != null) {
                if (rails.right.isLeftOpen()) {
                    return rails.right;
                }
            }
        } else {
            if (rails.left != null) {
                if (rails.left.isRightOpen()) {
                    return rails.left;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Full-rail projection. distanceOnRail is the cumulative distance to the start of the nearest
    /// segment plus the offset into it, and the percentage divides that by segLength.
    /// </summary>
    public void PositionOnRail(Vector3 point, RailPositionData position) {
        int closestPointIndexOnPath;
        Vector3 posClosestPathPoint = UtilsMath.ClosestPointOnPath(pointTransforms, point, out closestPointIndexOnPath);

        float segmentStartDist = pointDistances[closestPointIndexOnPath];
        Vector3 segmentStart = pointTransforms[closestPointIndexOnPath].position;

        position.closestPosOnRail = posClosestPathPoint;
        position.distanceOnRail = segmentStartDist + Vector3.Distance(segmentStart, posClosestPathPoint);
        position.railId = railId;
        position.percentageOnRail = position.distanceOnRail / segLength;
    }

    /// <summary>
    /// Projects only onto the segments between startIndex and endIndex.
    /// </summary>
    public void PositionOnRail(int startIndex, int endIndex, Vector3 point, RailPositionData position) {
        int closestPointIndexOnPath;
        Vector3 posClosestPathPoint = UtilsMath.ClosestPointOnPath(pointTransforms, startIndex, endIndex, point, out closestPointIndexOnPath);

        int startSegmentIndex = closestPointIndexOnPath;

        //account for incoming towers
        if (startSegmentIndex < 0 || startSegmentIndex >= pointDistances.Length) {
            // An index outside the distance table falls back to point 0, so distanceOnRail is
            // measured from the rail start.
            startSegmentIndex = 0;
        }

        float segmentStartDist = pointDistances[startSegmentIndex];
        Vector3 segmentStart = pointTransforms[startSegmentIndex].position;

        position.closestPosOnRail = posClosestPathPoint;
        position.distanceOnRail = segmentStartDist + Vector3.Distance(segmentStart, posClosestPathPoint);
        position.railId = railId;
        position.percentageOnRail = position.distanceOnRail / segLength;
    }

    /// <summary>
    /// Only position.railId changes, and only when otherId names a different rail.
    /// </summary>
    public void PositionOnAnotherRail(int otherId, EntityRail otherRail, Vector3 point, RailPositionData position) {
        if (otherId == railId) {
            return;
        }

        position.railId = otherId;
    }

    /// <summary>
    /// First the nearest circle ahead on this rail, within 0.425 plus the mover's radius, is
    /// resolved. Then the edge collisions shared with the next rail are resolved, and finally the
    /// non-rail overlaps. Each push moves the unit back along dir and reduces the move amount still
    /// available for the later pushes.
    /// </summary>
    private void ResolveCollision(Vector3 dir, RailCollisionMoveData data, MoveOnRailInfo info) {
        float testDist = collisionCircleRadius + data.collision.radius;

        CircleCollision trigger = GetTrigger(data, testDist, info.moveForward);

        float moveAmount = info.distToMove;
        if (trigger) {
            //resolve this collision, and not impact the rest
            moveAmount = SetCollision(dir, data.collision, moveAmount, trigger);
        }

        if (info.nextRail) {
            moveAmount = ResolveNextRail(dir, data, moveAmount, info.nextRail);
        }

        ResolveOverlap(dir, data.collision, moveAmount, data.collisionMask);
    }

    /// <summary>
    /// A unit whose circle reaches within testDist of either end counts as being on the edge.
    /// Example: with length 10 and testDist 0.725, a unit at 9.5 is on the edge. Registration in
    /// the parent's shared edge list changes only on transitions, so circles on adjoining rails can
    /// be resolved against each other across the join.
    /// </summary>
    private float ResolveNextRail(Vector3 dir, RailCollisionMoveData data, float moveAmount, EntityRail nextRail) {
        float testDist = data.collision.radius + collisionCircleRadius;
        bool atEnd = (data.distanceOnRail + testDist) > segLength;
        bool atStart = (data.distanceOnRail - testDist) < 0;

        bool onEdgeOfRail = atStart || atEnd;

        //set is/isn't on edge of rail if it changed
        bool gotOn = onEdgeOfRail && !data.collision.onEdgeOfRail;
        if (gotOn) {
            parentRailSystem.AddEdgeCollision(data.collision);
        }
        bool gotOff = !onEdgeOfRail && data.collision.onEdgeOfRail;
        if (gotOff) {
            parentRailSystem.RemoveEdgeCollision(data.collision);
        }

        data.collision.onEdgeOfRail = onEdgeOfRail;

        List<CircleCollision> edgeRailCollisions = parentRailSystem.EdgeRailCollisions;
        for (int i = 0; i < edgeRailCollisions.Count; i++) {
            CircleCollision otherTrigger = edgeRailCollisions[i];

            bool notSelf = data.collision != otherTrigger;

            // Entries that Unity treats as null, and the mover itself, are skipped.
            if (!otherTrigger || !notSelf) {
                continue;
            }

            bool onRail = otherTrigger.OnRail(data.railId);
            // An edge circle counts if it lies on this rail or on the next rail.
            onRail |= nextRail && otherTrigger.OnRail(nextRail.RailId);
            if (!onRail) {
                continue;
            }

            // The 0.7 threshold counts only circles within a narrower cone in front of the mover
            // than the default threshold of 0.
            moveAmount = SetCollision(dir, data.collision, moveAmount, otherTrigger, 0.7f);
        }

        return moveAmount;
    }

    /// <summary>
    /// Gathers the non-rail collisions in the mask around the unit. Each one can push the unit back
    /// by up to the full moveAmount, because the amount is not reduced between them, and the input
    /// amount is returned.
    /// </summary>
    private float ResolveOverlap(Vector3 dir, CircleCollision moveCollision, float moveAmount, int collisionLayerMask) {
        CircleCollision[] results = BattleManager.GetOverlapCircleArray();
            
        int numResults = SingletonMonobehavior<RailManager>.Instance.OverlapNonRailCollisions(moveCollision.transform.position, moveCollision.radius, results, collisionLayerMask);
        for (int i = 0; i < numResults; i++) {
            CircleCollision otherUnit = results[i];
            SetCollision(dir, moveCollision, moveAmount, otherUnit, 0f);
        }
            
        return moveAmount;
    }

    /// <summary>
    /// Pushes the mover back along dir by the penetration depth, capped at moveAmount, and returns
    /// the move amount left. Example: radii 0.3 + 0.3 with centres 0.5 apart give a penetration of
    /// 0.1; with moveAmount 0.2 the unit moves back 0.1 and 0.1 is returned. With a penetration of
    /// 0.5, it moves back 0.2 and 0 is returned.
    /// </summary>
    private static float SetCollision(Vector3 dir, CircleCollision moveCollision, float moveAmount, CircleCollision otherCollision, float minDot = 0) {
        //cache transform
        Transform moveTrans = moveCollision.transform;

        //check if there is a collision. ignore results in opposite direction of movement
        bool hasCollision = moveCollision.IsColliding(otherCollision);
        // Circles that do not touch the mover leave the move amount unchanged.
        if (!hasCollision) {
            return moveAmount;
        }
        
        Vector3 unitToOtherDir = (otherCollision.transform.position - moveTrans.position).normalized;
        bool inDirection = Vector3.Dot(dir, unitToOtherDir) > minDot;
        // A circle behind the mover, or at or below minDot off its heading, is ignored.
        if (!inDirection) {
            return moveAmount;
        }

        //set move amount, minimum amount needed with min
        float collisionDist = Vector3.Distance(moveTrans.position, otherCollision.transform.position);
        float totalRadii = moveCollision.radius + otherCollision.radius;
        float distToMove = (totalRadii - collisionDist);
        distToMove = Mathf.Min(distToMove, moveAmount);

        //set the position
        Vector3 moveMagnitude = dir * distToMove;
        moveTrans.position -= moveMagnitude;

        return moveAmount - distToMove;
    }

    private CircleCollision GetTrigger(RailCollisionMoveData data, float moveAmount, bool forward) {
        // The bucket is derived from the percentage written during this step, so the search starts
        // where the unit now is.
        int segmentIndex = SegmentIndexFromPercent(data.percentageOnRail);

        return GetTrigger(segmentIndex, data, moveAmount, forward);
    }

    private CircleCollision GetTrigger(int segmentIndex, RailCollisionMoveData data, float maxDist, bool forward) {
        // The test distance is capped at the rail length and converted to buckets. For example,
        // 0.725 becomes ceil(2.9) = 3 buckets.
        float testDist = Mathf.Min(maxDist, Length);
        int testSegments = Mathf.CeilToInt(testDist / collisionSegmentLength);

        if (forward) {
            return GetTriggerForward(segmentIndex, testSegments, data);
        } else {
            return GetTriggerBackwards(segmentIndex, testSegments, data);
        }
    }

    /// <summary>
    /// Scans from the mover's bucket through the next ones, clamped to the last bucket. It keeps
    /// only circles in the mask, other than the mover, whose recorded percentage on this rail is at
    /// or ahead of the mover's. The nearest one, by centre distance minus its radius, is returned.
    /// </summary>
    private CircleCollision GetTriggerForward(int segmentIndex, int segments, RailCollisionMoveData data) {
        CircleCollision result = null;
        float distToTrigger = float.MaxValue;

        int segmentEnd = Mathf.Min(segmentIndex + segments, collisionSegments.Length - 1);
        for (int i = segmentIndex; i <= segmentEnd; i++) {
            CollisionRailSegment s = collisionSegments[i];
            for (int j = 0; j < s.numCircles; j++) {
                CircleCollision otherTrigger = s.circleCollisions[j];

                bool lemmingLayer = Utils.LayerInMask(otherTrigger.gameObject, data.collisionMask);
                bool notSameLemming = otherTrigger != data.collision;
                // Uses the percentage the other circle recorded for this rail, so a circle
                // bucketed here but now tracked on another rail is still compared by its last
                // value here.
                bool onRail = otherTrigger.GetCurrentRailPercent(railId) >= data.percentageOnRail;

                if (lemmingLayer && notSameLemming && onRail) {
                    float dist = Vector3.Distance(otherTrigger.transform.position, data.collision.transform.position);
                    dist -= otherTrigger.radius;
                    if (dist < distToTrigger) {
                        distToTrigger = dist;
                        result = otherTrigger;
                    }
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// Mirror of GetTriggerForward, scanning toward lower buckets and keeping circles at or behind
    /// the mover's percentage.
    /// </summary>
    private CircleCollision GetTriggerBackwards(int segmentIndex, int segments, RailCollisionMoveData data) {
        CircleCollision result = null;
        float distToTrigger = float.MaxValue;

        int segmentStart = Mathf.Max(segmentIndex - segments, 0);
        for (int i = segmentStart; i <= segmentIndex; i++) {
            CollisionRailSegment s = collisionSegments[i];
            for (int j = 0; j < s.numCircles; j++) {
                CircleCollision otherTrigger = s.circleCollisions[j];

                bool lemmingLayer = Utils.LayerInMask(otherTrigger.gameObject, data.collisionMask);
                bool notSameLemming = otherTrigger != data.collision;
                bool onRail = otherTrigger.GetCurrentRailPercent(railId) <= data.percentageOnRail;

                if (lemmingLayer && notSameLemming && onRail) {
                    float dist = Vector3.Distance(otherTrigger.transform.position, data.collision.transform.position);
                    dist -= otherTrigger.radius;
                    if (dist < distToTrigger) {
                        distToTrigger = dist;
                        result = otherTrigger;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Appends, starting at overlapResults.startIndex, each circle in the mask whose extent along
    /// the rail, its distance plus or minus its radius, overlaps the open range from startDist to
    /// endDist. Returns the index after the last write, which equals the count when startIndex is
    /// 0.
    /// </summary>
    private int GetTriggersOnRail(int startSegmentIndex, int endSegmentIndex, float startDist, float endDist, OverlapResults overlapResults) {
        int numResults = overlapResults.startIndex;

        int segStart = Mathf.Max(startSegmentIndex, 0);
        int segEnd = Mathf.Min(endSegmentIndex, collisionSegments.Length - 1);

        for (int i = segStart; i <= segEnd; i++) {
            CollisionRailSegment e = collisionSegments[i];
            for (int j = 0; j < e.numCircles; j++) {
                CircleCollision c = e.circleCollisions[j];

                float distOnRail = Length * c.GetCurrentRailPercent(RailId);
                bool inMask = Utils.LayerInMask(c.gameObject, overlapResults.layerMask);
                bool beforeEnd = (distOnRail + c.radius) > startDist;
                bool afterStart = (distOnRail - c.radius) < endDist;
                bool inRange = beforeEnd && afterStart;
                if (inMask && inRange) {
                    overlapResults.results[numResults++] = c;
                    // Stops as soon as the results array is full, so any matches beyond it are
                    // dropped.
                    if (numResults == overlapResults.results.Length) {
                        return numResults;
                    }
                }
            }
        }

        return numResults;
    }

    /// <summary>
    /// Uses the percentage already present in data. The overload below re-projects the collision's
    /// position instead.
    /// </summary>
    public void UpdateCollisionOnRail(CircleCollision collision, RailPositionData data) {
        CollisionRailSegment segment = GetRailSegmentFromPercent(data.percentageOnRail);
        collision.UpdateRailSegment(railId, segment, data.percentageOnRail);
    }

    public void UpdateCollisionOnRail(CircleCollision collision) {
        float percentOnRail = UtilsMath.GetClosestPercentageOnPath(pointTransforms, pointDistances, collision.transform.position);

        CollisionRailSegment segment = GetRailSegmentFromPercent(percentOnRail);
        collision.UpdateRailSegment(railId, segment, percentOnRail);
    }

    /// <summary>
    /// The parent is tested with Unity's object truthiness before the removal.
    /// </summary>
    public void RemoveCollisionFromEdge(CircleCollision collision) {
        if (parentRailSystem) {
            parentRailSystem.RemoveEdgeCollision(collision);
        }
    }

    /// <summary>
    /// Example: length 10 and percent 0.5 give 5 / 0.25 = 20, floor 20 minus 1 gives 19, clamped to
    /// the 0–39 range. Percent 0 gives -1, which clamps to 0.
    /// </summary>
    int SegmentIndexFromPercent(float a) {
        float distOnRail = a * segLength;
        float segment = distOnRail / collisionSegmentLength;
        int index = Mathf.FloorToInt(segment) - 1;
        return Mathf.Clamp(index, 0, collisionSegments.Length - 1);
    }

    /// <summary>
    /// Must use the same mapping as SegmentIndexFromPercent, so that circles are stored in the same
    /// buckets the queries later scan.
    /// </summary>
    CollisionRailSegment GetRailSegmentFromPercent(float a) {
        float distOnRail = a * segLength;
        float segment = distOnRail / collisionSegmentLength;
        int index = Mathf.FloorToInt(segment) - 1;
        index = Mathf.Clamp(index, 0, collisionSegments.Length - 1);
        return collisionSegments[index];
    }

    protected int GetRailSegmentIndexFromPercent(float percentage) {
        int index = SegmentIndexFromPercent(percentage);
        index = Mathf.Clamp(index, 0, collisionSegments.Length - 1);
        return index;
    }

    /// <summary>
    /// Example: percent 0.5 on length 10 is bucket 19. A forwardDistance of 1 pads to 1.425, which
    /// is 6 buckets, and a backwardDistance of 0.5 pads to 0.925, which is 4 buckets. That scans
    /// buckets 15 to 25 for circles overlapping the distances 4.5 to 6. The path's neighbours are
    /// used when the window runs past either end.
    /// </summary>
    public int OverlapPath(int pathId, OverlapRailParams overlapParams) {
        int percentSegmentStart = SegmentIndexFromPercent(overlapParams.percentageOnRail);

        float forwardDist = overlapParams.forwardDistance + collisionCircleRadius;
        float backwardDist = overlapParams.backwardDistance + collisionCircleRadius;

        int forwardSegments = Mathf.CeilToInt(forwardDist / collisionSegmentLength);
        int backwardSegments = Mathf.CeilToInt(backwardDist / collisionSegmentLength);

        int segStart = Mathf.Max(percentSegmentStart - backwardSegments, 0);
        int segEnd = Mathf.Min(percentSegmentStart + forwardSegments, collisionSegments.Length - 1);

        float startDist = Length * overlapParams.percentageOnRail;
        float minDist = startDist - overlapParams.backwardDistance;
        float maxDist = startDist + overlapParams.forwardDistance;

        int overlapCount = GetTriggersOnRail(segStart, segEnd, minDist, maxDist, overlapParams);

        // This is the number of buckets cut off by the upper clamp. Example: 34 + 6 = 40 with 40
        // buckets gives segEnd 39 and a remainder of 1.
        int forwardSegmentRemainder = (percentSegmentStart + forwardSegments) - segEnd;
        if (forwardSegmentRemainder > 0) {
            EntityRail nextRail = GetNextRail(pathId, true);
            if (nextRail) {
                int prevStartIndex = overlapParams.startIndex;

                // startIndex is moved temporarily so the next rail appends after the results found
                // here. It is restored afterwards for the caller.
                overlapParams.startIndex = overlapCount;
                // The distance left past this rail's end becomes the upper bound measured from the
                // next rail's start.
                float testMaxDist = (maxDist - Length);
                overlapCount = nextRail.GetTriggersOnRail(0, forwardSegmentRemainder, 0, testMaxDist, overlapParams);

                overlapParams.startIndex = prevStartIndex;
            }
        }

        int backwardSegmentRemainder = segStart - (percentSegmentStart - backwardSegments);
        if (backwardSegmentRemainder > 0) {
            EntityRail nextRail = GetNextRail(pathId, false);
            if (nextRail) {
                int prevStartIndex = overlapParams.startIndex;

                overlapParams.startIndex = overlapCount;
                // minDist is negative here. With minDist -0.3 and a previous rail of length 8, the
                // lower bound on that rail is 7.7, and only its last remainder buckets are
                // scanned.
                float prevMinDist = nextRail.Length + minDist;
                segStart = nextRail.collisionSegments.Length - backwardSegmentRemainder;
                segEnd = nextRail.collisionSegments.Length - 1;
                overlapCount = nextRail.GetTriggersOnRail(segStart, segEnd, prevMinDist, nextRail.Length, overlapParams);

                overlapParams.startIndex = prevStartIndex;
            }
        }

        return overlapCount;
    }

    /// <summary>
    /// Same window logic as OverlapPath, but the neighbours come from GetNextRail, so the selected
    /// switches decide where the search continues.
    /// </summary>
    public int OverlapActivePath(OverlapRailParams overlapParams) {

        int percentSegmentStart = SegmentIndexFromPercent(overlapParams.percentageOnRail);

        float forwardDist = overlapParams.forwardDistance + collisionCircleRadius;
        float backwardDist = overlapParams.backwardDistance + collisionCircleRadius;

        int forwardSegments = Mathf.CeilToInt(forwardDist / collisionSegmentLength);
        int backwardSegments = Mathf.CeilToInt(backwardDist / collisionSegmentLength);

        int segStart = Mathf.Max(percentSegmentStart - backwardSegments, 0);
        int segEnd = Mathf.Min(percentSegmentStart + forwardSegments, collisionSegments.Length - 1);

        float startDist = Length * overlapParams.percentageOnRail;
        float minDist = startDist - overlapParams.backwardDistance;
        float maxDist = startDist + overlapParams.forwardDistance;

        int overlapCount = GetTriggersOnRail(segStart, segEnd, minDist, maxDist, overlapParams);

        int forwardSegmentRemainder = (percentSegmentStart + forwardSegments) - segEnd;
        if (forwardSegmentRemainder > 0) {
            EntityRail nextRail = GetNextRail(true);
            if (nextRail) {
                int prevStartIndex = overlapParams.startIndex;

                overlapParams.startIndex = overlapCount;
                float testMaxDist = (maxDist - Length);
                overlapCount = nextRail.GetTriggersOnRail(0, forwardSegmentRemainder, 0, testMaxDist, overlapParams);

                overlapParams.startIndex = prevStartIndex;
            }
        }

        int backwardSegmentRemainder = segStart - (percentSegmentStart - backwardSegments);
        if (backwardSegmentRemainder > 0) {
            EntityRail nextRail = GetNextRail(false);
            if (nextRail) {
                int prevStartIndex = overlapParams.startIndex;

                overlapParams.startIndex = overlapCount;
                float prevMinDist = nextRail.Length + minDist;
                segStart = nextRail.collisionSegments.Length - backwardSegmentRemainder;
                segEnd = nextRail.collisionSegments.Length - 1;
                overlapCount = nextRail.GetTriggersOnRail(segStart, segEnd, prevMinDist, nextRail.Length, overlapParams);

                overlapParams.startIndex = prevStartIndex;
            }
        }

        return overlapCount;
    }

    /// <summary>
    /// Setting the trailing distance to -0.425 leaves the padded backward window empty and raises
    /// the lower bound to 0.425 past the unit, so only circles ahead are counted. For backward
    /// travel, the forward distance becomes the trailing one.
    /// </summary>
    public int OverlapActivePathInFront(int directionId, OverlapRailParams overlapParams) {
        bool moveForward = MoveForwards(directionId);

        int numOverlaps;
        float prevBackDist = overlapParams.backwardDistance;

        if (moveForward) {
            overlapParams.backwardDistance = -collisionCircleRadius;
            numOverlaps = OverlapActivePath(overlapParams);

            //restore
            overlapParams.backwardDistance = prevBackDist;
        } else {
            // The caller's forward distance is parked in backwardDistance during the query and
            // moved back afterwards.
            overlapParams.backwardDistance = overlapParams.forwardDistance;
            overlapParams.forwardDistance = -collisionCircleRadius;

            numOverlaps = OverlapActivePath(overlapParams);

            //restore
            overlapParams.forwardDistance = overlapParams.backwardDistance;
            overlapParams.backwardDistance = prevBackDist;
        }

        return numOverlaps;
    }

    /// <summary>
    /// The window logic of OverlapPath without crossing onto other rails, so results stay within
    /// this rail's buckets.
    /// </summary>
    public int OverlapRail(OverlapRailParams overlapParams) {
        int percentSegmentStart = SegmentIndexFromPercent(overlapParams.percentageOnRail);

        float forwardDist = overlapParams.forwardDistance + collisionCircleRadius;
        float backwardDist = overlapParams.backwardDistance + collisionCircleRadius;

        int forwardSegments = Mathf.CeilToInt(forwardDist / collisionSegmentLength);
        int backwardSegments = Mathf.CeilToInt(backwardDist / collisionSegmentLength);

        int segStart = Mathf.Max(percentSegmentStart - backwardSegments, 0);
        int segEnd = Mathf.Min(percentSegmentStart + forwardSegments, collisionSegments.Length - 1);

        float startDist = Length * overlapParams.percentageOnRail;
        float minDist = startDist - overlapParams.backwardDistance;
        float maxDist = startDist + overlapParams.forwardDistance;

        return GetTriggersOnRail(segStart, segEnd, minDist, maxDist, overlapParams);
    }

    /// <summary>
    /// Same front-only trick as OverlapActivePathInFront, applied to the single-rail query.
    /// </summary>
    public int OverlapRailInFront(OverlapRailDirectionParams overlapDirectionParams) {
        bool moveForward = MoveForwards(overlapDirectionParams.directionId);

        int numOverlaps;
        float prevBackDist = overlapDirectionParams.backwardDistance;

        if (moveForward) {
            overlapDirectionParams.backwardDistance = -collisionCircleRadius;
            numOverlaps = OverlapRail(overlapDirectionParams);

            //restore
            overlapDirectionParams.backwardDistance = prevBackDist;
        } else {
            overlapDirectionParams.backwardDistance = overlapDirectionParams.forwardDistance;
            overlapDirectionParams.forwardDistance = -collisionCircleRadius;

            numOverlaps = OverlapRail(overlapDirectionParams);

            //restore
            overlapDirectionParams.forwardDistance = overlapDirectionParams.backwardDistance;
            overlapDirectionParams.backwardDistance = prevBackDist;
        }

        return numOverlaps;
    }

    /// <summary>
    /// Slides a window of 2·ceil(halfWidth / 0.25) buckets along the rail, capped at the bucket
    /// count, and keeps per-layer circle counts. Example: halfWidth 0.6 gives 6 buckets; buckets 0
    /// to 5 prime the window, then each step adds bucket i and checks the layers before removing
    /// bucket i - 6.
    /// </summary>
    public int CircleClumpsOnRail(int clumpCircleCount, float clumpHalfWidth, CircleClump[] results, int layerMask = int.MaxValue) {
        int clumpSegmentCount = Mathf.CeilToInt(clumpHalfWidth / collisionSegmentLength) * 2;

        clumpSegmentCount = Mathf.Min(clumpSegmentCount, collisionSegments.Length);

        ResetCircleLayerCounts();

        int numResults = 0;

        for (int i = 0; i < clumpSegmentCount; i++) {
            CircleCollisionsInSegment(i, 1, layerMask);
        }

        for (int i = clumpSegmentCount; i < collisionSegments.Length; i++) {
            CircleCollisionsInSegment(i, 1, layerMask);

            for (int j = 0; j < clumpLayerCounts.Length; j++) {
                ClumpDetectionLayerInfo layerInfo = clumpLayerCounts[j];

                // A clump opens when a layer reaches the threshold, starting at the oldest bucket
                // in the window.
                if (layerInfo.startIndex == -1) {
                    if (layerInfo.count >= clumpCircleCount) {
                        layerInfo.startIndex = i - clumpSegmentCount;
                    }

                    continue;
                }

                // The clump stays open while the count holds.
                if (layerInfo.count >= clumpCircleCount) {
                    continue;
                }

                // When the count drops, the clump is emitted as ending at the previous bucket, and
                // the layer is free to open a new one.
                numResults = CreateResult(results, numResults, layerInfo.startIndex, i - 1, j);

                if (numResults == results.Length) {
                    return numResults;
                }

                layerInfo.startIndex = -1;
            }

            // Removing the oldest bucket keeps the window at its fixed width for the next step.
            CircleCollisionsInSegment(i - clumpSegmentCount, -1, layerMask);
        }

        // Clumps still open after the last bucket are closed at the final bucket, but only when
        // their count is strictly above clumpCircleCount.
        for (int i = 0; i < clumpLayerCounts.Length; i++) {
            ClumpDetectionLayerInfo layerInfo = clumpLayerCounts[i];
            bool hasClump = layerInfo.startIndex != -1;
            if (!hasClump) {
                continue;
            }

            bool isClump = layerInfo.count > clumpCircleCount;
            if (!isClump) {
                continue;
            }

            numResults = CreateResult(results, numResults, layerInfo.startIndex, collisionSegments.Length - 1, i);
            if (numResults == results.Length) {
                return numResults;
            }

            layerInfo.startIndex = -1;
        }

        return numResults;
    }

    void ResetCircleLayerCounts() {
        for (int i = 0; i < clumpLayerCounts.Length; i++) {
            ClumpDetectionLayerInfo l = clumpLayerCounts[i];
            l.Reset();
        }
    }

    /// <summary>
    /// Adds countChange, +1 or -1, to the layer entry of each circle in the mask, so the same
    /// routine both adds a bucket to the window and removes it.
    /// </summary>
    void CircleCollisionsInSegment(int segmentId, int countChange, int layerMask) {
        CollisionRailSegment currSegment = collisionSegments[segmentId];
        for (int j = 0; j < currSegment.numCircles; j++) {
            CircleCollision circle = currSegment.circleCollisions[j];

            bool lemmingsLayer = Utils.LayerInMask(circle.gameObject, layerMask);
            if (!lemmingsLayer) {
                continue;
            }

            clumpLayerCounts[circle.gameObject.layer].count += countChange;
        }
    }

    /// <summary>
    /// This reduces to segmentId × 0.25 / segLength. For example, segment 8 on a rail of length 10
    /// starts at 0.2.
    /// </summary>
    float SegmentPercentageStart(int segmentId) {
        float segmentPercentSize = collisionSegmentLength * collisionSegments.Length / segLength;
        float result = segmentId / (float)collisionSegments.Length;
        return result * segmentPercentSize;
    }

    int CreateResult(CircleClump[] resultArray, int resultArrayIndex, int segmentStart, int segmentEnd, int layer) {

        //get bounds
        CircleClump result = new CircleClump();
        // Averages the positions of the layer's circles across the buckets. The centre percentage
        // is each bucket's start percentage weighted by how many of the layer's circles it holds,
        // and the width is the bucket span times 0.25.
        int totalCircleCount = 0;

        for (int i = segmentStart; i <= segmentEnd; i++) {
            CollisionRailSegment currSegment = collisionSegments[i];

            int circlesInSegment = 0;
            for (int j = 0; j < currSegment.numCircles; j++) {
                CircleCollision circle = currSegment.circleCollisions[j];

                if (circle.gameObject.layer != layer) {
                    continue;
                }

                result.centroidOfCircles += circle.transform.position;

                circlesInSegment += 1;
            }

            totalCircleCount += circlesInSegment;
            result.centerPercentage += SegmentPercentageStart(i) * circlesInSegment;
        }

        result.circleCount = totalCircleCount;
        result.centroidOfCircles /= totalCircleCount;
        result.centerPercentage /= totalCircleCount;
        result.clumpWidth = (segmentEnd - segmentStart) * collisionSegmentLength;
        result.layerOfClump = layer;

        resultArray[resultArrayIndex++] = result;
        return resultArrayIndex;
    }

    /// <summary>
    /// Progress is recomputed only while a battle is running.
    /// </summary>
    public void LateUpdate() {
        if (BattleManager.battleGoing) {
            UpdateTeamProgress();
        }
    }

    /// <summary>
    /// Assumes team 0 and team 1 advance from opposite ends. If one team's new frontier passes the
    /// other's old one, it wins, and the other is set to the complement. Otherwise each keeps the
    /// larger of its old and new values. Example: old values 0.3 and 0.5 with new1 = 0.6 give 0.6
    /// &gt; 0.5, so team 0 gets 0.6 and team 1 gets 0.4.
    /// </summary>
    public virtual void UpdateTeamProgress() {
        // Reset first because both helper calls below refill unitProgressArray through this
        // counter.
        totalUnitsOnRail = 0;

        TeamRailData teamData1 = GetTeamRailData(0);
        TeamRailData teamData2 = GetTeamRailData(1);

        float oldProgress1 = teamData1.progressOnRail;
        float oldProgress2 = teamData2.progressOnRail;

        float newProgress1 = UpdateUnitProgressInfo(teamData1);
        float newProgress2 = UpdateUnitProgressInfo(teamData2);

        float actualProgress1;
        float actualProgress2;

        if (newProgress1 > 1.0f - oldProgress2) {
            actualProgress1 = newProgress1;
            actualProgress2 = 1.0f - newProgress1;
        } else if (newProgress2 > 1.0f - oldProgress1) {
            actualProgress2 = newProgress2;
            actualProgress1 = 1.0f - newProgress2;
        } else {
            actualProgress1 = Mathf.Max(newProgress1, oldProgress1);
            actualProgress2 = Mathf.Max(newProgress2, oldProgress2);
        }

        teamData1.progressOnRail = Mathf.Clamp01(actualProgress1);
        teamData2.progressOnRail = Mathf.Clamp01(actualProgress2);

        // The visual values come from the progress before this update. Team 1's value is mirrored
        // through 1 - x, so it is measured from the far end like its rail progress.
        teamData1.progressOnVisualRail = ConvertToVisualPercent(oldProgress1);
        teamData2.progressOnVisualRail = 1.0f - ConvertToVisualPercent(1 - oldProgress2);
    }

    private float UpdateUnitProgressInfo(TeamRailData teamData) {
        // A team flagged pathBackwards is measured from the rail end, by its unit with the lowest
        // percentage.
        if (teamData.teamData.pathBackwards) {
            return GetFarthestUnitProgress(teamData.entities);
        } else {
            return GetClosestUnitProgress(teamData.entities);
        }
    }

    /// <summary>
    /// Team 1 is always measured from the rail end, and every other team from the start. It returns
    /// a distance in world units and sets unit to the frontmost unit found.
    /// </summary>
    public float FindFarthestUnitOnPath(int teamId, ref EntityBase unit) {
        if (teamId == 1) {
            return GetFarthestUnitProgress(teamDatas[1].entities, ref unit);
        } else {
            return GetClosestUnitProgress(teamDatas[0].entities, ref unit);
        }
    }

    /// <summary>
    /// Returns the highest percentageOnRail among the units, or 0 for an empty list, and records
    /// every unit in unitProgressArray.
    /// </summary>
    private float GetClosestUnitProgress(List<EntityBase> entities) {
        float result = 0;

        for (int i = 0; i < entities.Count; i++) {
            EntityBase unit = entities[i];
            float percentage = unit.railPosition.percentageOnRail;

            UnitProgressInfo progressInfo = unitProgressArray[totalUnitsOnRail++];
            progressInfo.percent = percentage;
            progressInfo.type = unit.damageType;
            progressInfo.teamId = unit.teamData.teamId;

            if (percentage > result) {
                result = percentage;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the highest percentage times segLength and sets unit to that unit. When no unit is
    /// above 0, it returns segLength and leaves unit untouched.
    /// </summary>
    private float GetClosestUnitProgress(List<EntityBase> entities, ref EntityBase unit) {
        float result = 0;

        for (int i = 0; i < entities.Count; i++) {
            EntityBase currentUnit = entities[i];
            float percentage = currentUnit.railPosition.percentageOnRail;

            if (percentage > result) {
                result = percentage;
                unit = currentUnit;
            }
        }

        if (result == 0f) {
            return segLength;
        }

        return result * segLength;
    }

    /// <summary>
    /// Returns 1 minus the lowest percentage, so the value is measured from the rail end. An empty
    /// list leaves the result at 1 and returns 0; a unit exactly at 0 returns 1.
    /// </summary>
    private float GetFarthestUnitProgress(List<EntityBase> entities) {
        float result = 1.0f;

        for (int i = 0; i < entities.Count; i++) {
            EntityBase unit = entities[i];
            float percentage = unit.railPosition.percentageOnRail;

            UnitProgressInfo progressInfo = unitProgressArray[totalUnitsOnRail++];
            progressInfo.percent = percentage;
            progressInfo.type = unit.damageType;
            progressInfo.teamId = unit.teamData.teamId;

            if (percentage < result) {
                result = percentage;
            }
        }

        if (result == 0f) {
            return 1.0f;
        }

        return 1.0f - result;
    }

    /// <summary>
    /// Returns the distance from the rail end to the rearmost unit. When no unit is below 1, it
    /// returns segLength and leaves unit untouched.
    /// </summary>
    private float GetFarthestUnitProgress(List<EntityBase> entities, ref EntityBase unit) {
        float result = 1.0f;

        for (int i = 0; i < entities.Count; i++) {
            EntityBase currentUnit = entities[i];
            float percentage = currentUnit.railPosition.percentageOnRail;

            if (percentage < result) {
                result = percentage;
                unit = currentUnit;
            }
        }

        if (result == 1.0f) {
            return segLength;
        }

        return (1.0f - result) * segLength;
    }

    /// <summary>
    /// Uses each player's latest spawn point instead of the units. A backward team takes the lowest
    /// percentage and returns 1 minus it; for spawns at 0.8 and 0.6 that is 0.4. A forward team
    /// takes the highest. Players without a spawn point are skipped.
    /// </summary>
    private float GetTeamsProgressOnRail(TeamRailData teamData) {
        float closestPercent = 0;

        List<int> playerIds = teamData.teamData.playerIds;
        if (teamData.teamData.pathBackwards) {
            closestPercent = 1f;
            for (int i = 0; i < playerIds.Count; i++) {
                int playerId = playerIds[i];
                if (!HasSpawnPoint(playerId)) {
                    continue;
                }

                float possibleClosestPercent = GetPlayerClosestptrPercent(playerId);
                if (possibleClosestPercent < closestPercent) {
                    closestPercent = possibleClosestPercent;
                }
            }
            closestPercent = 1.0f - closestPercent;
        } else {
            for (int i = 0; i < playerIds.Count; i++) {
                int playerId = playerIds[i];
                if (!HasSpawnPoint(playerId)) {
                    continue;
                }

                float possibleClosestPercent = GetPlayerClosestptrPercent(playerId);
                if (possibleClosestPercent > closestPercent) {
                    closestPercent = possibleClosestPercent;
                }
            }
        }

        return closestPercent;
    }

    /// <summary>
    /// Reads the child points directly, so it works without running InitializePoints first.
    /// </summary>
    public Transform[] EditorGetRailPoints() {
        RailPoint[] points = GetComponentsInChildren<RailPoint>();
        return Utils.GetTransforms(points);
    }

    /// <summary>
    /// Values for one movement step. currDist and lookDist are cumulative distances on the current
    /// rail, and lookDist can run past either end when the look-ahead is long.
    /// </summary>
    protected class MoveOnRailInfo {
        public EntityRail nextRail;

        public bool moveForward;
        public float distToMove;
        public float distToLookAhead;
        public float currDist;
        public float lookDist;
        public float lookPercent;
        public Vector3 posOnPath;
        public Vector3 lookPosOnPath;
        public bool resolveCollision = false;
    }
}
