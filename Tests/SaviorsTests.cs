using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Each savior dropped as its button drops it (the spawn command BattleManager deploys) has its effect on the
// battle's units and ends after its lifetime; the savior bar's buttons: a drop by drag, the cooldown, the refusal
// without the gems and a savior paid with gems through PlayerData and the PlayFab stand-in.
public class SaviorsTests
{
	/// <summary>
	/// This is static and shared by every battle in a test. Stage clears it, so each check sees
	/// only one savior's finish.
	/// </summary>
	static readonly List<SaviorType> finished = new List<SaviorType>();

	static BattleManager Stage()
	{
		BattleManager battle = ControlsTests.LoadStage("Tutorial", 0);
		finished.Clear();
		CommandController.Instance.RegisterAction(CommandId.SaviorFinished, c => finished.Add(((CommandSaviorFinished)c).finishingSavior));
		return battle;
	}

	static void Spawn(int player, EntityType type, int count)
	{
		for (int i = 0; i < count; i++)
			CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(player, type, 0));
	}

	static void Drop(SaviorType type, Vector3 at)
	{
		TeamSaviorInfo info;
		PersistentDataManager.Instance.GetSaviorSharedData<TeamSaviorInfo>(type, out info);
		// Ground saviors drop at the point; rail saviors drop on rail 0 at the point.
		CommandController.Instance.BroadcastCommand(info.deploymentType == SaviorDeploymentType.Ground
			? (Command)new CommandSpawnGroundSavior(0, info, at) : new CommandSpawnRailSavior(0, info, 0, at));
	}

	static float Seconds(float s)
	{
		// This assumes 50 frames a second: 0.3 s is 15 frames, 0.5 s is 25 and 30 s is 1500.
		EngineHost.Step(Mathf.RoundToInt(s * 50f));
		return s;
	}

	static float[] Health(TeamData team)
	{
		return team.units.Select(u => u.myEntity.GetCurrentHealth()).ToArray();
	}

	[Fact]
	public void EachSaviorHasItsEffectAndEnds()
	{
		// Damage: the dragon burns, meteorites fall, the nuke keeps hitting, on the enemies where they drop.
		foreach (SaviorType type in new[] { SaviorType.Flamebane, SaviorType.MeteoriteStorm, SaviorType.Nuke })
		{
			// Each savior gets a fresh battle, so earlier effects and finishes do not count.
			TeamData elves = Stage().GetTeamData(1);
			Spawn(1, EntityType.ElfMelee, 3);
			Seconds(1f);
			// The drop lands on the second of the three elves.
			Drop(type, elves.units[1].transform.position);
			Seconds(2f);
			// Either an elf died or all three are below 100 health. The message lists each elf's
			// health.
			Assert.True(elves.unitCount < 3 || Health(elves).All(h => h < 100f), type + " " + string.Join(",", Health(elves)));
			Seconds(4f);
			// The savior must have finished within six seconds of the drop.
			Assert.Equal(new[] { type }, finished);
		}

		// Heal: a hurt unit of the player's gets health back.
		TeamData humans = Stage().GetTeamData(0);
		Spawn(0, EntityType.HumanPikeman2, 1);
		Seconds(0.5f);
		EntityBase pikeman = humans.units[0].myEntity;
		// chanceToHit 1 makes this hit always land.
		pikeman.Hit(new HitEntityData { damage = 60f, damagingType = DamageType.Melee, chanceToHit = 1f });
		float hurt = pikeman.GetCurrentHealth();
		Drop(SaviorType.Heal, pikeman.transform.position);
		Seconds(0.5f);
		Assert.True(pikeman.GetCurrentHealth() > hurt);
		Seconds(6f);
		Assert.Equal(new[] { SaviorType.Heal }, finished);

		// Mistweaver: the enemies on its stretch of rail walk at a slowed pace until it ends.
		TeamData slowed = Stage().GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 1);
		Seconds(1f);
		EntityMovement elf = slowed.units[0];
		// ElfMelee walks at 2.5 unslowed, and must be under 2 while the mist holds.
		Assert.Equal(2.5f, elf.currMoveSpeed, 3);
		Drop(SaviorType.Mistweaver, elf.transform.position);
		Seconds(1f);
		Assert.True(elf.currMoveSpeed < 2f, "slowed " + elf.currMoveSpeed);
		Seconds(6f);
		Assert.Equal(new[] { SaviorType.Mistweaver }, finished);

		// Oaf: a wall on the rail holds the enemies back and takes their blows, then sinks after its lifetime.
		TeamData held = Stage().GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 2);
		// The wall stands at x 0 and the elves come from the right, held beyond x 0.3.
		Drop(SaviorType.Oaf, Vector3.zero);
		Seconds(6f);
		EntityBase wall = Object.FindObjectOfType<SaviorBlockadeChunk>().attackableEntity;
		// Health of 1..249 means the wall was hit but not broken.
		Assert.InRange(wall.GetCurrentHealth(), 1f, 249f);
		Assert.All(held.units, u => Assert.True(u.transform.position.x > 0.3f));
		Seconds(6f);
		Assert.Equal(new[] { SaviorType.Oaf }, finished);
		// After the wall sinks, at least one elf has walked past x 0.
		Assert.True(held.units.Min(u => u.transform.position.x) < 0f);

		// TrollTruck: the truck drives the rail from the player's castle, runs the enemies over and rams the enemy castle.
		TeamData runOver = Stage().GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 2);
		Seconds(1f);
		// x -2.5 is the player's end of rail 0, where the truck starts.
		Drop(SaviorType.TrollTruck, new Vector3(-2.5f, 0f, 0f));
		Seconds(2f);
		Assert.Equal(0, runOver.unitCount);
		Seconds(5f);
		// By five more seconds the truck has rammed the castle and is gone.
		Assert.Null(Object.FindObjectOfType<TrollTruck>());
		Assert.Equal(new[] { SaviorType.TrollTruck }, finished);

		// Metamorphiser: the enemies where it drops are done away with, each dropping 1 to 3 coins; as it ends the coins
		// fly to the gold label and the player gets a gold each.
		TeamData changed = Stage().GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 2);
		Seconds(1f);
		uint gold = PlayerData.Instance.Gold.amount;
		Drop(SaviorType.Metamorphiser, changed.units[0].transform.position);
		Seconds(1f);
		Assert.Equal(0, changed.unitCount);
		Seconds(5f);
		Assert.Equal(new[] { SaviorType.Metamorphiser }, finished);
		// Two elves at 1 to 3 coins each give 2 to 6 gold.
		Assert.InRange(PlayerData.Instance.Gold.amount, gold + 2, gold + 6);
	}

	// The Nuke hits as it lands and then each half second (its speed), not again in the next frame.
	[Fact]
	public void TheNukeHitsOnItsBeat()
	{
		TeamData elves = Stage().GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 1);
		Seconds(1f);
		EntityBase elf = elves.units[0].myEntity;
		int hits = 0;
		elf.onHitAction += hit => hits++;
		Drop(SaviorType.Nuke, elf.transform.position);
		// 15 frames give the hit on landing only. 25 more pass the half-second beat for exactly
		// one more hit.
		Seconds(0.3f);
		Assert.Equal(1, hits);
		Seconds(0.5f);
		Assert.Equal(2, hits);
	}

	[Fact]
	public void SaviorButtonsDropWaitAndArePaidForWithGems()
	{
		World.Boot(true);
		PlayerData player = PlayerData.Instance;
		// The enemy brain sleeps, so only the elves spawned here are on the field.
		BattleFlowTests.PlayStage("Tutorial", 0, 0).GetPlayerBrain(1).isSleeping = true;
		var dropped = new List<SaviorType>();
		CommandController.Instance.RegisterAction(CommandId.SpawnSavior, c => dropped.Add(((CommandSpawnSavior)c).saviorInfo.saviorType));
		TeamData elves = BattleManager.Instance.GetTeamData(1);
		Spawn(1, EntityType.ElfMelee, 2);
		Seconds(2f);
		// The first elf's screen point is the target of every drag below.
		Vector2 target = ControlsTests.OnScreen(elves.units[0].transform.position);
		GameObject nuke = GameObject.Find("SaviorButton_Nuke"), flamebane = GameObject.Find("SaviorButton_Flamebane");
		Assert.NotNull(nuke.GetComponent<SaviorUsageButton>());
		Assert.NotNull(flamebane.GetComponent<SaviorCostButton>());

		// The free Nuke drops where it is dragged, then waits out its reuse time (30 s) before it drops again.
		ControlsTests.Drag(ControlsTests.OnScreen(nuke), target);
		Assert.Equal(new[] { SaviorType.Nuke }, dropped);
		Seconds(1f);
		Assert.All(Health(elves), h => Assert.True(h < 100f));
		// Inside the 30 s reuse time, the drag drops nothing.
		ControlsTests.Drag(ControlsTests.OnScreen(nuke), target);
		Assert.Single(dropped);
		Seconds(30f);
		ControlsTests.Drag(ControlsTests.OnScreen(nuke), target);
		Assert.Equal(2, dropped.Count);

		// Flamebane costs 150 gems: with 50 it is refused and the player is offered more gems.
		Assert.Equal(50u, player.Gems.amount);
		// Flamebane costs 150 against the 50 starting gems, so it is refused.
		ControlsTests.Drag(ControlsTests.OnScreen(flamebane), target);
		Assert.Equal(2, dropped.Count);
		Assert.Equal("Popup_BuyMoreGems", StateMachineManager.Instance.CurrentStateNode.State.StateName);
		// Popping the offer and stepping frames closes it before the next drag.
		StateMachineManager.Instance.Pop();
		EngineHost.Step(20);

		// With 200 gems it drops and is paid for: taken from the player now and from the server at the next sync.
		player.AddPendingGems(150, "test");
		// Pending gems pay the price: 200 less 150 leaves 50.
		ControlsTests.Drag(ControlsTests.OnScreen(flamebane), target);
		Seconds(1f);
		Assert.Equal(SaviorType.Flamebane, dropped.Last());
		Assert.Equal(50u, player.Gems.amount);
		// The sync sends the spend to the server file, whose GE currency must read 50.
		player.SyncWithServer(null, null);
		EngineHost.Step(20);
		JsonElement account = JsonDocument.Parse(File.ReadAllText(Path.Combine(EngineHost.PersistentDataPath, "PlayFabServer.json"))).RootElement.GetProperty("Accounts")[0];
		Assert.Equal(50, account.GetProperty("VirtualCurrency").GetProperty("GE").GetInt32());
	}
}
