/*
 * Places the object on one of nine points of the root UI panel: a corner, a side midpoint or the
 * centre. UpdateAnchor finds the UIRoot of the required UIWidget, reads the local corners of that
 * root's UIPanel and writes the chosen point to the transform's localPosition. This runs once in
 * Start, so a later change to the panel size needs another UpdateAnchor call.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AnchorScreen : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side;

    public void Start()
    {
        UpdateAnchor();
    }

    [ExecuteInEditMode]
    public void Update()
    {
    }

    public void UpdateAnchor()
    {
        var widget = GetComponent<UIWidget>();

        UIRoot root = widget.root;
        // With no root, or no panel on the root, the position is left unchanged.
        if (root != null)
        {
            var panel = root.GetComponent<UIPanel>();

            if (panel != null)
            {
                SetSide(transform, side, panel.localCorners);
            }
        }
    }

    private static void SetSide(Transform t, Side side, Vector3[] panelCorners)
    {
        Vector3 a = panelCorners[0]; // Bottom-left
        Vector3 b = panelCorners[1]; // Top-left
        Vector3 c = panelCorners[2]; // Top-right
        Vector3 d = panelCorners[3]; // Bottom-right

        Vector3 pos;
        switch (side)
        {
            case Side.BottomLeft:
                pos = a;
                break;
            case Side.Left:
                // Side positions are midpoints of the two corners bounding that edge.
                Vector3 lMidpoint = UtilsMath.Midpoint(a, b);
                pos = lMidpoint;
                break;
            case Side.TopLeft:
                pos = b;
                break;
            case Side.Top:
                Vector3 tMidpoint = UtilsMath.Midpoint(c, b);
                pos = tMidpoint;
                break;
            case Side.TopRight:
                pos = c;
                break;
            case Side.Right:
                Vector3 rMidpoint = UtilsMath.Midpoint(c, d);
                pos = rMidpoint;
                break;
            case Side.BottomRight:
                pos = d;
                break;
            case Side.Bottom:
                Vector3 bMidpoint = UtilsMath.Midpoint(a, d);
                pos = bMidpoint;
                break;
            // The centre is the midpoint of the top and bottom midpoints. For example, corners at
            // x ±480 and y ±320 give a top midpoint of (0,320), a bottom midpoint of (0,-320) and
            // a centre of (0,0).
            case Side.Center:
                Vector3 m = UtilsMath.Midpoint(c, b);
                Vector3 n = UtilsMath.Midpoint(a, d);
                pos = UtilsMath.Midpoint(m, n);
                break;
            default:
                // Reached only by a Side value outside the nine named members, such as one cast
                // from an integer.
                throw new ArgumentOutOfRangeException();
        }

        t.localPosition = pos;
    }
}
