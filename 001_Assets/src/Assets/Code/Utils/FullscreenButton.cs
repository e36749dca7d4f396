/*
 * Stretches the tween target's widget and this object's box collider to the display's current
 * resolution and redoes this whenever that resolution changes. It also pins the object to world x
 * and y zero every frame.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class FullscreenButton : MonoBehaviour {
  private Resolution prevResolution;

  private Transform trans;
  private UIButton button;
  private BoxCollider colliderComponent;
  private UIWidget uiWidget;

  protected void Start() {
    trans = transform;
    button = GetComponent<UIButton>();
    colliderComponent = GetComponent<Collider>() as BoxCollider;
    // The widget comes from the button's tweenTarget, which must carry a UIWidget, rather than
    // from this object.
    uiWidget = button.tweenTarget.GetComponent<UIWidget>();

    // Free aspect lets MakeFullscreen set width and height independently.
    uiWidget.keepAspectRatio = UIWidget.AspectRatioSource.Free;

    MakeFullscreen();
  }

  protected void Update() {
    if (UnityEngine.Screen.currentResolution.width != prevResolution.width
        || UnityEngine.Screen.currentResolution.height != prevResolution.height) {
      MakeFullscreen();
    }
    if (trans.position.x != 0 || trans.position.y != 0) {
        trans.position = new Vector3(0, 0, trans.position.z);
    }
	}

  public void MakeFullscreen() {
    // This is stored before the root check, so Update does not retry every frame when there is no
    // root.
    prevResolution = Screen.currentResolution;

    var root = uiWidget.root;

    if (root == null) {
      return;
    }

    var panel = root.GetComponent<UIPanel>();

    if (panel != null) {
      int width = Mathf.CeilToInt(Screen.currentResolution.width);
      int height = Mathf.CeilToInt(Screen.currentResolution.height);

      uiWidget.width = width;
      uiWidget.height = height;

      colliderComponent.size = new Vector3(width, height);
    }
  }
}
