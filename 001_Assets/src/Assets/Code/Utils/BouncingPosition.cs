/*
 * Moves an object's local position back and forth along one chosen axis as a sine wave around
 * where it stood at Start. The other two axes keep whatever value they already have each frame.
 */
using System;
using UnityEngine;

public class BouncingPosition : MonoBehaviour {
  public enum AxisOfMovement { X, Y, Z };

  public float bounceAmount;
  public AxisOfMovement bounceAxis;
  public bool frameRateDependant;
  public float speed = 1.0f;

  private float offset;
  private Vector3 startPos = Vector3.zero;
  private Transform trans;

  protected void Start() {
    trans = transform;
    startPos = trans.localPosition;
  }

  protected void Update() {
    doBounce();
  }

  private void doBounce() {
    float deltaTime;

    // With frameRateDependant false, the unscaled delta is used, so the bounce keeps running even
    // when Time.timeScale is zero.
    if (frameRateDependant) {
      deltaTime = Time.deltaTime;
    } else {
      deltaTime = Time.unscaledDeltaTime;
    }

    deltaTime *= this.speed;
    offset += deltaTime;

    // The offset swings between -bounceAmount and +bounceAmount; the phase grows by speed per
    // second, so speed 1 gives one full cycle about every 6.28 seconds.
    var sinOffset = Mathf.Sin(offset);
    var bouncePositionOffset = sinOffset * bounceAmount;
    Vector3 bouncingPos = trans.localPosition;

    switch (bounceAxis) {
      case AxisOfMovement.X:
        bouncingPos.x = startPos.x + bouncePositionOffset;
        break;

      case AxisOfMovement.Y:
        bouncingPos.y = startPos.y + bouncePositionOffset;
        break;

      case AxisOfMovement.Z:
        bouncingPos.z = startPos.z + bouncePositionOffset;
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    trans.localPosition = bouncingPos;
  }
}
