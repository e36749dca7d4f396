/*
 * Wraps the UIWidget on this object and exposes it through Widget; starting and ending a drag on
 * it makes InputManager take and release dragging focus with a null target.
 */
using UnityEngine;

public class DeadZoneWidget : MonoBehaviour {
    UIWidget widget;
    public UIWidget Widget {
        get { return widget; }
    }

    void Awake() {
        widget = GetComponent<UIWidget>();
    }

    public void OnDragStart() {
        SingletonMonobehavior<InputManager>.Instance.takeDraggingFocus(null);
    }

    public void OnDragEnd() {
        SingletonMonobehavior<InputManager>.Instance.releaseDraggingFocus(null);
    }
}
