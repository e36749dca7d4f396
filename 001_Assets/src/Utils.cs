/*
 * Static helpers and extension methods used across gameplay, UI and editor code. Area queries fill
 * a caller-supplied CircleCollision buffer through CollisionManager or the RailManager singleton
 * and return a hit count; the area callbacks then run on each live entity in the first `count`
 * slots. All rail queries share one static OverlapRailParams object, which each call overwrites
 * before passing it on. Other groups build team collision masks from BattleManager team data, draw
 * gizmo shapes, position NGUI widgets inside the root panel, and edit arrays, lists and strings.
 * Coroutine helpers wait for particle systems to finish or move a transform over time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Depth given to the screen bounds built by GetNguiScreenBounds, so that widgets of small
    /// depth fall inside the box.
    /// </summary>
    public const int NguiPixelSizeZ = 1024;

    /// <summary>
    /// Called once for each live entity that AoeOnEntities finds, with the same origin, radius and
    /// layer mask that were passed to the query.
    /// </summary>
    public delegate void AoeOnEntitiesCallback(EntityBase entity, Vector3 origin, float radius, int targetLayer);

    /// <summary>
    /// Called once for each live entity that AoeOnPathEntities finds, with the rail position, half
    /// width and mask that were passed to the query.
    /// </summary>
    public delegate void AoeOnRailEntitiesCallback(EntityBase entity, float originPercent, float halfWidth, int targetLayer);

    /// <summary>
    /// The one parameter object used by every rail query here. Each call resets its area and result
    /// settings before handing it to RailManager, so its contents only hold for the query in
    /// progress.
    /// </summary>
    static OverlapRailParams overlapParams = new OverlapRailParams();

    static string cachedString = null;

    /// <summary>
    /// The output array has the same length and order as the input. A null element throws when its
    /// transform is read.
    /// </summary>
    public static Transform[] GetTransforms<T>(T[] components) where T : Component
    {
        Transform[] trans = new Transform[components.Length];
        for (int i = 0; i < components.Length; i++)
            trans[i] = components[i].transform;
        return trans;
    }

    public static string GetDeviceId()
    {
        // Unity's per-device identifier, returned as is.
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string GetAppStoreType()
    {
        // A fixed store identifier. It does not depend on the platform the build runs on.
        return "GooglePlay";
    }

    public static int GetCodeVersion()
    {
        // Reaches the Android activity through Unity's JNI bridge, asks its package manager for
        // this app's PackageInfo with flags 0, and reads the integer versionCode field.
        // AndroidJavaClass calls only work when running on Android.
        AndroidJavaClass unityACJ = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivityObj = unityACJ.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManagerObj = currentActivityObj.Call<AndroidJavaObject>("getPackageManager");
        var package = currentActivityObj.Call<string>("getPackageName");
        AndroidJavaObject packageInfoObj = packageManagerObj.Call<AndroidJavaObject>("getPackageInfo", package, 0);
        return packageInfoObj.Get<int>("versionCode");
    }

    public static string GetVersionName()
    {
        // Uses the same JNI path as GetCodeVersion but reads the versionName string field instead
        // of the integer code.
        AndroidJavaClass unityACJ = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivityObj = unityACJ.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManagerObj = currentActivityObj.Call<AndroidJavaObject>("getPackageManager");
        var package = currentActivityObj.Call<string>("getPackageName");
        AndroidJavaObject packageInfoObj = packageManagerObj.Call<AndroidJavaObject>("getPackageInfo", package, 0);
        return packageInfoObj.Get<string>("versionName");
    }

    public static void AoeOnEntities(Vector3 origin, float radius, int targetLayer, CircleCollision[] preAllocColliders, AoeOnEntitiesCallback callback)
    {
        // The query writes up to the buffer's capacity of hits and returns how many it wrote. Only
        // the first `num` slots are valid for this call; later slots can hold stale entries from
        // earlier queries.
        int num = CollisionManager.OverlapCircle(origin, radius, preAllocColliders, targetLayer, 0, false);
        for (int i = 0; i < num; i++)
        {
            // Slots whose entity is null or no longer alive are skipped, so the callback only ever
            // sees living entities.
            var ent = preAllocColliders[i].myEntity;
            if (ent != null)
            {
                if (ent.IsAlive())
                {
                    callback(ent, origin, radius, targetLayer);
                }
            }
        }
    }

    public static void AoeOnPathEntities(int pathId, int startingRailId, float originPercent, float halfWidth, int targetMask, CircleCollision[] results, AoeOnRailEntitiesCallback callback)
    {
        // Writes into the shared static params object. Another rail query started from inside the
        // callback overwrites it, but `num` has already been read at that point.
        OverlapRailParams railParams = overlapParams;
        railParams.SetArea(originPercent, halfWidth);
        railParams.SetResultInfo(results, targetMask, 0);
        // OverlapPath gets the shared params object, which carries the caller's results array and
        // mask, so the hits land in `results` and not in the params object.
        var num = SingletonMonobehavior<RailManager>.Instance.OverlapPath(pathId, startingRailId, overlapParams);
        for (int i = 0; i < num; i++)
        {
            var ent = results[i].myEntity;
            if (ent != null)
            {
                if (ent.IsAlive())
                {
                    callback(ent, originPercent, halfWidth, targetMask);
                }
            }
        }
    }


    /// <summary>
    /// Given a number of seconds, returns a localized string of the time left.
    /// </summary>
    /// <returns>The time left string.</returns>
    /// <param name="totalSeconds">time in seconds.</param>
    public static string GetTimeLeft(int totalSeconds)
    {
        // Zero or negative input returns the "TimeUp" text. Otherwise the seconds are split into
        // days, hours, minutes and seconds. The text shows the largest nonzero unit, plus the next
        // smaller unit only when that unit is nonzero.
        if (totalSeconds <= 0)
            return Localization.Get("TimeUp");
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        // Worked example for 90061: seconds = 1, then 1501 minutes gives minutes = 1, then 25
        // hours gives hours = 1 and days = 1. The output is "1" + WaitDay + " 1" + WaitHour. The
        // minute and second are dropped.
        int seconds = totalSeconds % 60;
        totalSeconds /= 60;
        int minutes = totalSeconds % 60;
        totalSeconds /= 60;
        int hours = totalSeconds % 24;
        int days = totalSeconds / 24;
        // Only two adjacent units are ever shown. For example, 1 day, 0 hours and 5 minutes shows
        // only the day, because the minutes are not looked at when days > 0.
        if (days > 0)
        {
            str.Append(days + Localization.Get("WaitDay"));
            if (hours > 0)
                str.Append(" " + hours + Localization.Get("WaitHour"));
        }
        else if (hours > 0)
        {
            str.Append(hours + Localization.Get("WaitHour"));
            if (minutes > 0)
                str.Append(" " + minutes + Localization.Get("WaitMinute"));
        }
        else if (minutes > 0)
        {
            str.Append(minutes + Localization.Get("WaitMinute"));
            if (seconds > 0)
                str.Append(" " + seconds + Localization.Get("WaitSecond"));
        }
        else
            str.Append(seconds + Localization.Get("WaitSecond"));
        return str.ToString();
    }

    public static int OverlapActivePathInFront(EntityBase entity, float distance, CircleCollision[] results, int layerMask, int startIndex = 0)
    {
        OverlapRailParams railParams = overlapParams;
        // Centres the query on the entity's current percentage along its rail and passes the
        // distance twice. RailManager reads these values from the shared params together with the
        // entity.
        railParams.SetArea(entity.railPosition.percentageOnRail, distance, distance);
        overlapParams.SetResultInfo(results, layerMask, startIndex);
        return SingletonMonobehavior<RailManager>.Instance.OverlapActivePathInFront(entity, overlapParams);
    }

    public static int OverlapRail(int railId, float originPercent, float halfWidth, CircleCollision[] results, int layerMask, int startIndex = 0)
    {
        OverlapRailParams railParams = overlapParams;
        // The window is originPercent ± halfWidth in rail percentage terms. startIndex lets the
        // caller add hits after entries already in the buffer.
        railParams.SetArea(originPercent, halfWidth);
        overlapParams.SetResultInfo(results, layerMask, startIndex);
        return SingletonMonobehavior<RailManager>.Instance.OverlapRail(railId, overlapParams);
    }

    /// <summary>
    /// Returns the number of entities in results that are not on a rail, and within a certain range of another entity.
    /// </summary>
    public static int EntitiesNotOnRails(EntityBase entity, float range, CircleCollision[] results, int resultLayerMask, int resultsStart)
    {
        // The query is centred on the entity's world position rather than on its rail percentage.
        Vector3 point = entity.transform.position;
        return SingletonMonobehavior<RailManager>.Instance.OverlapNonRailCollisions(point, range, results, resultLayerMask, resultsStart);
    }

    public static int EntitiesInRangeSameRail(EntityBase entity, float range, CircleCollision[] results, int resultLayerMask)
    {
        // Same-rail range check. It reuses the in-front path query with startIndex 0, so results
        // are written from the start of the buffer.
        return OverlapActivePathInFront(entity, range, results, resultLayerMask);
    }

    public static int EntitiesInRangeMultiRail(EntityBase entity, float range, CircleCollision[] results, int resultLayerMask)
    {
        return SingletonMonobehavior<RailManager>.Instance.OverlapRailsInRange(entity, range, results, resultLayerMask);
    }

    public static int EntitiesInRangeCircle(EntityBase entity, float range, CircleCollision[] results, int resultLayerMask)
    {
        Vector3 point = entity.transform.position;
        // Plain world-space circle around the entity. The final flag is true here but false in
        // AoeOnEntities; CollisionManager gives it its meaning.
        return CollisionManager.OverlapCircle(point, range, results, resultLayerMask, 0, true);
    }

    public static void SpawnAlongLine(Vector3 start, Vector3 end, Vector3 faceDir, GameObject prefab, float prefabWidth, Transform parent)
    {
        // The line is split into equal slots no wider than prefabWidth, and one prefab is placed
        // at the centre of each slot. Example: a distance of 10 with a width of 3 gives ceil(3.33)
        // = 4 spawns spaced 2.5 apart, at 1.25, 3.75, 6.25 and 8.75 from start.
        float distance = Vector3.Distance(start, end);
        // When start equals end, the distance is 0 and numSpawns is 0, so the loop never runs.
        int numSpawns = Mathf.CeilToInt(distance / prefabWidth);
        float spawnSpacing = distance / numSpawns;
        Vector3 delta = (end - start).normalized * spawnSpacing;
        Vector3 pos = start + (delta * 0.5f);
        for (int spawnIndex = 0; spawnIndex < numSpawns; spawnIndex++)
        {
            GameObject newObj = ObjectPool.Spawn(prefab);
            // The pooled object stays inactive while it is reparented, moved and turned. Anything
            // that runs on enable therefore sees its final parent, position and facing.
            newObj.SetActive(false);
            Transform trans = newObj.transform;
            trans.parent = parent;
            trans.position = pos;
            // Looks at a point offset by faceDir, so every spawn faces the same world direction
            // whatever the line's direction.
            trans.LookAt(pos + faceDir);
            newObj.SetActive(true);
            pos += delta;
        }
    }

    public static bool EntityPartOfRace(EntityType type, RaceType race)
    {
        // Each race covers an inclusive range of the EntityType integer values: 0–12, 13–23 and
        // 24–140. Values outside these ranges, and any race without a case, return false.
        int typeVal = (int)type;
        switch (race)
        {
        case RaceType.Elf:
            return (typeVal >= 0 && typeVal <= 12);
        case RaceType.Human:
            return (typeVal >= 24 && typeVal <= 140);
        case RaceType.Rock:
            return (typeVal >= 13 && typeVal <= 23);
        default:
            return false;
        }
    }

    public static int GetAggroableCollisionMask(int playerId, EntityAggroableSharedData aggroData)
    {
        // Units are always included. aggroMyTeam picks friendly or enemy team layers, and the
        // shared data decides whether castles and towers are included too.
        if (aggroData.aggroMyTeam)
        {
            return GetPlayerFriendMask(playerId, true, aggroData.aggroCastles, aggroData.aggroTowers);
        }
        else
        {      
            return GetPlayerEnemyMask(playerId, true, aggroData.aggroCastles, aggroData.aggroTowers);
            
        }
    }

    /// <summary>
    /// Gets the collision mask of the enemies that correspond with the given player id.
    /// </summary>
    public static int GetPlayerEnemyMask(int playerId, bool includeUnits = true, bool includeCastles = false, bool includeTowers = false)
    {
        // Each requested category adds its team layer's bit to the mask with OR. With every flag
        // false the mask is 0.
        TeamData td = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEnemyTeamData(playerId);
        int mask = 0;
        if (includeUnits)
            mask |= td.unitLayer.GetBit();
        if (includeCastles)
            mask |= td.castleLayer.GetBit();
        if (includeTowers)
            mask |= td.towerLayer.GetBit();
        return mask;
    }

    /// <summary>
    /// Gets the collision mask of the friends that correspond with the given player id.
    /// </summary>
    public static int GetPlayerFriendMask(int playerId, bool includeUnits, bool includeCastles, bool includeTowers)
    {
        // Same as GetPlayerEnemyMask, but reads the player's own team data. All three flags must
        // be given because none has a default.
        TeamData td = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerId);
        int mask = 0;
        if (includeUnits)
            mask |= td.unitLayer.GetBit(); 
        if (includeCastles)
            mask |= td.castleLayer.GetBit();
        if (includeTowers)
            mask |= td.towerLayer.GetBit();
        return mask;
    }

    public static void DisplayCritMessage(Vector3 pos)
    {
        // The Exists guard turns this into a no-op when no BattleManager is present, for example
        // outside a battle scene.
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            ObjectPool.Spawn(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.criticalHitMessagePrefab, pos);
        }
    }

    public static void DisplayMissMessage(Vector3 pos)
    {
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            ObjectPool.Spawn(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.missedHitMessagePrefab, pos);
        }
    }

    public static void DisplayDodgeMessage(Vector3 pos)
    {
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            ObjectPool.Spawn(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.dodgedHitMessagePrefab, pos);
        }
    }

    public static T FindUniqueNamedObjectComponent<T>(string name) where T : Component
    {
        // GameObject.Find only returns active objects. When the name is missing or inactive the
        // result is null, and it is also null when the object lacks a T component.
        GameObject obj = GameObject.Find(name);
        T comp;
        if (obj)
            comp = obj.GetComponent<T>();
        else
            comp = null;
        return comp;
    }

    /// <summary>
    /// Modifies width and height to be equal to or less than a limiting ratio.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="limitRatio">Limit ratio.</param>
    public static void ClampRatio(ref float width, ref float height, float limitRatio)
    {
        // A limit of zero or less leaves both values unchanged.
        if (limitRatio <= 0)
            return;

        float origWidth = width;
        float origHeight = height;

        // The shorter side is stretched until long/short equals the limit. Example: width 400,
        // height 100, limit 2 gives a ratio of 4, so height becomes 400 / 2 = 200. A shape already
        // within the limit is left alone.
        if (origWidth > origHeight)
        {
            float ratio = width / height;
            if (ratio > limitRatio)
                height = width / limitRatio;
        }
        else
        {
            float ratio = height / width;
            if (ratio > limitRatio)
                width = height / limitRatio;
        }
    }

    /// <summary>
    /// Overload without a message; its body is empty.
    /// </summary>
    public static void PauseBreak()
    {
    }

    public static void PauseBreak(string message)
    {
        Debug.Log("Paused: " + message);
    }

    /// <summary>
    /// Add an byte value to each R, G, B values.
    /// </summary>
    public static Color WhiteShiftColor(Color color, byte shiftValue)
    {
        // Color32 to Color maps bytes onto 0–1, so a shift of 51 adds 0.2 to red, green and blue.
        // Alpha gets 0 added and stays the same.
        Color shift = new Color32(shiftValue, shiftValue, shiftValue, 0);
        return color + shift;
    }

    public static void GizmosDrawBounds(Bounds bounds)
    {
        // Draws a filled cube in world space with no transform applied.
        Gizmos.DrawCube(bounds.center, bounds.size);
    }

    public static void GizmosDrawBounds(Bounds bounds, Transform transform)
    {
        // The size is scaled per axis by the transform's lossy scale, and the box is drawn as a
        // wireframe at the transform's position plus the offset centre.
        Vector3 scaledSize = Vector3.Scale(transform.lossyScale, bounds.size);
        Vector3 center = transform.position + (bounds.center * transform.lossyScale.y);
        Gizmos.DrawWireCube(center, scaledSize);
    }

    public static void GizmosDrawWireSquare(Vector3 center, float halfWidth, Vector3 normal, float degAroundNorm = 0)
    {
        // A square is a rectangle with equal half extents.
        GizmosDrawWireRectangle(center, halfWidth, halfWidth, normal, degAroundNorm);
    }

    public static void GizmosDrawWireSquareX(Vector3 center, float halfWidth, Vector3 normal, float degAroundNorm = 0)
    {
        GizmosDrawWireRectangleX(center, halfWidth, halfWidth, normal, degAroundNorm);
    }

    public static void GizmosDrawWireRectangleX(Vector3 center, float halfWidth, float halfHeight, Vector3 normal, float degAroundNorm = 0)
    {
        // Two in-plane axes come from cross products of the normal with world up and world left,
        // each turned about the normal by degAroundNorm. The corner names reflect the ± offsets
        // along those axes, not their screen position.
        Quaternion ninetyDegs = Quaternion.AngleAxis(degAroundNorm, normal);
        // For a normal equal to Vector3.left, forward is used directly as the first axis.
        Vector3 up = normal == Vector3.left ? Vector3.forward : Vector3.Cross(normal, Vector3.up).normalized;
        up = ninetyDegs * up;
        Vector3 down = -up;
        Vector3 left = normal == Vector3.up ? Vector3.left : Vector3.Cross(normal, Vector3.left).normalized;
        left = ninetyDegs * left;
        Vector3 right = -left;
        Vector3 topRight = center + up * halfWidth + left * halfHeight;
        Vector3 topLeft = center + down * halfWidth + left * halfHeight;
        Vector3 botLeft = center + up * halfWidth + right * halfHeight;
        Vector3 botRight = center + down * halfWidth + right * halfHeight;
        Gizmos.DrawLine(topRight, topLeft);
        Gizmos.DrawLine(topLeft, botRight);
        Gizmos.DrawLine(botRight, botLeft);
        Gizmos.DrawLine(botLeft, topRight);
        // The last two lines join opposite corners, which adds the X across the outline drawn by
        // the first four.
        Gizmos.DrawLine(topRight, botRight);
        Gizmos.DrawLine(botLeft, topLeft);
    }

    public static void GizmosDrawWireRectangle(Vector3 center, float halfWidth, float halfHeight, Vector3 normal, float degAroundNorm = 0)
    {
        Quaternion ninetyDegs = Quaternion.AngleAxis(degAroundNorm, normal);
        // Same axis setup as GizmosDrawWireRectangleX. Half width extends along the first axis and
        // half height along the second.
        Vector3 up = normal == Vector3.left ? Vector3.forward : Vector3.Cross(normal, Vector3.up).normalized;
        up = ninetyDegs * up;
        Vector3 down = -up;
        Vector3 left = normal == Vector3.up ? Vector3.left : Vector3.Cross(normal, Vector3.left).normalized;
        left = ninetyDegs * left;
        Vector3 right = -left;
        Vector3 topRight = center + up * halfWidth + left * halfHeight;
        Vector3 topLeft = center + down * halfWidth + left * halfHeight;
        Vector3 botLeft = center + up * halfWidth + right * halfHeight;
        Vector3 botRight = center + down * halfWidth + right * halfHeight;
        // The four lines go round the corners in order: +up+left, −up+left, −up−left, +up−left,
        // then back to the start, which closes the outline.
        Gizmos.DrawLine(topRight, topLeft);
        Gizmos.DrawLine(topLeft, botRight);
        Gizmos.DrawLine(botRight, botLeft);
        Gizmos.DrawLine(botLeft, topRight);
    }

    /// <summary>
    /// Drawn with a specific rotation, setting plane to XZ if enforced.
    /// </summary>
    /// <param name="center">Center.</param>
    /// <param name="enfore0Y">If set to <c>true</c> enfore0 Y.</param>
    /// <param name="segments">Segments.</param>
    public static void GizmosDrawCircleXz(Vector3 center, float radius, bool enfore0Y = true, int segments = 24)
    {
        // With enfore0Y the circle is pinned to height 0.1. Otherwise it is lifted 0.1 above the
        // given centre.
        if (enfore0Y)
        {
            center.y = 0.1f;
        }
        else
        {
            center = center + Vector3.up * 0.1f;
        }
        // Clamped so the step below never divides by zero. With 24 segments each step is 2π/24, or
        // 15°.
        segments = Mathf.Max(segments, 1);
        Vector3 start = UtilsMath.GetPositionOnCircleRadXz(center, radius, 0f);
        Vector3 last = start;
        float deltaRad = Mathf.PI * 2 / segments;
        float rad = deltaRad;
        // Draws segments − 1 chords starting at angle 0, and the closing line back to start makes
        // `segments` lines in total. A single segment draws only a zero-length line.
        for (uint i = 1; i < segments; ++i)
        {
            Vector3 curPos = UtilsMath.GetPositionOnCircleRadXz(center, radius, rad);
            Gizmos.DrawLine(last, curPos);
            last = curPos;
            rad += deltaRad;
        }
        Gizmos.DrawLine(last, start);
    }

    public static void GizmosDrawWireCone(Vector3 coneBaseCenter, float coneBaseRadius, float coneHeight, bool conePointingUp)
    {
        // The base circle is lifted 0.1 above coneBaseCenter because enfore0Y is false.
        GizmosDrawCircleXz(coneBaseCenter, coneBaseRadius, false);  // Draw huge circle around the base of the cone.

        Vector3 coneTip;
        if (conePointingUp)
        {
            coneTip = Vector3.up;
        }
        else
        {
            coneTip = Vector3.down;
        }
        // The tip is straight up or down from the base centre by coneHeight, in world space. The
        // cone is never tilted.
        coneTip = coneBaseCenter + (coneTip * coneHeight);

        // Four rim points on the world X and Z axes, joined to the tip to show the cone's outline.
        Vector3 farthestRight = coneBaseCenter + Vector3.right * coneBaseRadius;
        Vector3 farthestLeft = coneBaseCenter + Vector3.left * coneBaseRadius;
        Vector3 farthestFront = coneBaseCenter + Vector3.forward * coneBaseRadius;
        Vector3 farthestBack = coneBaseCenter + Vector3.back * coneBaseRadius;


        Gizmos.DrawLine(coneTip, farthestRight);   // Right side, on XZ spanning left to right from the front of the cone(towards target)
        Gizmos.DrawLine(coneTip, farthestLeft);    // Left side, same has above
        Gizmos.DrawLine(coneTip, farthestFront);   // Draw front of cone, same as above.
        Gizmos.DrawLine(coneTip, farthestBack);    // Draw back of the cone, same as above.
    }

    public static void GizmosDrawWirePath(Transform[] pathPoints)
    {
        // Joins consecutive path points. Arrays shorter than two draw nothing.
        for (int i = 0; i < pathPoints.Length - 1; ++i)
        {
            Vector3 point = pathPoints[i].position;
            Vector3 nextPoint = pathPoints[i + 1].position;
            Gizmos.DrawLine(point, nextPoint);
        }
    }

    /// <summary>
    /// Draws a colored path. Built this because Gizmos color doesn't play nice with invocation in deeper classes,
    /// gizmo colors need to be called in the editor layers or Node instances, Debug.DrawLine doesn't suffer
    /// this limitation.
    /// </summary>
    public static void DebugDrawPath(Vector3[] worldPoints, Color color, float duration = 0)
    {
        for (int i = 0; i < worldPoints.Length - 1; ++i)
        {
            Vector3 point = worldPoints[i];
            Vector3 nextPoint = worldPoints[i + 1];
            // The final true turns on depth testing, so lines behind geometry are hidden. A
            // duration of 0 shows the line for one frame.
            Debug.DrawLine(point, nextPoint, color, duration, true);
        }
    }

    /// <summary>
    /// Rotates the object towards a position with angular baseline offset.
    /// </summary>
    /// <param name="trans">Trans.</param>
    /// <param name="rotOffset">Rot offset.</param>
    /// <param name="lookPosition">Look position.</param>
    public static void LookAtWithOffset(Transform trans, Quaternion rotOffset, Vector3 lookPosition)
    {
        // LookAt points forward at the target first. Multiplying on the right then applies
        // rotOffset in the object's local frame, after the look.
        trans.LookAt(lookPosition);
        trans.rotation *= rotOffset;
    }

    public static Transform[] GetAllChildTrans(Transform parent)
    {
        // Returns only direct children, in sibling order.
        int childCount = parent.childCount;
        Transform[] childTrans = new Transform[childCount];
        for (int i = 0; i < childCount; i++)
        {
            childTrans[i] = parent.GetChild(i);
        }
        return childTrans;
    }

    /// <summary>
    /// Returns the index of the smallest point, searching from the starting index.
    /// </summary>
    /// <returns>The minimum index.</returns>
    /// <param name="points">Points.</param>
    /// <param name="startIndex">Starting index.</param>
    public static int FindMinIndex(Vector3[] points, int startIndex = 0)
    {
        // startIndex must be a valid index. A later point replaces the current minimum only when
        // UtilsMath.Vector3LessThan says it is less, so the earliest of equal points is kept.
        Vector3 min = points[startIndex];
        int minI = startIndex;
        for (int i = startIndex + 1; i < points.Length; i++)
        {
            Vector3 item = points[i];
            if (UtilsMath.Vector3LessThan(item, min))
            {
                min = item;
                minI = i;
            }
        }
        return minI;
    }

    public static int FindClosestIndex(int startIndex, GameObject[] objects, Vector3 point, Func<GameObject, Vector3> objToPosition)
    {
        // If startIndex is at or past the end, the loop never runs and startIndex itself is
        // returned. The strict < keeps the first of equally close objects.
        int closestI = startIndex;
        float minDist = float.MaxValue;
        for (int i = startIndex; i < objects.Length; i++)
        {
            // Each position comes from the objToPosition delegate, so callers choose which point
            // of the object counts.
            float distance = (Vector3.Distance(objToPosition(objects[i]), point));
            if (distance < minDist)
            {
                minDist = distance;
                closestI = i;
            }
        }
        return closestI;
    }

    public static int FindClosestIndex(int startIndex, Transform[] transforms, Vector3 point)
    {
        // Transform overload of the search above. SortNextClosest uses it to pick the nearest
        // remaining element.
        int closestI = startIndex;
        float minDist = float.MaxValue;
        for (int i = startIndex; i < transforms.Length; i++)
        {
            float distance = (Vector3.Distance(transforms[i].position, point));
            if (distance < minDist)
            {
                minDist = distance;
                closestI = i;
            }
        }
        return closestI;
    }

    /// <summary>
    /// Determines if three indexes are arranged in clockwise fashion with a vector of up
    /// </summary>
    public static bool IndexesClockwise(Vector3[] points, int index1, int index2, int index3, Vector3 up)
    {
        // Takes the two edge vectors p1→p2 and p2→p3 and checks which way their cross product
        // points along `up`. Collinear points give a zero cross product and return false.
        Vector3 p1 = points[index2] - points[index1];
        Vector3 p2 = points[index3] - points[index2];
        Vector3 cross = Vector3.Cross(p1, p2);
        return Vector3.Dot(cross, up) > 0;
    }

    /// <summary>
    /// Swaps two values.
    /// </summary>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    public static void Swap<T>(ref T a, ref T b)
    {
        // The generic ref swap works for any type. For value types it swaps the caller's variables
        // themselves.
        T temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// Swaps two children associated in an array.
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="index1">Index1.</param>
    /// <param name="index2">Index2.</param>
    public static void ArraySwap<T>(T[] array, int index1, int index2)
    {
        // Swaps in place. Equal indexes leave the array unchanged.
        T temp = array[index1];
        array[index1] = array[index2];
        array[index2] = temp;
    }

    /// <summary>
    /// Combines two arrays into a new array.
    /// </summary>
    /// <returns>The arrays.</returns>
    /// <param name="array1">Array1.</param>
    /// <param name="array2">Array2.</param>
    /// <param name="additionalSize">Additional size if desired post array copy.</param>
    public static T[] CombineArrays<T>(T[] array1, T[] array2, int additionalSize = 0) where T : new()
    {
        // Copies array1 and then array2 into one new array. The additionalSize slots at the end
        // keep default(T) values.
        int size = array1.Length + array2.Length + additionalSize;
        T[] newArray = new T[size];
        int i = 0;
        for (int j = 0; j < array1.Length; i++, j++)
        {
            newArray[i] = array1[j];
        }
        for (int j = 0; j < array2.Length; i++, j++)
        {
            newArray[i] = array2[j];
        }
        return newArray;
    }

    public static T[] ArrayCopyNew<T>(int startIndex, T[] array, int endIndex)
    {
        // startIndex and endIndex are both inclusive. If endIndex is past the array end, the extra
        // trailing slots keep default(T). Example: start 2, end 4 on a 4-element array gives size
        // 3; indexes 2 and 3 are copied and the last slot stays default.
        int size = endIndex - startIndex + 1;
        T[] newArray = new T[size];
        int j = 0;
        for (int i = startIndex; i <= endIndex && i < array.Length; ++i)
        {
            newArray[j++] = array[i];
        }
        return newArray;
    }

    public static T[] ArrayCopyNew<T>(T[] array, int endIndex)
    {
        // Copies from index 0 through endIndex inclusive. The result has endIndex + 1 slots even
        // when the source is shorter.
        int size = endIndex + 1;
        T[] newArray = new T[size];
        int j = 0;
        for (int i = 0; i <= endIndex && i < array.Length; ++i)
        {
            newArray[j++] = array[i];
        }
        return newArray;
    }

    public static T[] ArrayCopyNew<T>(int startIndex, T[] array)
    {
        // Copies from startIndex to the end. startIndex must not be greater than array.Length, or
        // the new size would be negative.
        int size = array.Length - startIndex;
        T[] newArray = new T[size];
        int j = 0;
        for (int i = startIndex; i < array.Length; ++i)
        {
            newArray[j++] = array[i];
        }
        return newArray;
    }

    public static void UiPlayTweenSetActive(GameObject obj, bool enable)
    {
        // The true argument includes inactive children, so tweens under hidden objects are
        // switched as well.
        UIPlayTween[] uiTweens = obj.GetComponentsInChildren<UIPlayTween>(true);
        for (int i = 0; i < uiTweens.Length; i++)
        {
            UIPlayTween tween = uiTweens[i];
            tween.enabled = enable;
        }
    }

    /// <summary>
    /// Removes a Heroes or Monsters race from its entity name 
    /// i.e. Skeleton or Flameleon.
    /// </summary>
    /// <returns>The race name from entity string.</returns>
    /// <param name="fullString">Entity string.</param>
    public static string RemoveRaceNameFromEntityStr(string fullString)
    {
        // The search starts at index 1, so the leading capital is skipped and the text from the
        // second capital letter on is returned. For example, "FireDrake" returns "Drake"; a string
        // with no later capital is returned as is.
        int capi = fullString.FindIndexOfCapital(1);
        string output;
        if (capi != -1)
            output = fullString.Substring(capi);
        else
            output = fullString;
        return output;
    }

    /// <summary>
    /// Removes numbers from a string.
    /// </summary>
    /// <returns>The string without numbers.</returns>
    public static string RemoveNumeralsFromEntityStr(string fullString)
    {
        // Each character from '0' to '9' is dropped and all others are kept in order. For example,
        // "Orc12b" becomes "Orcb".
        string output = string.Empty;
        for (int i = 0; i < fullString.Length; i++)
        {
            char ch = fullString[i];
            const int upperNumeral = (int)'9';
            if ((int)ch > upperNumeral)
                output += fullString[i];
            else if (fullString[i] >= '0')
                continue;
            else
                output += fullString[i];
        }
        return output;
    }

    /// <summary>
    /// Temporary solution, depends on number of transforms begin relatively small.
    /// You can up the numbers of items int he list if we need more.
    /// </summary>
    public static void SortNextClosest(Transform[] trans, Vector3 startingPos)
    {
        // A greedy nearest-neighbour order. Each step swaps the closest remaining transform to the
        // current slot, then measures from it. Example: starting at x = 0 with points at 5, 1, 3,
        // the order becomes 1, 3, 5. This costs O(n²) distance checks.
        Vector3 fromPosition = startingPos;
        // Stops before the last slot, because the one element left over is already in place.
        for (int fromIndex = 0; fromIndex < trans.Length - 1; fromIndex++)
        {
            int closestIndex = FindClosestIndex(fromIndex, trans, fromPosition);
            ArraySwap(trans, closestIndex, fromIndex);
            fromPosition = trans[fromIndex].transform.position;
        }
    }

    /// <summary>
    /// Resets the transform of the parent and all the children
    /// to identity transforms, local to their parent(sibling.)
    /// </summary>
    public static void ResetChildrenTransforms(GameObject go, bool bIncludeParent = false)
    {
        // The root is only reset when asked. The loop below skips it otherwise.
        if (bIncludeParent)
        {
            Transform parent = go.transform;
            parent.localPosition = Vector3.zero;
            parent.localRotation = Quaternion.identity;
            parent.localScale = Vector3.one;
        }
        // Without the includeInactive argument, GetComponentsInChildren leaves out inactive
        // children, so their transforms are not reset. The result also contains the root's own
        // transform.
        Transform[] children = go.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; ++i)
        {
            Transform child = children[i];
            Transform childTrans = child.transform;
            if (!bIncludeParent && childTrans == go.transform)
                continue;
            childTrans.localPosition = Vector3.zero;
            childTrans.localRotation = Quaternion.identity;
            childTrans.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Finds the index within array of the string that
    /// matches compare ignoring case.
    /// </summary>
    /// <returns>index, type int, -1 if nothing was found.</returns>
    public static int FindIndexIgnoreCase(string[] strArray, string toFind)
    {
        int index;
        int retIndex = -1;
        for (int i = 0; i < strArray.Length; ++i)
        {
            // The loop does not stop at a match, so the last matching index is returned when there
            // are several. EqualIgnoreCase uses ordinal case-insensitive comparison.
            if (strArray[i].EqualIgnoreCase(toFind))
            {
                index = i;
                retIndex = index;
            }
        }
        return retIndex;
    }

    /// <summary>
    /// Finds the index within array of the string that
    /// matches compare ignoring case.
    /// </summary>
    /// <returns>index, type int, -1 if nothing was found.</returns>
    public static int FindIndexIgnoreCase<T>(T[] array, string toFind, Stringify<T> toString)
    {
        int index;
        int retIndex = -1;
        for (int i = 0; i < array.Length; ++i)
        {
            // The caller-supplied Stringify delegate turns each element into text. Like the string
            // overload, the last match wins.
            string str = toString(array[i]);
            if (str.EqualIgnoreCase(toFind))
            {
                index = i;
                retIndex = index;
            }
        }
        return retIndex;
    }

    /// <summary>
    /// Finds the index within array of the component
    /// whose name matches compare ignoring case.
    /// </summary>
    /// <returns>index, type int, -1 if nothing was found.</returns>
    public static int FindIndexIgnoreCase<T>(T[] compArray, string toFind) where T : Component
    {
        int index;
        int retIndex = -1;
        for (int i = 0; i < compArray.Length; ++i)
        {
            // Matches on the component's GameObject name. The last match wins.
            string str = compArray[i].name;
            if (str.EqualIgnoreCase(toFind))
            {
                index = i;
                retIndex = index;
            }
        }
        return retIndex;
    }

    public static void TransferChildren(Transform from, Transform to)
    {
        // Always takes child 0, because reparenting removes it from `from` and moves the rest
        // down. The loop ends when `from` has no children. Setting parent this way keeps each
        // child's world position.
        while (from.childCount > 0)
        {
            from.GetChild(0).parent = to;
        }
    }

    public static bool InFront(Transform trans, Vector3 pos, float dotFrontTreshold = 0.0f)
    {
        // Normalized direction dotted with forward is the cosine of the angle between them. A
        // threshold of 0 accepts anything within 90°, and 0.5 accepts within 60°. When pos equals
        // the transform's position, the direction is zero and the dot is 0.
        Vector3 dir = pos - trans.position;
        dir.Normalize();
        return Vector3.Dot(trans.forward, dir) > dotFrontTreshold;
    }

    public static bool RandomChance(float percentChance)
    {
        // percentChance is a fraction from 0 to 1, not a percentage: 0.3 is true about 30% of the
        // time.
        float f = UnityEngine.Random.Range(0f, 1f);
        return f <= percentChance;
    }

    /// <summary>
    /// Returns the smallest AABB that can encapsulate all the points given.
    /// </summary>
    public static Bounds BoundsEncapsulating(Vector3[] points, int numPoints)
    {
        // Starts from a zero-size box at points[0] and grows it. numPoints lets a partly filled
        // buffer be used; values of 1 or less return that single point.
        Bounds b = new Bounds(points[0], Vector3.zero);
        for (int i = 1; i < numPoints; i++)
        {
            b.Encapsulate(points[i]);
        }
        return b;
    }

    /// <summary>
    /// Scale the sprite to cover the space between two points. The points must be in local space coordinates
    /// with respect to the sprite.
    /// </summary>
    public static void SpriteOverLine(UISprite sprite, Vector3 point1, Vector3 point2)
    {
        Transform trans = sprite.transform;
        SpriteOverLine(sprite, trans, point1, point2);
    }

    public static void SpriteOverLine(UISprite sprite, Transform spriteTrans, Vector3 point1, Vector3 point2)
    {
        Vector3 between;
        switch (sprite.pivot)
        {
        case UIWidget.Pivot.Left:
        case UIWidget.Pivot.TopLeft:
        case UIWidget.Pivot.BottomLeft:
            {
                // Left pivots anchor the sprite at point1, centre pivots (horizontally) at the
                // midpoint, and right pivots at point2. The stretched sprite then covers the
                // segment from that anchor.
                spriteTrans.localPosition = point1;
                break;
            }
        case UIWidget.Pivot.Center:
        case UIWidget.Pivot.Top:
        case UIWidget.Pivot.Bottom:
            {
                spriteTrans.localPosition = UtilsMath.Midpoint(point1, point2);
                break;
            }
        case UIWidget.Pivot.Right:
        case UIWidget.Pivot.TopRight:
        case UIWidget.Pivot.BottomRight:
            {
                spriteTrans.localPosition = point2;
                break;
            }
        default:
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        between = point2 - point1;
        float length = between.magnitude;
        // The angle from world right to the segment, about the forward axis, becomes the sprite's
        // Z rotation.
        float angle = UtilsMath.LookAt2DAngle(between, Vector3.right, Vector3.forward);

        spriteTrans.eulerAngles = new Vector3(0, 0, angle);
        // The width is the segment length plus half the sprite's height, rounded up. Example:
        // length 100 with height 10 gives 105.
        int spriteWidth = Mathf.CeilToInt(length + (sprite.height / 2.0f));
        sprite.SetDimensions(spriteWidth, sprite.height);
    }

    public static Bounds GetNguiScreenBounds(UIWidget widget)
    {
        UIPanel screenPanel = GetScreenPanel(widget);

        if (screenPanel != null)
        {
            // Corners 0 and 2 are opposite corners of the root panel. Abs makes width and height
            // positive whatever their order.
            Vector3[] corners = screenPanel.localCorners;
            Vector3 topLeft = corners[0];
            Vector3 botRight = corners[2];
            float width = Mathf.Abs(botRight.x - topLeft.x);
            float height = Mathf.Abs(botRight.y - topLeft.y);

            // Set z large enough to cover the whole screen with widgets of small depth.
            Vector3 sizeV = new Vector3(width, height, NguiPixelSizeZ);
            // Centred at zero in the root panel's local space. Without a root panel an empty
            // Bounds is returned.
            return new Bounds(Vector3.zero, sizeV);
        }
        else
        {
            return new Bounds();
        }
    }

    public static UIPanel GetScreenPanel(UIWidget widget)
    {
        if (widget == null)
        {
            return null;
        }

        // The panel is read from the widget's UIRoot. A null widget or a missing root gives null.
        UIRoot tRoot = widget.root;
        if (tRoot == null)
        {
            return null;
        }

        return tRoot.GetComponent<UIPanel>();
    }

    public static void LimitToScreenEdges(UIWidget widget)
    {
        if (widget)
        {
            LimitToScreenEdges(widget.transform, widget);
        }
    }

    public static void LimitToScreenEdges(Transform trans, UIWidget widget)
    {
        UIPanel screenPanel = GetScreenPanel(widget);

        if (screenPanel)
        {
            Vector3[] corners = screenPanel.localCorners;
            // The widget's bounds are measured relative to its transform. Adding the centre to
            // localPosition gives the box centre in the panel's frame.
            Bounds bounds = widget.CalculateBounds(); //Used for position below

            Vector3 widgetPos = trans.localPosition + bounds.center;
            Vector3 extents = bounds.extents;
            float xChange = 0;
            float yChange = 0;

            //Calculate change in x based on distance past edge either right or left.
            float widgetLeftX = widgetPos.x - extents.x;
            float topLeftX = corners[0].x;
            // Left overflow is checked first, and right only when there is none. A widget wider
            // than the panel ends up with its left edge aligned. Example: left edge −520 against a
            // panel edge of −480 gives xChange +40.
            if (widgetLeftX < topLeftX)
            {
                xChange = topLeftX - widgetLeftX;
            }
            else
            {
                float widgetRightX = widgetPos.x + extents.x;
                float botRightX = corners[2].x;
                if (widgetRightX > botRightX)
                {
                    xChange = -(widgetRightX - botRightX);
                }
            }

            //Calculate change in y based on distance past edge either top or bottom.
            float botRightY = corners[2].y;
            float widgetTopY = widgetPos.y + extents.y;
            // corners[2].y is used as the upper limit and corners[0].y as the lower, with the top
            // checked first.
            if (widgetTopY > botRightY)
            {
                yChange = botRightY - widgetTopY;
            }
            else
            {
                float topLeftY = corners[0].y;
                float widgetBotY = widgetPos.y - extents.y;
                if (widgetBotY < topLeftY)
                {
                    yChange = topLeftY - widgetBotY;
                }
            }

            Vector3 change = new Vector3(xChange, yChange);
            // Only x and y move. z stays as it was.
            trans.localPosition = trans.localPosition + change;
        }
    }

    public static Vector3 WidgetOffsetFromRoot(UIWidget widget)
    {
        Vector3 offset = new Vector3(0, 0, 0);

        if (widget == null)
            return offset;

        var root = widget.root;
        if (root == null)
            return offset;

        Transform rootTrans = root.transform; // Parent of the widget that all values should be relative to.

        Transform trans = widget.transform;
        // Starts from the pivot-to-centre offset and adds each localPosition up to the root. This
        // matches the root-space position when the transforms in between are unrotated and
        // unscaled.
        offset = PivotPositionOffset(widget);
        while (trans != null && trans != rootTrans)
        {
            offset += trans.localPosition;
            trans = trans.parent;
        }
        return offset;
    }

    public static Vector3 PivotPositionOffset(UIWidget widget)
    {
        Vector3 offset = new Vector3(0, 0, 0);
        // Half sizes are rounded up, so an odd width of 101 gives 51.
        int halfWidth = Mathf.CeilToInt(widget.width / 2.0f);
        int halfHeight = Mathf.CeilToInt(widget.height / 2.0f);

        // The offset moves from the pivot point to the widget centre. For TopLeft it goes right by
        // halfWidth and down by halfHeight; Center needs none.
        switch (widget.pivot)
        {
        case UIWidget.Pivot.Center:
            //Do nothing!
            break;
        case UIWidget.Pivot.TopLeft:
            offset.x += halfWidth;
            offset.y -= halfHeight;
            break;
        case UIWidget.Pivot.Top:
            offset.y -= halfHeight;
            break;
        case UIWidget.Pivot.TopRight:
            offset.x -= halfWidth;
            offset.y -= halfHeight;
            break;
        case UIWidget.Pivot.Left:
            offset.x += halfWidth;
            break;
        case UIWidget.Pivot.Right:
            offset.x -= halfWidth;
            break;
        case UIWidget.Pivot.BottomLeft:
            offset.x += halfWidth;
            offset.y += halfHeight;
            break;
        case UIWidget.Pivot.Bottom:
            offset.y += halfHeight;
            break;
        case UIWidget.Pivot.BottomRight:
            offset.x -= halfWidth;
            offset.y += halfHeight;
            break;
        default:
            break;
        }

        return offset;
    }

    /*
   .
   .

   DEFINITIONS AND EXTENSIONS

   .
   .
    */

    public static void RemoveCloneFromName(this UnityEngine.Object obj)
    {
        // Unity adds "(Clone)" to instantiated names. Trim then removes the space left in front of
        // it.
        obj.name = obj.name.Replace("(Clone)", string.Empty).Trim();
    }

    public static bool LayerInMask(this GameObject obj, int layerMask)
    {
        // << binds tighter than &, so this tests bit `layer` of the mask. Layer 8 checks bit value
        // 256.
        return ((1 << obj.layer & layerMask) != 0);
    }

    public static bool LayerNotInMask(this GameObject obj, int layerMask)
    {
        return ((1 << obj.layer & layerMask) == 0);
    }

    public static void RecycleChildren(this Transform trans)
    {
        // Each child is handed to ObjectPool.Recycle by index while counting up to the current
        // childCount.
        for (int i = 0; i < trans.childCount; i++)
        {
            var tempChild = trans.GetChild(i);
            ObjectPool.Recycle(tempChild.gameObject);
        }
    }

    public static bool Contains(this String source, String toCheck, StringComparison comp)
    {
        // Works like string.Contains but with a chosen comparison. An empty toCheck gives index 0,
        // so it counts as contained.
        return source.IndexOf(toCheck, comp) >= 0;
    }

    public static bool EqualIgnoreCase(this String str, String nameCompare)
    {
        // Ordinal, culture-independent comparison that ignores case. A null nameCompare returns
        // false.
        return str.Equals(nameCompare, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Splits by delimiter if delimiter isn't in string delimited by ignoreStart ignoreEnd. 
    /// </summary>
    /// <param name="removeIgnores">True to remove and ignoreStart/ignoreEnd on start and end of a split string.</param>
    public static string[] SplitIgnore(this string str, char delimiter, char ignoreStart, char ignoreEnd, bool removeIgnores = true)
    {
        // Null or empty input gives a single empty token rather than an empty array.
        if (string.IsNullOrEmpty(str))
        {
            return new string[] { "" };
        }
        // nextStartIndex and `and` mark the current ignore block, from the opening char to its
        // closing char. Delimiters strictly inside that block are not split on.
        int nextStartIndex = str.IndexOf(ignoreStart); // Equipment Rune Set(haste, speed) + Equipment Rune Set(teeth, poison)
        int indexEnd = -1;
        if (nextStartIndex != -1)
        {
            indexEnd = str.IndexOf(ignoreEnd, nextStartIndex + 1);
        }
        int and = indexEnd;
        List<string> strs = new List<string>();
        int indexChange = 0;

        //Split for tokens.
        int index = -1;
        // Moves to the next delimiter, skipping those inside the block. Once a delimiter lies past
        // the block end, the next block is looked up from there. Example: "A(x, y), B" with ','
        // '(' ')' skips the comma inside the parentheses and splits at the one after ')'.
        do
        {
            index = str.IndexOf(delimiter, index + 1);
            if (and != -1 && index > and)
            {
                nextStartIndex = str.IndexOf(ignoreStart, and);
                and = nextStartIndex == -1 ? -1 : str.IndexOf(ignoreEnd, nextStartIndex + 1);
            }
        } while (index > nextStartIndex && index < and);

        while (index != -1)
        {
            //And the delimiter was in the ignored block.
            string str1 = str.Substring(indexChange, index - indexChange);
            // removeIgnores deletes the first opening char and the last closing char found
            // anywhere in the token. For example, "A(x, y)" becomes "Ax, y".
            if (removeIgnores)
            {
                str1 = str1.RemoveFirst(ignoreStart);
                str1 = str1.RemoveLast(ignoreEnd);
            }
            strs.Add(str1);
            // The next token starts just after this delimiter, and the search repeats the same
            // block-skipping rule.
            indexChange = index + 1;
            do
            {
                index = str.IndexOf(delimiter, index + 1);
                if (and != -1 && index > and)
                {
                    nextStartIndex = str.IndexOf(ignoreStart, and);
                    and = nextStartIndex == -1 ? -1 : str.IndexOf(ignoreEnd, nextStartIndex + 1);
                }
            } while (index > nextStartIndex && index < and);
        }

        int lastToken = indexChange - 1;
        //Goes and adds last index.
        if (indexChange != str.Length)
        {
            string str1 = str.Substring(indexChange, str.Length - indexChange);
            if (removeIgnores)
            {
                str1 = str1.RemoveFirst(ignoreStart);
                str1 = str1.RemoveLast(ignoreEnd);
            }
            strs.Add(str1);
        }
        //Checks whether the last item is an empty string.
        else if (lastToken > 0 && lastToken < str.Length)
        {
            char lastChar = str[lastToken];
            if (lastChar == delimiter)
            {
                strs.Add(string.Empty);
            }
        }
        return strs.ToArray();
    }

    public static string RemoveFirst(this string str, char remove)
    {
        // Removes only the first occurrence. The string comes back unchanged when the char is
        // absent.
        int firstRemove = str.IndexOf(remove);
        string newStr;
        if (firstRemove != -1)
        {
            newStr = str.Remove(firstRemove, 1);
        }
        else
        {
            newStr = str;
        }
        return newStr;
    }

    public static string RemoveLast(this string str, char remove)
    {
        // Removes only the last occurrence. The string comes back unchanged when the char is
        // absent.
        int firstRemove = str.LastIndexOf(remove);
        string newStr;
        if (firstRemove != -1)
        {
            newStr = str.Remove(firstRemove, 1);
        }
        else
        {
            newStr = str;
        }
        return newStr;
    }

    public static bool Contains(this string str, char contains)
    {
        return str.IndexOf(contains) != -1;
    }

    public static string InsertBetweenCamelCase(this string str, string insertStr, int maxInserts)
    {
        // Search starts at index 1, so a leading capital gets nothing inserted before it. Example:
        // "BigRedDog" with " " and a maxInserts of 1 gives "Big RedDog".
        int index = str.IndexOf(char.IsUpper, 1);
        while (index != -1)
        {
            // A negative maxInserts never reaches 0 here, so every capital gets an insert.
            if (maxInserts == 0)
                break;

            str = str.Insert(index, insertStr);
            // Restarts after the inserted text and the capital just handled, so the same capital
            // is not matched again.
            index = str.IndexOf(char.IsUpper, index + insertStr.Length + 1);

            --maxInserts;
        }
        return str;
    }

    public static int IndexOf(this string str, Predicate<char> pred, int startIndex)
    {
        int len = str.Length;
        // A startIndex at or past the end returns -1 without calling pred.
        for (int i = startIndex; i < len; ++i)
        {
            if (pred(str[i]))
                return i;
        }
        return -1;
    }

    public static int FindIndexOfCapital(this string str, int startIndex)
    {
        int len = str.Length;
        for (int i = startIndex; i < len; ++i)
        {
            char c = str[i];
            // Returns the index of the first uppercase letter at or after startIndex, or -1.
            if (char.IsLetter(c))
            {
                if (char.IsUpper(c))
                    return i;
            }
        }
        return -1;
    }

    public static bool AddUnique<T>(this List<T> list, T value)
    {
        // Uses the list's equality check. This is a linear scan, so each add is O(n).
        if (list.Contains(value))
            return false;

        list.Add(value);
        return true;
    }

    public static bool AddUnique<T>(this List<T> list, T value, Predicate<T> pred)
    {
        // Adds value only when no element matches pred. The predicate, not value equality, decides
        // what counts as a duplicate.
        if (list.Exists(pred))
            return false;

        list.Add(value);
        return true;
    }

    public static bool RemoveAfter<T>(this List<T> list, int index)
    {
        const int offset = 1;
        // Keeps elements 0 through index. Example: count 5 and index 1 remove 3 elements. An index
        // of count − 1 or more removes nothing and returns false.
        int removeCount = list.Count - (index + offset);
        if (removeCount > 0)
        {
            list.RemoveRange(index + offset, removeCount);
            return true;
        }
        return false;
    }

    public static bool RemoveBefore<T>(this List<T> list, int index)
    {
        // Removes the first `index` elements. An index larger than Count makes List.RemoveRange
        // throw.
        int removeCount = index;
        if (removeCount > 0)
        {
            list.RemoveRange(0, removeCount);
            return true;
        }
        return false;
    }

    public static bool RemoveLast<T>(this List<T> list)
    {
        int removeAt = list.Count - 1;
        // An empty list returns false and is left as it is.
        if (removeAt < 0)
            return false;

        list.RemoveAt(removeAt);
        return true;
    }

    public static bool RemoveRange<T>(this List<T> list, int startIndex)
    {
        int tStartIndex = startIndex;
        int count = list.Count;
        // The loop body returns on its first pass, so it acts as an if. Everything from startIndex
        // to the end is removed, and a startIndex at or past Count returns false.
        while (tStartIndex < count)
        {
            int numberRemove = list.Count - startIndex;
            list.RemoveRange(startIndex, numberRemove);
            return true;
        }
        return false;
    }

    public static bool RemoveUnordered<T>(this List<T> list, T remove)
    {
        const int NO_FIND = -1;
        // Only the first occurrence is removed. It is swapped with the last element and the tail
        // removed, which avoids shifting but changes the order of the remaining elements.
        int i = list.IndexOf(remove);
        while (i != NO_FIND)
        {
            int lastIndex = list.Count - 1;
            list.Swap(i, lastIndex);
            list.RemoveAt(lastIndex);
            return true;
        }
        return false;
    }

    public static bool ToggleInList<T>(this List<T> list, T toggle)
    {
        // Returns true when the value is in the list afterwards. Remove takes out only the first
        // match.
        if (list.Contains(toggle))
        {
            list.Remove(toggle);
            return false;
        }
        else
        {
            list.Add(toggle);
            return true;
        }
    }

    public static void Swap<T>(this List<T> list, int index1, int index2)
    {
        T temp = list[index1];
        list[index1] = list[index2];
        list[index2] = temp;
    }

    public static void Swap<T>(this T[] list, int index1, int index2)
    {
        T temp = list[index1];
        list[index1] = list[index2];
        list[index2] = temp;
    }

    public static T[] CreateArraySubset<T>(T[] array, List<int> indexes)
    {
        // Results follow the order of `indexes`, and repeated indexes copy the same element more
        // than once.
        T[] tempArray = new T[indexes.Count];
        for (int i = 0; i < indexes.Count; ++i)
        {
            int index = indexes[i];
            tempArray[i] = array[index];
        }
        return tempArray;
    }

    /// <summary>
    /// Variant of collection extensions, extends System.Array static array instances to make getting return
    /// values easier.
    /// </summary>
    public static bool IsNullOrEmpty(this Array array)
    {
        // Extension methods are static calls, so this can be called on a null array reference
        // without throwing.
        return (array == null || array.Length == 0);
    }

    /// <summary>
    /// Variant of collection extensions, helps somewhat with extendability.
    /// </summary>
    public static void AddValueToSubList<TKey, TListVal>(this IDictionary<TKey, List<TListVal>> dictionary, TKey keyVal, TListVal valToAdd)
    {
        List<TListVal> listVals;
        // A missing key gets a new list holding just this value. An existing key's list is added
        // to in place.
        var hasKey = dictionary.TryGetValue(keyVal, out listVals);
        if (hasKey)
        {
            listVals.Add(valToAdd);
        }
        else
        {
            listVals = new List<TListVal>() 
            { 
                valToAdd 
            };
            dictionary.Add(keyVal, listVals);
        }
    }

    public static void InvokeWhenParticleSystemsAreFinished(MonoBehaviour behavior, Action method, bool stop = true)
    {
        // The coroutine belongs to `behavior`. Deactivating its GameObject or destroying it stops
        // the wait, and `method` is then never called.
        behavior.StartCoroutine(InvokeWhenParticleSystemsAreFinishedRoutine(behavior, method, stop));
    }

    private static IEnumerator InvokeWhenParticleSystemsAreFinishedRoutine(MonoBehaviour aroundEntity, Action method, bool stop = true)
    {
        // Inactive particle systems are not collected, because includeInactive is not passed.
        ParticleSystem[] pars = aroundEntity.GetComponentsInChildren<ParticleSystem>();
        if (stop)
        {
            // Stopping every system first lets them all fade together instead of one after another
            // while the loop below waits.
            foreach (var par in pars)
            {
                par.Stop();
            }
        }
        foreach (var par in pars)
        {
            // Waits for each system in turn. The callback runs once, after the last one has no
            // live particles.
            yield return aroundEntity.StartCoroutine(WaitForParticleSystemToFinish(par, stop));
        }
        method();
    }

    public static IEnumerator WaitForParticleSystemToFinish(ParticleSystem system, bool stop = true)
    {
        if (stop)
        {
            system.Stop();
        }
        // Done only when the system has stopped playing and has no live particles. A looping
        // system that is not stopped keeps this waiting.
        while (system.isPlaying || system.particleCount > 0)
        {
            yield return null;
        }
    }

    public static IEnumerator LerpTransform(Transform trans, Vector3 dest, float duration)
    {
        // The start position is read when the coroutine first runs. Each frame moves it by
        // lerpTime/duration. A duration of zero or less exits at once without moving.
        Vector3 start = trans.position;
        float lerpTime = 0;
        while (lerpTime < duration)
        {
            trans.position = Vector3.Lerp(start, dest, lerpTime / duration);
            yield return null;
            lerpTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// This is a version of Unity's WWW.EscapeURL that will works more consistent with PHP.
    /// It escapes like PHP, but replaces '+' with '%20', used later by server to convert back
    /// to '+'.
    /// </summary>
    /// <param name="url">URL.</param>
    public static string EscapeURL(string url)
    {
        return UnityEngine.WWW.EscapeURL(url).Replace("+", "%20");
    }
}
