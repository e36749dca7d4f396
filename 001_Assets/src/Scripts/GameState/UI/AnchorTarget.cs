/*
 * Anchors the required UIWidget to a target object, using four anchor points set in the inspector
 * or copied from another widget by Set. Start runs as a coroutine: it waits frame by frame until
 * the StateMachineManager singleton exists, defaults the target to the UI root, then applies the
 * four anchors and calls SetAnchor.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AnchorTarget : MonoBehaviour
{
    public GameObject targetObject;
    /// <summary>
    /// Cached in Awake, which runs before the Start coroutine reads it.
    /// </summary>
    private UIWidget widgetToAnchor;

    public UIRect.AnchorPoint leftAnchor;
    public UIRect.AnchorPoint rightAnchor;
    public UIRect.AnchorPoint bottomAnchor;
    public UIRect.AnchorPoint topAnchor;

    public UIRect.AnchorUpdate anchorUpdateMethod;

    public void Awake()
    {
        widgetToAnchor = GetComponent<UIWidget>();
    }

    // if the target is the state root node they will still be disabled by the controller and we should wait for that
    public IEnumerator Start()
    {
        while (!SingletonMonobehavior<StateMachineManager>.Exists)
        {
            yield return null;
        }

        // An unset target falls back to the UI root, so the widget still anchors to something.
        if (targetObject == null)
        {
            targetObject = StateMachineManager.GetUIRoot().gameObject;

            if (targetObject == null)
            {
                Debug.Log(": targetObject is null and UI root is empty");
            }
        }

        widgetToAnchor.leftAnchor = leftAnchor;
        widgetToAnchor.rightAnchor = rightAnchor;
        widgetToAnchor.bottomAnchor = bottomAnchor;
        widgetToAnchor.topAnchor = topAnchor;

        widgetToAnchor.SetAnchor(targetObject);
    }

    /// <summary>
    /// Copies another widget's anchor targets, relative and absolute offsets and update mode into
    /// this component's fields, then resets this widget's anchors. The fields are copied onto the
    /// widget only in Start.
    /// </summary>
    public void Set(UIWidget rhs)
    {
        widgetToAnchor = GetComponent<UIWidget>();
        if (widgetToAnchor != null)
        {
            leftAnchor.Set(rhs.leftAnchor.target, rhs.leftAnchor.relative, rhs.leftAnchor.absolute);
            rightAnchor.Set(rhs.rightAnchor.target, rhs.rightAnchor.relative, rhs.rightAnchor.absolute);
            bottomAnchor.Set(rhs.bottomAnchor.target, rhs.bottomAnchor.relative, rhs.bottomAnchor.absolute);
            topAnchor.Set(rhs.topAnchor.target, rhs.topAnchor.relative, rhs.topAnchor.absolute);
            anchorUpdateMethod = rhs.updateAnchors;

            widgetToAnchor.ResetAnchors();
        }
        else
        {
            Debug.Log(":  do not call GetComponent during startup, could be null");
        }
    }
}
