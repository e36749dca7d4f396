using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The store, entered as the world map's store buttons enter it: gold packs bought with gems, gem packs bought
// for money through billing (unpaid unless the test pays), and the limited-time offer.
public class StoreTests
{
	/// <summary>
	/// Set by Boot and read by Server, so a test calls Boot before it asks the server file.
	/// </summary>
	static string path;

	static void Boot()
	{
		World.Boot(true);
		path = EngineHost.PersistentDataPath;
	}

	/// <summary>
	/// The 10 frames let the state spawn its screen before the component is read from it.
	/// </summary>
	static T Enter<T>(string state) where T : UIScreen
	{
		State s = StateMachineManager.Instance.EnterState(state);
		EngineHost.Step(10);
		return s.SpawnInstance.GetComponent<T>();
	}

	static void Click(Component button)
	{
		UICamera.Notify(button.gameObject, "OnClick", null);
		EngineHost.Step(20);
	}

	static string Dialog()
	{
		return DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>().DialogMessage.text;
	}

	static void CloseDialog()
	{
		Click(DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>().positiveButton);
	}

	/// <summary>
	/// Reads the first account in the server's save file under the persistent data path; a currency
	/// the account lacks reads as 0.
	/// </summary>
	static int Server(string currency)
	{
		JsonElement account = JsonDocument.Parse(File.ReadAllText(Path.Combine(path, "PlayFabServer.json"))).RootElement.GetProperty("Accounts")[0];
		JsonElement amount;
		return account.GetProperty("VirtualCurrency").TryGetProperty(currency, out amount) ? amount.GetInt32() : 0;
	}

	static string Current()
	{
		return StateMachineManager.Instance.CurrentStateNode.State.StateName;
	}

	[Fact]
	public void GoldForGemsThenGemsForMoney()
	{
		Boot();
		PlayerData player = PlayerData.Instance;
		uint gold = player.Gold.amount;
		// The player starts with 50 gems; 500 gold for 25 of them leaves 25.
		Assert.Equal(50u, player.Gems.amount);

		// 500 gold for 25 gems, locally and on the server after the sync
		GoldScreen goldScreen = Enter<GoldScreen>(GoldScreen.StateName);
		// No frames are stepped yet, so the local change and the pending purchase can be seen
		// before the sync; the 20 frames that follow send it.
		UICamera.Notify(goldScreen.buttons[0].gameObject, "OnClick", null);
		Assert.Equal(25u, player.Gems.amount);
		Assert.Equal(gold + 500, player.Gold.amount);
		Assert.Single(player.PendingPurchases);
		EngineHost.Step(20);
		Assert.Equal(25u, player.Gems.amount);
		Assert.Empty(player.PendingPurchases);
		Assert.Equal(25, Server("GE"));
		Assert.Equal((int)gold + 500, Server("GO"));

		// the purchase goes back to the world map; 2200 gold for 100 gems is refused; its dialog leads to the gem store
		Assert.Equal("MainScreen_WorldMap", Current());
		goldScreen = Enter<GoldScreen>(GoldScreen.StateName);
		Click(goldScreen.buttons[1]);
		Assert.Equal("Cannot afford purchase!", Dialog());
		Assert.Equal(25u, player.Gems.amount);
		Assert.Equal(gold + 500, player.Gold.amount);
		CloseDialog();
		Assert.Equal(GraviteScreen.StateName, Current());

		// 500 gems for money: billing answers unpaid, nothing changes
		GraviteScreen gemScreen = StateMachineManager.Instance.CurrentStateNode.State.SpawnInstance.GetComponent<GraviteScreen>();
		Click(gemScreen.buttons[0]);
		Assert.Equal("Purchase Cancelled", Dialog());
		Assert.Equal(25u, player.Gems.amount);
		Assert.Equal(25, Server("GE"));
		Assert.Empty(player.pendingMarketPurchases);
	}

	// A purchase the test pays: its receipt is validated on the server and the gems are granted once; the same receipt
	// delivered again is not accepted.
	[Fact]
	public void PaidGemPackIsGrantedOnce()
	{
		Boot();
		PlayerData player = PlayerData.Instance;
		var delivered = new List<KeyValuePair<PurchasableVirtualItem, Dictionary<string, string>>>();
		System.Action<PurchasableVirtualItem, string, Dictionary<string, string>> capture = (pvi, payload, extra) => delivered.Add(new KeyValuePair<PurchasableVirtualItem, Dictionary<string, string>>(pvi, extra));
		StoreEvents.OnMarketPurchase += capture;
		// Billing.Paid is static, so the finally block sets it back and later tests again see
		// billing answer unpaid.
		Billing.Paid = true;
		try
		{
			GraviteScreen gemScreen = Enter<GraviteScreen>(GraviteScreen.StateName);
			Click(gemScreen.buttons[0]);
			EngineHost.Step(20);
			Assert.Equal("Purchase Successful", Dialog());
			Assert.Equal(550u, player.Gems.amount);
			Assert.Equal(550, Server("GE"));
			Assert.Empty(player.pendingMarketPurchases);
			CloseDialog();

			gemScreen = Enter<GraviteScreen>(GraviteScreen.StateName);
			// Delivers the first captured purchase again with the same extra data, as a second
			// delivery of the same receipt.
			StoreEvents.OnMarketPurchase(delivered[0].Key, player.PlayFabId, delivered[0].Value);
			EngineHost.Step(20);
			Assert.Equal("Purchase Affirmed", Dialog());
			Assert.Equal(550u, player.Gems.amount);
			Assert.Equal(550, Server("GE"));
		}
		finally
		{
			Billing.Paid = false;
			StoreEvents.OnMarketPurchase -= capture;
		}
	}

	// The offer screen shows the active offer; unpaid it stays, paid it is granted and gone; an expired offer shows nothing.
	[Fact]
	public void OffersShowUntilBoughtOrExpired()
	{
		Boot();
		PlayerData player = PlayerData.Instance;
		uint gold = player.Gold.amount;
		var offers = new LimitedTimeOffersController();
		offers.Start();
		offers.AddTimedOffer("firstTime");

		LimitedTimeOfferScreen offer = Enter<LimitedTimeOfferScreen>(LimitedTimeOfferScreen.ScreenName);
		Assert.Equal("500", offer.gemsLabel.text);
		Assert.Equal("5,000", offer.goldLabel.text);
		Assert.Equal("5x", offer.saviorLabels[0].text);
		Assert.StartsWith("23:59", offer.countDownLabel.text);

		Click(offer.buyButton);
		// With billing unpaid the buy fails: the gold stays and the offer stays active.
		Assert.Equal("Loading3_PurchaseConsumeError", Dialog());
		Assert.Equal(gold, player.Gold.amount);
		offers.Start();
		Assert.True(offers.ActiveOffersExist());
		CloseDialog();

		Billing.Paid = true;
		try
		{
			Click(offer.buyButton);
			EngineHost.Step(20);
		}
		finally
		{
			Billing.Paid = false;
		}
		Assert.Equal("Loading3_PurchaseSuccess", Dialog());
		Assert.Equal(gold + 5000, player.Gold.amount);
		offers.Start();
		Assert.False(offers.ActiveOffersExist());
		CloseDialog();

		// -1 adds the offer already expired, so the screen entered next has nothing to show.
		offers.AddTimedOffer("firstTime", -1);
		offer = Enter<LimitedTimeOfferScreen>(LimitedTimeOfferScreen.ScreenName);
		Assert.False(offers.ActiveOffersExist());
		Assert.Empty(offer.gemsLabel.text);
	}
}
