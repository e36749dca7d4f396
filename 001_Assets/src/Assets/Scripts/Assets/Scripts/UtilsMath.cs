/*
 * Static math helpers for a Unity program: scalar rounding, random vectors, 2D/3D intersection and
 * projection tests, easing curves, rotation matrices and polyline path queries. The path routines
 * take an ordered waypoint array (Transform or Vector3) together with a cumulative distance array
 * from PathDistanceArray, whose entry i is the length from waypoint 0 to waypoint i and whose last
 * entry is the total length. Nearest-point queries scan every segment with
 * ClosestPointOnLineSegment and keep the smallest squared distance; ClosestPointDistanceOnPath and
 * GetClosestPercentageOnPath then add the within-segment distance to the winning segment's
 * cumulative entry. PathPositionFromDistance, GetPositionOnPath and PathInfoAtPercent go the other
 * way: they find the last waypoint whose cumulative distance does not exceed the target and lerp
 * into the following segment. Both arrays must have the same length and order, or indices from one
 * will not match the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no fields, so each result depends only on the arguments, except RandomVector,
/// RandomVectorElements and RandomFrequencyTable, which draw from UnityEngine.Random's shared
/// generator; CircleToCircle, ToVec2Xz and Increment are extension methods.
/// </summary>
public static class UtilsMath
{
    /// <summary>
    /// Calculates the distance between 2 floats, no sign difference
    /// </summary>
    public static float Distance(float one, float two)
    {
        // Order of the arguments does not matter because the sign is dropped: Distance(3, -2) is
        // |-5| = 5.
        float temp = two - one;
        return Mathf.Abs(temp);
    }

    /// <summary>
    /// Round to the nearest 10
    /// </summary>
    public static int RoundToNearestTen(int toRound)
    {
        int onesPlace = 0;
        // C# remainder takes the sign of the dividend, so a negative input gives a remainder of
        // zero or less and always takes the truncating branch below: -17 gives -10.
        int i = toRound % 10;

        onesPlace = i;

        if (onesPlace >= 5)
        {
            // The ones digit is already 5 to 9 here, so adding 9 before integer division always
            // carries into the next ten: 17 becomes 26 / 10 = 2, returned as 20; 15 also gives 20.
            return 10 * ((toRound + 9) / 10);
        }

        // Integer division drops the ones digit: 14 gives 10, and exact multiples such as 10 stay
        // unchanged.
        return 10 * (toRound / 10);
    }

    /// <summary>
    /// Generates a vector with the same random value per element. Useful for  different width / height sizing with the same randomness.
    /// </summary>
    public static Vector3 RandomVector(float lowLimit, float highLimit)
    {
        // One draw is copied into all three components, so scaling by the result keeps an object's
        // proportions while still varying its size.
        float randVal = UnityEngine.Random.Range(lowLimit, highLimit);
        Vector3 output = new Vector3(randVal, randVal, randVal);
        return output;
    }

    /// <summary>
    /// Generates random values for each element of vector.
    /// </summary>
    public static Vector3 RandomVectorElements(float lowLimit, float highLimit)
    {
        Vector3 output = new Vector3();

        // Three separate draws, one per component, so each axis varies independently between the
        // limits.
        output = new Vector3(UnityEngine.Random.Range(lowLimit, highLimit),
                          UnityEngine.Random.Range(lowLimit, highLimit),
                          UnityEngine.Random.Range(lowLimit, highLimit));
        return output;
    }

    /// <summary>
    /// Swaps x and z values of vec and flips x sign.
    /// </summary>
    public static Vector3 GetPerpXz(Vector3 vec)
    {
        // Rotates the XZ part by a quarter turn and keeps y as it is: (1, 0, 0) becomes (0, 0, 1).
        // The XZ dot product of input and output is x*(-z) + z*x = 0, so they are perpendicular in
        // that plane.
        return new Vector3(-vec.z, vec.y, vec.x);
    }

    /// <summary>
    /// Swaps x and y values of vec and flips x sign.
    /// </summary>
    public static Vector3 GetPerpXy(Vector3 vec)
    {
        // Same quarter-turn idea in the XY plane with z kept: (1, 0, 0) becomes (0, 1, 0).
        return new Vector3(-vec.y, vec.x, vec.z);
    }

    /// <summary>
    /// Vector3.Angle only returns 0 to 180 degrees, so the sign is taken from AngleDirection around
    /// up; a result of 0 from AngleDirection (collinear vectors) counts as positive, giving a
    /// signed angle from -180 to 180 measured from right.
    /// </summary>
    public static float LookAt2DAngle(Vector3 lookDir, Vector3 right, Vector3 up)
    {
        float angle = Vector3.Angle(right, lookDir);
        if (AngleDirection(right, lookDir, up) >= 0)
        {
            return angle;
        }

        return -angle;
    }

    /// <summary>
    /// Returns the vector3 at points[indexes[indexesIndex]].
    /// </summary>
    public static Vector3 IndexArrayToVec3(Vector3[] points, int[] indexes, int indexesIndex)
    {
        // No range checks are made: an out-of-range value in either array throws
        // IndexOutOfRangeException.
        int index = indexes[indexesIndex];
        return points[index];
    }

    /// <summary>
    /// Returns the vec3 on a circle in the XZ plane from the given angle theta.
    /// </summary>
    public static Vector3 GetPositionOnCircleRadXz(Vector3 center, float radius, float thetaRad)
    {
        // Angle is measured from +X towards +Z: theta 0 gives center + (radius, 0, 0) and theta
        // PI/2 gives center + (0, 0, radius); the height is always center.y.
        float x = radius * (float)Math.Cos(thetaRad);
        float z = radius * (float)Math.Sin(thetaRad);
        Vector3 pos = new Vector3(x, 0, z);
        return pos + center;
    }

    /// <summary>
    /// Returns the result of the cross product between curr and target, relative to up. 1 for positive, -1 for negative, and 0 for 0.
    /// </summary>
    public static int AngleDirection(Vector3 curr, Vector3 target, Vector3 up)
    {
        // The cross product is perpendicular to both inputs, so its dot with up tells which way
        // around up target lies from curr. Parallel inputs, or an up lying in their plane, give a
        // dot of exactly 0 and so return 0.
        Vector3 cross = Vector3.Cross(curr, target);
        float dot = Vector3.Dot(cross, up);

        if (dot > 0)
        {
            return 1;
        }

        if (dot < 0)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Determines whether the given circles collide in 3D space being projected onto a 2d plane. Returns bool if collided.
    /// </summary>
    public static bool CircleToCircle(this Vector2 pos1, float radius1, Vector2 pos2, float radius2)
    {
        // Strict comparison: circles that exactly touch (distance equal to the radius sum) do not
        // count as colliding.
        return Vector2.Distance(pos1, pos2) < radius1 + radius2;
    }

    /// <summary>
    /// Determines whether the given circles collide in the XZ plane only. Does not take Y into account: treats Y as 0 for both circles. Returns bool if collided.
    /// </summary>
    public static bool CircleToCircleXz(Vector3 pos1, float radius1, Vector3 pos2, float radius2)
    {
        // Vector3 is a struct passed by value, so zeroing y here changes only the local copies,
        // never the caller's vectors.
        pos1.y = 0;
        pos2.y = 0;
        return Vector3.Distance(pos1, pos2) < radius1 + radius2;
    }

    public static bool SphereToSphere(Vector3 pos1, float radius1, Vector3 pos2, float radius2)
    {
        // Same strict test as the circle versions, using full 3D distance.
        return Vector3.Distance(pos1, pos2) < radius1 + radius2;
    }

    /// <summary>
    /// Determines if the given circle collides with the given line.
    /// </summary>
    public static bool CircleToLineSegment(Vector2 circlePos, float radius, Vector2 lineStart, Vector2 lineEnd)
    {
        // Compares squared lengths to avoid a square root; unlike CircleToCircle this uses <=, so
        // a circle just touching the segment counts as a hit.
        Vector2 closestPoint = ClosestPointOnLineSegment(lineStart, lineEnd, circlePos);
        float circleToCpSqr = (closestPoint - circlePos).sqrMagnitude;

        return circleToCpSqr <= radius * radius;
    }

    /// <summary>
    /// Returns a closest point on given line segment to given point.
    /// </summary>
    public static Vector2 ClosestPointOnLineSegment(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        // Projects the point onto the segment direction: t is the fraction of the segment at the
        // foot of the perpendicular. lineStart and lineEnd must differ, because t divides by the
        // squared segment length.
        Vector2 lineStartToPoint = point - lineStart;
        Vector2 lineDir = lineEnd - lineStart;

        float magSqr = lineDir.sqrMagnitude;
        float dot = Vector2.Dot(lineStartToPoint, lineDir);
        float t = dot / magSqr;
        // Clamping keeps the result on the segment: start (0,0), end (4,0), point (6,3) gives dot
        // 24 / 16 = 1.5, clamped to 1, so the answer is the end point (4,0).
        t = Mathf.Clamp01(t);

        return lineStart + lineDir * t;
    }

    /// <summary>
    /// Returns a closest point on given line segment to given point.
    /// </summary>
    public static Vector3 ClosestPointOnLineSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        // Same projection and clamp as the Vector2 overload, in three dimensions.
        Vector3 lineStartToPoint = point - lineStart;
        Vector3 lineDir = lineEnd - lineStart;

        float magSqr = lineDir.sqrMagnitude;
        float dot = Vector3.Dot(lineStartToPoint, lineDir);
        float t = dot / magSqr;
        t = Mathf.Clamp01(t);

        return lineStart + lineDir * t;
    }

    /// <summary>
    /// Returns a point on a line (not necessarily a lineSegment) that is closest to given point.
    /// </summary>
    public static Vector3 ClosestPointOnLine(Vector3 linePoint, Vector3 lineDir, Vector3 point)
    {
        // Unlike the segment version, t is not clamped, so the result can lie anywhere along the
        // infinite line; lineDir need not be unit length because t divides by its squared length.
        // Point (5,3,0) on the line through the origin with direction (2,0,0) gives t = 10 / 4 =
        // 2.5 and result (5,0,0).
        Vector3 pointStartToPoint = point - linePoint;

        float magSqr = lineDir.sqrMagnitude;
        float dot = Vector3.Dot(pointStartToPoint, lineDir);
        float t = dot / magSqr;

        return linePoint + lineDir * t;
    }

    /// <summary>
    /// Returns the midpoint between two points.
    /// </summary>
    public static Vector3 Midpoint(Vector3 a, Vector3 b)
    {
        return (a + b) / 2;
    }

    /// <summary>
    /// Changes the array in place, adding inc to every element; an empty array is left untouched.
    /// </summary>
    public static void Increment(this int[] array, int inc)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = array[i] + inc;
        }
    }

    /// <summary>
    /// Returns true if two vectors are approximately equivelant.
    /// </summary>
    public static bool VectorApproximately(Vector3 a, Vector3 b)
    {
        // Each component is compared with Mathf.Approximately and the checks stop at the first
        // component that differs.
        bool isXSame = Mathf.Approximately(a.x, b.x);
        if (isXSame)
        {
            if (Mathf.Approximately(a.y, b.y))
            {
                return Mathf.Approximately(a.z, b.z);
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a Vector3 that is rotated from current towards target, but rotates no higher than maxDegrees.
    /// </summary>
    public static Vector3 Vector3RotateTo(Vector3 current, Vector3 target, float maxDegrees)
    {
        // Angles at or below float.Epsilon return current unchanged, which also keeps the division
        // below from dividing by zero.
        float angle = Vector3.Angle(current, target);
        if (angle <= float.Epsilon)
        {
            return current;
        }
        // Vector3.Lerp clamps its fraction, so when maxDegrees is at least the remaining angle the
        // result is exactly target.
        float percent = maxDegrees / angle;

        // The blend is linear rather than a true rotation: from (1,0,0) towards (0,1,0) with
        // maxDegrees 30, percent is 1/3 and the result (0.667, 0.333, 0) points about 26.6 degrees
        // away with length about 0.745.
        return Vector3.Lerp(current, target, percent);
    }

    /// <summary>
    /// Returns a Vector3 that is rotated from current towards target, but rotates no higher than maxDegrees.
    /// </summary>
    public static Vector3 Vector3RotateTo(Vector3 current, Vector3 target, float maxDegrees, out float angleChange)
    {
        angleChange = 0;
        float angle = Vector3.Angle(current, target);
        if (angle <= float.Epsilon) { return current; }
        float percent = maxDegrees / angle;
        // Reports the nominal turn rather than measuring the lerped result: angle 90 with max 30
        // gives 30, while angle 20 with max 30 gives 20.
        angleChange = Mathf.Clamp01(percent) * angle;

        return Vector3.Lerp(current, target, percent);
    }

    /// <summary>
    /// Returns true if a is less than b.
    /// </summary>
    public static bool Vector3LessThan(Vector3 a, Vector3 b)
    {
        // Lexicographic order: x decides first, then y, then z, all with exact float comparisons;
        // equal vectors return false.
        if (a.x < b.x)
        {
            return true;
        }
        else if (a.x > b.x)
        {
            return false;
        }
        if (a.y < b.y)
        {
            return true;
        }
        else if (a.y > b.y)
        {
            return false;
        }
        return a.z < b.z;
    }

    /// <summary>
    /// Puts a 2D point on the ground plane: x stays x, the 2D y becomes world z and height is 0.
    /// </summary>
    public static Vector3 ToVec3Xz(Vector2 vec)
    {
        return new Vector3(vec.x, 0, vec.y);
    }

    /// <summary>
    /// Inverse of ToVec3Xz that drops the height, so a round trip through the two sets y to 0.
    /// </summary>
    public static Vector2 ToVec2Xz(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.z);
    }

    public static Vector2 ToVec2Xy(Vector3 vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    public static Vector2 ToVec2Yz(Vector3 vec)
    {
        return new Vector2(vec.y, vec.z);
    }

    /// <summary>
    /// Non-generic comparer that sorts Vector3 values in the same lexicographic order as
    /// Vector3LessThan.
    /// </summary>
    public class Vector3LessCompare : IComparer
    {
        public Vector3LessCompare()
        {
        }

        public int Compare(Vector3 x, Vector3 y)
        {
            // Unity's == treats nearly equal vectors as equal, so very small differences compare
            // as 0 before the exact lexicographic test runs.
            if (x == y)
            {
                return 0;
            }
            if (UtilsMath.Vector3LessThan(x, y))
            {
                return -1;
            }
            return 1;
        }

        public int Compare(object x, object y)
        {
            // Unboxes both arguments; anything that is not a boxed Vector3 makes the cast throw.
            return Compare((Vector3)x, (Vector3)y);
        }
    }

    /// <summary>
    /// Returns true if lines overlap, which for some reason Unity doesn't seem to have :/
    /// </summary>
    public static bool LineSegmentIntersect(Vector2 startA, Vector2 endA, Vector2 startB, Vector2 endB)
    {
        // Parametric test: ua is the fraction along segment A and ub the fraction along segment B
        // at the crossing, with DotPerp acting as the 2D cross product. A (0,0)-(2,2) against B
        // (0,2)-(2,0) gives ua = -4 / -8 = 0.5 and ub = 0.5, so they cross.
        Vector2 AB = startB - startA;
        Vector2 CD = endA - startA;
        Vector2 EF = endB - startB;

        // For parallel segments the shared denominator is 0, giving infinity or NaN; both fail the
        // range check below, so parallel or collinear segments report no intersection.
        float ua = DotPerp(AB, EF) / DotPerp(CD, EF);
        float ub = DotPerp(AB, CD) / DotPerp(CD, EF);

        // when 0<=ua<=1 and 0<=ub<=1
        return ua >= 0f && ua <= 1f && ub >= 0f && ub <= 1f;
    }

    /// <summary> Returns true if lines overlap and returns the location of the intersection, which for some reason Unity doesn't seem to have :/
    /// </summary>
    public static bool LineSegmentIntersect(Vector2 startA, Vector2 endA, Vector2 startB, Vector2 endB, out Vector2 intersection)
    {
        Vector2 AB = startB - startA;
        Vector2 CD = endA - startA;
        Vector2 EF = endB - startB;

        // Same ua and ub as the two-result overload above.
        float ua = DotPerp(AB, EF) / DotPerp(CD, EF);
        float ub = DotPerp(AB, CD) / DotPerp(CD, EF);

        // when 0<=ua<=1 and 0<=ub<=1
        if (ua >= 0f && ua <= 1f && ub >= 0f)
        {
            if (ub <= 1f)
            {
                // ua is already within 0 to 1 here, so lerping along A from its start gives the
                // crossing point: (1,1) for the example above.
                intersection = Vector2.Lerp(startA, endA, ua);
                return true;
            }
        }
        // The out parameter must be assigned on every path, so a miss reports Vector2.zero along
        // with false.
        intersection = Vector2.zero;
        return false;
    }

    /// <summary> Returns the intersection of two infinite lines, and false if there was no intersection.
    /// </summary>
    public static bool LineLineIntersect(Vector3 line1Pos, Vector3 line1Dir, Vector3 line2Pos, Vector3 line2Dir, out Vector3 intersection)
    {
        // Zero is written first so that every early return still leaves intersection assigned.
        intersection = Vector3.zero;

        Vector3 rightSide = line2Pos - line1Pos;
        Vector3 leftSide = Vector3.Cross(line1Dir, line2Dir);
        Vector3 crossVec = Vector3.Cross(rightSide, line2Dir);
        // Scalar triple product of the offset between the lines and both directions; it is 0 only
        // when the lines lie in one plane. The tolerance is absolute, so it depends on the scale
        // of the inputs.
        float planarFactor = Vector3.Dot(rightSide, leftSide);

        // If the lines are not coplanar then no intersection
        if (planarFactor >= .00001f || planarFactor <= -.00001f)
        {
            return false;
        }

        // Solves for the distance along line1: line1 at the origin along (1,0,0) and line2 through
        // (2,1,0) along (0,1,0) give crossVec (0,0,2), leftSide (0,0,1), t1 = 2 and intersection
        // (2,0,0).
        float t1 = Vector3.Dot(crossVec, leftSide) / leftSide.sqrMagnitude;

        intersection = line1Pos + line1Dir * t1;

        return true;
    }

    /// <summary> Returns the intersection of a ray and line segment, and false if there was no intersection.
    /// </summary>
    public static bool RayLineSegmentProjIntersect(Ray ray, Vector3 lineStart, Vector3 lineEnd, out Vector3 intersection)
    {
        // Finds the closest approach between the segment's line and the ray's line: sc is the
        // fraction along the segment and tc the distance parameter along the ray at that approach.
        intersection = Vector3.zero;
        Vector3 u = lineEnd - lineStart;
        Vector3 w = lineStart - ray.origin;

        float A = Vector3.Dot(u, u);
        float B = Vector3.Dot(u, ray.direction);
        float C = Vector3.Dot(ray.direction, ray.direction);
        float D = Vector3.Dot(u, w);
        float E = Vector3.Dot(ray.direction, w);

        // Equals |u|^2 |d|^2 - (u.d)^2, which is 0 when the segment and ray directions are
        // parallel.
        float denom = A * C - B * B;

        // if the segments are parallel, return false
        if (denom <= 0.00001f && denom >= -0.00001f)
        {
            return false;
        }

        float sc = (B * E - D * C) / denom;
        float tc = (A * E - D * B) / denom;

        // No distance threshold is applied between the two lines, so skew lines still count as a
        // hit whenever their closest approach falls within the segment (sc in 0 to 1) and ahead of
        // the ray origin (tc not negative).
        if (sc < 0.0f || sc > 1.0f)
        {
            return false;
        }
        if (tc < 0.0f)
        {
            return false;
        }

        // The reported point lies on the segment, not on the ray.
        intersection = lineStart + u * sc;
        return true;
    }

    public static bool RayPlaneIntersection(out Vector3 intersection, Ray ray, Vector3 planeNormal, Vector3 planePoint)
    {
        // Passes the ray through as an infinite line, so a plane behind the ray's origin is also
        // reported as hit.
        return LinePlaneIntersection(out intersection, ray.origin, ray.direction, planeNormal, planePoint);
    }

    public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineDir, Vector3 planeNormal, Vector3 planePoint)
    {
        intersection = Vector3.zero;

        // The intersection parameter is ((planePoint - linePoint) . n) / (lineDir . n); the
        // normal's length cancels out. A line from (0,5,0) along (0,-1,0) against the plane y = 0
        // with normal (0,1,0) gives -5 / -1 = 5 and hits (0,0,0).
        var distance = Vector3.Dot(planePoint - linePoint, planeNormal);
        var androt = Vector3.Dot(lineDir, planeNormal);

        // A direction with nearly zero component along the normal runs parallel to the plane, so
        // there is no single intersection.
        if (Mathf.Approximately(androt, 0.0f))
            return false;

        var distToIntersection = distance / androt;

        // distToIntersection can be negative, placing the hit behind linePoint.
        var lineIntersection = lineDir * distToIntersection;

        intersection = linePoint + lineIntersection;
        return true;
    }

    public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
    {
        // Removes the component of vector along the normal; planeNormal must be unit length,
        // otherwise that component is scaled by its squared length and the result leaves the
        // plane.
        return vector - Vector3.Dot(vector, planeNormal) * planeNormal;
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        float distance;
        // With a unit normal planeD is the signed height of the point above the plane, and
        // stepping back by it along the normal lands on the plane: normal (0,1,0) through (0,2,0)
        // moves (3,5,1) to (3,2,1).
        float planeD = Vector3.Dot(planeNormal, point - planePoint);
        distance = -planeD;

        Vector3 scaledDistNorm = planeNormal * distance;
        return point + scaledDistNorm;
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 point)
    {
        float distance;
        // Same as the overload above for a plane through the world origin.
        float planeD = Vector3.Dot(planeNormal, point);
        distance = -planeD;

        Vector3 scaledDistNorm = planeNormal * distance;
        return point + scaledDistNorm;
    }

    /// <summary>
    /// Measures distance to the infinite line through both points, not to the segment between them.
    /// Returns the original index values in input order, so the result can feed back into
    /// IndexArrayToVec3; the two line points must differ.
    /// </summary>
    public static int[] IndexesCloseEnoughToLine(Vector3[] points, int[] indexes, Vector3 linePointA, Vector3 linePointB, float maxDistance)
    {
        List<int> output = new List<int>();

        for (int i = 0; i < indexes.Length; i++)
        {
            Vector3 vertexPos = IndexArrayToVec3(points, indexes, i);
            Vector3 lineDir = linePointB - linePointA;
            Vector3 positionOnLine = ClosestPointOnLine(linePointA, lineDir, vertexPos);
            if (Vector3.Distance(vertexPos, positionOnLine) <= maxDistance)
            {
                output.Add(indexes[i]);
            }
        }

        return output.ToArray();
    }

    /// <summary>
    /// The z component of the 2D cross product: positive when b turns counterclockwise from a in an
    /// x-right, y-up frame, e.g. (1,0) with (0,1) gives 1, and 0 for parallel vectors.
    /// </summary>
    public static float DotPerp(Vector2 a, Vector2 b)
    {
        return a.x * b.y - b.x * a.y;
    }

    /// <summary>
    /// Given a table of frequency values, generates a random index in the table with the given generated likelihood.
    /// Larger values are more likely to be generated.
    /// </summary>
    public static int RandomFrequencyTable(float[] frequencyTable)
    {
        // Roulette selection: the total weight is summed, a point is drawn in [0, total] and the
        // table is walked, subtracting each weight until the point falls inside one.
        float totalFrequency = 0;
        for (int i = 0; i < frequencyTable.Length; i++)
        {
            totalFrequency += frequencyTable[i];
        }

        // An empty table or one whose weights sum to zero or less has nothing to choose, so it
        // returns -1.
        if (totalFrequency <= 0)
        {
            return -1;
        }

        float randomPoint = UnityEngine.Random.Range(0, totalFrequency);
        for (int i = 0; i < frequencyTable.Length; i++)
        {
            // With table {1, 3} and a draw of 2.5: 2.5 exceeds 1, so 1 is subtracted, leaving 1.5,
            // which is within 3, and index 1 is returned. A zero weight is picked only when the
            // remaining point is exactly 0.
            if (randomPoint <= frequencyTable[i])
            {
                return i;
            }
            else
            {
                randomPoint -= frequencyTable[i];
            }
        }

        // Returned only when the walk ends without any entry containing the remaining point.
        return -1;
    }

    /// <summary>
    /// Spherical interpolation between two unit directions, keeping the result on the unit sphere
    /// rather than cutting across it as Lerp does.
    /// </summary>
    public static Vector3 Arc(
      Vector3 startNorm,
      Vector3 endNorm,
      float t)
    {
        t = Mathf.Clamp01(t);
        float dot = Vector3.Dot(startNorm, endNorm);
        // Identical directions (or a dot pushed above 1 by rounding) would make sin(angle) 0 and
        // Acos invalid, so the end direction is returned directly.
        if (dot >= 1f)
            return endNorm;
        float angle = Mathf.Acos(dot);
        float sinOfAngle = Mathf.Sin(angle);
        float startWeight = Mathf.Sin((1f - t) * angle) / sinOfAngle;
        float endWeight = Mathf.Sin(t * angle) / sinOfAngle;
        // From (1,0,0) to (0,1,0) at t 0.5: angle PI/2, sin 1, both weights sin(PI/4) = 0.707,
        // result (0.707, 0.707, 0).
        return startNorm * startWeight + endNorm * endWeight;
    }

    public static float ArcLength(Vector3 start, Vector3 end, float rad)
    {
        // Converts the angle between the vectors to a fraction of a half turn, so f * PI is the
        // angle in radians: 90 degrees with rad 2 gives 0.5 * PI * 2 = PI.
        float f = Vector3.Angle(start, end) / 180f;
        return f * Mathf.PI * rad;
    }

    public static Vector3 ProjectOnToSphere(Vector3 point, Vector3 sphereCenter, float radius)
    {
        // Pushes or pulls the point along its direction from the center to the radius; a point at
        // the center has a zero direction and so returns the center itself.
        return sphereCenter + (point - sphereCenter).normalized * radius;
    }

    public static float EaseInOutQuad01(float value)
    {
        // Doubles the input so the first half follows one quadratic and the second half its
        // mirror: 0.25 gives 0.125, 0.5 gives 0.5 and 0.75 gives 0.875.
        value /= 0.5f;
        if (value < 1)
            return 0.5f * value * value;
        value--;
        return -0.5f * (value * (value - 2) - 1);
    }

    public static float EaseInQuint01(float value)
    {
        // Fifth power, slow at first: 0.5 gives 0.03125.
        return value * value * value * value * value;
    }

    public static float EaseOutCubic01(float value)
    {
        // Shifts the input to -1..0, cubes it and adds 1: 0.5 gives -0.125 + 1 = 0.875, fast at
        // first and slow at the end.
        value--;
        return value * value * value + 1;
    }

    public static void TranslatePath(Vector3[] path, Vector3 translateVec)
    {
        // Moves the caller's array in place rather than returning a copy.
        for (int i = 0; i < path.Length; i++)
        {
            path[i] = path[i] + translateVec;
        }
    }

    public static void TranslatePath(Vector2[] path, Vector2 translateVec)
    {
        for (int i = 0; i < path.Length; i++)
        {
            path[i] = path[i] + translateVec;
        }
    }

    public static void TranslatePath(int statingIndex, Vector2[] path, Vector2 translateVec)
    {
        // Only points from the given index onward move; earlier points keep their positions.
        for (int i = statingIndex; i < path.Length; i++)
        {
            path[i] = path[i] + translateVec;
        }
    }

    public static float PathLength(Vector3[] path)
    {
        float fLength = 0;

        // Sum of segment lengths, equal to the last entry of PathDistanceArray for the same
        // points; fewer than two points give 0.
        for (int i = 1; i < path.Length; i++)
        {
            fLength += Vector3.Distance(path[i], path[i - 1]);
        }

        return fLength;
    }

    /// <summary>
    /// The cone's base circle is at coneBaseCenter and its tip at coneBaseCenter + coneDir *
    /// coneHeight, so coneDir must be unit length for coneHeight to be a real distance.
    /// </summary>
    public static bool PointInCone(Vector3 coneBaseCenter, Vector3 coneDir, float coneBaseRadius, float coneHeight, Vector3 point)
    {
        Vector3 coneBaseCenterToPoint = point - coneBaseCenter;
        Vector3 normal = coneBaseCenterToPoint;
        Vector3 normalNorm = normal.normalized;

        float posDot = Vector3.Dot(normalNorm, coneDir);
        float zeroDot = 0;

        // Points on the far side of the base plane are outside.
        if (posDot < zeroDot)
        {
            return false;
        }

        Vector3 coneHeightPoint = coneBaseCenter + coneDir * (coneHeight);
        Vector3 pointToCone = (point - coneHeightPoint).normalized;

        // Points past the plane through the tip are outside.
        if (Vector3.Dot(pointToCone, coneDir) > zeroDot)
        {
            return false;
        }

        // Between the two planes the clamped projection is the foot of the perpendicular on the
        // axis.
        Vector3 projOnCone = ClosestPointOnLineSegment(coneBaseCenter, coneHeightPoint, point);
        float coneHeightToPointDist = Vector3.Distance(projOnCone, coneHeightPoint);
        float scale = (coneBaseRadius / coneHeight);  // radius / height
        // Similar triangles: the allowed radius shrinks linearly towards the tip. With base radius
        // 2 and height 4, a point 3 from the tip may be at most 3 * 0.5 = 1.5 from the axis.
        float similarTriHalfDist = coneHeightToPointDist * scale;

        Vector3 toCoreCenter = point - projOnCone;

        if (toCoreCenter.magnitude <= similarTriHalfDist)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a rotation by radians about axis; axis must be unit length, and the translation parts
    /// are left 0. With axis (0,0,1) and PI/2, MultiplyPoint maps (1,0,0) to (0,-1,0).
    /// </summary>
    public static Matrix4x4 MatrixArbitraryAxis(Vector3 axis, float radians)
    {
        float cos = (float)Mathf.Cos(radians);
        float sin = (float)Mathf.Sin(radians);
        float invCos = 1.0f - cos;

        Matrix4x4 matrix = new Matrix4x4();
        matrix.m00 = invCos * axis.x * axis.x + cos;
        matrix.m01 = invCos * axis.x * axis.y + sin * axis.z;
        matrix.m02 = invCos * axis.x * axis.z - sin * axis.y;
        matrix.m03 = 0.0f;

        matrix.m10 = invCos * axis.x * axis.y - sin * axis.z;
        matrix.m11 = invCos * axis.y * axis.y + cos;
        matrix.m12 = invCos * axis.y * axis.z + sin * axis.x;
        matrix.m13 = 0.0f;

        matrix.m20 = invCos * axis.x * axis.z + sin * axis.y;
        matrix.m21 = invCos * axis.y * axis.z - sin * axis.x;
        matrix.m22 = invCos * axis.z * axis.z + cos;
        matrix.m23 = 0.0f;

        matrix.m30 = 0.0f;
        matrix.m31 = 0.0f;
        matrix.m32 = 0.0f;
        matrix.m33 = 1.0f;

        return matrix;
    }

    public static Vector3 RotateAroundArbitraryAxis(Vector3 point, Vector3 pivot, Vector3 axis, float radians)
    {
        // The axis is normalized here, so callers may pass any non-zero length; the point is moved
        // relative to the pivot, rotated and moved back, which rotates about a line through the
        // pivot.
        Matrix4x4 m = MatrixArbitraryAxis(axis.normalized, radians);
        Vector3 temp = point - pivot;
        Vector3 output = m.MultiplyPoint(temp);
        output += pivot;

        return output;
    }

    public static Vector3 RotateAroundArbitraryAxis(Vector3 vec, Vector3 axis, float radians)
    {
        Matrix4x4 m = MatrixArbitraryAxis(axis.normalized, radians);
        // Rotation about a line through the world origin.
        Vector3 output = m.MultiplyPoint(vec);
        return output;
    }

    /// <summary>
    /// Take an array of transforms and convert them to an array of their equivalent world positions.
    /// </summary>
    public static Vector3[] TransformsToWorldPositions(Transform[] transforms)
    {
        // Copies world positions at the time of the call; later moves of the transforms are not
        // reflected.
        Vector3[] pos = new Vector3[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            pos[i] = transforms[i].position;
        }

        return pos;
    }

    /// <summary>
    /// Take an array of transforms and convert them to an array of their equivalent world rotations.
    /// </summary>
    public static Quaternion[] TransformsToWorldRotations(Transform[] transforms)
    {
        // Copies world rotations at the time of the call, in the same order as the transforms.
        Quaternion[] rots = new Quaternion[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            rots[i] = transforms[i].rotation;
        }

        return rots;
    }

    public static Vector3 ClosestPointOnPath(Vector3[] path, Vector3 point, out int closestStartIndex)
    {
        closestStartIndex = -1;
        float shortestDistSqr = float.MaxValue;
        Vector3 closestPoint = Vector3.zero;

        // Strict < keeps the earliest segment on ties, so a point nearest a shared waypoint
        // reports the segment ending there. With fewer than two points the loop never runs and the
        // result is Vector3.zero with index -1.
        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i];
            Vector3 ptB = path[i + 1];
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < shortestDistSqr)
            {
                shortestDistSqr = distSqr;
                closestStartIndex = i;
                closestPoint = cp;
            }
        }

        return closestPoint;
    }

    /// <summary>
    /// Returns an unfilled result for an empty path; the path needs at least two waypoints for the
    /// segment lookups below.
    /// </summary>
    public static PathPointInfo ClosestPointOnPath(Transform[] path, float[] pathDistance, Vector3 point)
    {
        PathPointInfo output = new PathPointInfo();

        if (path.Length <= 0)
        {
            return output;
        }

        float pathLength = pathDistance[pathDistance.Length - 1];

        output.closestPointOnPath = ClosestPointOnPath(path, point, out int closestIndex);
        output.closestSegmentStartIndex = closestIndex;
        Vector3 pathStartPos = path[closestIndex].position;
        Vector3 pathEndPos = path[closestIndex + 1].position;
        output.pathDirection = (pathEndPos - pathStartPos).normalized;

        float dist = Vector3.Distance(output.closestPointOnPath, pathStartPos);
        // Cumulative distance to the segment start plus the distance into the segment, divided by
        // the total: distances {0, 4, 10} with the nearest point 3 units into segment 1 give (4 +
        // 3) / 10 = 0.7.
        output.percentageAlongPath = (dist + pathDistance[closestIndex]) / pathLength;

        return output;
    }

    public static Vector3 ClosestPointOnPath(Transform[] path, Vector3 point)
    {
        float shortestDistSqr = Mathf.Infinity;
        Vector3 closestPoint = Vector3.zero;

        // Same segment scan as the indexed overload, without reporting which segment won.
        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i].position;
            Vector3 ptB = path[i + 1].position;
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < shortestDistSqr)
            {
                shortestDistSqr = distSqr;
                closestPoint = cp;
            }
        }

        return closestPoint;
    }

    public static Vector3 ClosestPointOnPath(Transform[] path, Vector3 point, out int closestStartIndex)
    {
        closestStartIndex = -1;
        float shortestDistSqr = Mathf.Infinity;
        Vector3 closestPoint = Vector3.zero;

        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i].position;
            Vector3 ptB = path[i + 1].position;
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < shortestDistSqr)
            {
                shortestDistSqr = distSqr;
                closestStartIndex = i;
                closestPoint = cp;
            }
        }

        return closestPoint;
    }

    public static bool ClosestIntersectionPercentOnPath(Transform[] path, float[] pathDistances, Ray ray, out float closestPercent, float maxDist = float.PositiveInfinity)
    {
        float pathLength = pathDistances[pathDistances.Length - 1];

        // Converts the nearest ray hit into a fraction of total length using the cumulative
        // distance of its segment start; a miss gives 0 with false.
        if (ClosestIntersectionOnPath(path, ray, out Vector3 intersection, out int closestStartIndex, maxDist))
        {
            float distTillPathIndex = pathDistances[closestStartIndex];
            Vector3 posOnPathIndex = path[closestStartIndex].position;
            closestPercent = (distTillPathIndex + Vector3.Distance(posOnPathIndex, intersection)) / pathLength;
            return true;
        }

        closestPercent = 0;
        return false;
    }

    public static bool ClosestIntersectionOnPath(Transform[] path, Ray ray, out Vector3 closestPoint, out int closestStartIndex, float maxDist = float.PositiveInfinity)
    {
        closestStartIndex = -1;
        // The running best holds plain distance from the ray origin, not a squared one, so maxDist
        // is in world units and hits at or beyond it are ignored.
        float shortestDistSqr = maxDist;
        closestPoint = Vector3.zero;

        bool hitPath = false;

        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i].position;
            Vector3 ptB = path[i + 1].position;

            // Uses the projected ray test, so each segment whose closest approach falls within it
            // and ahead of the origin counts as hit, and the nearest such point to the ray origin
            // wins.
            if (RayLineSegmentProjIntersect(ray, ptA, ptB, out Vector3 cp))
            {
                float distSqr = Vector3.Distance(cp, ray.origin);
                if (distSqr < shortestDistSqr)
                {
                    hitPath = true;
                    shortestDistSqr = distSqr;
                    closestStartIndex = i;
                    closestPoint = cp;
                }
            }
        }

        return hitPath;
    }

    public static int ClosestSegmentOnPath(Transform[] path, Vector3 point)
    {
        // Returns -1 when the path has fewer than two waypoints.
        int closestSegmentStart = -1;

        float closestDistSqr = Mathf.Infinity;
        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i].position;
            Vector3 ptB = path[i + 1].position;
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < closestDistSqr)
            {
                closestDistSqr = distSqr;
                closestSegmentStart = i;
            }
        }
        return closestSegmentStart;
    }

    public static Vector3 ClosestPointOnPath(Transform[] path, int startIndex, int endIndex, Vector3 point, out int closestStartIndex)
    {
        // Walks backwards when endIndex is not greater than startIndex. Start 2, end 5 checks
        // segments (2,3), (3,4), (4,5); start 5, end 2 checks (5,4), (4,3), (3,2), and the
        // reported index is then the higher waypoint of the segment. Equal indexes check nothing
        // and return zero with -1.
        int step = endIndex <= startIndex ? -1 : 1;
        closestStartIndex = -1;

        float shortestDistSqr = Mathf.Infinity;
        Vector3 closestPoint = Vector3.zero;

        for (int ci = startIndex; ci != endIndex; ci += step)
        {
            Vector3 ptA = path[ci].position;
            Vector3 ptB = path[ci + step].position;
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < shortestDistSqr)
            {
                shortestDistSqr = distSqr;
                closestStartIndex = ci;
                closestPoint = cp;
            }
        }

        return closestPoint;
    }

    public static float ClosestDistanceToPath(Transform[] path, Vector3 point)
    {
        float closestDistSqr = Mathf.Infinity;
        for (int i = 0; i < path.Length - 1; i++)
        {
            Vector3 ptA = path[i].position;
            Vector3 ptB = path[i + 1].position;
            Vector3 cp = ClosestPointOnLineSegment(ptA, ptB, point);
            Vector3 diff = cp - point;
            float distSqr = diff.sqrMagnitude;
            if (distSqr < closestDistSqr)
            {
                closestDistSqr = distSqr;
            }
        }
        // The square root is taken once at the end; fewer than two waypoints leave it at infinity.
        return Mathf.Sqrt(closestDistSqr);
    }

    public static float GetClosestPercentageOnPath(Transform[] pathWayPoints, float[] wayPointDistances, Vector3 point)
    {
        float pathLength = wayPointDistances[wayPointDistances.Length - 1];

        // Same as ClosestPointDistanceOnPath divided by the total length, so the path needs at
        // least two waypoints.
        Vector3 closestPoint = ClosestPointOnPath(pathWayPoints, point, out int closestStartIndex);
        float distTillStartIndex = wayPointDistances[closestStartIndex];
        Vector3 posOnStartIndex = pathWayPoints[closestStartIndex].position;

        float dist = distTillStartIndex + Vector3.Distance(posOnStartIndex, closestPoint);
        return dist / pathLength;
    }

    public static float[] PathDistanceArray(Vector3[] wayPositions)
    {
        float[] totalDistance = new float[wayPositions.Length];

        // Entry 0 keeps the array's default 0: points (0,0,0), (3,4,0), (3,10,0) give {0, 5, 11}.
        for (int i = 1; i < totalDistance.Length; i++)
        {
            float distance = Vector3.Distance(wayPositions[i], wayPositions[i - 1]);
            totalDistance[i] = totalDistance[i - 1] + distance;
        }

        return totalDistance;
    }

    public static float[] PathDistanceArray(Transform[] wayPositions)
    {
        float[] totalDistance = new float[wayPositions.Length];

        for (int i = 1; i < totalDistance.Length; i++)
        {
            float distance = Vector3.Distance(wayPositions[i].position, wayPositions[i - 1].position);
            totalDistance[i] = totalDistance[i - 1] + distance;
        }

        return totalDistance;
    }

    public static float[] PathDistanceArray(Transform[] wayPositions, int startIndex, int endIndex)
    {
        float[] totalDistance = new float[wayPositions.Length];

        // Fills only the stretch from startIndex to endIndex, in the walking direction, with
        // distances measured from startIndex; every other entry stays 0. Start 5, end 2 fills
        // entries 4, 3 and 2 from entry 5's 0; equal indexes fill nothing.
        int i = endIndex <= startIndex ? -1 : 1;

        for (int ci = startIndex + i; ci != endIndex + i; ci += i)
        {
            float distance = Vector3.Distance(wayPositions[ci].position, wayPositions[ci - i].position);
            totalDistance[ci] = totalDistance[ci - i] + distance;
        }

        return totalDistance;
    }

    /// <summary>
    /// Gets a position on a path given a normalized percentage of how far along it is, and the wayPoint distance array.
    /// </summary>
    public static Vector3 GetPositionOnPath(Transform[] pathWayPoints, float[] wayPointDistances, float percent)
    {
        // Searches from the first waypoint.
        return GetPositionOnPath(0, pathWayPoints, wayPointDistances, percent);
    }

    /// <summary>
    /// Gets the index of the path segment that lies at the given normalized percentage along the path. Returns 0 if no segment matches.
    /// </summary>
    public static int GetPercentageSegmentOnPath(float[] pointDistanceArray, float percentage)
    {
        float pathLength = pointDistanceArray[pointDistanceArray.Length - 1];
        float distTillPos = pathLength * Mathf.Clamp01(percentage);

        int closestStartIndex = -1;
        // Counts entries up to the target among all but the last, so the count less one is the
        // segment holding the target. {0, 5, 11} at 0.5 gives target 5.5 and segment 1; at 1.0 it
        // also gives 1, the last segment. A single-entry array ends at -1 and falls back to 0.
        for (int i = 0; i < pointDistanceArray.Length - 1; i++)
        {
            if (pointDistanceArray[i] > distTillPos)
            {
                break;
            }
            ++closestStartIndex;
        }

        if (closestStartIndex >= 0 && closestStartIndex < pointDistanceArray.Length - 1)
        {
            return closestStartIndex;
        }

        return 0;
    }

    /// <summary>
    /// Gets a position on a path given a normalized percentage of how far along it is, and the wayPoint distance array. Also starts at a given path index. Assumes normailzed distance array e.g. 0 - totalDistance, not 0%-100%. Returns normalized percentage still.
    /// </summary>
    public static Vector3 GetPositionOnPath(int startIndex, Transform[] pathWayPoints, float[] wayPointDistances, float percent)
    {
        int closestStartIndex = 0;
        float pathLength = wayPointDistances[wayPointDistances.Length - 1];

        float distTillPos = pathLength * Mathf.Clamp01(percent);
        // Starts one below startIndex so that the first entry at or under the target moves the
        // index onto startIndex; entries before startIndex are skipped.
        closestStartIndex = startIndex - 1;
        for (int i = startIndex; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distTillPos)
            {
                break;
            }
            ++closestStartIndex;
        }


        // A percent of 1 counts every entry and lands on the last waypoint, which has no following
        // segment, so it is returned directly.
        if (closestStartIndex == pathWayPoints.Length - 1)
        {
            return pathWayPoints[closestStartIndex].position;
        }

        Vector3 closestPoint = pathWayPoints[closestStartIndex].position;
        Vector3 nextPoint = pathWayPoints[closestStartIndex + 1].position;
        float posOnPathIndex = wayPointDistances[closestStartIndex];

        float dist = distTillPos - posOnPathIndex;
        float segment = Vector3.Distance(nextPoint, closestPoint);
        // {0, 5, 11} at 0.5: target 5.5 is 0.5 into segment 1, whose length is 6, giving a lerp
        // fraction of about 0.083.
        float segmentPercent = dist / segment;

        return Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
    }

    public static float ClosestPointDistanceOnPath(Transform[] pathWayPoints, float[] wayPointDistances, Vector3 point)
    {
        // Returns distance along the path rather than a fraction; the path needs at least two
        // waypoints so that a segment index is found.
        Vector3 closestPoint = ClosestPointOnPath(pathWayPoints, point, out int closestStartIndex);
        float distTillStartIndex = wayPointDistances[closestStartIndex];
        Vector3 posOnStartIndex = pathWayPoints[closestStartIndex].position;

        float dist = distTillStartIndex + Vector3.Distance(posOnStartIndex, closestPoint);
        return dist;
    }

    public static float ClosestPointDistanceOnPath(Vector3[] pathWayPoints, float[] wayPointDistances, Vector3 point)
    {
        // Vector3 overload of the same lookup.
        Vector3 closestPoint = ClosestPointOnPath(pathWayPoints, point, out int closestStartIndex);
        float distTillStartIndex = wayPointDistances[closestStartIndex];
        Vector3 posOnStartIndex = pathWayPoints[closestStartIndex];

        float dist = distTillStartIndex + Vector3.Distance(posOnStartIndex, closestPoint);
        return dist;
    }

    public static float ClosestPointDistanceOnPath(Vector3[] pathWayPoints, float[] wayPointDistances, Vector3 point, out int closestSegmentStart)
    {
        // Also hands back the segment start index, which CreateRoundedPathOptimal uses to see when
        // it has moved onto another segment.
        Vector3 closestPoint = ClosestPointOnPath(pathWayPoints, point, out closestSegmentStart);
        float distTillStartIndex = wayPointDistances[closestSegmentStart];
        Vector3 posOnStartIndex = pathWayPoints[closestSegmentStart];

        float dist = distTillStartIndex + Vector3.Distance(posOnStartIndex, closestPoint);
        return dist;
    }

    public static float ClosestPointDistanceOnPath(Transform[] pathWayPoints, float[] wayPointDistances, Vector3 point, out int closestSegmentStart)
    {
        // Transform overload of the same lookup, also reporting the segment.
        Vector3 closestPoint = ClosestPointOnPath(pathWayPoints, point, out closestSegmentStart);
        float distTillStartIndex = wayPointDistances[closestSegmentStart];
        Vector3 posOnStartIndex = pathWayPoints[closestSegmentStart].position;

        float dist = distTillStartIndex + Vector3.Distance(posOnStartIndex, closestPoint);
        return dist;
    }

    public static Vector3 PathPositionFromDistance(Transform[] pathWayPoints, float[] wayPointDistances, float distance)
    {
        int closestStartIndex = -1;

        // Finds the last waypoint whose cumulative distance does not exceed the target. The
        // distance is not clamped: values past the total land on the last waypoint, and the target
        // must be at least the first entry.
        for (int i = 0; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distance)
            {
                break;
            }
            else
            {
                ++closestStartIndex;
            }
        }

        if (closestStartIndex == pathWayPoints.Length - 1)
        {
            return pathWayPoints[closestStartIndex].position;
        }

        // {0, 5, 11} at distance 8: index 1, remainder 3 over a segment of 6 gives the midpoint of
        // segment 1; exactly 5 gives waypoint 1 itself.
        float remainderDist = distance - wayPointDistances[closestStartIndex];
        Vector3 closestPoint = pathWayPoints[closestStartIndex].position;
        Vector3 nextPoint = pathWayPoints[closestStartIndex + 1].position;
        float segment = Vector3.Distance(closestPoint, nextPoint);

        //the percentage along on the current segment
        float segmentPercent = remainderDist / segment;

        return Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
    }

    public static Vector3 PathPositionFromDistance(Vector3[] pathWayPoints, float[] wayPointDistances, float distance)
    {
        // Vector3 overload of the same search and lerp.
        int closestStartIndex = -1;

        for (int i = 0; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distance)
            {
                break;
            }
            else
            {
                ++closestStartIndex;
            }
        }

        if (closestStartIndex == pathWayPoints.Length - 1)
        {
            return pathWayPoints[closestStartIndex];
        }

        float remainderDist = distance - wayPointDistances[closestStartIndex];
        Vector3 closestPoint = pathWayPoints[closestStartIndex];
        Vector3 nextPoint = pathWayPoints[closestStartIndex + 1];
        float segment = Vector3.Distance(closestPoint, nextPoint);

        //the percentage along on the current segment
        float segmentPercent = remainderDist / segment;

        return Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
    }

    public static Vector3 PathPositionFromDistance(Transform[] pathWayPoints, float[] wayPointDistances, float distance, out int closestSegmentStart)
    {
        // Same search, also reporting the segment, or the last waypoint index when the distance
        // reaches the end.
        closestSegmentStart = -1;

        for (int i = 0; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distance)
            {
                break;
            }
            else
            {
                ++closestSegmentStart;
            }
        }

        if (closestSegmentStart == pathWayPoints.Length - 1)
        {
            return pathWayPoints[closestSegmentStart].position;
        }

        float remainderDist = distance - wayPointDistances[closestSegmentStart];
        Vector3 closestPoint = pathWayPoints[closestSegmentStart].position;
        Vector3 nextPoint = pathWayPoints[closestSegmentStart + 1].position;
        float segment = Vector3.Distance(closestPoint, nextPoint);

        //the percentage along on the current segment
        float segmentPercent = remainderDist / segment;

        return Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
    }

    public static Vector3 PathPositionFromDistance(Vector3[] pathWayPoints, float[] wayPointDistances, float distance, out int closestSegmentStart)
    {
        // Vector3 version that also reports the segment index.
        closestSegmentStart = -1;

        for (int i = 0; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distance)
            {
                break;
            }
            else
            {
                ++closestSegmentStart;
            }
        }

        if (closestSegmentStart == pathWayPoints.Length - 1)
        {
            return pathWayPoints[closestSegmentStart];
        }

        float remainderDist = distance - wayPointDistances[closestSegmentStart];
        Vector3 closestPoint = pathWayPoints[closestSegmentStart];
        Vector3 nextPoint = pathWayPoints[closestSegmentStart + 1];
        float segment = Vector3.Distance(closestPoint, nextPoint);

        //the percentage along on the current segment
        float segmentPercent = remainderDist / segment;

        return Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
    }

    public static bool PointInRect(RectPoints rect, Vector3 point, Vector3 up)
    {
        // The point must lie on the PointOnLeft side of all four edges, walked top-right to
        // top-left, bottom-right to top-right, bottom-left to bottom-right and top-left to
        // bottom-left; points exactly on an edge count as outside.
        if (PointOnLeft(rect.topRight, rect.topLeft, up, point))
        {
            if (PointOnLeft(rect.btmRight, rect.topRight, up, point))
            {
                if (PointOnLeft(rect.btmLeft, rect.btmRight, up, point))
                {
                    return PointOnLeft(rect.topLeft, rect.btmLeft, up, point);
                }
            }
        }

        return false;
    }

    public static bool PointOnLeft(Vector3 lineStart, Vector3 lineEnd, Vector3 up, Vector3 point)
    {
        Vector3 lineDir = lineEnd - lineStart;
        // Cross of the line direction with up gives the side normal: a line along +X with up +Y
        // gives (0,0,1), so points with positive z return true and points on the line return
        // false.
        Vector3 perpDir = Vector3.Cross(lineDir, up);
        Vector3 pointDir = point - lineStart;
        return Vector3.Dot(perpDir, pointDir) > 0;
    }

    public static float PercentOnLineSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        // Uses the clamped closest point, so the result stays between 0 and 1; start and end must
        // differ.
        Vector3 closestPoint = ClosestPointOnLineSegment(lineStart, lineEnd, point);
        float lineLength = Vector3.Magnitude(lineEnd - lineStart);
        float toCP = Vector3.Magnitude(closestPoint - lineStart);
        return toCP / lineLength;
    }

    public static Vector3 PointOnLineSegment(Vector3 lineStart, Vector3 lineEnd, float percent)
    {
        Vector3 dir = lineEnd - lineStart;
        // Not clamped: percent below 0 or above 1 extrapolates past the ends.
        return lineStart + dir * percent;
    }

    public static bool PointInTriangle(Vector3 tri1, Vector3 tri2, Vector3 tri3, Vector3 up, Vector3 point)
    {
        bool b1 = PointOnLeft(tri1, tri2, up, point);
        bool b2 = PointOnLeft(tri2, tri3, up, point);
        bool b3 = PointOnLeft(tri3, tri1, up, point);

        // Inside when all three edge tests agree, which works for either winding. Because
        // PointOnLeft is strict, a point exactly on an edge gets false for that edge, so whether
        // it counts as inside depends on the winding.
        return b1 == b2 && b2 == b3;
    }

    public static PathPointInfo PathInfoAtPercent(Transform[] pathWayPoints, float[] wayPointDistances, float percent)
    {
        percent = Mathf.Clamp01(percent);
        float pathDist = wayPointDistances[wayPointDistances.Length - 1];
        float distTillGoal = percent * pathDist;

        //get segment distance is on on the way point list
        int closestStartIndex = -1;

        // Same segment search as PathPositionFromDistance; the clamped percent keeps the target
        // between 0 and the total.
        for (int i = 0; i < wayPointDistances.Length; i++)
        {
            if (wayPointDistances[i] > distTillGoal)
            {
                break;
            }
            else
            {
                ++closestStartIndex;
            }
        }

        // Clamped at 0 so that a path whose first waypoint is also its last does not index -1.
        int previousIndex = Mathf.Max(0, closestStartIndex - 1);

        //if it is the last point, the closest point is that point
        Vector3 posOnPath;
        Vector3 pathDir;

        if (closestStartIndex == pathWayPoints.Length - 1)
        {
            posOnPath = pathWayPoints[closestStartIndex].position;
            // At the last waypoint there is no following segment, so the direction comes from the
            // previous waypoint, and a single-waypoint path gets a zero direction.
            pathDir = pathWayPoints.Length == 1 ? Vector3.zero : posOnPath - pathWayPoints[previousIndex].position;
        }
        else
        {
            //find how far along the path we are on the segment
            float remainderDist = distTillGoal - wayPointDistances[closestStartIndex];

            Vector3 closestPoint = pathWayPoints[closestStartIndex].position;
            Vector3 nextPoint = pathWayPoints[closestStartIndex + 1].position;
            pathDir = (nextPoint - closestPoint).normalized;
            float segment = Vector3.Distance(closestPoint, nextPoint);

            //the percentage along on the current segment
            float segmentPercent = remainderDist / segment;
            posOnPath = Vector3.Lerp(closestPoint, nextPoint, segmentPercent);
        }

        // At the end the previous index is reported, so index + 1 is always a valid waypoint for
        // the caller.
        int segmentStartIndex = closestStartIndex == pathWayPoints.Length - 1 ? previousIndex : closestStartIndex;
        return new PathPointInfo() { percentageAlongPath = percent, pathDirection = pathDir, closestPointOnPath = posOnPath, closestSegmentStartIndex = segmentStartIndex };
    }

    /// <summary>
    /// Shifts every point sideways by perpendicularOffset using GetPerpXz; a path along +X with
    /// offset 1 moves to +Z, and a negative offset moves to the other side. At least two points are
    /// needed. GetPerpXz keeps the direction's y, so sloped segments also move points vertically.
    /// </summary>
    public static Vector3[] CreateOffsetPathXz(Vector3[] pathPoints, float perpendicularOffset)
    {
        Vector3[] output = new Vector3[pathPoints.Length];

        int i = 0;
        // The first point has only an outgoing segment to take its side from.
        Vector3 forward = (pathPoints[i + 1] - pathPoints[i]).normalized;
        Vector3 perp = GetPerpXz(forward);
        output[i] = pathPoints[i] + perp * perpendicularOffset;
        for (i = 1; i < pathPoints.Length - 1; i++)
        {
            Vector3 backward = (pathPoints[i] - pathPoints[i - 1]).normalized;
            backward = GetPerpXz(backward);
            forward = (pathPoints[i + 1] - pathPoints[i]).normalized;
            forward = GetPerpXz(forward);

            // Interior points move along the average of both neighbouring side directions, so at a
            // turn their distance from each adjoining segment is less than the offset.
            perp = (backward + forward).normalized;
            output[i] = pathPoints[i] + perp * perpendicularOffset;
        }

        {
            // After the loop i is the last index, which has only an incoming segment.
            Vector3 backward = (pathPoints[i] - pathPoints[i - 1]).normalized;
            perp = GetPerpXz(backward);
            output[i] = pathPoints[i] + perp * perpendicularOffset;
        }

        return output;
    }

    /// <summary>
    /// Walks from the first waypoint in steps of roundStep, each aimed at a point lookAheadDist
    /// further along the path, so corners are cut into a smooth curve. After each step the new
    /// point is projected back onto the path to get the travelled distance and its segment.
    /// </summary>
    public static List<Vector3> CreateRoundedPathOptimal(Transform[] pathPoints, float[] pathDistanceArray, float roundStep, float lookAheadDist)
    {
        // Stops one step short of the end so that the final waypoint, appended after the loop, is
        // not preceded by a point almost on top of it.
        float appendDist = pathDistanceArray[pathDistanceArray.Length - 1] - roundStep;
        float fullTravelDist = 0f;
        int pci = 0;

        Vector3 currPos = pathPoints[0].position;
        bool firstRun = false;
        List<Vector3> output = new List<Vector3>() { currPos };

        while (fullTravelDist < appendDist)
        {
            float lookPointDist = fullTravelDist + lookAheadDist;
            int closestSegmentStart;

            Vector3 lookPoint = UtilsMath.PathPositionFromDistance(pathPoints, pathDistanceArray, lookPointDist, out closestSegmentStart);

            Vector3 travelDir = (lookPoint - currPos).normalized;

            Vector3 nextPoint = currPos + travelDir * roundStep;

            // A step is kept when the look-ahead point sits on a different segment from the
            // current position, and on the iteration right after; steps where both share a segment
            // are dropped, since the straight line between kept points already covers them.
            bool pastSegment = closestSegmentStart != pci;

            if (pastSegment || firstRun)
            {
                output.Add(nextPoint);
            }

            firstRun = pastSegment;
            // Re-projecting the new point onto the path sets both the distance that ends the loop
            // and the segment used in the next comparison.
            fullTravelDist = UtilsMath.ClosestPointDistanceOnPath(pathPoints, pathDistanceArray, nextPoint, out pci);
            currPos = nextPoint;
        }

        output.Add(pathPoints[pathPoints.Length - 1].position);
        return output;
    }

    public static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        // Cubic Bezier in Bernstein form: t 0 gives p0, t 1 gives p3 and t 0.5 gives (p0 + 3 p1 +
        // 3 p2 + p3) / 8. t is not clamped.
        float iT = 1 - t;
        float iTSqr = iT * iT;
        float iTCube = iTSqr * iT;

        float tSqr = t * t;
        float tCube = tSqr * t;

        Vector3 b = iTCube * p0;
        b += 3 * iTSqr * t * p1;
        b += 3 * iT * tSqr * p2;
        b += tCube * p3;

        return b;
    }
}
