using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 11: the AI brain that BattleManager gives player 2 spawns the units its decisions rank first on the rail they
// pick; it builds towers only on the foundations its player holds; asleep it does nothing; a stage's waves spawn
// their units in order, without gold.
public class AiTests
{
	// A Tutorial stage as the stage select leaves LevelManager, the level row's waves first set as given.
	static BattleManager LoadStage(int stageOrder, string waves)
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		if (waves != null)
			PersistentDataManager.Instance.GetLevelData(0, stageOrder).wavesData = waves;
		return BattleFlowTests.PlayStage("Tutorial", 0, stageOrder);
	}

	// The commands of that kind that player 2 (the AI) gives.
	static List<T> Listen<T>(CommandId id) where T : UserCommand
	{
		var heard = new List<T>();
		CommandController.Instance.RegisterAction(id, c => { if (((T)c).PlayerId == 1) heard.Add((T)c); });
		return heard;
	}

	[Fact]
	public void TheAiSpawnsTheUnitsItRanksFirstOnItsRail()
	{
		BattleManager battle = LoadStage(1, "");
		TeamData elves = battle.GetTeamData(1);
		var spawns = Listen<CommandSpawnUnit>(CommandId.SpawnUnit);
		EngineHost.Step(150);
		Assert.NotEmpty(elves.units);
		Assert.All(spawns, s => Assert.Equal(0, s.railToSpawnOn));
		Assert.Contains(spawns, s => s.useMoney && s._unitToSpawn == elves.units[0].myEntity.type);

		// With gold for the melee elf alone, and no room to spawn, the affordable unit comes first by far.
		spawns.Clear();
		elves.unitCap = 0;
		elves.gold = 60;
		elves.goldPerTick = 0;
		battle.GetPlayerBrain(1).personality.timeBetweenActions = 0f;
		EngineHost.Step(400);
		var counts = spawns.GroupBy(s => s._unitToSpawn).ToDictionary(g => g.Key, g => g.Count());
		Assert.Equal(new[] { EntityType.ElfMelee, EntityType.ElfRanged, EntityType.ElfMage, EntityType.ElfBear }, counts.Keys.OrderBy(t => t));
		Assert.Equal(EntityType.ElfMelee, counts.OrderByDescending(p => p.Value).First().Key);
		Assert.Equal(60, elves.gold);
	}

	// The stages' foundation maps hold no foundations yet (the towers' work brings them): the test gives the map one
	// foundation of each player and the AI a tower type, then assigns the brain again, as the battle's setup does after
	// the map is initialized.
	[Fact]
	public void TheAiBuildsOnlyOnAFoundationItHolds()
	{
		BattleManager battle = LoadStage(0, null);
		TowerFoundationMap map = battle.GetTowerMap();
		TowerFoundation Foundation(int player)
		{
			var foundation = new GameObject("Foundation" + player).AddComponent<TowerFoundation>();
			foundation.enabled = false;
			foundation.controllingPlayerId = player;
			return foundation;
		}
		map.towerFoundations = new[] { Foundation(0), Foundation(1), Foundation(0) };
		map.GetSpawningData(1).Add(new SpawnTowerData { type = EntityType.HumanArcherTower, spawnCost = 100 });
		AiBrain brain = battle.GetPlayerBrain(1);
		brain.AssignPlayer(1, DifficultyType.Easy, "default");
		brain.personality.timeBetweenActions = 0f;
		battle.GetTeamData(1).gold = 0;
		var towers = Listen<CommandSpawnTower>(CommandId.SpawnTower);
		EngineHost.Step(120);
		Assert.NotEmpty(towers);
		Assert.All(towers, t => Assert.Equal((1, EntityType.HumanArcherTower), (t.towerId, t.towerType)));

		towers.Clear();
		map.towerFoundations[1].controllingPlayerId = 0;
		EngineHost.Step(20);
		Assert.Empty(towers);
	}

	[Fact]
	public void ASleepingBrainWaitsAndTheWavesSpawnInOrderWithoutGold()
	{
		BattleManager battle = LoadStage(0, null);
		TeamData elves = battle.GetTeamData(1);
		AiBrain brain = battle.GetPlayerBrain(1);
		brain.isSleeping = true;
		var spawns = Listen<CommandSpawnUnit>(CommandId.SpawnUnit);
		EngineHost.Step(500);
		Assert.Empty(spawns);
		Assert.Equal(0, elves.unitCount);

		// Tutorial wave 1 (melee, melee, ranged, 4 s apart, then its 10 s delay), played again.
		brain.isSleeping = false;
		int gold = elves.gold;
		var times = new List<float>();
		CommandController.Instance.RegisterAction(CommandId.SpawnUnit, c => times.Add(Time.time));
		EngineHost.Step(1200);
		Assert.Equal(new[] { EntityType.ElfMelee, EntityType.ElfMelee, EntityType.ElfRanged, EntityType.ElfMelee }, spawns.Take(4).Select(s => s._unitToSpawn));
		Assert.All(spawns, s => Assert.False(s.useMoney));
		Assert.Equal(new[] { 4f, 4f, 10f }, times.Take(3).Zip(times.Skip(1), (a, b) => (float)System.Math.Round(b - a)));
		Assert.True(elves.gold > gold);
	}
}
