using UnityEngine;
using Xunit;

// The title screen's start plays the first battle's tutorial: its controller steps through its states over the
// fight's screen (the battle set up, a welcome popup, the camera shown around, a unit button highlighted and waited for,
// a wait, a foe, an item explained, a click or drag) and leaves the battle to go on; its skip button wins the stage.
// Level1's triggers call the trigger-driven tutorial's functions (a dialogue, a highlighted minimap).
public class TutorialTests
{
	static void Click(GameObject go)
	{
		UICamera.Notify(go, "OnClick", null);
		EngineHost.Step(20);
	}

	// The tutorial state that runs now.
	static string Step()
	{
		TutorialState state = Object.FindObjectOfType<TutorialState>();
		// Null when no tutorial state runs.
		return state == null ? null : state.name;
	}

	static void Until(string step)
	{
		// At most 2000 frames; the assertion fails if the step was not reached by then.
		for (int frame = 0; frame < 2000 && Step() != step; frame++)
			EngineHost.Step(1);
		Assert.Equal(step, Step());
	}

	static BattleManager FirstBattle()
	{
		State title = World.Boot(false);
		Click(title.SpawnInstance.GetComponent<TitleScreen>().startButton.gameObject);
		BattleFlowTests.Until("TutorialGuideScreen");
		return BattleManager.Instance;
	}

	[Fact]
	public void TheFirstBattleTeachesStepByStepThenGoesOn()
	{
		BattleManager battle = FirstBattle();
		TeamData humans = battle.GetTeamData(0), elves = battle.GetTeamData(1);
		Assert.Equal("Tutorial", Application.loadedLevelName);

		// Set up: the AI asleep, gold for each team (the level row's 200 and 150), the enemy castle at half, the saviors.
		Assert.True(battle.GetPlayerBrain(1).isSleeping);
		Assert.Equal((300, 50), (humans.gold, elves.gold));
		Assert.Equal(600f, battle.GetPlayerCastle(1).CastleEntity.GetCurrentHealth());
		Assert.Equal(new[] { SaviorType.Flamebane }, humans.allowedSaviors);

		// The welcome popup holds the battle until Continue; the camera shows the enemy's castle and comes back.
		Assert.Equal("05_Welcome", Step());
		// A time scale of 0 is how the popup holds the battle.
		Assert.Equal(0f, Time.timeScale);
		Click(Object.FindObjectOfType<GuidePopupExplaination>().continueButton.gameObject);
		Until("08_SpawnPikeman");

		// The pikeman's button is masked and pointed at, the battle holds; its click spawns one and moves on.
		TutorialGuideScreen guide = TutorialGuideScreen.Instance;
		GameObject pikeman = GameObject.Find("UnitButton_HumanPikeman2");
		Assert.True(guide.guideMask.activeSelf && guide.clickArrowTrans.gameObject.activeSelf);
		Assert.Equal(Utils.WidgetOffsetFromRoot(pikeman.GetComponent<UIButton>().tweenTarget.GetComponent<UIWidget>()), guide.maskPanel.transform.localPosition);
		// 50 frames pass with the battle held: no time passes and no unit is spawned until the
		// button is clicked.
		EngineHost.Step(50);
		Assert.Equal((0f, 0), (Time.timeScale, humans.unitCount));
		Click(pikeman);
		Assert.Equal(1, humans.unitCount);
		Assert.False(guide.guideMask.activeSelf);

		// A second's wait, then a foe, fought until one falls; then the gold is explained until the screen is tapped.
		Assert.Equal(("09_March", 1f), (Step(), Time.timeScale));
		// 20 frames into the wait the step has not moved on; 15 more bring the foe and its fall.
		EngineHost.Step(20);
		Assert.Equal("09_March", Step());
		EngineHost.Step(15);
		Assert.Equal(("11_FirstFall", 1), (Step(), elves.unitCount));
		Until("12_ExplainGold");
		// Five frames for the explanation to pause the battle before the time scale is checked.
		EngineHost.Step(5);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Your gold: each unit costs some, and it grows as the battle goes on.", guide.explainationElement.explainLabel.text);
		Click(guide.GetFullScreenButton().gameObject);

		// The musketeer by click; the tutorial's end wakes the AI and leaves the fight's screen on top.
		Assert.Equal("13_SpawnMusketeer", Step());
		Click(GameObject.Find("UnitButton_HumanMusketeer2"));
		// The controller is gone once the tutorial ends.
		Assert.Null(Object.FindObjectOfType<TutorialController>());
		Assert.Equal("FightState", StateMachineManager.Instance.CurrentStateNode.State.StateName);
		Assert.False(battle.GetPlayerBrain(1).isSleeping);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains(humans.units, u => u.myEntity.type == EntityType.HumanMusketeer2);

		// The battle goes on to its win, which records the tutorial's stage.
		battle.GetPlayerCastle(1).CastleEntity.SetHealth(0f, false);
		BattleFlowTests.Until("VictoryDialogState");
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.GetTimesStageBeaten(0, 0));
	}

	[Fact]
	public void SkippingTheTutorialWinsItsStage()
	{
		FirstBattle();
		Click(TutorialGuideScreen.Instance.GetComponentInChildren<SkipTutorialButton>().gameObject);
		// Skipping sets the time scale back to 1, so the battle runs on to its win.
		Assert.Equal(1f, Time.timeScale);
		BattleFlowTests.Until("VictoryDialogState");
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.GetTimesStageBeaten(0, 0));
	}

	// Level1's triggers: the battle's start spawns a dialogue, whose Continue highlights the minimap until the player taps.
	[Fact]
	public void Level1sTriggersSpawnADialogueThenHighlightTheMiniMap()
	{
		BattleFlowTests.Fight("Level1", 15, 0);
		GuidePopupExplaination dialogue = Object.FindObjectOfType<GuidePopupExplaination>();
		Assert.Equal("Here the elves come down two rails: watch both.", dialogue.explainLabel.text);
		Click(dialogue.continueButton.gameObject);
		Assert.Null(Object.FindObjectOfType<GuidePopupExplaination>());

		State top = StateMachineManager.Instance.CurrentStateNode.State;
		Assert.Equal("MainScreen_TutorialCallout", top.StateName);
		var callout = top.SpawnInstance.GetComponent<TutorialCallout>();
		Assert.Equal("The minimap shows every rail and the units on it.", callout.MessageLabel.text);
		Assert.Equal(GameObject.Find("MiniMap").GetComponent<UIWidget>().worldCenter, callout.MaskPanel.transform.position);
		Click(callout.intermediaryButton.gameObject);
		Assert.Equal("FightState", StateMachineManager.Instance.CurrentStateNode.State.StateName);
	}
}
