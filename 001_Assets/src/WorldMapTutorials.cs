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
						Debug.Log(bab.ojv(36550));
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
							forceObj2 = GetWorldMapWidget(stageCard.selectButton);
						}
					}
					if (forceObj2 == null)
					{
						Debug.Log(bab.ojv(36597));
						return;
					}
					ShowTutorialCallout(Localization.Get(gcDescription), forceObj2, NextStep, 1f, UIWidget.Pivot.Bottom);
					step++;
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
							forceObj = GetWorldMapWidget(stageCard2.selectButton);
						}
					}
					if (forceObj == null)
					{
						Debug.Log(bab.ojv(36597));
						return;
					}
					ShowTutorialCallout(Localization.Get(smDescription), forceObj, NextStep, 1f, UIWidget.Pivot.Left);
					step++;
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
					Debug.Log(bab.ojv(36550));
					return;
				}
				ShowTutorialCallout(Localization.Get(stageProgress), widget, NextStep, 1f, UIWidget.Pivot.Top);
				step++;
				break;
			case 1:
				widget = GetWorldMapWidget(loadoutPanelName);
				if (widget == null)
				{
					Debug.Log(bab.ojv(36479));
					return;
				}
				ShowTutorialCallout(Localization.Get(loadoutDescription), widget, NextStep, 1f, UIWidget.Pivot.Top);
				step++;
				break;
			case 2:
				widget = GetWorldMapButtonWidget(battleButtonName);
				if (widget == null)
				{
					Debug.Log(bab.ojv(36749));
					return;
				}
				ShowTutorialCallout(Localization.Get(battleButtonDescription), widget, NextStep, 1f, UIWidget.Pivot.Left);
				step++;
				break;
			default:
				PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.loadoutTutorialOneKey, 1);
				break;
		}
	}
}
