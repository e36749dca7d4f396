/*
 * Empty component marked ExecuteInEditMode; it only tags a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragDeployButton : MonoBehaviour {
  public UISprite dragSprite;
  public UISprite dragLine;
  /// <summary>
  /// The drag distance must be strictly greater than this value, in the units of the sprite
  /// parent's local space.
  /// </summary>
  public float minDeployDistance = 75;
  public List<EventDelegate> onDeploy = new List<EventDelegate>();

  protected Vector3 SpriteStartPosition;
  protected float dragDistance;

  private Bounds deployableArea;

  public void ResetDeployArea() {
    SetDeployArea(Utils.GetNguiScreenBounds(dragSprite));
  }

  public void SetDeployArea(Bounds newDeployArea) {
    deployableArea = newDeployArea;
  }

  protected virtual void OnDrawGizmosSelected() {
    UIPanel panel = Utils.GetScreenPanel(dragSprite);

    if (panel != null) {
      Gizmos.color = Color.blue;
      Utils.GizmosDrawBounds(deployableArea, panel.transform);
    }
  }

  protected virtual void Start() {
    SpriteStartPosition = dragSprite.transform.position;

    ResetDeployArea();

    // Without a CommandController the pause hook is skipped, but dragging and deploying still
    // work.
    if (SingletonMonobehavior<CommandController>.Exists == false) {
      return;
    }

    SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.Pause,
        OnPausedCommand);
  }

  protected virtual void OnPress(bool pressed) {
    if (pressed == false) {
      OnDragEnd();

      if (CanDeploy()) {
        OnDeploy();
      } else {
        Cancel();
      }

      // The sprite returns to its start position after either outcome, once OnDeploy or Cancel has
      // run.
      dragSprite.transform.position = SpriteStartPosition;
      OnDeployReset();
    }
  }

  public void OnPausedCommand(Command cmd) {
    Cancel();
  }

  public virtual void Cancel() {
    // Do nothing by default
  }

  protected virtual void OnDragStart() {
    var inputManager = SingletonMonobehavior<InputManager>.Instance;
    InputManager.Dragable dragable = null;

    inputManager.takeDraggingFocus(dragable);

    if (dragLine != null) {
      dragLine.gameObject.SetActive(true);
    }

    SpriteStartPosition = dragSprite.transform.position;

    dragDistance = 0;
  }

  protected virtual void OnDragEnd() {
    var inputManager = SingletonMonobehavior<InputManager>.Instance;
    InputManager.Dragable dragable = null;

    inputManager.releaseDraggingFocus(dragable);

    if (dragLine == null) {
      return;
    }

    dragLine.gameObject.SetActive(false);
  }

  protected virtual bool CanDeploy() {
    bool isLongDrag = (dragDistance > minDeployDistance);
    var dragPosition = Utils.WidgetOffsetFromRoot(dragSprite);
    // Both a long drag and an end point inside the area are required; failing either leads to
    // Cancel.
    bool isInRange = deployableArea.Contains(dragPosition);
    bool canDeploy = isLongDrag && isInRange;

    return canDeploy;
  }

  protected virtual void OnDeploy() {
    EventDelegate.Execute(onDeploy);
  }

  protected virtual void OnDeployReset() {
    if (dragLine != null) {
      var transform = dragLine.transform;

      transform.localPosition = Vector3.zero;
      dragLine.transform.localRotation = Quaternion.identity;
      // Collapses the line to a square as wide as its height until the next drag.
      dragLine.SetDimensions(dragLine.height, dragLine.height);
    }

    dragDistance = 0;
  }

  protected virtual void OnDrag(Vector2 delta) {
    var pos = dragSprite.transform.localPosition;

    // The start position is stored in world space, so it is converted into the parent's local
    // space to match localPosition. With a start at (0,0) and a sprite at (60,80), the distance is
    // 100, which passes the default 75.
    dragDistance = Vector3.Distance(pos,
        dragSprite.transform.parent.InverseTransformPoint(SpriteStartPosition));

    if (dragLine) {
      dragLine.transform.position = UtilsMath.Midpoint(SpriteStartPosition,
          dragSprite.transform.position);

      float angle = UtilsMath.LookAt2DAngle(dragSprite.transform.position - SpriteStartPosition,
          Vector3.right, Vector3.forward);

      // Rotates the line about Z so it points from the start position toward the sprite.
      dragLine.transform.eulerAngles = new Vector3(0, 0, angle);
      dragLine.SetDimensions((int)dragDistance, dragLine.height);
    }

    OnDragCanDeploy();
  }

  protected void OnDestroy() {
    SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.Pause,
        OnPausedCommand);
  }

  protected virtual bool OnDragCanDeploy() {
    return true;
  }
}
