using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A battle passes the castle intro and "Ready, Set, Go" into the fight; the fallen enemy castle opens the victory
// dialog, records the stage with its stars and time, pays its gold and experience (a level-up shows) and leads back to the
// world map; the fallen player castle opens the loss dialog with its reason and records nothing, and retry reloads the
// stage; the pause menu stops the battle and wins it only with the cheat flag; leaving the game asks to quit.
public class BattleFlowTests
{
	/// <summary>
	/// Throws when no state node is current.
	/// </summary>
	static State Top()
	{
		return StateMachineManager.Instance.CurrentStateNode.State;
	}

	/// <summary>
	/// The path is relative to the top state's spawned instance. A missing child throws.
	/// </summary>
	static GameObject Child(string path)
	{
		return Top().SpawnInstance.transform.Find(path).gameObject;
	}

	static void Click(GameObject go)
	{
		// Sends OnClick as a click would, then 20 frames so its effect lands.
		UICamera.Notify(go, "OnClick", null);
		EngineHost.Step(20);
	}

	// Steps until that state is on top and entered (at most a minute of game time), noting the states it passes.
	public static State Until(string state, List<string> seen = null)
	{
		// Ends after 3000 frames even if the state never comes. The assert below then fails naming
		// it.
		for (int frame = 0; frame < 3000 && (StateMachineManager.Instance.CurrentStateNode == null || Top().StateName != state); frame++)
		{
			EngineHost.Step(1);
			// Only distinct names are kept, in the order first seen, so IndexOf compares first
			// arrivals.
			if (seen != null && StateMachineManager.Instance.CurrentStateNode != null && !seen.Contains(Top().StateName))
				seen.Add(Top().StateName);
		}
		Assert.Equal(state, Top().StateName);
		EngineHost.Step(5);
		return Top();
	}

	// The elves' units have been seen (the first sight of each pauses the battle to show it).
	public static void MeetTheElves()
	{
		foreach (EntityType elf in new[] { EntityType.ElfMelee, EntityType.ElfRanged, EntityType.ElfMage, EntityType.ElfBear })
			PlayerPrefs.SetInt(elf.ToString(), 1);
	}

	// The Tutorial scene's first-battle tutorial (TutorialTests plays it) taken out as the scene loads.
	public static void NoTutorial()
	{
		// Waits up to 500 frames for the controller. If it never appears, the Destroy line throws.
		for (int frame = 0; frame < 500 && Object.FindObjectOfType<TutorialController>() == null; frame++)
			EngineHost.Step(1);
		Object.Destroy(Object.FindObjectOfType<TutorialController>().gameObject);
	}

	// A stage loaded as the stage select leaves LevelManager and played up to the fight; the player has met the elves.
	public static BattleManager PlayStage(string scene, int level, int stage)
	{
		MeetTheElves();
		// The request is made before the load, so LevelManager holds the level and stage when the
		// scene starts.
		LevelManager.Instance.OnLevelLoadRequest(scene, level, stage);
		Application.LoadLevel(scene);
		if (scene == "Tutorial")
			NoTutorial();
		Until("FightState");
		return BattleManager.Instance;
	}

	// A stage played up to the fight from a fresh Global scene, with the AI asleep.
	public static BattleManager Fight(string scene, int level, int stage)
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		// Asleep, so no AI spawn changes the outcome.
		PlayStage(scene, level, stage).GetPlayerBrain(1).isSleeping = true;
		return BattleManager.Instance;
	}

	[Fact]
	public void AWonBattleIsRecordedAndPaidAndLeadsBackToTheWorldMap()
	{
		State title = World.Boot(false);
		PlayerPrefs.SetInt("LevelWinTutorial", 1);
		// 300 xp plus the stage's 50 gives the 350 and level 2 asserted below.
		PlayerData.Instance.xp = 300;
		uint gold = PlayerData.Instance.Gold.amount, gems = PlayerData.Instance.Gems.amount;
		Click(title.SpawnInstance.GetComponent<TitleScreen>().startButton.gameObject);
		NoTutorial();
		var seen = new List<string>();
		Until("FightState", seen);
		Assert.True(seen.IndexOf("ReadySetGoState") >= 0 && seen.IndexOf("ReadySetGoState") < seen.IndexOf("FightState"));
		BattleManager battle = BattleManager.Instance;
		battle.GetPlayerBrain(1).isSleeping = true;
		LevelProgress progress = PlayerDataManager.Instance.LevelProgress;
		Assert.Equal(0, progress.GetTimesStageBeaten(0, 0));

		// The hit on the player's castle costs the third star: two of three below.
		battle.GetPlayerCastle(0).CastleEntity.SetHealth(1400f, false);
		EngineHost.Step(50);
		battle.GetPlayerCastle(1).CastleEntity.SetHealth(0f, false);
		State dialog = Until("VictoryDialogState", seen);
		Assert.Contains("VictoryOutroState", seen);
		// The battle time at the dialog is the clear time that gets recorded.
		float time = battle.CurrentBattleTime;
		// 400 frames for the dialog to pay and show its rewards.
		EngineHost.Step(400);

		// Stars: the win and the time (the castle was hit); the time, the gold, the experience with a level-up, gravite.
		Assert.Equal(1, progress.GetTimesStageBeaten(0, 0));
		Assert.Equal(2, progress.GetStarCountForStage(0, 0));
		Assert.Equal(new[] { true, true, false }, dialog.SpawnInstance.GetComponentsInChildren<UnlockElement>().Select(s => s.IsUnlocked));
		Assert.Equal(time, progress.GetStageClearTime(0, 0));
		Assert.Equal(gold + 100, PlayerData.Instance.Gold.amount);
		Assert.Equal("100", Child("Gold_Reward_box/Amount").GetComponent<UILabel>().text);
		Assert.Equal(350u, PlayerData.Instance.xp);
		Assert.Equal(2u, PlayerData.Instance.level);
		Assert.Equal("2", Child("XP_collected_Box/Level").GetComponent<UILabel>().text);
		Assert.InRange(PlayerData.Instance.Gems.amount - gems, 1u, 2u);

		// The stage unlocked the wizard: collect it, then back to the world map, where the next stage opens.
		Click(Child("Collect"));
		Assert.Equal("Mainscreen_NewPlayerUnitCallout", Top().StateName);
		Assert.Equal("HumanWizard", Child("Name").GetComponent<UILabel>().text);
		Click(Child("Continue"));
		World.Settle();
		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.True(progress.StageNewlyUnlocked(0, 1));
		LevelButton tutorial = Object.FindObjectsOfType<LevelButton>().Single(b => b.levelId == 0);
		Assert.Equal(2, tutorial.starLocations.Count(t => t.Cast<Transform>().Any(star => star.name.StartsWith("StarUnlocked"))));

		// The stage select shows the second stage's card unlocking; in its battle, the run's second, a new enemy pauses the
		// fight until Continue.
		PlayerPrefs.SetInt("LoadoutTutorialOne", 1);
		PlayerPrefs.SetInt("WorldMapBattleButtonTutorial", 1);
		// The level button answers OnMouseUpAsButton, not a UICamera click.
		tutorial.gameObject.SendMessage("OnMouseUpAsButton");
		Until("MainScreen_StageSelect");
		EngineHost.Step(100);
		Assert.False(Top().SpawnInstance.GetComponentsInChildren<StageCard>()[1].IsLocked);
		Click(Child("Btn_Battle"));
		Until("UnitUnlockState");
		Click(Child("Continue"));
		// Time scale back to 1: the unit-unlock pause has ended.
		Assert.Equal(("FightState", 1f), (Top().StateName, Time.timeScale));
	}

	// The castle intro's camera pans to the player's end of the battlefield and zooms to the half-way view, the one a
	// restarted battle starts in.
	[Fact]
	public void TheIntroEndsOnTheBattlesView()
	{
		Fight("Tutorial", 0, 0);
		EngineHost.Step(600);
		CameraRailMovement camera = Object.FindObjectOfType<CameraRailMovement>();
		Vector3 afterIntro = camera.transform.position;
		// A restart puts the camera at its start view. One frame later it must be within 0.05 of
		// where the intro ended.
		camera.OnBattleRestart(null);
		EngineHost.Step(1);
		Assert.True(Vector3.Distance(afterIntro, camera.transform.position) < 0.05f, afterIntro + " " + camera.transform.position);
	}

	[Fact]
	public void ALostBattleShowsItsReasonRecordsNothingAndRetries()
	{
		BattleManager battle = Fight("Tutorial", 0, 0);
		LevelProgress progress = PlayerDataManager.Instance.LevelProgress;
		uint gold = PlayerData.Instance.Gold.amount, xp = PlayerData.Instance.xp;
		battle.GetPlayerCastle(0).CastleEntity.SetHealth(0f, false);
		State dialog = Until("LossDialogState");
		LevelLoseScreen lose = dialog.SpawnInstance.GetComponent<LevelLoseScreen>();
		Assert.Equal(lose.lostByDestructionMessage, lose.loseReasonLabel.text);
		Assert.Equal(0, progress.GetTimesStageBeaten(0, 0));
		Assert.Equal(0, progress.GetStarCountForStage(0, 0));
		Assert.Equal(0f, progress.GetStageClearTime(0, 0));
		Assert.Equal(gold, PlayerData.Instance.Gold.amount);
		Assert.Equal(xp, PlayerData.Instance.xp);

		// Retry reloads the stage; there the time runs out.
		Click(Child("Retry"));
		// The reloaded Tutorial scene brings its tutorial back, so it is taken out again.
		NoTutorial();
		Until("FightState");
		// A new BattleManager shows the scene was loaded anew.
		Assert.NotSame(battle, BattleManager.Instance);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		// The limit sits one second ahead, so the time runs out almost at once.
		BattleManager.Instance.battleTimeLimit = BattleManager.Instance.CurrentBattleTime + 1f;
		dialog = Until("LossDialogState");
		lose = dialog.SpawnInstance.GetComponent<LevelLoseScreen>();
		Assert.Equal(lose.lostByTimeMessage, lose.loseReasonLabel.text);

		Click(Child("OK"));
		// OK on the loss dialog leads to the world map within 500 frames.
		for (int frame = 0; frame < 500 && Application.loadedLevelName != "WorldMap"; frame++)
			EngineHost.Step(1);
		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.Equal(0, progress.GetTimesStageBeaten(0, 0));
	}

	[Fact]
	public void PauseStopsTheBattleItsCheatNeedsTheFlagAndLeavingAsksToQuit()
	{
		// Stage 1 is the level's last, so winning it opens level 15 at the end.
		BattleManager battle = Fight("Tutorial", 0, 1);
		Click(Child("FastForward"));
		// Fast forward doubles the time scale. Pause sets it to 0, and Exit brings back 2, not 1.
		Assert.Equal(2f, Time.timeScale);

		Click(Child("Pause"));
		Assert.Equal("Popup_Pause", Top().StateName);
		Assert.Equal(0f, Time.timeScale);
		float time = battle.CurrentBattleTime;
		Click(Child("Cheats/Win"));
		EngineHost.Step(100);
		// Without Cheats.cheat the Win button does nothing, and while paused the battle time
		// stands still.
		Assert.Equal(time, battle.CurrentBattleTime);
		Assert.True(BattleManager.battleGoing);
		Assert.Equal("Popup_Pause", Top().StateName);
		Click(Child("Exit"));
		Assert.Equal("FightState", Top().StateName);
		Assert.Equal(2f, Time.timeScale);
		Assert.True(battle.CurrentBattleTime > time);

		// Leaving the game in the fight asks to quit, and pauses.
		EngineHost.ApplicationPause(true);
		EngineHost.Step(5);
		Assert.Equal("QuitConfirmationDialog", Top().StateName);
		Assert.Equal(0f, Time.timeScale);
		EngineHost.ApplicationPause(false);
		Click(Child("Exit"));
		Assert.Equal("FightState", Top().StateName);

		// Cheats.cheat is static, so it is cleared in finally to keep it out of later tests.
		Cheats.cheat = true;
		try
		{
			Click(Child("Pause"));
			Click(Child("Cheats/Win"));
			Until("VictoryDialogState");
		}
		finally
		{
			Cheats.cheat = false;
		}
		// The level's last stage won, the next level opens.
		Assert.False(BattleManager.battleGoing);
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.GetTimesStageBeaten(0, 1));
		Assert.True(PlayerDataManager.Instance.LevelProgress.LevelUnlocked(15));
	}
}
