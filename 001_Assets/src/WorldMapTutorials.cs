/*
 * Runs two step-by-step world map tutorials that point callouts at UI widgets. Each one sets step
 * to 0 in Awake and calls NextStep. NextStep shows the callout for the current step and passes
 * itself as the callback, so dismissing a callout advances to the next step. After the last step,
 * the default branch writes a PlayerPrefs flag. If a widget is missing, the step logs a message
 * and returns without advancing, which ends the sequence there.
 */
using UnityEngine;

class ChallengeLevelsTutorial : WorldMapTutorial
{

	GameObject stageGridRoot;
	StageCard[] stageCards;
	/// <summary>
	/// These initializers look up their strings when the component is constructed; inspector values
	/// can replace them.
	/// </summary>
	public string stageGridName = WorldMapStrings.Get(36207);
	public string challengeOneName = WorldMapStrings.Get(47182);
	public string challengeTwoName = WorldMapStrings.Get(47195);
	public string stagePanelName = WorldMapStrings.Get(36197);
	public string unlockedStages = WorldMapStrings.Get(36208);
	public string gcDescription = WorldMapStrings.Get(36510);
	public string smDescription = WorldMapStrings.Get(36536);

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
				{
					UIWidget stagePanel = GetWorldMapWidget(stagePanelName);
					if (stagePanel == null)
					{
						Debug.Log(WorldMapStrings.Get(36550));
						return;
					}
					ShowTutorialCallout(Localization.Get(unlockedStages), stagePanel, NextStep, 1f, UIWidget.Pivot.Top);
					step++;
					break;
				}
			case 1:
				{
					stageGridRoot = GameObject.Find(stageGridName);
					if (stageGridRoot == null)
					{
						Debug.Log(WorldMapStrings.Get(36566));
						return;
					}
					stageCards = stageGridRoot.GetComponentsInChildren<StageCard>();
					if (stageCards == null || stageCards.Length < 1)
					{
						Debug.Log(WorldMapStrings.Get(36577));
						return;
					}
					UIWidget forceObj2 = null;
					// There is no break, so when several cards share the name the last match wins.
					foreach (StageCard stageCard in stageCards)
					{
						if (stageCard.CardData.stageData.displayName.EqualIgnoreCase(challengeOneName))
						{
							forceObj2 = GetWorldMapWidget(stageCard.selectButton);
						}
					}
					if (forceObj2 == null)
					{
						Debug.Log(WorldMapStrings.Get(36597));
						return;
					}
					ShowTutorialCallout(Localization.Get(gcDescription), forceObj2, NextStep, 1f, UIWidget.Pivot.Bottom);
					step++;
					break;
				}
			case 2:
				{
					// Reuses the grid root found in step 1 and searches again only if it is null;
					// the cards are always read fresh.
					if (stageGridRoot == null)
					{
						stageGridRoot = GameObject.Find(stageGridName);
					}
					if (stageGridRoot == null)
					{
						Debug.Log(WorldMapStrings.Get(36566));
						return;
					}
					stageCards = stageGridRoot.GetComponentsInChildren<StageCard>();
					if (stageCards == null || stageCards.Length < 1)
					{
						Debug.Log(WorldMapStrings.Get(36577));
						return;
					}
					UIWidget forceObj = null;
					foreach (StageCard stageCard2 in stageCards)
					{
						if (stageCard2.CardData.stageData.displayName.EqualIgnoreCase(challengeTwoName))
						{
							forceObj = GetWorldMapWidget(stageCard2.selectButton);
						}
					}
					if (forceObj == null)
					{
						Debug.Log(WorldMapStrings.Get(36597));
						return;
					}
					ShowTutorialCallout(Localization.Get(smDescription), forceObj, NextStep, 1f, UIWidget.Pivot.Left);
					step++;
					break;
				}
			default:
				// Resetting this flag to 0 ends the override in WorldMapController that targets
				// level 14 and auto-selects that level's button.
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.showChallengeLevels, 0);
				break;
		}
	}
}

class LoadoutTutorialOne : WorldMapTutorial
{

	public string battleButtonName = WorldMapStrings.Get(36339);
	public string loadoutPanelName = WorldMapStrings.Get(36379);
	public string stagePanelName = WorldMapStrings.Get(36197);
	public string stageProgress = WorldMapStrings.Get(36372);
	public string loadoutDescription = WorldMapStrings.Get(36427);
	public string battleButtonDescription = WorldMapStrings.Get(36433);

	public void Awake()
	{
		step = 0;
		NextStep();
	}
	protected override void NextStep()
	{
		UIWidget widget;
		switch (step)
		{
			case 0:
				widget = GetWorldMapWidget(stagePanelName);
				if (widget == null)
				{
					Debug.Log(WorldMapStrings.Get(36550));
					return;
				}
				ShowTutorialCallout(Localization.Get(stageProgress), widget, NextStep, 1f, UIWidget.Pivot.Top);
				step++;
				break;
			case 1:
				widget = GetWorldMapWidget(loadoutPanelName);
				if (widget == null)
				{
					Debug.Log(WorldMapStrings.Get(36479));
					return;
				}
				ShowTutorialCallout(Localization.Get(loadoutDescription), widget, NextStep, 1f, UIWidget.Pivot.Top);
				step++;
				break;
			case 2:
				// The battle button is found through the button-widget helper, while both panels
				// above use GetWorldMapWidget.
				widget = GetWorldMapButtonWidget(battleButtonName);
				if (widget == null)
				{
					Debug.Log(WorldMapStrings.Get(36749));
					return;
				}
				ShowTutorialCallout(Localization.Get(battleButtonDescription), widget, NextStep, 1f, UIWidget.Pivot.Left);
				step++;
				break;
			default:
				// Marks this tutorial finished once the battle button callout is dismissed.
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.loadoutTutorialOneKey, 1);
				break;
		}
	}
}
