/*
 * Serializable inspector data for two lines that fan out from a tower at set yaw angles and a set
 * length. Helpers return the world direction of each line and draw the resulting triangle as
 * gizmos.
 */
using UnityEngine;

[System.Serializable]
public struct TowerAdjacencyLine
{
    [Range(1.0f, 3.0f)]
    public float distance;

    [Range(-360f, 360f)]
    public float angle1;
    [Range(-360f, 360f)]
    public float angle2;

    public Vector3 GetLineDir1(Transform parentTrans)
    {
        // Rotates forward by angle1 about the vertical axis, then by the parent's rotation.
        // Example: with an unrotated parent, angle1 90 gives world +x.
        return parentTrans.rotation * Quaternion.AngleAxis(angle1, Vector3.up) * Vector3.forward;
    }

    public Vector3 GetLineDir2(Transform parentTrans)
    {
        return parentTrans.rotation * Quaternion.AngleAxis(angle2, Vector3.up) * Vector3.forward;
    }

    public void GizmosDraw(Transform parentTrans)
    {
        if (parentTrans == null) return;

        Ray ray = new Ray
        {
            origin = parentTrans.position,
            direction = GetLineDir1(parentTrans)
        };
        Vector3 p2 = ray.GetPoint(distance);

        ray.direction = GetLineDir2(parentTrans);
        Vector3 p3 = ray.GetPoint(distance);

        Gizmos.DrawLine(ray.origin, p2);
        Gizmos.DrawLine(ray.origin, p3);
        Gizmos.DrawLine(p2, p3);
    }
}
