using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A stage scene loaded as the stage select leaves LevelManager; units spawned through the game's
// SpawnUnit command walk the rail, fight, die and pay gold, squat on the enemy castle, and a fallen castle ends the
// battle; then the rules of spawning and damage.
public class BattleTests
{
	static BattleManager LoadStage(int stageOrder)
	{
		return BattleFlowTests.Fight("Tutorial", 0, stageOrder);
	}

	// The player spawns the level of the unit that UpgradeProgress holds, as the unit buttons do.
	static void Spawn(int player, EntityType type)
	{
		if (player == 0)
			type = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(type);
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(player, type, 0));
	}

	[Fact]
	public void UnitsWalkFightPayAndSquatUntilACastleFalls()
	{
		BattleManager battle = LoadStage(0);
		Assert.True(BattleManager.battleGoing);
		TeamData humans = battle.GetTeamData(0), elves = battle.GetTeamData(1);
		int gold = humans.gold;
		Spawn(0, EntityType.HumanPikeman);
		Spawn(1, EntityType.ElfMelee);
		// The pikeman costs 50. The elf is the AI's and takes none of the player's gold.
		Assert.Equal(gold - 50, humans.gold);
		EngineHost.Step(5);
		EntityMovement pikeman = humans.units[0], elf = elves.units[0];
		float start = pikeman.transform.position.x;

		// gold is sampled before each frame, so after the loop the difference is the pay for the
		// last elf's death: 10. The 30 s bound ends a stalled fight.
		while (elves.unitCount > 0 && Time.time < 30f)
		{
			gold = humans.gold;
			EngineHost.Step(1);
		}
		Assert.Equal(0, elves.unitCount);
		Assert.Equal(10, humans.gold - gold);
		Assert.True(pikeman.transform.position.x > start + 3f);
		Assert.True(pikeman.myEntity.GetCurrentHealth() < pikeman.myEntity.GetTotalHealth());

		CastleController castle = battle.GetPlayerCastle(1);
		EngineHost.Step(250);
		Assert.Equal(0, humans.unitCount);
		// 44 at 0.9 is 39.6, so 1200 - 39.6 = 1160.4, to 3 places.
		Assert.Equal(1200f - 44f * 0.9f, castle.CastleEntity.GetCurrentHealth(), 3); // HumanPikeman2: the pikeman at level 1

		var winners = new List<int>();
		CommandController.Instance.RegisterAction(CommandId.BattleEnd, c => winners.Add(((CommandBattleEnd)c).winningTeamId));
		castle.CastleEntity.SetHealth(0f, false);
		EngineHost.Step(5);
		Assert.Equal(new[] { 0 }, winners);
		Assert.False(BattleManager.battleGoing);
		Assert.Equal(1, PlayerDataManager.Instance.LevelProgress.GetTimesStageBeaten(0, 0));
		Assert.Equal(100, battle.goldPayout);
		Assert.Equal(50f, battle.GetExperiencePayout());
	}

	[Fact]
	public void SpawningNeedsGoldAndRoomAndWeaknessChangesDamage()
	{
		BattleManager battle = LoadStage(1);
		Assert.Equal(150, battle.goldPayout);
		TeamData humans = battle.GetTeamData(0);
		// With cap 1 the second pikeman is refused and costs nothing.
		humans.unitCap = 1;
		Spawn(0, EntityType.HumanPikeman);
		EngineHost.Step(5);
		int gold = humans.gold;
		Spawn(0, EntityType.HumanPikeman);
		EngineHost.Step(5);
		Assert.Equal(1, humans.unitCount);
		Assert.Equal(gold, humans.gold);

		humans.unitCap = 30;
		// The change is the difference to 49, one short of the pikeman's 50.
		CommandController.Instance.BroadcastCommand(new CommandChangePlayerGold(0, 49 - humans.gold, 0));
		Spawn(0, EntityType.HumanPikeman);
		EngineHost.Step(5);
		Assert.Equal(1, humans.unitCount);
		Assert.Equal(49, humans.gold);

		EntityBase pikeman = humans.units[0].myEntity;
		// chanceToHit 1 makes every hit land, so the losses can be compared.
		float Loss(DamageType type)
		{
			float before = pikeman.GetCurrentHealth();
			pikeman.Hit(new HitEntityData { damage = 10f, damagingType = type, chanceToHit = 1f });
			return before - pikeman.GetCurrentHealth();
		}
		float melee = Loss(DamageType.Melee);
		Assert.True(melee > 0f);
		// Against the pikeman, magic does 1.5 times and ranged 0.75 times the melee loss.
		Assert.Equal(1.5f * melee, Loss(DamageType.Magic), 3);
		Assert.Equal(0.75f * melee, Loss(DamageType.Ranged), 3);
	}
}
