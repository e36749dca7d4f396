using UnityEngine;

class ChallengeLevelsTutorial : WorldMapTutorial
{

	GameObject stageGridRoot;
	StageCard[] stageCards;
	public string stageGridName = bab.ojv(36207);
	public string challengeOneName = bab.ojv(47182);
	public string challengeTwoName = bab.ojv(47195);
	public string stagePanelName = bab.ojv(36197);
	public string unlockedStages = bab.ojv(36208);
	public string gcDescription = bab.ojv(36510);
	public string smDescription = bab.ojv(36536);

	public void Awake()
	{
		tutorialState = 0;
		Advance();
	}
	protected override void Advance()
	{
		switch (tutorialState)
		{
			case 0:
				{
					UIWidget stagePanel = GetWidgetFromWidgetRoot(stagePanelName);
					if (stagePanel == null)
					{
						Debug.Log(bab.ojv(36550));
						return;
					}
					ShowCallout(Localization.Get(unlockedStages), stagePanel, Advance, 1f, UIWidget.Pivot.Top);
					tutorialState++;
					break;
				}
			case 1:
				{
					stageGridRoot = GameObject.Find(stageGridName);
					if (stageGridRoot == null)
					{
						Debug.Log(bab.ojv(36566));
						return;
					}
					stageCards = stageGridRoot.GetComponentsInChildren<StageCard>();
					if (stageCards == null || stageCards.Length < 1)
					{
						Debug.Log(bab.ojv(36577));
						return;
					}
					UIWidget forceObj2 = null;
					foreach (StageCard stageCard in stageCards)
					{
						if (stageCard.CardData.stageData.displayName.EqualIgnoreCase(challengeOneName))
						{
							forceObj2 = GetWidgetFromButton(stageCard.selectButton);
						}
					}
					if (forceObj2 == null)
					{
						Debug.Log(bab.ojv(36597));
						return;
					}
					ShowCallout(Localization.Get(gcDescription), forceObj2, Advance, 1f, UIWidget.Pivot.Bottom);
					tutorialState++;
					break;
				}
			case 2:
				{
					if (stageGridRoot == null)
					{
						stageGridRoot = GameObject.Find(stageGridName);
					}
					if (stageGridRoot == null)
					{
						Debug.Log(bab.ojv(36566));
						return;
					}
					stageCards = stageGridRoot.GetComponentsInChildren<StageCard>();
					if (stageCards == null || stageCards.Length < 1)
					{
						Debug.Log(bab.ojv(36577));
						return;
					}
					UIWidget forceObj = null;
					foreach (StageCard stageCard2 in stageCards)
					{
						if (stageCard2.CardData.stageData.displayName.EqualIgnoreCase(challengeTwoName))
						{
							forceObj = GetWidgetFromButton(stageCard2.selectButton);
						}
					}
					if (forceObj == null)
					{
						Debug.Log(bab.ojv(36597));
						return;
					}
					ShowCallout(Localization.Get(smDescription), forceObj, Advance, 1f, UIWidget.Pivot.Left);
					tutorialState++;
					break;
				}
			default:
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.showChallengeLevels, 0);
				break;
		}
	}
}

class LoadoutTutorialOne : WorldMapTutorial
{

	public string battleButtonName = bab.ojv(36339);
	public string loadoutPanelName = bab.ojv(36379);
	public string stagePanelName = bab.ojv(36197);
	public string stageProgress = bab.ojv(36372);
	public string loadoutDescription = bab.ojv(36427);
	public string battleButtonDescription = bab.ojv(36433);

	public void Awake()
	{
		tutorialState = 0;
		Advance();
	}
	protected override void Advance()
	{
		UIWidget widget;
		switch (tutorialState)
		{
			case 0:
				widget = GetWidgetFromWidgetRoot(stagePanelName);
				if (widget == null)
				{
					Debug.Log(bab.ojv(36550));
					return;
				}
				ShowCallout(Localization.Get(stageProgress), widget, Advance, 1f, UIWidget.Pivot.Top);
				tutorialState++;
				break;
			case 1:
				widget = GetWidgetFromWidgetRoot(loadoutPanelName);
				if (widget == null)
				{
					Debug.Log(bab.ojv(36479));
					return;
				}
				ShowCallout(Localization.Get(loadoutDescription), widget, Advance, 1f, UIWidget.Pivot.Top);
				tutorialState++;
				break;
			case 2:
				widget = GetWidgetFromMainPanel(battleButtonName);
				if (widget == null)
				{
					Debug.Log(bab.ojv(36749));
					return;
				}
				ShowCallout(Localization.Get(battleButtonDescription), widget, Advance, 1f, UIWidget.Pivot.Left);
				tutorialState++;
				break;
			default:
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.loadoutTutorialOneKey, 1);
				break;
		}
	}
}
