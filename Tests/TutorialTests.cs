using System.Collections.Generic;
using Triggers;
using UnityEngine;
using Xunit;

// Job 15: the title screen's start plays the first battle's tutorial: its controller steps through its states over the
// fight's screen (the battle set up, a welcome popup, the camera shown around, a unit button highlighted and waited for,
// a wait, a foe, an item explained, a click or drag) and leaves the battle to go on; its skip button wins the stage.
// A trigger's actions call the trigger-driven tutorial's functions (a highlighted unit button, a dialogue).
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
		return state == null ? null : state.name;
	}

	static void Until(string step)
	{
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
		Assert.Equal(0f, Time.timeScale);
		Click(Object.FindObjectOfType<GuidePopupExplaination>().continueButton.gameObject);
		Until("08_SpawnPikeman");

		// The pikeman's button is masked and pointed at, the battle holds; its click spawns one and moves on.
		TutorialGuideScreen guide = TutorialGuideScreen.Instance;
		GameObject pikeman = GameObject.Find("UnitButton_HumanPikeman2");
		Assert.True(guide.guideMask.activeSelf && guide.clickArrowTrans.gameObject.activeSelf);
		Assert.Equal(Utils.WidgetOffsetFromRoot(pikeman.GetComponent<UIButton>().tweenTarget.GetComponent<UIWidget>()), guide.maskPanel.transform.localPosition);
		EngineHost.Step(50);
		Assert.Equal((0f, 0), (Time.timeScale, humans.unitCount));
		Click(pikeman);
		Assert.Equal(1, humans.unitCount);
		Assert.False(guide.guideMask.activeSelf);

		// A second's wait, then a foe, fought until one falls; then the gold is explained until the screen is tapped.
		Assert.Equal(("09_March", 1f), (Step(), Time.timeScale));
		EngineHost.Step(20);
		Assert.Equal("09_March", Step());
		EngineHost.Step(15);
		Assert.Equal(("11_FirstFall", 1), (Step(), elves.unitCount));
		Until("12_ExplainGold");
		EngineHost.Step(5);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Your gold: each unit costs some, and it grows as the battle goes on.", guide.explainationElement.explainLabel.text);
		Click(guide.GetFullScreenButton().gameObject);

		// The musketeer by click; the tutorial's end wakes the AI and leaves the fight's screen on top.
		Assert.Equal("13_SpawnMusketeer", Step());
		Click(GameObject.Find("UnitButton_HumanMusketeer2"));
		Assert.Null(Object.FindObjectOfType<TutorialController>());
		Assert.Equal("FightState", StateMachineManager.Instance.CurrentStateNode.State.StateName);
		Assert.False(battle.GetPlayerBrain(1).isSleeping);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains(humans.units, u => u.myEntity.type == EntityType.HumanMusketeer2);

		// The battle goes on to its win, which records the tutorial's stage.
		battle.GetPlayerCastle(1).CastleEntity.SetHealth(0f, false);
		BattleFlowTests.Until("VictoryDialogState");
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.IsStageBeaten(0, 0));
	}

	[Fact]
	public void SkippingTheTutorialWinsItsStage()
	{
		FirstBattle();
		Click(TutorialGuideScreen.Instance.GetComponentInChildren<SkipTutorialButton>().gameObject);
		Assert.Equal(1f, Time.timeScale);
		BattleFlowTests.Until("VictoryDialogState");
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.IsStageBeaten(0, 0));
	}

	// A trigger that after a second highlights the pikeman's button (found by its type) and spawns a dialogue.
	[Fact]
	public void TriggerActionsHighlightAUnitButtonAndSpawnADialogue()
	{
		BattleFlowTests.Fight("Level1", 15, 0);
		Trigger trigger = TriggersTests.AfterASecond();
		Element Action(string function)
		{
			var action = ElementFactory.Create(new InvokerCreator<InvokerAction>(typeof(CustomTriggerFunctions).GetMethod(function)), trigger, trigger.actions);
			trigger.actions.Add((Triggers.Action)action);
			return action;
		}
		Element highlight = Action("HighlightUnitButton");
		Entry button = highlight.descriptor.entries[0];
		button.type = EntryType.Invoke;
		button.invoker = new Invoker(typeof(CustomTriggerFunctions).GetMethod("GetUnitButtonComponentByType"), button.descriptor);
		button.invoker.Initialize(trigger);
		button.descriptor.entries[0].value = EntityType.HumanPikeman;
		highlight.descriptor.entries[1].value = "TUT_TAP_PIKEMAN";
		Element dialogue = Action("SpawnTextDialogue");
		dialogue.descriptor.entries[0].value = "TUT_WELCOME";
		dialogue.descriptor.entries[1].value = 4;
		var heard = new List<CommandId>();
		CommandController.Instance.RegisterAction(CommandId.HighlightEnded, c => heard.Add(c.CommandType));
		CommandController.Instance.RegisterAction(CommandId.DisableTutorialDialog, c => heard.Add(c.CommandType));
		new GameObject("Triggers").AddComponent<TriggerController>().triggers.Add(trigger);
		EngineHost.Step(60);

		State top = StateMachineManager.Instance.CurrentStateNode.State;
		Assert.Equal("MainScreen_TutorialCallout", top.StateName);
		var callout = top.SpawnInstance.GetComponent<TutorialCallout>();
		GameObject pikeman = GameObject.Find("UnitButton_HumanPikeman2");
		Assert.Equal("TUT_TAP_PIKEMAN", callout.MessageLabel.text);
		Assert.Equal(pikeman.transform.Find("Weapon").position, callout.MaskPanel.transform.position);
		GuidePopupExplaination popup = Object.FindObjectOfType<GuidePopupExplaination>();
		Assert.Equal("TUT_WELCOME", popup.explainLabel.text);

		// The highlighted button still spawns, and closes the callout; the dialogue's Continue closes it.
		Click(pikeman);
		Assert.Equal("FightState", StateMachineManager.Instance.CurrentStateNode.State.StateName);
		Assert.Equal(1, BattleManager.Instance.GetTeamData(0).unitCount);
		Click(popup.continueButton.gameObject);
		Assert.Null(Object.FindObjectOfType<GuidePopupExplaination>());
		Assert.Equal(new[] { CommandId.HighlightEnded, CommandId.DisableTutorialDialog }, heard);
	}
}
