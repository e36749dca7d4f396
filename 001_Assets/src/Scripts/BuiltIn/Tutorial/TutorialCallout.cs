/*
 * Shows a tutorial callout screen built from a Context and closes it when the player clicks.
 * OnCreate hands layout, screen blockers and the click callback to a builder chosen for the
 * context. If any builder step fails, the screen pops itself on entry. A click pops the screen,
 * may re-enable battle camera input and replays the stored handlers on the target button. After
 * that, the context callback runs and a dismissal command is broadcast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialCallout : UIScreen
{
    public const string ScreenName = "MainScreen_TutorialCallout";
    public UIPanel MaskPanel;
    public EventBlocker eventBlockers;
    public UIButton intermediaryButton;
    public UILabel MessageLabel;
    public UISprite Arrow;
    public UIButton targetButton;
    public UITexture DragFinger;
    protected Context context;
    public List<EventDelegate> buttonCallback;
    public bool battleCameraInputIsDisabled;
    private bool popOnEnter;

    /// <summary>
    /// The builder steps run in order and each must return true. A missing builder or any false
    /// result falls through and flags the screen to pop.
    /// </summary>
    public override void OnCreate(object contextData)
    {
        TutorialCalloutBuilder tutorialCalloutBuilder = null;
        this.context = (contextData as Context);
        tutorialCalloutBuilder = TutorialCalloutBuilder.CreateBuilder(this.context, this);
        if (tutorialCalloutBuilder != null)
        {
            if (tutorialCalloutBuilder.Build())
            {
                if (tutorialCalloutBuilder.SetScreenBlockers())
                {
                    if (tutorialCalloutBuilder.SetCallback(new EventDelegate.Callback(this.CalloutButtonCallback)))
                    {
                        return;
                    }
                }
            }
        }
        this.popOnEnter = true;
    }

    public override void OnEnter()
    {
        // The flag is set only by a failed OnCreate, so a callout that could not be built is
        // removed as soon as it is entered.
        if (this.popOnEnter)
        {
            SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
        }
    }

    private void CalloutButtonCallback()
    {
        // Cleanup is passed to Pop as its callback rather than being called directly in this
        // method.
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, new Action(this.CleanupAfterTutorialCalloutPops));
        if (this.battleCameraInputIsDisabled)
        {
            if (SingletonMonobehavior<BattleManager>.Exists)
            {
                CameraRailMovement battleCamera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
                battleCamera.enableInput();
            }
        }
        if (this.buttonCallback != null)
        {
            if (this.targetButton != null)
            {
                // Overwrites the target button's onClick with the stored delegates, then executes
                // them.
                this.targetButton.onClick = this.buttonCallback;
                EventDelegate.Execute(this.targetButton.onClick);
            }
        }
    }

    private void CleanupAfterTutorialCalloutPops()
    {
        EventDelegate.Callback callback = this.context.onClickCallback;
        if (callback != null)
        {
            this.context.onClickCallback.Invoke();
        }
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandHighlightDismissed(this.context.screenOrder));
        }
    }

    public static void Show(Context context, bool dontTween = false)
    {
        // Enters the state under the same string as ScreenName, passing the context along as state
        // data.
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState("MainScreen_TutorialCallout", context, false, null, false);
    }
}
