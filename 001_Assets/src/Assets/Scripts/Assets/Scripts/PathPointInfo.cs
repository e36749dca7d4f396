/*
 * Where a point lies on a path: its nearest point, direction, segment and progress.
 */
using UnityEngine;

public struct PathPointInfo
{
    public Vector3 closestPointOnPath;
    public Vector3 pathDirection;
    public int closestSegmentStartIndex;
    public float percentageAlongPath;
}
