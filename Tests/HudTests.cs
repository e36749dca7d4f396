using System.Linq;
using UnityEngine;
using Xunit;

// The battle screen's HUD, spawned as the fight starts, follows the battle: the economy label shows the
// team's gold, the castle icons their castles' health, the minimap the units on its rail, the clock the battle time,
// and the wave callouts the units the AI's wave sends next.
public class HudTests
{
	[Fact]
	public void TheHudFollowsTheBattle()
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		BattleManager battle = BattleFlowTests.PlayStage("Tutorial", 0, 0);
		// The HUD is the fight state's spawned screen, so it is only found while FightState is on
		// top, as checked next.
		Transform hud = StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.transform;
		Assert.Equal("FightState", StateMachineManager.Instance.CurrentStateNode.State.StateName);
		string Icon(EntityType type) { return PersistentDataManager.Instance.GetDamageTypeIconFromEntityType(type); }
		string[] Callouts() { return hud.Find("WaveInfo").GetComponentsInChildren<WaveCallout>().Where(c => c.active).Select(c => c.unitTypeSprite.spriteName).ToArray(); }
		// A callout shows the damage-type icon of its unit. The wave sends two melee elves, then a
		// ranged one.
		Assert.Equal(new[] { Icon(EntityType.ElfMelee), Icon(EntityType.ElfMelee), Icon(EntityType.ElfRanged) }, Callouts());

		// The wave's first elf walks the rail alone: the rail's bar shows its part of the rail, and it leaves the callouts.
		EngineHost.Step(150);
		// By 150 frames the first elf is on the rail and has left the callouts.
		TeamData humans = battle.GetTeamData(0), elves = battle.GetTeamData(1);
		Assert.Equal((0, 1), (humans.unitCount, elves.unitCount));
		// A width between 3 and 99 means the elves' bar shows part of the rail, neither none nor
		// all of it.
		Assert.InRange(hud.Find("BattleProgressBar").GetComponentInChildren<RailProgressBar>().player2ProgressBar.width, 3, 99);
		Assert.Equal(new[] { Icon(EntityType.ElfMelee), Icon(EntityType.ElfRanged) }, Callouts());

		// Then the player's pikeman walks out to meet it.
		EntityType pikeman = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(EntityType.HumanPikeman);
		// This spawns whatever pikeman level the player's upgrades hold.
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(0, pikeman, 0));
		EngineHost.Step(50);
		Assert.Equal((1, 1), (humans.unitCount, elves.unitCount));
		Assert.Equal(humans.gold.ToString(), hud.Find("Economy/Bank").GetComponent<UILabel>().text);
		// The clock reads "00:0" plus the seconds, so this holds only while the battle is under
		// ten seconds.
		Assert.Equal("00:0" + (int)battle.CurrentBattleTime, hud.Find("BattleClock").GetComponent<UILabel>().text);
		// Icons go by damage type, so the pikeman and the elf both show the icon ElfMelee gives.
		Assert.Equal(new[] { Icon(EntityType.ElfMelee), Icon(EntityType.ElfMelee) }, hud.Find("MiniMap").GetComponentsInChildren<MiniMapUnitIcon>().Select(i => i.iconSprite.spriteName));

		battle.GetPlayerCastle(0).CastleEntity.SetHealth(600f, false);
		EngineHost.Step(2);
		// The fill shows health lost: with 600 of 1500 left, it is 1 - 0.4 = 0.6, checked to three
		// places.
		Assert.Equal(1f - 600f / 1500f, hud.Find("PlayerCastleHealth/Fill").GetComponent<UISprite>().fillAmount, 3);
		// The enemy castle is unhurt, so its fill stays 0.
		Assert.Equal(0f, hud.Find("EnemyCastleHealth/Fill").GetComponent<UISprite>().fillAmount);
	}
}
