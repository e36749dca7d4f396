/*
 * Calls drawbone on its own transform every frame and whenever gizmos are drawn.
 */
using UnityEngine;

public partial class DrawDebugBones : SingletonMonobehavior<DrawDebugBones> {
  [Range(0.005f, 0.5f)]
  private float size = 0.05f;

  private void Update() {
    drawbone(transform);
  }

  private void OnDrawGizmos() {
    drawbone(transform);
  }
}
