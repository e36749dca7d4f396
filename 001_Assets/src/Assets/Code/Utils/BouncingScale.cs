/*
 * Pulses an object's local scale evenly on all axes as a sine wave around the scale it had at
 * Start, advancing a phase each frame from scaled or unscaled time.
 */
using UnityEngine;

public class BouncingScale : MonoBehaviour {
  public float bounceAmount;
  public float bounceOffset;
  public bool frameRateDependant;
  public float speed = 1.0f;

  private float offset;
  private Vector3 startScale = Vector3.one;
  private Transform trans;

  protected void Start() {
    trans = transform;
    startScale = trans.localScale;
  }

  protected void Update() {
    doBounce();
  }

  private void doBounce() {
    float deltaTime;

    if (frameRateDependant) {
      deltaTime = Time.deltaTime;
    } else {
      deltaTime = Time.unscaledDeltaTime;
    }

    deltaTime *= this.speed;
    offset += deltaTime;

    // bounceOffset shifts the phase so several objects can pulse out of step; the same amount is
    // added to every axis, so a startScale of (2,1,1) with bounceAmount 0.2 ranges from
    // (1.8,0.8,0.8) to (2.2,1.2,1.2).
    var sinOffset = Mathf.Sin(offset + bounceOffset);
    var bounceScaleOffset = sinOffset * bounceAmount;
    Vector3 bouncingScale = startScale;
    
    bouncingScale.x += bounceScaleOffset;
    bouncingScale.y += bounceScaleOffset;
    bouncingScale.z += bounceScaleOffset;

    trans.localScale = bouncingScale;
  }
}
