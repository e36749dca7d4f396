using System;
using Triggers;
using UnityEngine;

/// <summary>
/// Combines the sprite fill timer with reuse timer and drag and drop functionality
/// </summary>
public abstract class SaviorButton : DragDeployButton
{
    /// <summary>
    /// When the user can use this button.
    /// </summary>
    public bool CanUse { get { return percentTillUsable == 0f; } }

    /// <summary>
    /// Cached in Awake; AssignSavior, Update and UpdateUi all use it, so Awake must run before any
    /// of them.
    /// </summary>
    protected UIButton button;

    /// <summary>
    /// Sprite shown while the button is unused.
    /// </summary>
    public UISprite staticSprite;

    /// <summary>
    /// Sprite filled to display the revisit time
    /// </summary>
    public UISprite timerSprite;

    /// <summary>
    /// Savior data being used for this button.
    /// </summary>
    protected TeamSaviorInfo saviorInfo;

    /// <summary>
    /// What player owns this button.
    /// </summary>
    protected int playerId;

    /// <summary>
    /// Can't use the button during this.
    /// </summary>
    protected bool canUse;

    protected bool shouldBeTweening;

    protected SaviorDrag deployment;

    protected GameObject targetReticlePrefab;
    protected SaviorTargetReticle targetReticle;

    /// <summary>
    /// Fraction of the reuse time still left, from 1 right after a deploy down to 0. CanUse is true
    /// only at exactly 0.
    /// </summary>
    protected float percentTillUsable;

    /// <summary>
    /// While uses is zero or below, every deploy of a savior whose cost is above zero must be paid
    /// for in gems.
    /// </summary>
    protected int uses = -1;

    protected float timeUntilUsage;

	// Use this for initialization
	protected void Awake ()
	{
	    button = GetComponent<UIButton>();
	}

    /// <summary>
    /// Assigns the button a specific savior.
    /// </summary>
    public virtual void AssignSavior(int newPlayerId, TeamSaviorInfo newSaviorInfo)
    {
        playerId = newPlayerId;

        saviorInfo = newSaviorInfo;

        button.gameObject.name = "SaviorButton_" + newSaviorInfo.saviorType;

        dragSprite.spriteName = saviorInfo.saviorSpriteName;

        staticSprite.spriteName = saviorInfo.saviorSpriteName;

        deployment = SaviorDragFactory.Create(newSaviorInfo, playerId);

        string targetReticlePath = "CallSaviors/" + newSaviorInfo.targetReticleName;

        targetReticlePrefab = (GameObject) Resources.Load(targetReticlePath);

        // Runs one frame step now so the timer fill and enabled state match the new savior before
        // the first real frame.
        Update();

        UpdateUi();
    }

    /// <summary>
    /// Used to lock player from partially completing tutorials.
    /// </summary>
    /// <param name="lockButton"></param>
    [Action("SaviorButton", "Lock Savior Button", "Button will be locked [0:bool] on [c:SaviorButton]")]
    public void SetButtonStateEnabled(bool lockButton)
    {
        if (lockButton)
        {
            button.isEnabled = false;
            
            tutorialLockButton = true;
        }
        else
        {
            button.isEnabled = true;
            
            tutorialLockButton = false;
        }
    }

    protected bool tutorialLockButton;

    /// <summary>
    /// Turns on and off all tweeners children have.
    /// </summary>
    /// <param name="enableTweeners">Whether or not to enable the tweeners.</param>
    protected void EnableTweening(bool enableTweeners)
    {
        UITweener[] tweeners = gameObject.transform.GetComponentsInChildren<UITweener>();

        foreach (UITweener tweener in tweeners)
        {
            tweener.ResetToBeginning();

            tweener.enabled = enableTweeners;

            if (!enableTweeners)
            {
                // A reset and disabled tweener can leave the scale it had mid-bounce, so the
                // normal size is forced back.
                tweener.gameObject.transform.localScale = new Vector3(1,1,1);
            }
        }
    }

    /// <summary>
    /// Makes the button bounce when it has enough resources to buy a savior.
    /// </summary>
	[Action("SaviorButton", "Highlight Button For user","[c:SaviorButton] will be Highlighted")]
    public void HighlightButton()
    {
        shouldBeTweening = true;
        EnableTweening(true);
    }

    protected virtual void Update()
    {
        // The fill is set before the countdown moves, so the sprite shows the previous frame's
        // value.
        timerSprite.fillAmount = percentTillUsable;

        if (timeUntilUsage > 0)
        {
            timeUntilUsage -= Time.deltaTime;

            // With a reuse time of 10 and 4 seconds left, this gives 0.4. Max stops a last step
            // past zero from giving a negative fill.
            percentTillUsable = Mathf.Max(timeUntilUsage / saviorInfo.saviorReuseTime, 0);
        }
        else
        {
            timeUntilUsage = 0;
        }

        // The tutorial lock wins over the timer, so the button stays disabled even once it is
        // usable.
        if (tutorialLockButton)
        {
            return;
        }

        button.isEnabled = CanUse;
    }

    /// <summary>
    /// Returns savior info back to original if drag and drop is cancelled.
    /// </summary>
    public override void Cancel()
    {
        DestroyTargetReticle();

        // Ends the drag in the base class before tweening and the drag sprite position are
        // restored.
        base.OnDragEnd();

        if (shouldBeTweening)
        {
            EnableTweening(true);
        }

        dragSprite.transform.position = SpriteStartPosition;

        UpdateUi();
    }

    /// <summary>
    /// Tells savior to deploy.
    /// </summary>
    protected override void OnDeploy()
    {
        // Deploys only if uses remain, the savior is free, or gems were paid. When the player
        // cannot pay, PayWithGems has already cancelled the drag.
        if (uses <= 0 && saviorInfo.cost > 0 && !PayWithGems())
        {
            return;
        }

        shouldBeTweening = false;

        EnableTweening(false);

        base.OnDeploy();

        deployment.Deploy();

        DestroyTargetReticle();

        UpdateUi();

        // Starts the reuse countdown. Setting the percentage to 1 makes CanUse false until the
        // countdown reaches zero.
        timeUntilUsage = saviorInfo.saviorReuseTime;

        percentTillUsable = 1;
    }

    void FireReuseWarning()
    {
        TextCallout.ShowText(-1, Color.white, button.gameObject, TextCallout.TextStyle.Default);
    }

    /// <summary>
    /// Shows the gem cost, or opens the gem shop and cancels when the player has too few gems.
    /// </summary>
    bool PayWithGems()
    {
        if (SingletonMonobehavior<PlayerData>.Instance.Gems.CanAfford((uint)saviorInfo.cost))
        {
            TextCallout.ShowText(-saviorInfo.cost, Color.white, button.gameObject, TextCallout.TextStyle.GraviteText);
            return true;
        }
        else
        {
            // Cancelling after opening the shop removes the reticle and returns the drag sprite to
            // its start position.
            BuyMoreGemsScreen.GetGems(null);

            Cancel();
            return false;
        }
    }

    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);

        if (pressed)
        {
            OnSpawnTargetReticle();

            // Bouncing stops while the button is held; Cancel turns it back on if the highlight is
            // still wanted.
            EnableTweening(false);
        }
    }

    void OnSpawnTargetReticle()
    {
        // Any earlier reticle is killed first, so repeated presses never leave two reticles.
        DestroyTargetReticle();

        GameObject temp = (GameObject) Instantiate(targetReticlePrefab);
        targetReticle = temp.GetComponent<SaviorTargetReticle>();

        targetReticle.Initialize(playerId, saviorInfo.timeBetweenTargetDeploy);
    }

    protected void DestroyTargetReticle()
    {
        if (targetReticle != null)
        {
            targetReticle.Kill();
        }

        // Cleared even after Kill, so later calls skip the dead reticle.
        targetReticle = null;
    }

    protected override bool OnDragCanDeploy()
    {
        return base.OnDragCanDeploy() && deployment.CanDeploy();
    }

    protected virtual void UpdateUi()
    {
        // Enables the button without looking at the reuse timer; the next Update sets it again
        // from CanUse.
        if (saviorInfo == null)
        {
            button.isEnabled = false;
        }
        else if(tutorialLockButton)
        {
            button.isEnabled = false;
        }
        else
        {
            button.isEnabled = true;
        }
    }
}
