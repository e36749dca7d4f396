/*
 * Describes a circular arc around this object's position, running from the world point from to the
 * world point to. It samples the arc by slerping the offsets from the center, and it takes the
 * radius from the from side only.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcPath : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 center { get { return transform.position; } set { transform.position = value; } }
    Vector3 start { get { return from - center; } }
    Vector3 end { get { return to - center; } }

    public float radius { get { return start.magnitude; } }
    /// <summary>
    /// Arc length is the angle between the two offsets in radians times radius; for example, 90
    /// degrees at radius 2 gives about 3.14.
    /// </summary>
    public float length { get { return Vector3.Angle(start.normalized, end.normalized) * Mathf.Deg2Rad * radius; } }

    public Vector3 Evaluate(float t)
    {
        return center + Vector3.Slerp(start, end, t);
    }

    /// <summary>
    /// detail is ignored
    /// </summary>
    public float GetLength(float detail)
    {
        return length;
    }

    public IEnumerable<Vector3> GetPoints(int detail)
    {
        // With detail 4, Points yields t = 0, 0.25, 0.5 and 0.75, so the to end is not included.
        float dt = 1.0f / (float)detail;
        return Points(center, from, to, dt);
    }

    void OnDrawGizmos()
    {
        GizmosEx.DrawFlatWireArrowArc(center, from, to);
    }

    // -------------------------------------------------------
    // Statics

    public static IEnumerable<Vector3> Points(Vector3 center, Vector3 from, Vector3 to, float dt)
    {
        var start = from - center;
        var end = to - center;

        for (float t = 0; t < 1; t += dt)
        {
            yield return center + Vector3.Slerp(start, end, t);
        }
    }
}
