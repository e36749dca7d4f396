/*
 * Builds a flat strip mesh along every rail that a RailManager in the scene lists, and puts it on
 * that rail's own GameObject. GenerateMeshesOnly gathers the rails and collects each rail's points
 * into a RailData record. It then rounds those points into a smoothed path, drops the path onto
 * colliders below, and offsets it sideways into two parallel edges. The edges are triangulated and
 * written to the rail's MeshFilter and MeshRenderer. RailData carries each rail's state between
 * these stages, so the stages must run in that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GenerateRailMeshes : MonoBehaviour
{
    /// <summary>
    /// Both rounding constants are passed straight to UtilsMath.CreateRoundedPathOptimal.
    /// </summary>
    private const float MinVertexDistance = 0.025f;
    private const float MinBezierDistance = 0.35f;
    /// <summary>
    /// Half the strip width: each edge is offset this far to one side, so the strip is 0.1 wide.
    /// </summary>
    private const float Width = 0.05f;
    private const float HeightOffset = 0.02f;

    /// <summary>
    /// Public entry point; it logs and stops without changes if there is no RailManager or it
    /// yields no rails.
    /// </summary>
    public static void GenerateMeshesOnly()
    {
        RailManager railManager = FindObjectOfType<RailManager>();

        if (railManager == null)
        {
            Debug.Log("There is no railManager");
            return;
        }

        EntityRail[] allRails = GetAllRails(railManager);

        if(allRails == null || allRails.Length == 0)
        {
            Debug.Log("There are no railss");
            return;
        }

        UpdateRailMeshes(allRails);
    }

    /// <summary>
    /// Walks every system, then every path, then every rail, appending through Utils.AddUnique in
    /// that order.
    /// </summary>
    private static EntityRail[] GetAllRails(RailManager railManager)
    {
        List<EntityRail> allRails = new List<EntityRail>();

        for(int sys = 0; sys < railManager.entityRailSystems.Length; sys++)
        {
            EntityRailSystem entityRailSystem = railManager.entityRailSystems[sys];

            for(int e = 0; e < entityRailSystem.entityPaths.Length; e++)
            {
                EntityPath path = entityRailSystem.entityPaths[e];

                for(int r = 0; r < path.pathRails.Length; r++)
                {
                    EntityRail rail = path.pathRails[r];

                    Utils.AddUnique(allRails, rail);
                }
            }
        }

        return allRails.ToArray();
    }

    /// <summary>
    /// Needs railPointTrans and railPointsDistances already filled by CollectRailPointsOfRails, and
    /// fills roundedPoints in place on each record.
    /// </summary>
    private static void CreateRoundedPathsOfRails(RailData[] rails)
    {
        for(int i = 0; i < rails.Length; i++)
        {
            RailData rail = rails[i];

            List<Vector3> roundedPoints = UtilsMath.CreateRoundedPathOptimal(rail.railPointTrans, rail.railPointsDistances, MinVertexDistance, MinBezierDistance);
            rail.roundedPoints = roundedPoints.ToArray();
        }
    }

    /// <summary>
    /// Working record for one rail, filled in stages: points, transforms and distances first,
    /// roundedPoints second, then read by GenerateMesh.
    /// </summary>
    private class RailData
    {
        public EntityRail rail;
        public RailPoint[] railPoints;
        public Transform[] railPointTrans;
        public float[] railPointsDistances;

        public Vector3[] roundedPoints;
    }

    private static void UpdateRailMeshes(EntityRail[] allRails)
    {
        RailData[] railData = CollectRailPointsOfRails(allRails, true);
        CreateRoundedPathsOfRails(railData);

        foreach (RailData rail in railData)
        {
            GenerateMesh(rail);
        }
    }

    /// <summary>
    /// Vertex layout is the +Width edge in the first half and the -Width edge in the second half,
    /// so index i and i + debugPath.Length face each other across the strip.
    /// </summary>
    private static Mesh CreatePathMesh(Vector3[] path, string name)
    {
        Vector3[] debugPath = UtilsMath.CreateOffsetPathXz(path, Width);
        // U is the running length along the edge and V is 0 or 1, picking the side.
        Vector2[] texOffsets0 = CreateUvPath(debugPath, 0);

        Vector3[] debugPath2 = UtilsMath.CreateOffsetPathXz(path, -Width);
        Vector2[] texOffsets1 = CreateUvPath(debugPath, 1);
        Vector2[] texOffsets = Utils.CombineArrays(texOffsets0, texOffsets1);

        Vector3[] combinedPath = Utils.CombineArrays(debugPath, debugPath2);
        // Lifts every vertex 0.02 above the path so the strip sits just over the surface it was
        // dropped onto.
        UtilsMath.TranslatePath(combinedPath, Vector3.up * HeightOffset);

        int[] indices = CreateIndicesFromPolygonalPath(combinedPath, debugPath.Length, Vector3.up);

        Mesh debugMesh = new Mesh
        {
            name = "GeneratedRailMesh_" + name,
            vertices = combinedPath,
            uv = texOffsets,
            triangles = indices
        };

        debugMesh.RecalculateBounds();
        debugMesh.Optimize();

        return debugMesh;
    }

    /// <summary>
    /// Works in place, and the caller passes rail.roundedPoints directly, so the stored RailData
    /// points change too. A point with no hit within maxDistance keeps its position.
    /// </summary>
    private static void RaycastTravel(Vector3[] points, Vector3 direction, float maxDistance, float minBufferDistance)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Vector3 point = points[i];

            RaycastHit hit;
            if (Physics.Raycast(point, direction, out hit, maxDistance))
            {
                points[i] = hit.point + (direction * minBufferDistance);
            }
        }
    }

    private static void GenerateMesh(RailData rail)
    {
        GameObject go = rail.rail.gameObject;

        Vector3[] points = rail.roundedPoints;
        // A negative buffer along Vector3.down puts each hit point 0.0025 above the surface, for
        // example a hit at y 1.0 becomes y 1.0025.
        RaycastTravel(points, Vector3.down, 0.5f, -0.0025f);
        // Makes the vertices relative to the rail object's position, because the mesh is rendered
        // in that object's local space.
        UtilsMath.TranslatePath(points, -go.transform.position);

        Mesh debugMesh = CreatePathMesh(points, go.name);

        MeshFilter mf = go.GetComponent<MeshFilter>();

        if (mf == null)
        {
            mf = go.AddComponent<MeshFilter>();
        }
        // Replaces the shared mesh that was there before; a filter or renderer is added only when
        // missing.
        mf.sharedMesh = debugMesh;

        MeshRenderer mr = go.GetComponent<MeshRenderer>();

        if (mr == null)
        {
            mr = go.AddComponent<MeshRenderer>();
        }

        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mr.receiveShadows = false;
    }


    /// <summary>
    /// Expects at least one point, because index 0 is written before the loop.
    /// </summary>
    private static Vector2[] CreateUvPath(Vector3[] points, int tex)
    {
        Vector2[] texOffsets = new Vector2[points.Length];
        float currentUvOffset = 0;

        texOffsets[0] = new Vector2(currentUvOffset, tex);

        for (int r = 1; r < points.Length; r++)
        {
            currentUvOffset += Vector3.Distance(points[r], points[r - 1]);

            texOffsets[r] = new Vector2(currentUvOffset, tex);
        }

        return texOffsets;
    }

    /// <summary>
    /// middleIndex is the length of one edge. Each step i spans the quad between points i-1 and i
    /// on both edges with two triangles. For example, with middleIndex 3 and i = 1 it adds (1,0,3)
    /// and (1,4,3). An edge of n points gives 2(n-1) triangles.
    /// </summary>
    private static int[] CreateIndicesFromPolygonalPath(Vector3[] path, int middleIndex, Vector3 polyDirection)
    {
        List<int> indexBuffer = new List<int>(path.Length);

        for (int i = 1; i < middleIndex; i++)
        {
            AddIndicesRectangle(indexBuffer, path, i, i-1, i-1 + middleIndex, polyDirection);
            AddIndicesRectangle(indexBuffer, path, i, i + middleIndex, i - 1 + middleIndex, polyDirection);
        }

        return indexBuffer.ToArray();
    }

    private static void AddIndicesRectangle(List<int> indexBuffer, Vector3[] path, int idxTopLeft, int idxTopRight, int idxBottomLeft, Vector3 polyDirection)
    {
        // When Utils.IndexesClockwise returns false for these three indices against polyDirection,
        // they are added in reverse order.
        bool isClockwise = Utils.IndexesClockwise(path, idxTopLeft, idxTopRight, idxBottomLeft, polyDirection);

        if (isClockwise)
        {
            indexBuffer.Add(idxTopLeft);
            indexBuffer.Add(idxTopRight);
            indexBuffer.Add(idxBottomLeft);
        }
        else
        {
            indexBuffer.Add(idxBottomLeft);
            indexBuffer.Add(idxTopRight);
            indexBuffer.Add(idxTopLeft);
        }
    }

    /// <summary>
    /// With visualOnly false, every RailPoint found under the rail is returned, in
    /// GetComponentsInChildren order.
    /// </summary>
    public static RailPoint[] GetRailPoints(EntityRail rail, bool visualOnly)
    {
        RailPoint[] railPointsArray = rail.GetComponentsInChildren<RailPoint>();

        if (!visualOnly)
        {
            return railPointsArray;
        }

        List<RailPoint> railPoints = railPointsArray.ToList();
        for (int i = 0; i < railPoints.Count; i++)
        {
            RailPoint point = railPoints[i];
            if (point.ignoreForVisualCreation)
            {
                railPoints.RemoveAt(i);
                // Stepping back keeps the loop on the same index, which now holds the element that
                // followed the removed one.
                i--;
            }
        }

        return railPoints.ToArray();
    }

    private static RailData[] CollectRailPointsOfRails(EntityRail[] allRails, bool visualOnly)
    {
        RailData[] railData = new RailData[allRails.Length];
        for (int r = 0; r < allRails.Length; r++)
        {
            EntityRail rail = allRails[r];
            RailPoint[] railPoints = GetRailPoints(rail, visualOnly);

            Transform[] trans = new Transform[railPoints.Length];
            for (int i = 0; i < railPoints.Length; i++)
            {
                trans[i] = railPoints[i].transform;
            }

            // Distances are taken from the transforms of the kept points only, so points skipped
            // for visuals do not count.
            float[] railPointsDistances = UtilsMath.PathDistanceArray(trans);

            railData[r] = new RailData
            {
                rail = rail,
                railPoints = railPoints,
                railPointTrans = trans,
                railPointsDistances = railPointsDistances
            };
        }

        return railData;
    }

    private static List<EntityRail> FindRails()
    {
        List<EntityRail> rails = new List<EntityRail>();

        Object[] objects = FindObjectsOfType(typeof(EntityRail));
        foreach (Object o in objects)
        {
            GameObject go = o as GameObject;
            if (!go) continue;

            EntityRail entityRail = go.GetComponent<EntityRail>();
            if (!entityRail) continue;

            rails.Add(entityRail);
        }

        return rails;
    }
}
