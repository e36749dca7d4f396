using System.Linq;
using UnityEngine;
using Xunit;

// From a level button, stage select shows the level's stages; a unit and a savior go into the loadout; an extra
// savior slot is bought with gems (refused without them); the battle button loads the loading scene, then the stage's.
public class StageSelectTests
{
	static State Top()
	{
		return StateMachineManager.Instance.CurrentStateNode.State;
	}

	static void Click(GameObject go)
	{
		UICamera.Notify(go, "OnClick", null);
		EngineHost.Step(20);
	}

	static GameObject Child(State state, string path)
	{
		return state.SpawnInstance.transform.Find(path).gameObject;
	}

	[Fact]
	public void TheLoadoutIsChosenAndTheStageLoads()
	{
		World.Boot(true);
		// The level 0 button gets the message Unity sends on a mouse click.
		Object.FindObjectsOfType<LevelButton>().Single(b => b.levelId == 0).gameObject.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		World.Settle();
		EngineHost.Step(30);
		// Three clicks pass the loadout tutorial's Intermediary, after which it is marked done.
		for (int step = 0; step < 3; step++)
			Click(Child(Top(), "Intermediary"));
		Assert.Equal(1, PlayerPrefs.GetInt("LoadoutTutorialOne"));
		State select = Top();
		Assert.Equal("MainScreen_StageSelect", select.StateName);
		StageCard[] stages = select.SpawnInstance.GetComponentsInChildren<StageCard>();
		// Stage 0 is open and stage 1 is locked.
		Assert.Equal(new[] { false, true }, stages.Select(c => c.IsLocked));
		Click(stages[0].gameObject);

		// The first unit slot (the pikeman): the maurader goes in, the pikeman takes the maurader's slot.
		UpgradeProgress progress = PlayerDataManager.Instance.UpgradeProgress;
		// Unit slot 0 holds the pikeman.
		Click(select.SpawnInstance.GetComponentsInChildren<MenuUnitSelect>()[0].gameObject);
		UnitSelectCard maurader = Top().SpawnInstance.GetComponentsInChildren<UnitSelectCard>().Single(c => c.title.text == "HumanMaurader");
		Click(maurader.selectButton.gameObject);
		// The maurader takes slot 0, and the pikeman moves to the slot the maurader held.
		Assert.Equal(new[] { EntityType.HumanMaurader, EntityType.HumanMusketeer, EntityType.HumanPikeman }, progress.GetChosenUnits());
		Assert.Same(select, Top());

		// The second savior slot is for sale: 200 gems, refused with the starting 50.
		GameObject buySlot = select.SpawnInstance.GetComponentsInChildren<MenuSaviorSelect>()[1].gameObject;
		Click(buySlot);
		// The buy is refused: the gem shop opens and gems and slots stay unchanged.
		Click(Child(Top(), "Buy"));
		Assert.Equal("GraviteScreen", Top().StateName);
		Assert.Equal(50u, PlayerData.Instance.Gems.amount);
		Assert.Equal(1, progress.SaviorSlots);
		StateMachineManager.Instance.Pop();
		EngineHost.Step(20);
		PlayerData.Instance.AddPendingGems(200, "test");
		// 50 + 200 = 250 gems, and the slot's 200 leaves 50.
		Click(Child(Top(), "Buy"));
		Assert.Same(select, Top());
		Assert.Equal(2, progress.SaviorSlots);
		Assert.Equal(50u, PlayerData.Instance.Gems.amount);

		// The new slot takes the flamebane.
		Click(select.SpawnInstance.GetComponentsInChildren<MenuSaviorSelect>()[1].gameObject);
		SpellCard flamebane = Top().SpawnInstance.GetComponentsInChildren<SpellCard>().Single(c => c.title.text == "Flamebane");
		Click(flamebane.selectButton.gameObject);
		// The flamebane goes in index 1, the slot just bought.
		Assert.Equal(SaviorType.Flamebane, progress.GetChosenFreeSaviors(true)[1]);

		// The battle button sets the Tutorial scene and the stage 0 prefab, then loads through
		// MainMenuScene.
		Click(Child(select, "Btn_Battle"));
		Assert.Equal("Tutorial", LevelManager.Instance.SceneToLoadInto);
		Assert.Equal("Battle/Stages/Tutorial_Stage0", LevelManager.Instance.GetCurrentPrefabLocation());
		bool loading = false;
		// Up to 500 frames are allowed. loading records that MainMenuScene showed before Tutorial.
		for (int frame = 0; frame < 500 && Application.loadedLevelName != "Tutorial"; frame++)
		{
			EngineHost.Step(1);
			loading |= Application.loadedLevelName == "MainMenuScene";
		}
		Assert.True(loading);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		// Reaching the stage counts one play of stage 0.
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.GetTimesPlayed(0, 0));
	}
}
