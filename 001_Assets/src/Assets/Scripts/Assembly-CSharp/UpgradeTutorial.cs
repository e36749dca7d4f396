/*
 * Runs the upgrade tutorial as seven callouts in a row, driven by the inherited step counter.
 * Awake starts at step 0. Each NextStep call finds the current target by GameObject name and shows
 * a callout whose click callback calls NextStep again, directly or after a delay. Only then does
 * it increment step. If a target is missing, the call logs and returns without advancing, so
 * nothing further happens until NextStep is called again. When the step 6 callout is clicked, step
 * is 7 and the default case records completion.
 */
using UnityEngine;

class UpgradeTutorial : WorldMapTutorial
{
	/// <summary>
	/// Set in step 2 and read again in step 4, so step 4 depends on step 2 having succeeded on this
	/// same instance.
	/// </summary>
	UpgradeTreeScreen upgradeTreeScreen;
    public string workShopGridName = "Grid";
    public EntityType upgradeTutorialUnit = EntityType.HumanPikeman;
	public string levelPanelName = "Panel_Title_left";
    public string abilityPanelName = "Ability_Panel";
	public string levelUpButtonContainerName = "LevelUpButton";
	public string tapToUpgrade = "Assassin_BUupgrade_desc";
	public string tapToSelectPikeman = "Assassin_BUupgrade_desc2";
	public string levelDisplayDescription = "Assassin_BUupgrade_desc3";
	public string statsDescription = "Assassin_BUupgrade_desc4";
	public string abilityDescription = "Assassin_BUupgrade_desc5";
	public string abilityDetail = "Assassin_BUupgrade_desc6";
	public string upgradeWithGold = "Dizzy_BUupgrade_desc";

	/// <summary>
	/// Resets the counter so the tutorial always begins at the upgrade menu button.
	/// </summary>
	public void Awake()
	{
		step = 0;
		NextStep();
	}

	protected override void NextStep()
	{
        switch (step)
        {
            case 0: 
                UIButton upgradeMenuButton = GetWorldMapButton("Btn_Upgrade_Menu");
                if (upgradeMenuButton == null)
                {
                    return;
                }
                // The click goes through NextStepAfterDelay, so step 1 looks up the workshop grid
                // one second after the tap rather than immediately.
                ShowButtonCallout(Localization.Get(tapToUpgrade), upgradeMenuButton, NextStepAfterDelay, 1f, UIWidget.Pivot.Top);
                step++;
                break;
            case 1:
				GameObject workShopGrid = GameObject.Find(workShopGridName);
				if(workShopGrid == null)
				{
					Debug.Log("WorkShopGrid is null");
					return;
				}
				WorkshopCard [] workShopCards = workShopGrid.GetComponentsInChildren<WorkshopCard>();
				if(workShopCards == null || workShopCards.Length <= 0)
				{
					Debug.Log("no children in the gird widget");
					return;
				}

				UIButton pikemanCardButton = null;
				// Compares each card's label to the localized name of upgradeTutorialUnit,
				// ignoring case; for HumanPikeman that is Localization.Get("HumanPikeman"). With
				// no break, the last matching card wins if several match.
				foreach(WorkshopCard wc in workShopCards)
				{
					if(Utils.EqualIgnoreCase(wc.workshopLabel.text, Localization.Get(upgradeTutorialUnit.ToString())))
					{
						pikemanCardButton = wc.selectButton;
					}
				}
				if(null == pikemanCardButton)
				{
					Debug.Log("Upgrade Tutorial cannot find pikeman card");
					return;
				}
				ShowButtonCallout(Localization.Get(tapToSelectPikeman), pikemanCardButton, NextStepAfterShortDelay, 1f, UIWidget.Pivot.Right);
				step++;
				break;
			case 2:
				GameObject upgrade_menu = GameObject.Find("Upgrade_Menu");

				if(upgrade_menu == null)
				{
					Debug.Log("main_menu is null");
					return;
				}
				
				upgradeTreeScreen = upgrade_menu.GetComponentInChildren<UpgradeTreeScreen>();

				if(upgradeTreeScreen == null)
				{
					Debug.Log("upgradeTreeScreen is null");
					return;
				}

				UIWidget widgetLevel = upgradeTreeScreen.levelLabel.gameObject.GetComponent<UIWidget>();

				if(widgetLevel == null)
				{
					Debug.Log("widgetLevel is null");
					return;
				}
				// Highlights the level label with a circular mask drawn 1.25 times the widget
				// size, and advances without delay when clicked.
				ShowTutorialCallout(Localization.Get(levelDisplayDescription), widgetLevel, NextStep, 1.25f, UIWidget.Pivot.Top, CalloutMaskShape.Circle);
				step++;
				break;
			case 3:
				UIWidget toolWidget =  GetWorldMapWidget(levelPanelName);

				if(toolWidget == null)
				{
					Debug.Log("level_panel is null");
					return;
				}
				
				ShowTutorialCallout(Localization.Get(statsDescription), toolWidget, NextStep, 1f, UIWidget.Pivot.Bottom, CalloutMaskShape.Rectangle);
				step++;
				break;

			case 4:
				if(upgradeTreeScreen == null)
				{
					Debug.Log("upgradeTreeScreen is null");
					return;
				}
				UIWidget widgetAbilityTitle = upgradeTreeScreen.abilityTitle.gameObject.GetComponent<UIWidget>();
				if(widgetAbilityTitle == null)
				{
					Debug.Log("widgetAbilityTitle is null");
					return;
				}
				// Reuses the screen found in step 2, so the ability title is taken from the same
				// UpgradeTreeScreen.
				ShowTutorialCallout(Localization.Get(abilityDescription), widgetAbilityTitle, NextStep, 1.25f, UIWidget.Pivot.Top);
				step++;
				break;
			case 5:
				UIWidget abilityPanel = GetWorldMapWidget(abilityPanelName);
				if(abilityPanel == null)
				{
					Debug.Log("level_panel is null");
					return;
				}
				
				ShowTutorialCallout(Localization.Get(abilityDetail), abilityPanel, NextStep, 1f);
				step++;
				break;
			case 6:
				GameObject levelUpContainer = GameObject.Find(levelUpButtonContainerName);
				
				if(levelUpContainer == null)
				{
					Debug.Log("levelup button is null");
					return;
				}
				
				UIButton levelUpButton = levelUpContainer.GetComponentInChildren<UIButton>();

				if(levelUpButton == null)
				{
					Debug.Log("widgetLevel is null");
					return;
				}

				// This is the last callout; clicking it calls NextStep with step 7, which reaches
				// the default branch.
				ShowButtonCallout(Localization.Get(upgradeWithGold), levelUpButton, NextStep, 1f);
				step++;
				break;
			default:
				// Marks the upgrade tutorial completed and clears its pending flag. Any later
				// NextStep call also lands here, because step keeps counting past 6.
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.upgradeTutorialCompletedKey, 1);
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.upgradeTutorialKey, 0);
				break;
		}
	}

	/// <summary>
	/// One-second pause used after the upgrade menu button; the workshop card uses the 0.75-second
	/// variant below.
	/// </summary>
	private void NextStepAfterDelay()
	{
		this.InvokeAsCoroutine(NextStep, 1f);
	}

	private void NextStepAfterShortDelay()
	{
		this.InvokeAsCoroutine(NextStep, 0.75f);
	}
}
