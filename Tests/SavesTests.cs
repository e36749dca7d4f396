using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player's currencies, unit levels and stage progress are kept on the device and come back in a
// new Global scene; without a save the player starts a new profile. What the daily bonus gave is kept when the game closes.
public class SavesTests
{
	static void LoadGlobal()
	{
		Application.LoadLevel("Global");
		EngineHost.Step(2);
	}

	[Fact]
	public void ProgressSurvivesANewScene()
	{
		// Reset returns the save folder, which is set again after the engine reset so the new
		// scene reads the same files.
		string path = World.Reset();
		LoadGlobal();
		// A new profile starts with 1000 gold, 50 gems and stage 1 locked.
		Assert.Equal(1000u, PlayerData.Instance.Gold.amount);
		Assert.Equal(50u, PlayerData.Instance.Gems.amount);
		Assert.False(PlayerDataManager.Instance.LevelProgress.IsStageUnlocked(0, 1));

		PlayerData.Instance.SpendGems(20, "test");
		PlayerDataManager.Instance.UpgradeProgress.UnlockNextLevel(EntityType.HumanMusketeer);
		// Completing stage 0 counts one beat and unlocks stage 1.
		CommandController.Instance.BroadcastCommand(new CommandStageComplete(0, 0));
		PlayerDataManager.Instance.LevelProgress.AddStagePlayerStars(3, 0, 0);
		// The data is saved before the engine reset, which drops everything in memory.
		PlayerDataManager.Instance.SaveData();

		// The reset clears the save path and the scene list, so both are set again before Global
		// loads.
		EngineHost.Reset();
		EngineHost.PersistentDataPath = path;
		Program.RegisterScenes();
		LoadGlobal();
		LevelProgress levels = PlayerDataManager.Instance.LevelProgress;
		// 50 gems less the 20 spent leaves 30, and gold is untouched.
		Assert.Equal(30u, PlayerData.Instance.Gems.amount);
		Assert.Equal(1000u, PlayerData.Instance.Gold.amount);
		Assert.Equal(EntityType.HumanMusketeer3, PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(EntityType.HumanMusketeer));
		Assert.Equal(3, levels.GetStarCountForStage(0, 0));
		Assert.Equal(1, levels.GetTimesStageBeaten(0, 0));
		Assert.True(levels.StageNewlyUnlocked(0, 1));
	}

	// The player collects the daily bonus and closes the game (the Host's input ends): the next start shows the reward.
	[Fact]
	public void TheDailyBonusIsKeptWhenTheGameCloses()
	{
		string path = World.Reset();
		// Marking the title screen as shown lets the scripted clicks reach the bonus button.
		PlayerPrefs.SetInt("TitleScreenShown", 1);
		// Main runs the script of a wait and two clicks, and returns when the input ends.
		Console.SetIn(new StringReader("wait 3\nclick Btn_DailyBonus\nclick Day1\n"));
		Program.Main(new string[0]);
		uint gold = PlayerData.Instance.Gold.amount, gems = PlayerData.Instance.Gems.amount;
		// The start is 1000 gold plus 50 gems, so more than 1050 means the bonus was paid.
		Assert.True(gold + gems > 1050);

		// The restart uses the same save folder.
		BootTests.Restart(path);
		World.Start();
		Assert.Equal(gold, PlayerData.Instance.Gold.amount);
		Assert.Equal(gems, PlayerData.Instance.Gems.amount);
	}
}
