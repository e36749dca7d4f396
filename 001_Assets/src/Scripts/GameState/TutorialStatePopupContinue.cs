/*
 * Tutorial step that shows an explanation popup and holds the tutorial with Pause until the
 * popup's continue button is clicked. OnEnterState hooks OnPopupClosed to the button, and a click
 * unhooks it and advances. OnExitState removes the hook again and calls Unpause.
 */
using UnityEngine;

public class TutorialStatePopupContinue : TutorialState
{
    public GameObject guidePopupPrefab;
    [Multiline]
    public string explainStr;

    // tutorial waits for this button
    protected UIButton button;

    protected GuidePopupExplaination popupComp;

    public override void OnEnterState()
    {
        base.OnEnterState();

        // Without a popup there is nothing to wait on, so the step advances at once instead of
        // stalling.
        popupComp = controller.ShowPopupExplaination(guidePopupPrefab);
        if (popupComp == null)
        {
            Debug.LogError(name + ": popupComp is null");
            MoveToNextState();

            return;
        }

        button = popupComp.continueButton;
        if (button == null)
        {
            // Without a continue button, the step advances at once as well.
            MoveToNextState();
            return;
        }

        if (!string.IsNullOrEmpty(explainStr))
        {
            popupComp.SetExplainString(explainStr);
        }

        EventDelegate.Add(button.onClick, OnPopupClosed);

        Pause();
    }

    public override void OnExitState()
    {
        base.OnExitState();

        if (button)
        {
            EventDelegate.Remove(button.onClick, OnPopupClosed);
        }

        Unpause();
    }

    protected virtual void OnPopupClosed()
    {
        EventDelegate.Remove(button.onClick, OnPopupClosed);
        MoveToNextState();
    }
}
