/*
 * Runs the in-app gem purchase screen, from button setup to receipt validation and the final
 * server sync. On entry it initializes the store if needed, starts the billing service, and binds
 * each button to OnClick with its gem count and product id. A click shows a waiting dialog and
 * then starts the market purchase. The store's purchase event goes to VerifyPlayfabIdSetPurchased,
 * which waits for player data, records the purchase and sends the receipt for validation. On
 * success it queues the gem parcel, syncs, and sets the result OnExit returns. The pending product
 * id and gem count are fields shared between the click and the later callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;
using DarkTonic.MasterAudio;
public class GraviteScreen : UIScreen
{
	public static string StateName = "GraviteScreen";

	const int NUM_PURCHASES = 5;

	/// <summary>
	/// Product ids, one per button slot; each id keys the catalog lookup, the market price lookup
	/// and the purchase call.
	/// </summary>
	string[] gemItems = new string[] {
		"6","7","8","9","10"
	};

	/// <summary>
	/// OnCreate indexes these three arrays by gemItems position, so each must hold at least
	/// gemItems.Length entries.
	/// </summary>
	public UIButton[] buttons = new UIButton[NUM_PURCHASES];
	public UILabel[] gemLabels = new UILabel[NUM_PURCHASES];
	public UILabel[] priceLabels = new UILabel[NUM_PURCHASES];

	static bool transactionStarted = false;

	/// <summary>
	/// Stays null until OnPurchaseSyncComplete sets it, so OnExit can tell a completed purchase
	/// from a plain exit.
	/// </summary>
	PurchaseResult purchaseResult = null;

	public class PurchaseResult
	{
		public PurchaseResult()
		{
		}
	}

	// Purchase Requested
	bool purchaseRequested = false;
	/// <summary>
	/// Set by OnClick and read later by BuyRequestedItem and OnReceiptSent; a second click before
	/// the flow ends overwrites them.
	/// </summary>
	string purchaseProductId;
	uint purchaseGems = 0;

	/// <summary>
	/// Each handler added here is removed in OnDestroy with the same method group; the market
	/// purchase event goes straight to receipt verification.
	/// </summary>
	protected void Start()
	{
		// Register for any event associated with a purchase
		Soomla.Store.StoreEvents.OnMarketPurchase += VerifyPlayfabIdSetPurchased;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnItemPurchaseCancelled;
		Soomla.Store.StoreEvents.OnBillingNotSupported += OnBillingNotSupported;

		Soomla.Store.StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;

	}

	public void OnDestroy()
	{
		// Unregister for Soomla events
		Soomla.Store.StoreEvents.OnMarketPurchase -= VerifyPlayfabIdSetPurchased;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnItemPurchaseCancelled;
		Soomla.Store.StoreEvents.OnBillingNotSupported -= OnBillingNotSupported;

		Soomla.Store.StoreEvents.OnUnexpectedStoreError -= OnUnexpectedStoreError;

		// Pairs with the StartIabServiceInBg call in OnCreate.
		SoomlaStore.StopIabServiceInBg();
	}

	public override void OnCreate(object contextData)
	{

		if( GoogleAnalyticsV3.instance != null )
		{
			GoogleAnalyticsV3.instance.LogScreen("GraviteScreen");    
		}
		if( !SoomlaStore.Initialized )
		{
			bool initialized = SoomlaStore.Initialize( new StoreAssets() );
		}
		// A sync starts only while time runs and player data is neither available nor already
		// syncing, so a running sync is not doubled.
		if( Time.timeScale != 0 && !SingletonMonobehavior<PlayerData>.Instance.Available() && !SingletonMonobehavior<PlayerData>.Instance.Busy() )
		{
			//Sync cards and stuff in case anything we left off
			SingletonMonobehavior<PlayerData>.Instance.SyncWithServer();
		}
		SoomlaStore.StartIabServiceInBg();

		// Set up buttons to call OnClick with the number of gems and product id
		for( int i = 0; i < gemItems.Length; i++ )
		{
			string productId = gemItems[i];
			UIButton b = buttons[i];
			if( b == null )
			{
				continue;
			}
			// Stays 0 when the product is not in the catalog, has no bundle or no "GE" entry, or
			// the slot has no gem label, since the lookup sits inside that label check; the click
			// then passes 0 gems.
			uint gems = 0;
			PlayFab.ClientModels.CatalogItem item;
			if( SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue( productId, out item ) )
			{
				if( gemLabels[i] != null )
				{
					if( item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null && item.Bundle.BundledVirtualCurrencies.TryGetValue("GE", out gems ) )
					{
						gemLabels[i].text = gems.ToString("N0") + " " + Localization.Get("Gemstones");
					}
				}
			}
			// The delegate binds OnClick by name, and parameters 0 and 1 map to its gems and
			// productId arguments, so renaming or reordering them breaks this binding. Set
			// replaces earlier handlers, so entering the screen again does not stack them.
			EventDelegate ed = new EventDelegate( this, "OnClick" );
			ed.parameters[0].value = gems;
			ed.parameters[1].value = productId;
			EventDelegate.Set( b.onClick, ed );

			if( priceLabels[i] != null )
			{
				MarketItem mi;
				// When the market has no item for this id, the label keeps whatever text it
				// already had.
				if( AppStoreSKUProvider.marketItems.TryGetValue( productId, out mi ) )
				{
					priceLabels[i].text = mi.MarketPriceAndCurrency;
				}
			}
		}
	}

	public override object OnExit()
	{
		return purchaseResult != null ? purchaseResult : new object();
	}

	void OnBillingNotSupported() {

		var context = new DialogScreen.Context(Localization.Get("No internet connection available or billing not supported!"), true, null, false);
		context.setNegativeButton(Localization.Get("Okay"), NullScreenPop );
		DialogScreen.ShowDialog( context, false );
	}


	/// <summary>
	/// Static callback for the dialog button; pops the current top state.
	/// </summary>
	static void NullScreenPop()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
	}

	public void OnClick(uint gems, string productId)
	{
		this.purchaseGems = gems;
		this.purchaseProductId = productId;
		RequestPurchase();
	}

	void RequestPurchase()
	{
		// BuyRequestedItem is passed as the dialog's callback, so the purchase starts only after
		// the waiting dialog is shown; a later store event or failure pops it.
		DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Waiting for server to respond... Please wait")+"...", false, null, true), true, BuyRequestedItem);
	}

	void BuyRequestedItem()
	{
		try
		{
			// The player's PlayFab id goes in as the purchase payload, which the purchase event
			// hands back as payload.
			SoomlaStore.BuyMarketItem(purchaseProductId,SingletonMonobehavior<PlayerData>.Instance.PlayFabId);
		}
		catch (System.Exception e)
		{
			// A thrown error pops the waiting dialog, shows the generic alert after the pop, and
			// logs the exception.
			SingletonMonobehavior<StateMachineManager>.Instance.Pop(true,SharedAlertReceiptGeneric);
			if( GoogleAnalyticsV3.instance != null )
			{
				GoogleAnalyticsV3.instance.LogException(e.ToString(), false);
			}
		}
	}

	static void SharedAlertReceiptGeneric()
	{
		DialogScreen.Alert(Localization.Get("Unhandled error, please check connection, or try again later."), null);
	}

	void OnItemPurchaseCancelled( PurchasableVirtualItem pvi )
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true, UserCancelledAlertGeneric );
	}

	static void UserCancelledAlertGeneric()
	{
		DialogScreen.Alert(Localization.Get("Purchase Cancelled"), null);
	}

	/// <summary>
	/// Reopens the waiting dialog and reruns verification once it is shown; the Retry buttons come
	/// back through here.
	/// </summary>
	void OnItemPurchased(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		DialogScreen.ShowDialog( new DialogScreen.Context(Localization.Get("Waiting for server to respond... Please wait")+"...", false, null, true),true, delegate() {
			this.VerifyPlayfabIdSetPurchased( pvi, payload, extra );
		});
	}

	void VerifyPlayfabIdSetPurchased(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		// Not available and busy: check again after one realtime second, which still runs when
		// timeScale is 0. Not busy: sync, then verify again or go to OnPurchaseSyncFailed.
		// Available: validate the receipt below.
		if( !SingletonMonobehavior<PlayerData>.Instance.Available() )
		{
			if( SingletonMonobehavior<PlayerData>.Instance.Busy() )
			{
				this.InvokeAsCoroutineRealtime(delegate() {
					this.VerifyPlayfabIdSetPurchased(pvi, payload, extra);
				}, 1f);
			}
			else
			{
				SingletonMonobehavior<PlayerData>.Instance.SyncWithServer( delegate() {
					this.VerifyPlayfabIdSetPurchased(pvi, payload, extra);
				}, (error) => this.OnPurchaseSyncFailed( pvi, payload, extra, error ) );
			}
			return;
		}

		DialogScreen.UpdateMessage(Localization.Get("Waiting for server to respond... Please wait"));
		// The dictionary indexer throws KeyNotFoundException if either purchase data key is absent
		// from extra.
		var request = new PlayFab.ClientModels.ValidateGooglePlayPurchaseRequest(){
			ReceiptJson = extra["com.android.vending.purchase.data"],
			Signature = extra["com.android.vending.purchase.data.signature"]
		};

		// The purchase is recorded before validation and removed only on success, so a failed or
		// abandoned validation leaves it recorded.
		var ReportedMarketPurchase = new MarketPurchase( payload, extra );
		SingletonMonobehavior<PlayerData>.Instance.AddMarketPurchase( ReportedMarketPurchase );

		PlayFab.PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) => {
			SingletonMonobehavior<PlayerData>.Instance.RemoveMarketPurchase( ReportedMarketPurchase );

			OnReceiptSent(pvi, extra);	
		}, (error) =>
			{
				SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
				// This error code means the receipt was already used, so the flow ends with an
				// affirming alert and no gem parcel is queued here.
				if( error.Error == PlayFab.PlayFabErrorCode.ReceiptAlreadyUsed ) {
					DialogScreen.Alert("Purchase Affirmed", null);
					return;
				}

				// Rejected receipts get a fixed message and other errors show the server's text.
				// Retry reruns the whole verification, and Ignore leaves the recorded purchase in
				// place.
				string message = error.Error == PlayFab.PlayFabErrorCode.ReceiptRejected ? "Unable to verify receipt" : error.ErrorMessage;
				var context2 = new DialogScreen.Context(message, false, null, false);

				context2.setPositiveButton( "Retry", delegate() {
					this.OnItemPurchased(pvi, payload, extra);
				} );

				context2.setNegativeButton("Ignore", InformCustomerOfMissingGems);
				DialogScreen.ShowDialog( context2, false );
			}
		);
	}

	void OnPurchaseSyncFailed(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra, PlayFab.PlayFabError error)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
		string message;
		// The message is chosen by error code; the Retry and Cancel buttons are the same whichever
		// message is shown.
		if( error.Error == PlayFab.PlayFabErrorCode.ReceiptRejected )
		{
			message = Localization.Get("Unable to reach server") + "\n\n" + Localization.Get("Retry") + "?";
		}
		else
		{
			message = error.ErrorMessage;
		}
		var context = new DialogScreen.Context(message, false, null, false);
		context.setPositiveButton(Localization.Get("Retry") + "...", delegate() {
			this.OnItemPurchased(pvi, payload, extra);
		});
		context.setNegativeButton(Localization.Get("Cancel"), delegate() {
			// Cancel records the purchase from the same payload and extra before telling the
			// player to contact support.
			SingletonMonobehavior<PlayerData>.Instance.AddMarketPurchase(new MarketPurchase( payload, extra ));
			InformCustomerOfMissingGems();
		});
		DialogScreen.ShowDialog( context, false );
	}

	void InformCustomerOfMissingGems()
	{
		DialogScreen.Alert(Localization.Get("Unhandled error, please check connection,") + " " + Localization.Get("contact customer service") + " " + Localization.Get("and try again later."), null);
	}


	void OnReceiptSent(PurchasableVirtualItem pvi, Dictionary<string, string> extra)
	{
		// The gem count comes from the last click's purchaseGems, not from pvi, and is cast from
		// uint to int.
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGravite(){
			newGravite = (int)purchaseGems
		});

		if( GoogleAnalyticsV3.instance != null )
		{
			GoogleAnalyticsV3.instance.LogEvent("GameAction", "itemPurchase", purchaseGems.ToString(), 0);
		}

		SyncPurchase();
	}

	void SyncPurchase()
	{
		DialogScreen.UpdateMessage("Server Confirmed... Completing Transaction...");
		// The waiting dialog stays up until OnPurchaseSyncComplete or OnSyncFailed pops it.
		SingletonMonobehavior<PlayerData>.Instance.SyncPurchaseWithServer( OnPurchaseSyncComplete, OnSyncFailed );
	}

	void RetrySyncPurchase()
	{
		// Retrying reruns only the sync step; the receipt is not sent for validation again.
		DialogScreen.ShowDialog( new DialogScreen.Context(Localization.Get("Waiting for server to respond... Please wait")+"...", false, null, true), true, SyncPurchase );
	}

	void OnPurchaseSyncComplete()
	{
		// Set before the pops. This first pop removes the waiting dialog, and dismissing the
		// success alert pops this screen, whose OnExit then returns this result.
		this.purchaseResult = new PurchaseResult();
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true, ShowPurchaseCompleteAlert );
	}

	void OnSyncFailed( PlayFab.PlayFabError error )
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
		var context = new DialogScreen.Context(Localization.Get("Your purchase was successful but there was an issue updating your data"), true, null, true);
		context.setPositiveButton(Localization.Get("Retry") + "...", RetrySyncPurchase );
		context.setNegativeButton(Localization.Get("Restart"), NetworkManager.RestartClient );
		DialogScreen.ShowDialog( context, false );
	}

	void ShowPurchaseCompleteAlert()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( "Play_ui_success" );
		DialogScreen.Alert(Localization.Get("Purchase Successful"), OnPurchaseCompleteAlertDismissed);
	}

	public static void Show()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState( StateName );
	}
	protected void OnPurchaseCompleteAlertDismissed()
	{
		// Pop this state
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
	}


	void OnUnexpectedStoreError( int errorCode )
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop( true );
		// Dismissing the alert opens an email draft to customer service that carries the error
		// code.
		DialogScreen.Alert(Localization.Get("Error Code: ") + errorCode + " " + Localization.Get("Unhandled error, please check connection, contact customer service and try again later."), delegate() {
			this.AlertAndOpenEmailToCustomerService( errorCode );
		});
	}
	void AlertAndOpenEmailToCustomerService( int errorCode )
	{
		// Subject and body are URL-escaped because they are placed in a mailto query string; the
		// subject also carries the app version.
		string subject = Utils.EscapeURL("Support Request For Aegis Renewal, Error Code " + errorCode + " (v" + Utils.GetVersionName() + ")");
		string body = Utils.EscapeURL( "\n\n\n\n\n" );
		Application.OpenURL( "mailto:support@game-support.example?subject=" + subject + "&body=" + body );
	}
	void BasicAlert( string message, EventDelegate.Callback onDismiss )
	{
		DialogScreen.Alert(message, onDismiss);
	}
}
