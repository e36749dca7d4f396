using System.Linq;
using UnityEngine;
using Xunit;

// The world map after a boot: the title screen's start, the level buttons as LevelProgress says, stage select,
// the parcels, the daily bonus and the limited-time offers, and the back key.
public class WorldMapTests
{
	static State Reload()
	{
		Application.LoadLevel("WorldMap");
		// The frames let the new load begin; otherwise Settle could find WorldMap still loaded and
		// return at once.
		EngineHost.Step(5);
		return World.Settle();
	}

	static void Click(GameObject go)
	{
		UICamera.Notify(go, "OnClick", null);
		EngineHost.Step(10);
	}

	static LevelButton Level(int id)
	{
		// Single fails if no button, or more than one, has this id.
		return Object.FindObjectsOfType<LevelButton>().Single(b => b.levelId == id);
	}

	[Fact]
	public void TheTitleStartsTheTutorialOnceThenTheMapOpens()
	{
		State title = World.Boot(false);
		Assert.Equal("Titlescreen_Main", title.StateName);
		Click(title.SpawnInstance.GetComponent<TitleScreen>().startButton.gameObject);
		// At most 500 frames for the Tutorial scene to load; the assertions after it fail if it
		// did not.
		for (int frame = 0; frame < 500 && Application.loadedLevelName != "Tutorial"; frame++)
			EngineHost.Step(1);
		Assert.Equal(1, PlayerPrefs.GetInt("TitleScreenShown"));
		Assert.Equal("Tutorial", LevelManager.Instance.SceneToLoadInto);
		Assert.Equal("Battle/Stages/Tutorial_Stage0", LevelManager.Instance.GetCurrentPrefabLocation());
		Assert.Equal("Tutorial", Application.loadedLevelName);

		State map = Reload();
		Assert.Equal("MainScreen_WorldMap", map.StateName);
		WorldMapScreen screen = map.SpawnInstance.GetComponent<WorldMapScreen>();
		// Amounts show with thousands separators.
		Assert.Equal("1,000", screen.GoldLabel.text);
		Assert.Equal("50", screen.GraviteLabel.text);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(10);
		DialogScreen dialog = DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>();
		Assert.Equal("EXIT_GAME_TEXT?", dialog.DialogMessage.text);
		Click(dialog.positiveButton.gameObject);
		Assert.True(EngineHost.Quit);
	}

	[Fact]
	public void LevelButtonsFollowTheProgressAndOpenStageSelect()
	{
		World.Boot(true);
		Assert.True(Level(0).worldMapButton.activeSelf);
		Assert.True(Level(15).worldMapLock.activeSelf);

		// A locked level's click pushes nothing: the state depth stays at 1.
		Level(15).gameObject.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		EngineHost.Step(10);
		Assert.Equal(1, StateMachineManager.Instance.getStateDepth());
		Level(0).gameObject.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		World.Settle();
		Assert.True(Object.FindObjectOfType<StageSelectScreen>().gameObject.activeInHierarchy);
		Assert.Equal(0, LevelManager.Instance.currentLevelNumber);

		// Records stage 0 of level 0 won with 2 stars, which the level's button shows.
		PlayerDataManager.Instance.LevelProgress.StageCompletedToNewHighScore(2, 0, 0);
		CommandController.Instance.BroadcastCommand(new CommandStageComplete(0, 0));
		Reload();
		// Stage 0 alone leaves level 15 locked; stage 1's completion below opens it.
		Assert.True(Level(15).worldMapLock.activeSelf);
		Assert.Equal(2, Level(0).GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("StarUnlocked")));

		CommandController.Instance.BroadcastCommand(new CommandStageComplete(0, 1));
		Reload();
		EngineHost.Step(100);
		Assert.True(Level(15).worldMapButton.activeSelf);
		Assert.False(Level(15).worldMapLock.activeSelf);
	}

	// Clicks through the tutorial callouts shown one after another (a button's or the screen's), checking each message.
	static void Callouts(params string[] messages)
	{
		foreach (string message in messages)
		{
			EngineHost.Step(75);
			TutorialCallout callout = Object.FindObjectOfType<TutorialCallout>();
			Assert.Equal(message, callout.MessageLabel.text);
			// The callout's target button when it has one, else its screen-wide button.
			Click((callout.targetButton != null ? callout.targetButton : callout.intermediaryButton).gameObject);
		}
	}

	// The first win unlocks the upgrade tutorial: on the map its callouts lead through the workshop to a unit's upgrade.
	// At player level 5, with level 14 reached, the map opens its stage select, whose tutorial shows the challenge stages.
	[Fact]
	public void TheFirstWinTeachesUpgradesAndLevelFiveShowsTheChallengeStages()
	{
		World.Boot(true);
		PlayerPrefs.SetInt("LoadoutTutorialOne", 1);
		BattleFlowTests.PlayStage("Tutorial", 0, 0).GetPlayerCastle(1).CastleEntity.SetHealth(0f, false);
		BattleFlowTests.Until("VictoryDialogState");
		Reload();
		Callouts("Assassin_BUupgrade_desc", "Assassin_BUupgrade_desc2", "Assassin_BUupgrade_desc3", "Assassin_BUupgrade_desc4",
			"Assassin_BUupgrade_desc5", "Assassin_BUupgrade_desc6", "Dizzy_BUupgrade_desc");
		// The tutorial is marked completed and its UpgradeTutorial flag is cleared.
		Assert.Equal((1, 0), (PlayerPrefs.GetInt("UpgradeTutorialCompleted", 0), PlayerPrefs.GetInt("UpgradeTutorial", 0)));

		PlayerData.Instance.addXP(PlayerData.Instance.xpForLevel(5));
		PlayerDataManager.Instance.LevelProgress.UnlockLevel(14);
		PlayerDataManager.Instance.LevelProgress.RemoveNewlyUnlockedStatus(14);
		Reload();
		Callouts("TUT_CHALLENGE_UNLOCKED_STAGES", "TUT_CHALLENGE_ARENA", "TUT_CHALLENGE_EVENT");
		Assert.Equal(14, Object.FindObjectOfType<StageSelectScreen>().GetComponentInChildren<StageCard>().CardData.levelId);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowChallengeLevels", 0));
	}

	// The daily bonus grants the day's reward once; its parcel shows the new amount on the map once.
	[Fact]
	public void TheDailyBonusAndItsParcelComeOnceAndExpiredOffersGo()
	{
		World.Boot(true);
		var offers = new LimitedTimeOffersController();
		offers.Start();
		// -1 adds the offer already expired, so the map shows no offer button.
		offers.AddTimedOffer("firstTime", -1);
		WorldMapScreen screen = Reload().SpawnInstance.GetComponent<WorldMapScreen>();
		Assert.False(screen.limitedOfferButton.activeSelf);

		uint wealth = PlayerData.Instance.Gold.amount + PlayerData.Instance.Gems.amount;
		// The bonus is opened twice; the second opening must not grant again, which the reward day
		// checked below shows.
		for (int open = 0; open < 2; open++)
		{
			Click(screen.transform.Find("Btn_DailyBonus").gameObject);
			State bonus = World.Settle();
			Assert.Equal("DailyBonus", bonus.StateName);
			Click(bonus.SpawnInstance.transform.Find("Days/Day1").gameObject);
			// Pop closes the bonus screen so the map's labels can be read.
			StateMachineManager.Instance.Pop();
			World.Settle();
			EngineHost.Step(150);
			// The labels must show the new amounts with separators, as "n0" formats them.
			Assert.Equal(PlayerData.Instance.Gold.amount.ToString("n0"), screen.GoldLabel.text);
			Assert.Equal(PlayerData.Instance.Gems.amount.ToString("n0"), screen.GraviteLabel.text);
			Assert.False(MessageQueueController.Instance.Contains(typeof(WorldMapParcel)));
		}
		Assert.True(PlayerData.Instance.Gold.amount + PlayerData.Instance.Gems.amount > wealth);
		// The reward day moved on once, to 2, for the two openings.
		Assert.Equal(2, ConsecutiveDayData.currentRewardDay);

		// The expired offer is gone from the save: its name is free for a new one, which shows.
		offers = new LimitedTimeOffersController();
		offers.Start();
		offers.AddTimedOffer("firstTime");
		screen = Reload().SpawnInstance.GetComponent<WorldMapScreen>();
		Assert.True(screen.limitedOfferButton.activeSelf);
	}
}
