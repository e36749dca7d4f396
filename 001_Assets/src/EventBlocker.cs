/*
 * Sizes four box colliders into a frame that blocks a rectangle except for an open hole of the
 * given width and height around a center point. BlockExcept works out the outer and hole edges,
 * and ResizeToBounds turns each edge pair into a collider center and size.
 */
using UnityEngine;
using System;
using UnityEngineInternal;
using Triggers;

[System.Serializable]
public class EventBlocker
{
    public BoxCollider topCollider;
    public BoxCollider leftCollider;
    public BoxCollider rightCollider;
    public BoxCollider bottomCollider;

    public void BlockExcept(Vector3[] corners, Vector3 center, float holeWidth, float holeHeight)
    {
        var bottomLeftCorner = corners[0];
        var topLeftCorner = corners[1];
        var topRightCorner = corners[2];

        var halfHoleHeight = holeHeight / 2f;
        var halfHoleWidth = holeWidth / 2f;

        var holeLeftX = center.x - halfHoleWidth;
        var holeRightX = center.x + halfHoleWidth;
        var holeTopY = center.y + halfHoleHeight;
        var holeBottomY = center.y - halfHoleHeight;

        // Only the corner spans are used, so the outer frame is always centered on the local
        // origin; corners at x -5 and 5 give outer edges -5 and 5.
        var halfWidth = Mathf.Abs((topRightCorner.x - topLeftCorner.x)) / 2f;
        var halfHeight = Mathf.Abs((topLeftCorner.y - bottomLeftCorner.y)) / 2f;
        var outerLeftX = -halfWidth;
        var outerRightX = halfWidth;
        var outerTopY = halfHeight;
        var outerBottomY = -halfHeight;
        
        // Top and bottom strips span the full width, while the side strips span the full height
        // and overlap them.
        ResizeToBounds(topCollider, outerLeftX, outerRightX, outerTopY, holeTopY);
        ResizeToBounds(leftCollider, outerLeftX, holeLeftX, outerTopY, outerBottomY);
        ResizeToBounds(rightCollider, holeRightX, outerRightX, outerTopY, outerBottomY);
        ResizeToBounds(bottomCollider, outerLeftX, outerRightX, holeBottomY, outerBottomY);
    }

    public static void ResizeToBounds(BoxCollider collider, float left, float right, float top, float bottom)
    {
        var width = right - left;
        var height = top - bottom;
        
        // For left -5 and right -1: width 4, centerX -3; the z center and depth stay as they were.
        var centerX = width/ 2f + left;
        var centerY = height/ 2f + bottom;
        
        collider.center = new Vector3(centerX, centerY, collider.center.z);
        collider.size = new Vector3(width, height, collider.size.z);
    }
}
