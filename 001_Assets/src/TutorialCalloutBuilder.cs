/*
 * Base for placing tutorial callouts. CreateBuilder picks a subclass from the exact runtime type
 * of the context: WidgetContext, ButtonContext or WorldSpaceObjectContext. Build,
 * SetScreenBlockers and SetCallback are overridable and just return true here. The protected
 * helpers let subclasses keep the callout's message label inside the screen horizontally. They
 * compare label edges, measured from the centre, with the half-screen width from
 * GetScreenHalfSizeActual, in UIRoot virtual units.
 */
using System;
using UnityEngine;

public class TutorialCalloutBuilder
{
    protected Context context;
    protected TutorialCallout callout;

    /// <summary>
    /// Types are compared with ==, so a class derived from one of these contexts gets null. A null
    /// context throws at GetType.
    /// </summary>
    public static TutorialCalloutBuilder CreateBuilder(Context context, TutorialCallout tutCallout)
    {
        Type type = context.GetType();
        Type typeFromHandle = typeof(WidgetContext);
        if (type == typeFromHandle)
        {
            WidgetContext widgetContext = context as WidgetContext;
            return new WidgetTutorialCalloutBuilder(widgetContext, tutCallout);
        }
        Type type2 = context.GetType();
        Type typeFromHandle2 = typeof(ButtonContext);
        if (type2 == typeFromHandle2)
        {
            ButtonContext buttonContext = context as ButtonContext;
            return new ButtonTutorialCalloutBuilder(buttonContext, tutCallout);
        }
        if (context.GetType() == typeof(WorldSpaceObjectContext))
        {
            WorldSpaceObjectContext worldSpaceContext = context as WorldSpaceObjectContext;
            return new WorldSpaceTutorialCalloutBuilder(worldSpaceContext, tutCallout);
        }
        return null;
    }

    public virtual bool Build()
    {
        return true;
    }

    public virtual bool SetScreenBlockers()
    {
        return true;
    }

    public virtual bool SetCallback(EventDelegate.Callback callback)
    {
        return true;
    }

    /// <summary>
    /// Three cases are tried in order. First, a label that together with the 75-unit margin is as
    /// wide as the screen is centred and set to 90% of the screen width. Otherwise a label past the
    /// left edge moves right by its overshoot plus the margin. Otherwise one past the right edge
    /// moves left the same way. Example: half width 640, label width 400 at x = -600 gives a left
    /// edge at 800, overshoot 160, new x = -600 + 160 + 75 = -365.
    /// </summary>
    protected void ResizeMessageLabel()
    {
        int num = 75;
        this.callout.MessageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
        Rect screenHalfSizeActual = this.GetScreenHalfSizeActual();
        Rect rect2 = screenHalfSizeActual;
        Vector3 localPosition = this.callout.MessageLabel.transform.localPosition;
        if (this.callout.MessageLabel.width + num >= rect2.width * 2f)
        {
            this.callout.MessageLabel.transform.localPosition = new Vector3(0f, localPosition.y, 0f);
            this.callout.MessageLabel.width = (int)(rect2.width * 2f * 0.9f);
            return;
        }
        if (this.MessageOffscreenLeft(rect2))
        {
            int num2 = (int)(Math.Abs(localPosition.x - (float)(this.callout.MessageLabel.width / 2)) - rect2.width);
            this.callout.MessageLabel.transform.localPosition = new Vector3(localPosition.x + (float)num2 + (float)num, localPosition.y, 0f);
            return;
        }
        if (this.MessageOffscreenRight(rect2))
        {
            int num3 = (int)(Math.Abs(localPosition.x + (float)(this.callout.MessageLabel.width / 2)) - rect2.width);
            this.callout.MessageLabel.transform.localPosition = new Vector3(localPosition.x - (float)num3 - (float)num, localPosition.y, 0f);
        }
    }

    protected bool IsMessageOffscreen()
    {
        Rect screenHalfSizeActual = this.GetScreenHalfSizeActual();
        Rect rect2 = screenHalfSizeActual;
        bool result = false;
        if (this.MessageOffscreenLeft(rect2) || this.MessageOffscreenRight(rect2))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Checks the distance of the left edge from centre against the half width; width / 2 is
    /// integer division, so odd widths lose half a unit.
    /// </summary>
    protected bool MessageOffscreenLeft(Rect screenSize)
    {
        return Math.Abs(this.callout.MessageLabel.transform.localPosition.x - (float)(this.callout.MessageLabel.width / 2)) > screenSize.width;
    }

    protected bool MessageOffscreenRight(Rect screenSize)
    {
        return Math.Abs(this.callout.MessageLabel.transform.localPosition.x + (float)(this.callout.MessageLabel.width / 2)) > screenSize.width;
    }

    /// <summary>
    /// Falls back to 800 by 600 when no UIRoot object or component is found. Otherwise pixels are
    /// scaled by activeHeight / Screen.height. Example: activeHeight 540 on a 1920x1080 screen
    /// gives scale 0.5, width 0.5 * 960 = 480 and height 0.5 * 540 = 270.
    /// </summary>
    public Rect GetScreenHalfSizeActual()
    {
        Rect result = new Rect();
        result.width = 800f;
        result.height = 600f;
        GameObject gameObject = GameObject.Find("UIRoot");
        if (gameObject == null)
        {
            return result;
        }
        UIRoot component = gameObject.GetComponent<UIRoot>();
        if (component == null)
        {
            return result;
        }
        float num = (float)component.activeHeight / (float)Screen.height;
        result.width = 0.5f * Mathf.Ceil((float)Screen.width * num);
        result.height = 0.5f * Mathf.Ceil((float)Screen.height * num);
        return result;
    }
}
