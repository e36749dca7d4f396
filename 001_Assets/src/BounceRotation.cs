/*
 * Rocks the object's local rotation back and forth on one Euler axis with a sine wave centered on
 * the rotation it had in Start. Each frame a timer advances by delta time times speed, and the
 * chosen axis is set to its start angle plus sin(timer) times the amplitude. The other two axes
 * keep their current values.
 */
using System;
using UnityEngine;

public class BounceRotation : MonoBehaviour
{
    public AxisOfRotation bounceAxis = AxisOfRotation.X;
    public float bounceAmountDegrees = 0f;
    public float speed = 1f;
    public bool frameRateDependant = false;

    private float internalTimer = 0;
    private Vector3 originalLocalEulerAngles;
    private Transform thisTransform;
    
    protected void Start()
    {
        this.thisTransform = this.transform;
        this.originalLocalEulerAngles = this.thisTransform.localRotation.eulerAngles;
    }
    
    protected void Update()
    {
        this.UpdateRotationOverTime();
    }
    
    private void UpdateRotationOverTime()
    {
        float timeToUse;

        // Scaled delta time follows Time.timeScale, so the bounce pauses with the game, while
        // unscaled time keeps it moving.
        if (this.frameRateDependant)
        {
            timeToUse = Time.deltaTime;
        }
        else
        {
            timeToUse = Time.unscaledDeltaTime;
        }

        this.internalTimer = this.internalTimer + (timeToUse * this.speed);
        float sinusoidalValue = Mathf.Sin(this.internalTimer);
        // With speed 1 and amplitude 10, after about 1.57 seconds sin is 1 and the axis sits 10
        // degrees past its start.
        float currentMotionOverTime = sinusoidalValue * this.bounceAmountDegrees;
        Vector3 angles = this.thisTransform.localRotation.eulerAngles;

        switch (this.bounceAxis)
        {
            case AxisOfRotation.X:
                angles.x = this.originalLocalEulerAngles.x + currentMotionOverTime;
                break;

            case AxisOfRotation.Y:
                angles.y = (this.originalLocalEulerAngles.y + currentMotionOverTime);
                break;

            case AxisOfRotation.Z:
                angles.z = (this.originalLocalEulerAngles.z + currentMotionOverTime);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        this.thisTransform.localRotation = Quaternion.Euler(angles);
    }
    
    public enum AxisOfRotation
    {
        X,
        Y,
        Z
    };
}
