/*
 * Draws a bone tree as gizmos, with a line and a wire sphere for each child, recursively.
 */
using UnityEngine;

public partial class DrawDebugBones {
  private void drawbone(Transform bone) {
    foreach (Transform child in bone) {
      Gizmos.DrawLine(bone.position, child.position);
      Gizmos.DrawWireSphere(child.position, size);
      drawbone(child);
    }
  }
}
