/*
 * Sells three gold packs for gems. OnCreate binds each button to OnClick with its slot index and
 * fills the gem-price and gold labels from the catalog entry for that slot. OnClick records the
 * slot. If player data is busy, it also shows a waiting dialog, and RequestPurchase reschedules
 * itself until the data is free. RequestPurchase then checks the catalog entry and spends gems. On
 * success it records the purchase, queues currency parcels, broadcasts currency changes, returns
 * to the top state and syncs with the server.
 */
using UnityEngine;

public class GoldScreen : UIScreen
{
	public static string StateName = "GoldScreen";

	const int NUM_PURCHASES = 3;

	/// <summary>
	/// These arrays run in parallel with goldPackItems, so slot i's button and labels belong to the
	/// catalog id at goldPackItems[i].
	/// </summary>
	public UIButton[] buttons = new UIButton[NUM_PURCHASES];
	public UILabel[] goldLabels = new UILabel[NUM_PURCHASES];
	public UILabel[] graviteLabels = new UILabel[NUM_PURCHASES];

	public string[] goldPackItems = new string[] {
		"9d0d16f2-7982-45e1-aa07-4e9c602515b1",
		"4f66f9bc-9bbf-44df-a917-02c62e7085be",
		"b17ac006-f6ad-418b-9a08-4c4d6e24d8ef"
	};

	public string purchaseSound = "Play_ui_success";

	/// <summary>
	/// Set only when OnClick shows the waiting dialog, so RequestPurchase knows to pop it once.
	/// </summary>
	bool purchaseRequested = false;

	/// <summary>
	/// Slot index into goldPackItems, read later by RequestPurchase, possibly after several
	/// one-second delays.
	/// </summary>
	int	goldPurchaseIndexWaiting;

	public override void OnCreate(object contextData) 
	{
		if( GoogleAnalyticsV3.instance != null )
		{
			GoogleAnalyticsV3.instance.LogScreen("GoldScreen");    
		}

		for( int i = 0; i < NUM_PURCHASES; i++ )
		{
			UIButton b = buttons[i];
			if( b != null )
			{
				// By default, UIButton.onClick accepts no args and UIButton ignores the return value.  So in the case of items that are actually for sale, the button must be manually changed to accept an argument from the list of items for sale, which is what happens here.
				EventDelegate ed = new EventDelegate( this, "OnClick" );
				// Binds this slot's index to OnClick's int parameter, so the second button calls
				// OnClick(1).
				ed.parameters[0].value = i;
				EventDelegate.Set( b.onClick, ed );
			}
			PlayFab.ClientModels.CatalogItem item;
			if( !DataProvider.Instance.playfabCatalog.itemLookup.TryGetValue( goldPackItems[i], out item ))
			{
				// A missing catalog entry leaves the labels untouched, but the button has already
				// been wired above.
				continue;
			}

			if( graviteLabels[i] != null && item.VirtualCurrencyPrices != null )
			{
				uint gems = 0;
				if( item.VirtualCurrencyPrices.TryGetValue("GE", out gems ))
				{
					// "N0" adds digit grouping, so 1200 shows as "1,200" in a culture that uses
					// commas.
					graviteLabels[i].text = gems.ToString("N0");
				}
			}
			if( goldLabels[i] != null && item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null )
			{
				uint gold = 0;
				if( item.Bundle.BundledVirtualCurrencies.TryGetValue("GO", out gold ) )
				{
					goldLabels[i].text = gold.ToString("N0") + " " + Localization.Get("Gold");
				}
			}		
		}
	}

	public void OnClick(int index)
	{
		this.goldPurchaseIndexWaiting = index;
		if( SingletonMonobehavior<PlayerData>.Instance.Busy() )
		{
			DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Waiting for server to respond... Please wait")+"...", false, null, true), true);
			this.purchaseRequested = true;
		}
		RequestPurchase();
	}

	void EnterSendGemsState()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState( GraviteScreen.StateName, null );
	}

	void RequestPurchase()
	{
		bool busy = SingletonMonobehavior<PlayerData>.Instance.Busy();
		if( busy )
		{
			// Retries once a second for as long as Busy stays true.
			this.InvokeAsCoroutine( RequestPurchase, 1f );
			return;
		}
		if( purchaseRequested )
		{
			purchaseRequested = false;
			// Pops one state to undo the waiting dialog step from OnClick.
			SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
		}

		string goldPackItemId = goldPackItems[goldPurchaseIndexWaiting];

		PlayFab.ClientModels.CatalogItem item;
		if( !SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue( goldPackItemId, out item ))
		{
			// If any of the three lookups fails, this shows the failure dialog before any gems are
			// spent.
			ItemPurchaseFailed();
			return;
		}
		uint gemCost = 0;
		if( !item.VirtualCurrencyPrices.TryGetValue("GE", out gemCost ))
		{
			ItemPurchaseFailed();
			return;
		}	
		uint goldReceived = 0;
		if( !item.Bundle.BundledVirtualCurrencies.TryGetValue("GO", out goldReceived ) )
		{
			ItemPurchaseFailed();
			return;
		}

		// A false result means the player cannot afford the pack. The dialog's Okay button then
		// enters GraviteScreen.
		if( !SingletonMonobehavior<PlayerData>.Instance.Gems.Spend( gemCost ) )
		{
			var context = new DialogScreen.Context(Localization.Get("Cannot afford purchase!"), true, null, false);
			context.setPositiveButton(Localization.Get("Okay"), EnterSendGemsState );
			DialogScreen.ShowDialog(context, false);
			return;
		}

		if( GoogleAnalyticsV3.instance != null )
		{
			GoogleAnalyticsV3.instance.LogEvent("GameAction", "itemPurchase", goldReceived.ToString(), (long)gemCost );
		}

		SingletonMonobehavior<PlayerData>.Instance.Purchase(goldPackItemId, "GE");
		Currency.SpendGraviteLocal(gemCost);

		// Parcels carry signed deltas. A 50-gem pack giving 1000 gold queues -50 gravite and +1000
		// gold.
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel( new WorldMapParcelGravite(){
			newGravite = -(int)gemCost
		});

		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel( new WorldMapParcelGold(){
			newGold = (int)goldReceived
		});

		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand( new CommandCurrencyChange( CurrencyType.GE, -(int)gemCost ) );
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand( new CommandCurrencyChange( CurrencyType.GO, (int)goldReceived ) );
		// Returns to the top state before the server sync starts.
		SingletonMonobehavior<StateMachineManager>.Instance.PopToTop( true );
		SingletonMonobehavior<PlayerData>.Instance.SyncWithServer();

		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( purchaseSound );
	}

	void ItemPurchaseFailed()
	{
		var context = new DialogScreen.Context(Localization.Get("Purchase failed, please retry later."), true, null, false);
		context.setPositiveButton(Localization.Get("Okay"), null );
		DialogScreen.ShowDialog(context, false);
	}

	public static void Show()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState( StateName );
	}

}
