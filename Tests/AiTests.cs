using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The AI brain that BattleManager gives player 2 plays Level1, which keeps no waves, on its own: it spends its
// gold on the units its decisions rank first, builds its tower only on a foundation it holds, and drops its savior on
// the rail where the enemy stands, one at a time; asleep it does nothing; a stage's waves spawn their units in order,
// without gold.
public class AiTests
{
	/// <summary>
	/// A fresh world and Global scene, as Fight uses, but the AI is left awake.
	/// </summary>
	static BattleManager LoadStage(string scene, int level)
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		return BattleFlowTests.PlayStage(scene, level, 0);
	}

	// The commands of that kind that player 2 (the AI) gives.
	static List<T> Listen<T>(CommandId id) where T : UserCommand
	{
		var heard = new List<T>();
		// PlayerId 1 is player 2, so the player's own commands are dropped. The list keeps filling
		// as commands are broadcast.
		CommandController.Instance.RegisterAction(id, c => { if (((T)c).PlayerId == 1) heard.Add((T)c); });
		return heard;
	}

	[Fact]
	public void TheAiSpendsItsGoldOnTheUnitsItRanksFirst()
	{
		BattleManager battle = LoadStage("Level1", 15);
		TeamData elves = battle.GetTeamData(1);
		var spawns = Listen<CommandSpawnUnit>(CommandId.SpawnUnit);
		EngineHost.Step(150);
		Assert.NotEmpty(elves.units);
		Assert.True(elves.gold < 150);
		// useMoney marks a bought unit rather than a wave spawn.
		Assert.Contains(spawns, s => s.useMoney && s._unitToSpawn == elves.units[0].myEntity.type);

		// With gold for the melee elf alone, and no room to spawn, the affordable unit comes first by far.
		spawns.Clear();
		// With cap 0 no spawn goes through, and with no income the gold stays at 60. The brain
		// then keeps choosing from the same purse, and the counts show how it weighs its options.
		elves.unitCap = 0;
		elves.gold = 60;
		elves.goldPerTick = 0;
		battle.GetPlayerBrain(1).personality.timeBetweenActions = 0f;
		EngineHost.Step(400);
		var counts = spawns.GroupBy(s => s._unitToSpawn).ToDictionary(g => g.Key, g => g.Count());
		Assert.Equal(new[] { EntityType.ElfMelee, EntityType.ElfRanged }, counts.Keys.OrderBy(t => t));
		// More than twice as many melee choices as ranged ones.
		Assert.True(counts[EntityType.ElfMelee] > 2 * counts[EntityType.ElfRanged]);
		Assert.Equal(60, elves.gold);
	}

	// The elves' units take the far foundation; with the gold, the brain builds its tower there, never on the near one,
	// which it does not hold.
	[Fact]
	public void TheAiBuildsItsTowerOnAFoundationItHolds()
	{
		BattleManager battle = LoadStage("Level1", 15);
		TowerFoundationMap map = battle.GetTowerMap();
		TowerFoundation near = map.GetFoundation(0), far = map.GetFoundation(1);
		var towers = Listen<CommandSpawnTower>(CommandId.SpawnTower);
		TowerTests.Until(() => far.controllingPlayerId == 1, 3000);
		// Before the gold is raised, no tower is asked for.
		Assert.Empty(towers);
		battle.GetTeamData(1).gold = 1000;
		TowerTests.Until(() => far.HasTower(), 3000);
		Assert.Equal(new[] { far.GetTowerEntity() }, battle.GetTeamTowers(1));
		Assert.NotEqual(1, near.controllingPlayerId);
		Assert.All(towers, t => Assert.Equal((1, EntityType.HumanArcherTower), (t.towerId, t.towerType)));
	}

	// A pikeman walks rail 0: the brain drops its wall (Oaf) on that rail, and the next one only once it is gone.
	[Fact]
	public void TheAiDropsItsSaviorOnTheEnemysRail()
	{
		BattleManager battle = LoadStage("Level1", 15);
		var saviors = Listen<CommandSpawnSavior>(CommandId.SpawnSavior);
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(0, PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(EntityType.HumanPikeman), 0));
		TowerTests.Until(() => saviors.Count > 0, 3000);
		var drop = Assert.IsType<CommandSpawnRailSavior>(Assert.Single(saviors));
		Assert.Equal((SaviorType.Oaf, 0), (drop.saviorInfo.saviorType, drop.spawnRailId));
		// As the wall rises, the battle screen's callouts read the team of each collision on the field (none left of this plane).
		EngineHost.Step(5);
		CollisionManager.FindCollisionsRightOfPlane(1, new Plane(Vector3.right, -1000f), new CircleCollision[300]);
		EngineHost.Step(300);
		// Still one drop after 300 frames: the brain waits while its wall stands.
		Assert.Single(saviors);
		Assert.Equal(0, Object.FindObjectOfType<SaviorBlockade>().RailId);
		TowerTests.Until(() => Object.FindObjectOfType<SaviorBlockade>() == null, 3000);
		// The second drop comes only once the blockade is gone.
		TowerTests.Until(() => saviors.Count == 2, 3000);
	}

	[Fact]
	public void ASleepingBrainWaitsAndTheWavesSpawnInOrderWithoutGold()
	{
		BattleManager battle = LoadStage("Tutorial", 0);
		TeamData elves = battle.GetTeamData(1);
		AiBrain brain = battle.GetPlayerBrain(1);
		brain.isSleeping = true;
		var spawns = Listen<CommandSpawnUnit>(CommandId.SpawnUnit);
		EngineHost.Step(500);
		Assert.Empty(spawns);
		// Asleep, the brain lets not even the stage's waves spawn.
		Assert.Equal(0, elves.unitCount);

		// Tutorial wave 1 (melee, melee, ranged, 4 s apart, then its 10 s delay), played again.
		brain.isSleeping = false;
		// Sampled before waking. Wave spawns spend no gold, so the gold can only grow.
		int gold = elves.gold;
		var times = new List<float>();
		// This listener hears every spawn. The player sends none here, so these are the wave's
		// times.
		CommandController.Instance.RegisterAction(CommandId.SpawnUnit, c => times.Add(Time.time));
		EngineHost.Step(1200);
		Assert.Equal(new[] { EntityType.ElfMelee, EntityType.ElfMelee, EntityType.ElfRanged, EntityType.ElfMelee }, spawns.Take(4).Select(s => s._unitToSpawn));
		Assert.All(spawns, s => Assert.False(s.useMoney));
		// Rounded gaps between the first four spawns: 4 s, 4 s, then the wave's 10 s delay before
		// it plays again.
		Assert.Equal(new[] { 4f, 4f, 10f }, times.Take(3).Zip(times.Skip(1), (a, b) => (float)System.Math.Round(b - a)));
		Assert.True(elves.gold > gold);
	}
}
