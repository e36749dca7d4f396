/*
 * Holds camera rail tuning values as a Unity component, so each can be set per object in the
 * Inspector; nothing shown here reads them.
 */
using UnityEngine;
using System;

public class CameraRailMovementData : MonoBehaviour
{
    /// <summary>
    /// Range only makes the Inspector show a slider from -10 to 10; values assigned from code are
    /// not clamped.
    /// </summary>
    [Range(-10f, 10f)]
    public float zoom0XAngleAdjust;
    [Range(-10f, 10f)]
    public float zoom1XAngleAdjust;
    public float moveSpeed = 12;
    public float zoomSpeed = 0.1f;
    public float initialCameraPercentOnRail = 0.6f;
    public float maxZoomPercent = 1.33f;
    public float panTime = 5;
    public float zoomTime = 10;
    public float flickFriction = 1;
    public float maxFlickVelocity = 0.5f;
    public float pitchDampening = 10;
    public float softWallThickness = 0.2f;
    public float cameraShakeIntensity = 1;
    public float cameraShakeFalloff = 1;
    public float autoZoomPercSpeed = 1;
    public float autoMoveSpeed = 1;
    public float autoMoveMaxTime = 1;
}
