using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A tower foundation passes to the team whose units hold the rails beside it; the player's foundation, tapped,
// opens its build menu, whose tower is refused without its gold and built with it; the tower then shoots an enemy in range.
public class TowerTests
{
	// The player taps the foundation (InputManager hands a tap on its collider to it) and looks at what opens.
	static TowerUiLoader Tap(TowerFoundation foundation)
	{
		((InputManager.Clickable)foundation).OnTouchUp(Vector2.zero);
		EngineHost.Step(30);
		// Null when the tap opened no menu, as for a foundation the elves hold.
		return Object.FindObjectOfType<TowerUiLoader>();
	}

	// Steps until done, at most that many frames.
	public static void Until(System.Func<bool> done, int frames = 1500)
	{
		// done is checked once more after the loop, so running out of frames fails the assertion.
		for (int frame = 0; frame < frames && !done(); frame++)
			EngineHost.Step(1);
		Assert.True(done());
	}

	[Fact]
	public void AFoundationGoesToWhoHoldsItsRailsIsBuiltWithGoldAndItsTowerShoots()
	{
		BattleManager battle = BattleFlowTests.Fight("Tutorial", 0, 0);
		TowerFoundationMap map = battle.GetTowerMap();
		TowerFoundation near = map.GetFoundation(0), far = map.GetFoundation(1);
		// For these 150 frames nobody holds the rails, and both foundations stay with team 0.
		EngineHost.Step(150);
		Assert.Equal(0, near.controllingPlayerId);
		Assert.Equal(0, far.controllingPlayerId);

		// An elf walks down the rail: its team takes the far foundation, then the near one; a pikeman takes that back.
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(1, EntityType.ElfMelee, 0));
		Until(() => far.controllingPlayerId == 1);
		// The far foundation falls first; the near one is not yet the elves'.
		Assert.NotEqual(1, near.controllingPlayerId);
		Until(() => near.controllingPlayerId == 1);
		Assert.Null(Tap(near));
		// The pikeman is spawned at the player's current level for that unit.
		EntityType pikeman = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(EntityType.HumanPikeman);
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(0, pikeman, 0));
		Until(() => near.controllingPlayerId == 0);

		// The build menu's tower: refused without its gold, built with it.
		Assert.NotNull(Tap(near));
		TowerButton button = Object.FindObjectOfType<TowerButton>();
		Assert.Equal("150", button.cost.text);
		TeamData humans = battle.GetTeamData(0);
		// The change is 149 minus the gold in hand, so the team ends at 149, one short of the 150
		// the tower costs.
		CommandController.Instance.BroadcastCommand(new CommandChangePlayerGold(0, 149 - humans.gold, 0));
		EngineHost.Step(1);
		Assert.False(button.button.isEnabled);
		UICamera.Notify(button.gameObject, "OnClick", null);
		Assert.False(near.HasTower());
		Assert.Equal(149, humans.gold);
		// 149 + 51 = 200; the 150 tower then leaves 50.
		CommandController.Instance.BroadcastCommand(new CommandChangePlayerGold(0, 51, 0));
		EngineHost.Step(1);
		UICamera.Notify(button.gameObject, "OnClick", null);
		Assert.True(near.HasTower());
		Assert.Equal(50, humans.gold);
		EntityTower tower = near.GetTowerEntity();
		Assert.Equal(new[] { tower }, battle.GetTeamTowers(0));
		EngineHost.Step(20);
		Assert.Null(Object.FindObjectOfType<TowerUiLoader>());

		// Built, the tower shoots an elf in range.
		EngineHost.Step(400);
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(1, EntityType.ElfMelee, 0));
		EngineHost.Step(5);
		// Single also asserts that this elf is the elves' only unit.
		EntityBase elf = battle.GetTeamUnits(1).Single().myEntity;
		var attackers = new List<EntityBase>();
		elf.onHitAction += hit => attackers.Add(hit.attacker);
		Until(() => attackers.Contains(tower.myEntity));
	}
}
