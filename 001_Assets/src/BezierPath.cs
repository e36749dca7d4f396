/*
 * Holds a cubic Bezier path whose inner control points are the end points shifted by their
 * tangents. It evaluates the path through UtilsMath.Bezier and estimates its length by sampling.
 */
using UnityEngine;

public class BezierPath : MonoBehaviour {

    public Vector3 Point1 = Vector3.zero;
    public Vector3 Tangent1 = Vector3.zero;

    public Vector3 Point2 = Vector3.zero;
    public Vector3 Tangent2 = Vector3.zero;

    public Vector3 Evaluate(float t)
    {
        return UtilsMath.Bezier(Point1, Point1 + Tangent1, Point2 + Tangent2, Point2, t);
    }

    public float GetLength(float detail = 100f)
    {
        // add up all the lengths
        float length = 0;
        Vector3 prev = Point1;

        // Length is the sum of the straight chords between samples taken every 1/detail in t, so a
        // higher detail follows curves more closely.
        float dt = 1f / detail;
        for (float t = 0; t <= 1; t += dt)
        {
            var p = Evaluate(t);
            length += (p - prev).magnitude;
            prev = p;
        }

        return length;
    }

    public void ResetPath()
    {
        Point1 = Vector3.zero;
        Tangent1 = Vector3.zero;

        Point2 = Vector3.zero;
        Tangent2 = Vector3.zero;
    }

    void OnDrawGizmos()
    {
        var middle1 = Point1;
        var middle2 = Point1 + Tangent1;

        var r1 = 0.1f;
        var r2 = 0.1f;

        GizmosEx.DrawArrow(middle1, middle2, r1, r2);
        GizmosEx.DrawArrow(Point2, Point2 + Tangent2, 0.1f, 0.1f);

        // The tangent arrows are drawn first, then the curve through the same four control points
        // that Evaluate uses.
        GizmosEx.DrawBezierArrowCurve(Point1, Point1 + Tangent1, Point2 + Tangent2, Point2);
    }
}
