/*
 * Shows the win screen after a level. On first entry it grants gold, gravite, stars and XP, then
 * plays their effects as a chain in which each finished effect starts the next: stars, XP bar,
 * gravite, then gold. Awake decides whether a newly unlocked unit or savior swaps the continue
 * button for a collect button, and whether the level-win tutorial is pending. A pending tutorial
 * instantiates its prefab and stops the chain after the stars. Either button pops the state, then
 * cleans up the level or opens a callout for the unlocked item.
 */
using UnityEngine;
using System.Linq;


public class LevelWinScreen : UIScreen {

    public string upgradeUnlockedButtonText = "NEW UPGRADE UNLOCKED!";
    public UIButton continueButton;
    public UIButton collectButton;
    public UILabel buttonLabel;

    public UISprite backgroundSprite;
    public UISprite parcelSprite;
    public string levelWinTutorialLocation = "Common/Tutorial_WorldMap_LevelWinPopup";

    /// <summary>
    /// Ranges used by the present bounce: the height and z rotation of the parcel tween targets,
    /// and the random wait in seconds before the bounce starts.
    /// </summary>
    private float maxHeight = 15f;
    private float minHeight = 5f;
    private float minRotation = -45f;
    private float maxRotation = 45f;

    private float minRewardWait = .25f;
    private float maxRewardWait = 2.5f;

    public float startFXDelay;


    public LevelCompletionStars starsReward;
    public XPBar xpBar;
    public GraviteAward graviteReward;
    public GoldAward goldReward;

    private WinScreenUnlockType coolDownType;
    private EntityType unitUnlocked;
    private SaviorType saviorUnlocked;

    private bool upgradeIsUnlocked = false;
    private bool init = false;

    private void Awake()
    {
        // The continue button always calls OnOkButtonPressed; the collect button is wired the same
        // way only when an unlock is found.
        continueButton.onClick.Add(new EventDelegate(OnOkButtonPressed));

        if (SingletonMonobehavior<PlayerDataManager>.Exists)
        {
            EntityType[] newEntities = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.newlyUnlockedEntities.ToArray();
            SaviorType[] newSaviors = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.newlyUnlockedSaviors.ToArray();

            // Units take priority over saviors, and only the first item of either list is kept, so
            // two units unlocked at once lead to a callout for the first one alone.
            if ( newEntities != null && newEntities.Length > 0 ) 
            {
                continueButton.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(true);
                collectButton.onClick.Add(new EventDelegate(OnOkButtonPressed));
                unitUnlocked = newEntities[0];
                coolDownType = WinScreenUnlockType.Unit;
                buttonLabel.text = upgradeUnlockedButtonText;
            }
            else if ( newSaviors != null && newSaviors.Length > 0)
            {
                continueButton.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(true);
                collectButton.onClick.Add(new EventDelegate(OnOkButtonPressed));
                coolDownType = WinScreenUnlockType.Savior;
                saviorUnlocked = newSaviors[0];
                buttonLabel.text = upgradeUnlockedButtonText;
            }
        }

        // GetInt returns 0 when the key was never set, so a new player counts as not having seen
        // the level-win tutorial.
        int worldMapTutorial = PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.levelWinTutorialKey, 0);

        if (worldMapTutorial == 0) // The level win tutorial has not been shown yet
        {
            // This flag is set true here only when the tutorial is pending; OnEnter then shows the
            // tutorial prefab and leaves the reward chain unlinked.
            upgradeIsUnlocked = true;
            if (PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.upgradeTutorialCompletedKey, 0) == 0)
            {
                PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.upgradeTutorialKey, 1);
            }
        }

    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The guard keeps rewards from being granted again if the screen is entered a second time.
        if (init)
        {
            return;
        }
        init = true;

        if(continueButton != null)
        {
            continueButton.enabled = true;
        }

        if(collectButton  != null)
        {
            collectButton.enabled = true;
        }

        if (goldReward != null)
        {
            goldReward.AwardGold();
        }

        if (graviteReward != null)
        {
            graviteReward.AwardGravite();
        }

        if (starsReward != null)
        {
            starsReward.AwardStars();
        }

        if (xpBar != null)
        {
            xpBar.AwardXP();
        }

        if (upgradeIsUnlocked)
        {
            InstantiateLevelWinTutorial();
        }

        if (starsReward != null)
        {
            // The completion action is attached right after the star effect is scheduled; with
            // upgradeIsUnlocked set, the chain ends at the stars.
            this.InvokeAsCoroutine(starsReward.StartStarsUnlock, 0.1f);
            if (!upgradeIsUnlocked)
                starsReward.SetOnCompleteAction(StartFillBar);
        }
    }

    public void StartFillBar()
    {
        if (xpBar != null)
        {
            // Same pattern one step later: the XP fill starts after 0.5 seconds and, when no
            // tutorial is pending, hands on to the gravite step.
            this.InvokeAsCoroutine(xpBar.StartFillBar, 0.5f);
            if (!upgradeIsUnlocked) 
                xpBar.SetOnCompleteAction(StartGraviteReward);
        }
    }

    public void StartGraviteReward()
    {
        if (graviteReward != null)
        {
            // Here the completion action is set before the effect is scheduled; it links gravite
            // to the gold step, which has no successor.
            if (!upgradeIsUnlocked)
                graviteReward.SetOnCompleteAction(StartGoldReward);
            this.InvokeAsCoroutine(graviteReward.StartGraviteRewardFX, 0.5f);
        }
    }

    public void StartGoldReward()
    {
        if (goldReward != null)
        {
            goldReward.StartGoldAwardFX();
        }
    }

    public void BounceCollectPresent()
    {
        // One random wait, for example 1.2 seconds from the 0.25 to 2.5 range, is shared by both
        // tweens so the lift and the tilt start together.
        float delay = 0.0f;
        delay = Random.Range(minRewardWait, maxRewardWait);
        this.InvokeAsCoroutine(BouncePresentY, delay);
        this.InvokeAsCoroutine(BouncePresentRotation, delay);


    }
    
    void BouncePresentY()
    {
        float newHeight = Random.Range(minHeight, maxHeight);
        TweenPosition tweenPos = parcelSprite.gameObject.GetComponent<TweenPosition>();
        if(tweenPos != null)
        {
            // Resetting first makes the tween replay from its start; the target keeps x at 112 and
            // takes a height from 5 to 15.
            tweenPos.ResetToBeginning();
            tweenPos.to = new Vector3(112f, newHeight, 0f);
            tweenPos.PlayForward();
        }
    }
    void BouncePresentRotation()
    {
        TweenRotation tweenRot = parcelSprite.gameObject.GetComponent<TweenRotation>();
        {
            if(tweenRot != null)
            {
                tweenRot.ResetToBeginning();
                float newRot = Random.Range(minRotation, maxRotation);
                tweenRot.to = new Vector3(0, 0, newRot);
                tweenRot.PlayForward();
            }
        }
    }
    void InstantiateLevelWinTutorial()
    {
        // The path is a Resources path, so the asset must sit under a Resources folder; the new
        // instance is neither parented nor kept.
        GameObject.Instantiate(Resources.Load(levelWinTutorialLocation));
    }

    public void OnOkButtonPressed()
    {
        // The state is popped before the branch below, so any callout state is entered after this
        // screen's state is popped.
        SingletonMonobehavior<StateMachineManager>.Instance.Pop();
        continueButton.gameObject.SetActive(false);

        if (coolDownType == WinScreenUnlockType.Nothing)
        {
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.LevelCleanUp));
        }
        else if (coolDownType == WinScreenUnlockType.Unit)
        {
            // The unit's card data is fetched, the newly unlocked record is cleared, and the
            // callout state receives the card data as its context; the savior branch does the same
            // with spell card data.
            UnitCardData unitData = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetPlayerUnit(unitUnlocked);
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ClearNewlyUnlockedItems();
            SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Mainscreen_NewPlayerUnitCallout",unitData);
        }
        else if (coolDownType == WinScreenUnlockType.Savior)
        {
            SpellCardData spellData = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetPlayerSavior(saviorUnlocked);
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ClearNewlyUnlockedItems();
            SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Mainscreen_NewSaviorCallout", spellData);
        }
    }
}
