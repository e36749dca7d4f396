using System.Linq;
using UnityEngine;
using Xunit;

// The workshop and the unit's upgrade tree: a level upgrade costs gold and runs on a timer, finishes at once
// for gems or is collected when its time is up; missing gold is bought with gems at the catalog's rate.
public class UpgradesTests
{
	/// <summary>
	/// Set by Boot; Shown reads the top state from it.
	/// </summary>
	static StateMachineManager manager;

	static void Boot()
	{
		World.Boot(true);
		manager = StateMachineManager.Instance;
	}

	static T Shown<T>(string state) where T : Component
	{
		Assert.Equal(state, manager.CurrentStateNode.State.StateName);
		return manager.CurrentStateNode.State.SpawnInstance.GetComponent<T>();
	}

	static void Click(Component button)
	{
		UICamera.Notify(button.gameObject, "OnClick", null);
		// 60 frames, so the popups a click opens have settled before they are read.
		EngineHost.Step(60);
	}

	// The world map's workshop button, then the card of a unit.
	static UpgradeTreeScreen OpenUnit(EntityType unit)
	{
		UICamera.Notify(GameObject.Find("Btn_Upgrade_Menu"), "OnClick", null);
		EngineHost.Step(10);
		WorkshopCard card = Shown<WorkshopScreen>("Workshop").GetComponentsInChildren<WorkshopCard>()
			.First(c => c.CardData.baseEntityType == unit);
		Click(card.selectButton);
		return Shown<UpgradeTreeScreen>("UnitUpgradeState");
	}

	static int PikemanLevel()
	{
		return PlayerDataManager.Instance.UpgradeProgress.GetCurrentNumericalUnitLevel(EntityType.HumanPikeman);
	}

	[Fact]
	public void UpgradeBoughtWithConvertedGoldAndFinishedForGems()
	{
		Boot();
		PlayerData player = PlayerData.Instance;
		UpgradeTreeScreen tree = OpenUnit(EntityType.HumanPikeman);
		Assert.Equal("1", tree.levelLabel.text);
		Assert.Contains(tree.UpgradeStatsGrid.GetComponentsInChildren<UpgradeStatItem>(), s => s.UpgradePercentChange.text == "+11%");

		// 100 gold for level 2, 40 in hand: the missing 60 cost 3 gems at the catalog's 20 gold a gem.
		player.Gold.Set(40, "test");
		player.SubtractPendingGems(player.Gems.amount - 10, "test");
		Click(tree.levelUpButton.UpgradeButton);
		CurrencyScreen currency = Shown<CurrencyScreen>("Popup_Currency");
		Assert.Equal("60", currency.GoldAmountLabel.text);
		Assert.Equal("3", currency.GemAmountLabel.text);
		Click(currency.GetGoldButton);
		// 10 - 3 = 7 gems; 40 + 60 - 100 = 0 gold.
		Assert.Equal(7u, player.Gems.amount);
		Assert.Equal(0u, player.Gold.amount);

		TimedUpgradeScreen timed = Shown<TimedUpgradeScreen>("Popup_TimedUpgrade");
		TimedUpgradeItem running = TimedUpgradePool.GetItems().Single();
		Assert.Equal(1, PikemanLevel());
		// The gem cost is read before finishing, since the finished item leaves the pool.
		uint gems = (uint)running.GemCost();
		Click(timed.widget.FinishButton);
		Assert.Equal(7u - gems, player.Gems.amount);
		Assert.Equal(2, PikemanLevel());
		Assert.Empty(TimedUpgradePool.GetItems());
		// A fresh UpgradeProgress loaded from the save shows the level was saved, not only held in
		// memory.
		var saved = new UpgradeProgress();
		Assert.True(saved.Load());
		Assert.Equal(2, saved.GetCurrentNumericalUnitLevel(EntityType.HumanPikeman));
		tree = Shown<UpgradeTreeScreen>("UnitUpgradeState");
		Assert.Equal("2", tree.levelLabel.text);

		// Level 3 costs 250 gold, 13 gems with none in hand: the popup refuses without the gems.
		Click(tree.levelUpButton.UpgradeButton);
		currency = Shown<CurrencyScreen>("Popup_Currency");
		Assert.Equal("13", currency.GemAmountLabel.text);
		Click(currency.GetGoldButton);
		Assert.Equal(0u, player.Gold.amount);
		Assert.Equal(7u - gems, player.Gems.amount);
		Assert.Empty(TimedUpgradePool.GetItems());
		Assert.Equal(2, PikemanLevel());
	}

	// A running upgrade shows on its workshop card and in the list of running upgrades (the workshop's way in); it cannot
	// be collected before its time, and is collected after. Finishing the next one without the gems is refused.
	[Fact]
	public void TimedUpgradeIsCollectedAfterItsTime()
	{
		Boot();
		PlayerData player = PlayerData.Instance;
		Click(OpenUnit(EntityType.HumanPikeman).levelUpButton.UpgradeButton);
		// The boot's 1000 gold less the 100 for level 2.
		Assert.Equal(900u, player.Gold.amount);
		Click(Shown<TimedUpgradeScreen>("Popup_TimedUpgrade").backButton);
		// Escape closes the upgrade tree and goes back to the workshop.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(60);
		Click(Shown<WorkshopScreen>("Workshop").transform.Find("UpgradeScreenButton"));
		Assert.Equal("HumanPikeman Unit 2", Shown<UpgradeScreen>("Upgrade").GetComponentInChildren<TimedUpgradeWidget>().Description.text);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(60);
		TimedUpgradeWidget badge = Shown<WorkshopScreen>("Workshop").GetComponentsInChildren<WorkshopCard>()
			.First(c => c.CardData.baseEntityType == EntityType.HumanPikeman).upgradeWidget;
		Assert.True(badge.UpgradingContainer.activeSelf);
		Assert.False(badge.CollectButton.gameObject.activeSelf);

		// Its minute has passed.
		TimedUpgradeItem running = TimedUpgradePool.GetItems().Single();
		// Both times move back by one duration, so the upgrade is due now without waiting.
		running.StartTime -= running.Duration;
		running.EndTime -= running.Duration;
		EngineHost.Step(60);
		Assert.True(badge.CollectButton.gameObject.activeSelf);
		Assert.Equal(1, PikemanLevel());
		Click(badge.CollectButton);
		Assert.Equal(2, PikemanLevel());
		Assert.Empty(TimedUpgradePool.GetItems());
		UpgradeTreeScreen tree = Shown<UpgradeTreeScreen>("UnitUpgradeState");
		Assert.Equal("2", tree.levelLabel.text);

		Click(tree.levelUpButton.UpgradeButton);
		// The gems are taken after the upgrade was started, so its 250 gold is already paid: 900 -
		// 250 = 650.
		player.SubtractPendingGems(player.Gems.amount, "test");
		Click(Shown<TimedUpgradeScreen>("Popup_TimedUpgrade").widget.FinishButton);
		Assert.Equal(650u, player.Gold.amount);
		Assert.Equal(2, PikemanLevel());
		Assert.Single(TimedUpgradePool.GetItems());
	}
}
