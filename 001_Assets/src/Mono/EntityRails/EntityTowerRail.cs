using UnityEngine;

/// <summary>
/// This is a special type entity rail that tower gems run on.
/// Tower gems should be considered as a whole unit.
/// So, this type of rail has some stop points where tower gems stop at.
/// Tower gems will try to stay in this stop point area.
/// </summary>
public class EntityTowerRail : EntityRail
{
    /// <summary>
    /// Each stop point spans its percent plus or minus this, e.g. 0.35 covers 0.345 to 0.355 of the
    /// path.
    /// </summary>
    private const float StopPointPercentWidth = 0.005f;

    /// <summary>
    /// The restrict methods treat index order as path order, so keep these values ascending.
    /// </summary>
    [Range(0,1)]
    public float[] stopPointPercents = new float[3]
    {
        .35f, .5f, .65f
    };

    /// <summary>
    /// How many units can stay in the middle area
    /// </summary>
    public int sideLimit = 3;

    private StopPoint[] stopPoints;

    /// <summary>
    /// If this foundation HAS a valid tower on it, then the rail is
    /// active and we need to toggle our path access.
    /// </summary>
    private TowerFoundation towerFoundation;
    private bool pathActive;

    private bool leftPathOpen;

    /// <summary>
    /// The path counts as active only after EnableTowerRail and while the foundation holds a tower.
    /// </summary>
    private bool towerSetAndActive
    {
        get
        {
            if(towerFoundation != null)
            {
                // we have a foundation?
                // only consider it valid if we have a tower that is active on the foundation
                return pathActive && towerFoundation.HasTower();
            }

            // no, tower is not set or we arent set as active
            return false;
        }
    }



    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        Transform[] pathPoints = EditorGetRailPoints();
        float[] pathDistances = UtilsMath.PathDistanceArray(pathPoints);
        for (int s = 0; s < stopPointPercents.Length; s++)
        {
            float percent = stopPointPercents[s];
            PathPointInfo info = UtilsMath.PathInfoAtPercent(pathPoints, pathDistances, percent);

            Gizmos.color = Color.blue;
            // The spheres are drawn 0.03 above the path.
            Vector3 pos = new Vector3(info.closestPointOnPath.x, info.closestPointOnPath.y + 0.03f, info.closestPointOnPath.z);
            Gizmos.DrawSphere(pos, .05f);
        }
    }


    public void SetTowerFoundation(TowerFoundation foundation)
    {
        towerFoundation = foundation;
    }

    public override void SetupRail(int railIdentifier)
    {
        base.SetupRail(railIdentifier);
        buildStopPoints();
    }

    private void buildStopPoints()
    {
        // Built only from stopPointPercents at setup, so later edits to the array apply after
        // SetupRail runs again.
        stopPoints = new StopPoint[stopPointPercents.Length];

        for(int p = 0; p < stopPointPercents.Length; p++)
        {
            float percent = stopPointPercents[p];
            float startPercent = percent - StopPointPercentWidth;
            float endPercent = percent + StopPointPercentWidth;

            stopPoints[p] = new StopPoint()
            {
                startPercent = startPercent,
                endPercent = endPercent
            };
        }

    }


    public void EnableTowerRail()
    {
        leftPathOpen =
        pathActive = true;

        // The flags are set first so the gate is open before entities are sent here.
        toggleTowersWherePossible(true);
    }

    public void DisableTowerRail()
    {
        pathActive = false;

        leftPathOpen = false;

        toggleTowersWherePossible(false);

        // This clears the aggro flag on every circle on this rail, not only those at stop points.
        UnAggroTowersOnPoints();
    }

    /// <summary>
    /// Only gems can use this rail, so we need to toggle the agro on the entity to get them to the right place
    /// </summary>
    /// <param name="enabled"></param>
    private void toggleTowersWherePossible(bool enabled)
    {
        EntityRail[] rails = leftEntities;

        foreach (EntityRail rail in rails)
        {
            // look at all entities, get the gems, and then force them to go towards the
            // tower if they can reach it

            TeamRailData data = rail.GetTeamRailData(0);

            for (int i = 0; i < data.entities.Count; i++)
            {
                EntityBase entity = data.entities[i];

                if (!entity.attacksTowers)
                {
                    // not a tower based entity
                    continue;
                }

                EntityMovement movement = entity.GetComponent<EntityMovement>();
                if (movement != null)
                {
                    if (enabled)
                    {
                        // This is the most important rail, path us to it
                        entity.showNotification();
                        movement.gotoRail(RailId);

                    }
                    else if(movement.getPathToRailId() == RailId)
                    {
                        // Ok, we are switching off this rail, break our current path
                        movement.gotoRail(-1);
                        entity.hideNotification();
                    }
                }
            }
        }
    }

    public override bool isLeftOpen()
    {
        return leftPathOpen;
    }

    public override bool isRightOpen()
    {
        // Entry from the right is always closed.
        return false;
    }

    public override bool Selectable()
    {
        return false;
    }

    public override void UpdateTeamProgress()
    {
        base.UpdateTeamProgress();
        // The gate is recomputed after the base progress update.
        CheckLimits();
    }

    protected override Vector3 MoveTransformAlongRail(Transform moveTrans, RailCollisionMoveData data, MoveOnRailInfo info)
    {
        // do we have a tower? If we do, then we need to check that the unit is
        // moving in between two bounds
        if (towerSetAndActive)
        {
            float distanceMoving = info.distToMove;

            if(distanceMoving != 0)
            {
                bool moveMovingForward = info.moveForward;

                bool lostLimit = false;

                if (moveMovingForward)
                {
                    lostLimit = RestrictToStopPointForward(moveTrans, info);
                }
                else
                {
                    lostLimit = RestrictToStopPointBackward(moveTrans, info);
                }

                if (lostLimit)
                {
                    // no movement, we reached our limits early
                    info.distToMove = 0;
                }

                // While a tower is active, collision resolution is turned off for every non-zero
                // move on this rail.
                info.resolveCollision = false;
            }
        }

        return base.MoveTransformAlongRail(moveTrans, data, info);
    }

    protected bool RestrictToStopPointForward(Transform moveTrans, MoveOnRailInfo info)
    {
        // Must run before reading trans, which is only refreshed here.
        VerifyTransformsInStopPoints();

        float oldPercent = UtilsMath.GetClosestPercentageOnPath(pointTransforms, pointDistances, info.posOnPath);


        StopPoint closestInside = null;

        int numSidePoints = Mathf.Min(sideLimit, stopPoints.Length);

        // The loop never breaks, so the last free or self-held point among the first
        // min(sideLimit, stopPoints.Length) wins. That is the farthest one forward, e.g. index 2
        // with three points and sideLimit 3.
        for (int i = 0; i < numSidePoints; i++)
        {
            StopPoint checkPoint = stopPoints[i];

            bool checkPointIsNull = checkPoint.trans == null;
            bool checkPointIsMe = checkPoint.trans == moveTrans;
            bool shouldCheck = checkPointIsNull || checkPointIsMe;
            if (shouldCheck)
            {
                closestInside = checkPoint;
            }
            else
            {
                continue;
            }
        }

        if(closestInside == null)
        {
            // no point to check
            SetTransformAggroNonRailEntities(moveTrans, false);
            return false;
        }

        // Returning true makes the caller zero the move, so a forward mover stops once it is past
        // the start of its point, e.g. beyond 0.645 for the point at 0.65.
        bool isInside = oldPercent > closestInside.startPercent;

        SetTransformAggroNonRailEntities(moveTrans, isInside);

        return isInside;
    }

    protected bool RestrictToStopPointBackward(Transform moveTrans, MoveOnRailInfo info)
    {
        VerifyTransformsInStopPoints();

        float oldPercent = UtilsMath.GetClosestPercentageOnPath(pointTransforms, pointDistances, info.posOnPath);

        StopPoint closestInside = null;

        // Backward scans the last sideLimit points from the end. With 3 points and sideLimit 3
        // this gives max(-1, -1) = -1, so every point is checked and the lowest free or self-held
        // index wins.
        int lastSidePoint = Mathf.Max(-1, stopPoints.Length - 1 - sideLimit);

        for (int i = stopPoints.Length - 1; i > lastSidePoint; i--)
        {
            StopPoint checkPoint = stopPoints[i];

            bool checkPointIsNull = checkPoint.trans == null;
            bool checkPointIsMe = checkPoint.trans == moveTrans;
            bool shouldCheck = checkPointIsNull || checkPointIsMe;
            if (shouldCheck)
            {
                closestInside = checkPoint;
            }
            else
            {
                continue;
            }
        }

        if (closestInside == null)
        {
            // no point to check
            SetTransformAggroNonRailEntities(moveTrans, false);
            return false;
        }

        // A backward mover stops once it is before the end of its point, e.g. below 0.355 for the
        // point at 0.35.
        bool isInside = oldPercent < closestInside.endPercent;

        SetTransformAggroNonRailEntities(moveTrans, isInside);

        return isInside;
    }

    private void SetTransformAggroNonRailEntities(Transform trans, bool canAggro)
    {
        EntityAggro aggro = trans.GetComponent<EntityAggro>();

        // Entities without EntityAggro are left unchanged.
        if (aggro)
        {
            aggro.CanAggroNonRailEntities = canAggro;
        }
    }

    /// <summary>
    /// Update what transform are at what stop point
    /// </summary>
    protected void VerifyTransformsInStopPoints()
    {
        for (int s = 0; s < stopPoints.Length; s++)
        {
            StopPoint point = stopPoints[s];

            int startIndex = GetRailSegmentIndexFromPercent(point.startPercent);
            int endIndex = GetRailSegmentIndexFromPercent(point.endPercent);

            // Cleared every pass so a point that has emptied becomes free. If several segments in
            // the span are occupied, the first circle of the last one holds the point.
            point.trans = null;
            for (int i = startIndex; i <= endIndex; i++)
            {
                CollisionRailSegment segment = collisionSegments[i];

                if(segment.numCircles > 0)
                {
                    CircleCollision circle = segment.circleCollisions[0];

                    point.trans = circle.transform;

                }
            }
        }
    }

    protected void UnAggroTowersOnPoints()
    {
        for (int i = 0; i < collisionSegments.Length; ++i)
        {
            CollisionRailSegment segment = collisionSegments[i];

            for (int n = 0; n < segment.numCircles; n++)
            {
                CircleCollision circleCol = segment.circleCollisions[n];

                Transform checkTrans = circleCol.transform;

                SetTransformAggroNonRailEntities(checkTrans, false);
            }
        }
    }
    protected void CheckLimits()
    {
        // An inactive rail keeps its left side closed regardless of occupancy.
        if (!pathActive)
        {
            leftPathOpen = false;
            return;
        }

        // get the number of entities that are in the left path
        int numLeft = 0;

        for (int team = 0, numTeams = BattleManager.Instance.GetTeamCount(); team < numTeams; ++team)
        {
            TeamRailData leftData = GetTeamRailData(team);

            // threat the sideLimit as a variable max area space in this rail stop points
            for (int i = 0; i < leftData.entities.Count; i++)
            {
                EntityMovement movement = leftData.entities[i].GetComponent<EntityMovement>();

                if (movement != null)
                {
                    numLeft += movement.towerAreaSpaceUsage;
                }
            }

            // Update what teams have their gate open
            bool leftOpen = numLeft < sideLimit;

            if (team == 0)
            {
                leftPathOpen = leftOpen;
            }
        }
    }

    /// <summary>
    /// A class that represent a "block" of space on the rail that should be restricted from entity traversing alone.
    /// </summary>
    public class StopPoint
    {
        public float startPercent;
        public float endPercent;

        public Transform trans;
    }
}
