/*
 * Sizes every UIWidget on this object to the area of the root UIPanel plus padding, in edit mode
 * as well as in play. LateUpdate watches Screen.width and Screen.height and calls MakeFullscreen
 * on any change. The chosen ScalingMode then either sets both sides, or sets one side and lets the
 * widget keep its aspect ratio so it fits inside or covers the area.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class FullscreenWidget : MonoBehaviour {
  public enum ScalingMode { Fill, AspectFit, AspectFill }

  public ScalingMode scaleMode;
  public Vector2 padding;

  private int screenWidth;
  private int screenHeight;

  protected void Start() {
    MakeFullscreen();
  }

  protected void LateUpdate() {
    // Both fields start at zero and Start does not set them, so the first LateUpdate resizes again
    // after Start's call.
    if (Screen.width != screenWidth || Screen.height != screenHeight) {
      screenWidth = Screen.width;
      screenHeight = Screen.height;
      MakeFullscreen();
    }
  }

  public void MakeFullscreen() {
    var widget = GetComponent<UIWidget>();
    var root = widget.root;

    if (root == null) {
      return;
    }

    var panel = root.GetComponent<UIPanel>();

    if (panel != null) {
      // Corners 0 and 2 are the bottom-left and top-right corners of the panel in its local space.
      var corners = panel.localCorners;
      Vector3 min = corners[0];
      Vector3 max = corners[2];

      float width = Mathf.Abs(max.x - min.x) + padding.x;
      float height = Mathf.Abs(max.y - min.y) + padding.y;

      scale(width, height);
    }
  }

  private void scale(float width, float height) {
    switch (scaleMode) {
      case ScalingMode.AspectFit:
        scaleAspectFit(width, height);
        break;
      case ScalingMode.AspectFill:
        scaleAspectFill(width, height);
        break;
      case ScalingMode.Fill:
        scaleFill(width, height);
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  private void scaleAspectFit(float width, float height) {
    var widgets = GetComponents<UIWidget>();

    for (int index = 0; index < widgets.Length; ++index) {
      var widget = widgets[index];
      var ratio = width / widget.width;

      float currentRatio;

      // When the width ratio is the smaller one, matching the width keeps the widget inside the
      // height; for example, a 100x50 widget in a 400x400 area gives ratios 4 and 8, so width
      // becomes 400 and the height follows at 200.
      if (ratio < (currentRatio = height / widget.height)) {
        widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        widget.width = Mathf.CeilToInt(width);
      } else {
        widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        widget.height = Mathf.CeilToInt(height);
      }
    }
  }

  private void scaleAspectFill(float width, float height) {
    var widgets = GetComponents<UIWidget>();

    for (int index = 0; index < widgets.Length; ++index) {
      var widget = widgets[index];
      var ratio = width / widget.width;
      float currentRatio;

      // The reversed test covers the whole area instead: the same 100x50 widget in 400x400 takes
      // the height branch and becomes 800x400, overflowing the width.
      if (ratio > (currentRatio = height / widget.height)) {
        widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        widget.width = Mathf.CeilToInt(width);
      } else {
        widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        widget.height = Mathf.CeilToInt(height);
      }
    }
  }

  private void scaleFill(float width, float height) {
    var widgets = GetComponents<UIWidget>();

    for (int index = 0; index < widgets.Length; ++index) {
      var widget = widgets[index];

      widget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
      widget.width = Mathf.CeilToInt(width);
      widget.height = Mathf.CeilToInt(height);
    }
  }
}
