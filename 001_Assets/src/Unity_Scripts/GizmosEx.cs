/*
 * Static Gizmos helpers that draw circles, arcs, arrows and Bezier curves as chains of straight
 * lines, in the XZ plane except for the Bezier curve and the slerped arc. The shared static field
 * detail sets how many segments every curve uses. Changing it affects all later draws. Like any
 * Gizmos call, they only draw from a gizmo drawing callback.
 */
using UnityEngine;

public class GizmosEx
{
    /// <summary>
    /// With 36 segments, a full circle is split into 10-degree steps.
    /// </summary>
    public static int detail = 36;

    public static void DrawFlatWireCircle(Vector3 center, float radius)
    {
        float deltaAngle = 2 * Mathf.PI / detail;

        Vector3 first = center + new Vector3(Mathf.Cos(0), 0f, Mathf.Sin(0)) * radius;
        Vector3 previous = first;

        // The loop runs to i == detail, so the last point lands back on the first one and closes
        // the circle.
        for (int i = 1; i <= detail; i += 1)
        {
            float angle = deltaAngle * i;
            Vector3 next = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
            Gizmos.DrawLine(previous, next);
            previous = next;
        }
    }

    public static void DrawArrow(Vector3 from, Vector3 to, float arrowLength = 0.1f, float arrowWidth = 0.1f)
    {
        Vector3 directionVector = to - from;
        Vector3 nonNormalizedV = directionVector;
        Vector3 v = nonNormalizedV.normalized;

        // Turns the direction 90 degrees within the XZ plane and drops its y part, so the
        // arrowhead opens sideways.
        Vector3 crossV = new Vector3(v.z, 0, -v.x);

        // For example, from (0,0,0) to (1,0,0) with the default 0.1 length gives a base at
        // (0.9,0,0) and head lines to (0.9,0,±0.1).
        Vector3 arrowBaseCenter = (from + (v * (nonNormalizedV.magnitude - arrowLength)));

        Gizmos.DrawLine(from, to);
        Gizmos.DrawLine(to, arrowBaseCenter + (crossV * arrowWidth));
        Gizmos.DrawLine(to, arrowBaseCenter - (crossV * arrowWidth));
    }

    public static void DrawFlatWireArc(Vector3 center, Vector3 from, float angle)
    {
        Vector3 rr = from - center;

        float radius = rr.magnitude;
        // Vector3.Angle returns 0 to 180 degrees, which is converted to radians as the starting
        // angle measured from +X.
        float sAng = Vector3.Angle(rr.normalized, Vector3.right) * Mathf.Deg2Rad;

        // angle is in degrees and is split evenly across detail steps, for example 90 gives 2.5
        // degrees per segment.
        float deltaAngle = (Mathf.Deg2Rad * angle) / detail;

        Vector3 previous = from;

        for (int i = 1; i <= detail; i += 1)
        {
            float clacAngle = sAng + deltaAngle * i;
            Vector3 next = center + new Vector3(Mathf.Cos(clacAngle), 0f, Mathf.Sin(clacAngle)) * radius;
            Gizmos.DrawLine(previous, next);
            previous = next;
        }
    }

    public static void DrawFlatWireArrowArc(Vector3 center, Vector3 from, Vector3 to)
    {
        Vector3 previous = from;
        for (int i = 1; i <= detail; i += 1)
        {
            // Slerp blends the two offset vectors in both direction and length, so unequal radii
            // spiral between them.
            Vector3 next = center + Vector3.Slerp(from - center, to - center, (float)i / detail);
            // Only the final segment is drawn as an arrow, which puts the arrowhead at to.
            if (i < detail)
                Gizmos.DrawLine(previous, next);
            else
                DrawArrow(previous, next);
            previous = next;
        }
    }

    public static void DrawBezierArrowCurve(Vector3 s, Vector3 st, Vector3 et, Vector3 e)
    {
        float deltaPercentage = 1f / detail;
        Vector3 oldPoint = s;
        // Each step becomes a tiny arrow, so the curve shows its direction from s toward e.
        for (float t = 0; t <= 1; t += deltaPercentage)
        {
            Vector3 newPoint = UtilsMath.Bezier(s, st, et, e, t);

            DrawArrow(oldPoint, newPoint, 0.01f, 0.01f);

            oldPoint = newPoint;
        }
    }
}
