using System.Linq;
using UnityEngine;
using Xunit;

// Job 5: the world map after a boot: the title screen's start, the level buttons as LevelProgress says, stage select,
// the parcels, the daily bonus and the limited-time offers, and the back key.
public class WorldMapTests
{
	static State Reload()
	{
		Application.LoadLevel("WorldMap");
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
		return Object.FindObjectsOfType<LevelButton>().Single(b => b.levelId == id);
	}

	[Fact]
	public void TheTitleStartsTheTutorialOnceThenTheMapOpens()
	{
		State title = World.Boot(false);
		Assert.Equal("Titlescreen_Main", title.StateName);
		Click(title.SpawnInstance.GetComponent<TitleScreen>().startButton.gameObject);
		for (int frame = 0; frame < 500 && Application.loadedLevelName != "Tutorial"; frame++)
			EngineHost.Step(1);
		Assert.Equal(1, PlayerPrefs.GetInt("TitleScreenShown"));
		Assert.Equal("Tutorial", LevelManager.Instance.SceneToLoadInto);
		Assert.Equal("Battle/Stages/Tutorial_Stage0", LevelManager.Instance.GetCurrentPrefabLocation());
		Assert.Equal("Tutorial", Application.loadedLevelName);

		State map = Reload();
		Assert.Equal("MainScreen_WorldMap", map.StateName);
		WorldMapScreen screen = map.SpawnInstance.GetComponent<WorldMapScreen>();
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

		Level(15).gameObject.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		EngineHost.Step(10);
		Assert.Equal(1, StateMachineManager.Instance.getStateDepth());
		Level(0).gameObject.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		World.Settle();
		Assert.True(Object.FindObjectOfType<StageSelectScreen>().gameObject.activeInHierarchy);
		Assert.Equal(0, LevelManager.Instance.currentLevelNumber);

		PlayerDataManager.Instance.LevelProgress.StageCompletedToNewHighScore(2, 0, 0);
		CommandController.Instance.BroadcastCommand(new CommandStageComplete(0, 0));
		Reload();
		Assert.True(Level(15).worldMapLock.activeSelf);
		Assert.Equal(2, Level(0).GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("StarUnlocked")));

		CommandController.Instance.BroadcastCommand(new CommandStageComplete(0, 1));
		Reload();
		EngineHost.Step(100);
		Assert.True(Level(15).worldMapButton.activeSelf);
		Assert.False(Level(15).worldMapLock.activeSelf);
	}

	// The daily bonus grants the day's reward once; its parcel shows the new amount on the map once.
	[Fact]
	public void TheDailyBonusAndItsParcelComeOnceAndExpiredOffersGo()
	{
		World.Boot(true);
		var offers = new LimitedTimeOffersController();
		offers.Start();
		offers.AddTimedOffer("firstTime", -1);
		WorldMapScreen screen = Reload().SpawnInstance.GetComponent<WorldMapScreen>();
		Assert.False(screen.limitedOfferButton.activeSelf);

		uint wealth = PlayerData.Instance.Gold.amount + PlayerData.Instance.Gems.amount;
		for (int open = 0; open < 2; open++)
		{
			Click(screen.transform.Find("Btn_DailyBonus").gameObject);
			State bonus = World.Settle();
			Assert.Equal("DailyBonus", bonus.StateName);
			Click(bonus.SpawnInstance.transform.Find("Days/Day1").gameObject);
			StateMachineManager.Instance.Pop();
			World.Settle();
			EngineHost.Step(150);
			Assert.Equal(PlayerData.Instance.Gold.amount.ToString("n0"), screen.GoldLabel.text);
			Assert.Equal(PlayerData.Instance.Gems.amount.ToString("n0"), screen.GraviteLabel.text);
			Assert.False(MessageQueueController.Instance.Contains(typeof(WorldMapParcel)));
		}
		Assert.True(PlayerData.Instance.Gold.amount + PlayerData.Instance.Gems.amount > wealth);
		Assert.Equal(2, ConsecutiveDayData.currentRewardDay);

		// The expired offer is gone from the save: its name is free for a new one, which shows.
		offers = new LimitedTimeOffersController();
		offers.Start();
		offers.AddTimedOffer("firstTime");
		screen = Reload().SpawnInstance.GetComponent<WorldMapScreen>();
		Assert.True(screen.limitedOfferButton.activeSelf);
	}
}
