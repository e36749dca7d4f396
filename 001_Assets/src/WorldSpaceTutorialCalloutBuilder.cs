/*
 * Places a tutorial callout over a 3D object seen through a camera. Build turns the object's
 * viewport position into BattleScreen local coordinates and sizes the mask panel from the object's
 * projected extents times overDrawRatio. It places the message on the side named by the alignment,
 * pulls it back on screen if needed, and can show the arrow. SetScreenBlockers reuses the position
 * and size stored by Build to disable battle camera input, block events outside that rectangle and
 * fit the intermediary button's collider over it, so Build must run first. SetCallback routes the
 * intermediary button's click to the given callback.
 */
using UnityEngine;

public class WorldSpaceTutorialCalloutBuilder : TutorialCalloutBuilder
{
    private WorldSpaceObjectContext wsContext;

    /// <summary>
    /// Callout centre in BattleScreen local units, set by Build and reused by SetScreenBlockers.
    /// </summary>
    private Vector3 position = Vector3.zero;

    /// <summary>
    /// Projected object size as a viewport fraction, not in units; it is multiplied by screenSize
    /// and overDrawRatio wherever a size in units is needed.
    /// </summary>
    private Rect size = default(Rect);

    /// <summary>
    /// Treated as half-width and half-height: Build maps viewport 0..1 onto -width..width.
    /// </summary>
    private Rect screenSize = default(Rect);

    public WorldSpaceTutorialCalloutBuilder(WorldSpaceObjectContext worldSpaceContext, TutorialCallout tutCallout)
    {
        this.wsContext = worldSpaceContext;
        this.callout = tutCallout;
    }

    public override bool Build()
    {
        WorldSpaceObjectContext worldSpaceObjectContext = this.wsContext;
        if (worldSpaceObjectContext == null)
        {
            return false;
        }
        bool flag = this.wsContext.gameObj == null;
        if (flag || this.wsContext.camera == null)
        {
            return false;
        }
        GameObject gameObject = GameObject.Find("BattleScreen");
        if (gameObject == null)
        {
            return false;
        }
        BattleScreen battleScreen = null;
        battleScreen = gameObject.gameObject.GetComponentInChildren<BattleScreen>();
        if (battleScreen == null)
        {
            return false;
        }
        this.screenSize = BattleScreen.GetBattleScreenExtents(battleScreen);
        GameObject gameObj = this.wsContext.gameObj;
        Transform transform = gameObj.transform;
        Camera camera = this.wsContext.camera;
        Vector3 vector = camera.WorldToViewportPoint(transform.position);
        // Viewport coordinates run from 0 to 1 across the camera view; an object outside that
        // range gets no callout and Build returns false.
        if (vector.x > 1f || vector.x < 0f || vector.y < 0f || vector.y > 1f)
        {
            return false;
        }
        // For a point behind the camera (z < 0), y is negated.
        if (vector.z < 0f)
        {
            vector.y = -vector.y;
        }
        // Example: half extents 480 by 270 and viewport (0.75, 0.5) give position (0.75 * 960 -
        // 480, 0.5 * 540 - 270) = (240, 0).
        this.position = new Vector3(vector.x * 2f * this.screenSize.width - this.screenSize.width, vector.y * 2f * this.screenSize.height - this.screenSize.height, 0f);
        this.callout.MaskPanel.transform.localPosition = this.position;
        Collider component = gameObj.GetComponent<Collider>();
        float x;
        float y;
        // Without a collider, objectBounds width and height are used as the distances either side
        // of the centre, like collider extents.
        if (component == null)
        {
            x = this.wsContext.objectBounds.width;
            y = this.wsContext.objectBounds.height;
        }
        else
        {
            x = component.bounds.extents.x;
            y = component.bounds.extents.y;
        }
        // Projects points one distance either side along the object's right axis for width, and
        // along its forward axis (not up) for height.
        Vector3 a = camera.WorldToViewportPoint(transform.position + x * transform.right);
        Vector3 a2 = camera.WorldToViewportPoint(transform.position - x * transform.right);
        Vector3 a3 = camera.WorldToViewportPoint(transform.position + y * transform.forward);
        Vector3 b = camera.WorldToViewportPoint(transform.position - y * transform.forward);
        this.size.width = a.x - a2.x;
        this.size.height = a3.y - b.y;
        // Mask size in units is viewport span times overDrawRatio times the half-screen size.
        // Example: span 0.1, ratio 1.5 and half width 480 give 72.
        this.callout.MaskPanel.SetRect(0f, 0f, this.size.width * this.wsContext.overDrawRatio * this.screenSize.width, this.size.height * this.wsContext.overDrawRatio * this.screenSize.height);
        this.callout.MessageLabel.text = this.wsContext.message;
        this.callout.MessageLabel.transform.localPosition = this.position;
        UILabel messageLabel = this.callout.MessageLabel;
        // Offsets from the object centre. Bottom moves down by the label height plus the full
        // scaled mask height. Left and Right move out by half the label width plus half the scaled
        // mask width. Any other pivot moves up by the label height plus half the scaled mask
        // height.
        switch (this.wsContext.alignment)
        {
            case UIWidget.Pivot.Bottom:
                this.callout.MessageLabel.transform.localPosition += new Vector3(0f, -messageLabel.height - this.size.height * this.wsContext.overDrawRatio * this.screenSize.height, 0f);
                break;
            case UIWidget.Pivot.Left:
                this.callout.MessageLabel.transform.localPosition += new Vector3(-(messageLabel.width / 2) - this.size.width / 2f * this.wsContext.overDrawRatio * this.screenSize.width, 0f, 0f);
                break;
            case UIWidget.Pivot.Right:
                this.callout.MessageLabel.transform.localPosition += new Vector3((float)(messageLabel.width / 2) + this.size.width / 2f * this.wsContext.overDrawRatio * this.screenSize.width, 0f, 0f);
                break;
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.TopRight:
            default:
                this.callout.MessageLabel.transform.localPosition += new Vector3(0f, messageLabel.height + this.size.height / 2f * this.wsContext.overDrawRatio * this.screenSize.height, 0f);
                break;
        }
        // Repositions only when a label edge is past the half width; the base helper then centres
        // the label or shifts it by its overshoot plus 75.
        if (this.IsMessageOffscreen())
        {
            this.ResizeMessageLabel();
        }
        // The arrow starts at the object centre and is raised by half of size.height.
        if (this.wsContext.showArrow)
        {
            this.callout.Arrow.gameObject.SetActive(true);
            this.callout.Arrow.transform.localPosition = this.position;
            this.callout.Arrow.transform.localPosition += new Vector3(0f, this.size.height / 2f, 0f);
        }
        return true;
    }

    public override bool SetScreenBlockers()
    {
        WorldSpaceObjectContext worldSpaceObjectContext = this.wsContext;
        if (worldSpaceObjectContext == null)
        {
            return false;
        }
        // Camera input is turned off and flagged on the callout before any of the UI checks below
        // run.
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            CameraRailMovement battleCamera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
            battleCamera.disableInput();
            this.callout.battleCameraInputIsDisabled = true;
        }
        UIRoot uiroot = StateMachineManager.GetUIRoot();
        if (uiroot == null)
        {
            return false;
        }
        UIPanel component = uiroot.gameObject.GetComponent<UIPanel>();
        if (component == null)
        {
            return false;
        }
        // Passes the root panel's corners and the mask rectangle's centre and scaled size to
        // BlockExcept.
        this.callout.eventBlockers.BlockExcept(component.localCorners, this.position, this.size.width * this.screenSize.width * this.wsContext.overDrawRatio, this.size.height * this.screenSize.height * this.wsContext.overDrawRatio);
        this.callout.intermediaryButton.enabled = true;
        BoxCollider component2 = this.callout.intermediaryButton.GetComponent<BoxCollider>();
        if (component2 == null)
        {
            Debug.LogError("This button needs a box collider for tutorial callouts to work.");
            return false;
        }
        // Centre and size match the mask rectangle, with zero depth.
        component2.center = this.position;
        component2.size = new Vector3(this.size.width * this.screenSize.width * this.wsContext.overDrawRatio, this.size.height * this.screenSize.height * this.wsContext.overDrawRatio, 0f);
        return true;
    }

    /// <summary>
    /// Clears buttonCallback and sets the click handler with EventDelegate.Set, which replaces any
    /// entries already in onClick.
    /// </summary>
    public override bool SetCallback(EventDelegate.Callback callback)
    {
        WorldSpaceObjectContext worldSpaceObjectContext = this.wsContext;
        if (worldSpaceObjectContext == null)
        {
            return false;
        }
        this.callout.buttonCallback = null;
        EventDelegate.Set(this.callout.intermediaryButton.onClick, callback);
        return true;
    }
}
