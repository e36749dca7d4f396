/*
 * Shows the first active limited-time offer from the offers controller, filling its currency,
 * item-quantity, price and countdown labels, and runs the purchase of that offer. A buy click
 * opens a loading dialog that starts a store market purchase, and the store's purchase event then
 * calls SubmitPurchase. SubmitPurchase waits for or starts a player-data sync, records the
 * purchase as pending and has the receipt validated on the server. After validation the pending
 * record is cleared, rewards are queued, the offer item is granted server-side, player data is
 * saved and a success alert is shown. Failures pop the state machine and show a dialog, and many
 * of those dialogs offer a retry that re-enters the same step.
 */
using DarkTonic.MasterAudio;
using PlayFab;
using PlayFab.ClientModels;
using Soomla.Store;
using System;
using System.Collections.Generic;
using UnityEngine;
public class LimitedTimeOfferScreen : UIScreen
{
	/// <summary>
	/// Carries no data; an instance is stored in purchaseResult only after the post-purchase save
	/// succeeds.
	/// </summary>
	public class PurchaseResult
	{
	}

    public const string ScreenName = "MainScreen_LimitedTimeOffer";

    public UIButton buyButton;
	public UILabel gemsLabel;
	public UILabel goldLabel;
	public UILabel[] saviorLabels;
	public UILabel priceLabel;
	public UILabel countDownLabel;
	public string confirmationSound;

	/// <summary>
	/// Filled in OnCreate from the first active offer; offerGravite and offerGold are read from the
	/// bundle's currency map in SetCurrencyLabels and later granted as rewards.
	/// </summary>
	private DateTime offerExpirationTime;
	private CatalogItem offerCatalogItem;
	private string offerItemId;
	private uint offerGravite;
	private uint offerGold;
	private PurchaseResult purchaseResult;
	/// <summary>
	/// Created with the screen; OnCreate calls its Start before asking it for active offers.
	/// </summary>
	private LimitedTimeOffersController paymentHandler = new LimitedTimeOffersController();

	public LimitedTimeOfferScreen()
	{
	}

	protected void Start()
	{
		// These three store events drive the purchase flow after BuyOffer; OnDestroy removes the
		// same handlers so the store stops calling into a destroyed screen.
		StoreEvents.OnMarketPurchase += this.SubmitPurchase;
		StoreEvents.OnMarketPurchaseCancelled += this.OnMarketPurchaseFailed;
		StoreEvents.OnUnexpectedStoreError += this.ShowReceiptError;
	}

	public void OnDestroy()
	{
		StoreEvents.OnMarketPurchase -= this.SubmitPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= this.OnMarketPurchaseFailed;
		StoreEvents.OnUnexpectedStoreError -= this.ShowReceiptError;
	}

	public override void OnCreate(object contextData)
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("MainScreen_LimitedTimeOffer");
		}
		this.paymentHandler.Start();
		LimitedTimeOffer[] allActiveOffers = this.paymentHandler.GetAllActiveOffers();
		if (allActiveOffers != null && allActiveOffers.Length > 0)
		{
			// Only the first active offer is shown; its expiry is kept even if the catalog lookup
			// below fails, so the countdown still runs.
			this.offerExpirationTime = allActiveOffers[0].expirationTime;
			if (SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(allActiveOffers[0].nameOfOffer, out this.offerCatalogItem))
			{
				this.offerItemId = allActiveOffers[0].nameOfOffer;
				// Any missing bundle part returns before the countdown, price and buy button are
				// set, which also keeps SetCurrencyLabels and SetSaviorLabels from indexing into
				// null collections.
				if (this.offerCatalogItem == null || this.offerCatalogItem.Bundle == null || this.offerCatalogItem.Bundle.BundledVirtualCurrencies == null || this.offerCatalogItem.Bundle.BundledItems == null || this.offerCatalogItem.Bundle.BundledItemsQuantity == null)
				{
					return;
				}
				this.SetCurrencyLabels();
				this.SetSaviorLabels();
			}
		}
		this.UpdateCountDown();
		if (this.priceLabel != null && allActiveOffers != null && allActiveOffers.Length > 0)
		{
			MarketItem marketItem;
			// The price text comes from the store's market item under the same offer name, not
			// from the catalog.
			if (AppStoreSKUProvider.marketItems.TryGetValue(allActiveOffers[0].nameOfOffer, out marketItem))
			{
				this.priceLabel.text = marketItem.MarketPriceAndCurrency;
			}
		}
		if (this.buyButton != null)
		{
			// EventDelegate.Set replaces the button's existing click handlers, so a repeated
			// OnCreate does not stack purchases.
			EventDelegate.Set(this.buyButton.onClick, new EventDelegate.Callback(this.OnBuyButtonClicked));
		}
	}

	protected void Update()
	{
		this.UpdateCountDown();
	}

	private void UpdateCountDown()
	{
		if (this.countDownLabel != null)
		{
			// Uses local time, so the span is negative once the offer has expired; with expiry at
			// 10:30 and now 10:00 the formatter receives 30 minutes.
			this.countDownLabel.text = TimeFormatter.FormattedTime(this.offerExpirationTime - System.DateTime.Now);
		}
	}

	private void SetCurrencyLabels()
	{
		if (this.gemsLabel != null && this.offerCatalogItem.Bundle.BundledVirtualCurrencies.TryGetValue("gravite", out this.offerGravite))
		{
			// "N0" with a null provider formats with the current culture's grouping and no
			// decimals, so 12500 becomes "12,500" in an English culture.
			this.gemsLabel.text = this.offerGravite.ToString("N0", null);
		}
		if (this.goldLabel != null && this.offerCatalogItem.Bundle.BundledVirtualCurrencies.TryGetValue("gold", out this.offerGold))
		{
			this.goldLabel.text = this.offerGold.ToString("N0", null);
		}
	}

	private void SetSaviorLabels()
	{
		// Labels are filled only when there is exactly one label per bundled item; label i shows
		// quantity i, so a quantity of 3 reads "3x".
		if (this.saviorLabels == null || this.offerCatalogItem.Bundle.BundledItems.Count != this.saviorLabels.Length)
		{
			return;
		}
		for (int i = 0; i < this.saviorLabels.Length; i++)
		{
			if (this.saviorLabels[i] != null)
			{
				this.saviorLabels[i].text = this.offerCatalogItem.Bundle.BundledItemsQuantity[i].ToString("N0", null) + "x";
			}
		}
	}

	private void ShowConfirmPurchaseDialog()
	{
		DialogScreen.Context context = new DialogScreen.Context(Localization.Get("Loading3_ConfirmPurchase"), true, null, false);
		string text = Localization.Get("Loading3_PurchaseFailed");
		// The negative button only pops the current state.
		context.setNegativeButton(text, new EventDelegate.Callback(delegate
		{
			SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
		}));
		DialogScreen.ShowDialog(context, false, null);
	}

	private void OnBuyButtonClicked()
	{
		// BuyOffer is handed to ShowDialog as its callback rather than being called here.
		DialogScreen.Context context = new DialogScreen.Context(Localization.Get("Loading3_PurchaseLoading") + "...", false, null, true);
		DialogScreen.ShowDialog(context, true, new Action(this.BuyOffer));
	}

	private void BuyOffer()
	{
		try
		{
			// The PlayFab id is passed as the purchase payload; the result arrives later through
			// the store events subscribed in Start, not as a return value.
			SoomlaStore.BuyMarketItem(this.offerItemId, SingletonMonobehavior<PlayerData>.Instance.PlayFabId);
		}
		catch (Exception exception)
		{
			// Pops the loading dialog first, then shows the billing alert as the pop's
			// continuation.
			SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, delegate
			{
				DialogScreen.Alert(Localization.Get("Loading3_GoogleBillingError"), null);
			});
			GoogleAnalyticsV3.instance.LogException(exception.ToString(), false);
		}
	}

	private void OnMarketPurchaseFailed(PurchasableVirtualItem pvi)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, delegate
		{
			DialogScreen.Alert(Localization.Get("Loading3_PurchaseConsumeError"), null);
		});
	}

	private void RetrySubmitPurchase(PurchasableVirtualItem pvi, string pfSignature, Dictionary<string, string> pfResponseData)
	{
		// The failure paths have already popped the loading dialog, so it is shown again before
		// the same receipt data is resubmitted.
		DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Loading3_PurchaseLoading") + "...", false, null, true), true, delegate
		{
			this.SubmitPurchase(pvi, pfSignature, pfResponseData);
		});
	}

	private void SubmitPurchase(PurchasableVirtualItem pvi, string pfSignature, Dictionary<string, string> pfResponseData)
	{
		// Validation only runs once player data is synced; otherwise this method calls itself
		// again after syncing.
		if (!SingletonMonobehavior<PlayerData>.Instance.IsSyncedWithServer())
		{
			if (SingletonMonobehavior<PlayerData>.Instance.IsSyncInProgress())
			{
				// While a sync is running, this retries every realtime second until
				// IsSyncedWithServer reports true.
				UnityExtensions.InvokeAsCoroutineRealtime(this, delegate
				{
					this.SubmitPurchase(pvi, pfSignature, pfResponseData);
				}, 1f);
			}
			else
			{
				SingletonMonobehavior<PlayerData>.Instance.SyncWithServer(delegate
				{
					this.SubmitPurchase(pvi, pfSignature, pfResponseData);
				}, delegate(PlayFabError playfabError)
				{
					SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
					string message;
					if (playfabError.Error == PlayFabErrorCode.ServiceUnavailable)
					{
						message = Localization.Get("Loading3_PlayFabAuthentication") + "\n\n" + Localization.Get("Loading3_Retry") + ".";
					}
					else
					{
						message = playfabError.ErrorMessage;
					}
					DialogScreen.Context context = new DialogScreen.Context(message, false, null, false);
					context.setPositiveButton(Localization.Get("Loading3_Retry") + "...", new EventDelegate.Callback(delegate
					{
						this.RetrySubmitPurchase(pvi, pfSignature, pfResponseData);
					}));
					context.setNegativeButton(Localization.Get("Loading3_PurchaseCancel"), new EventDelegate.Callback(delegate
					{
						// Cancelling keeps the purchase as pending before showing the submit
						// error.
						SingletonMonobehavior<PlayerData>.Instance.AddPendingMarketPurchase(new MarketPurchase(pfSignature, pfResponseData));
						this.ShowPurchaseSubmitError();
					}));
					DialogScreen.ShowDialog(context, false, null);
				});
			}
			return;
		}
		DialogScreen.UpdateMessage(Localization.Get("Loading3_PurchaseSubmit"));

        // The receipt and signature come from the "developerPayload" and "googleSignature"
        // entries; the dictionary indexer throws KeyNotFoundException if either is absent.
        ValidateATCRequest val = new ValidateATCRequest
        {
            ReceiptJson = pfResponseData["developerPayload"],
            Signature = pfResponseData["googleSignature"]
        };

		// Recorded as pending before the request, so the purchase stays recorded if validation
		// fails; it is cleared only in the success callback.
		MarketPurchase pendingPurchase = new MarketPurchase(pfSignature, pfResponseData);
		SingletonMonobehavior<PlayerData>.Instance.AddPendingMarketPurchase(pendingPurchase);

        PlayfabManager.ValidateAndroidTransactionId(val, delegate(ValidateATCResult a)
               {
                   SingletonMonobehavior<PlayerData>.Instance.ClearPendingMarketPurchase(pendingPurchase);
                   this.GrantOfferRewards(pvi, pfResponseData);
               }, delegate(PlayFabError a)
               {
                   SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
                   // This error code gets a plain alert with no retry.
                   if ((int)a.Error == 1021)
                   {
                       DialogScreen.Alert("Purchase could not be validated. You may already own this offer or be using a promo code you've already used.", null);
                       return;
                   }
                   string text;
                   if (a.Error == PlayFabErrorCode.ServiceUnavailable)
                   {
                       text = "Loading3_PurchaseSubmitFailError3";
                   }
                   else
                   {
                       text = a.ErrorMessage;
                   }
                   DialogScreen.Context context = new DialogScreen.Context(text, false, null, false);
                   context.setPositiveButton("Loading3_PurchaseSubmitFailRetry", new EventDelegate.Callback(delegate
                   {
                       this.RetrySubmitPurchase(pvi, pfSignature, pfResponseData);
                   }));
                   // No pending purchase is added here because it was already added before the
                   // request.
                   context.setNegativeButton("Loading3_PurchaseSubmitFailCancel", new EventDelegate.Callback(this.ShowPurchaseSubmitError));
                   DialogScreen.ShowDialog(context, false, null);
               }, null);
	}

	private void ShowPurchaseSubmitError()
	{
		DialogScreen.Alert(Localization.Get("Loading3_PurchaseSubmitError1") + " " + Localization.Get("Loading3_PurchaseSubmitError2") + " " + Localization.Get("Loading3_PurchaseSubmitError3"), null);
	}

	private void GrantOfferRewards(PurchasableVirtualItem pvi, Dictionary<string, string> pfResponseData)
	{
		// The offer is removed from the controller by id before the rewards are queued.
		this.paymentHandler.RemoveTimedOffer(this.offerItemId);
		// The stored uint amounts are cast to int for the parcels.
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGravite
		{
			newGravite = (int)this.offerGravite
		});
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGold
		{
			newGold = (int)this.offerGold
		});

        if (SingletonMonobehavior<PlayerData>.Exists)
        {
            SingletonMonobehavior<PlayerData>.Instance.Gold.addSetSource(offerGold, offerItemId);
        }

        if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogEvent("Gravite", "Earn", this.offerGravite.ToString(), 0L);
		}
		GrantOfferItemRequest request = new GrantOfferItemRequest();
		request.ItemId = this.offerItemId;
		// On success, OnOfferItemGranted saves player data, and a successful save leads to
		// UpdateAfterPurchase and the success alert; on failure, the PlayFab error code goes to
		// ShowReceiptError.
		PlayfabManager.GrantOfferItem(request, this.OnOfferItemGranted, this.OnOfferItemGrantFailed, null);
	}

	private void SavePlayerData()
	{
		DialogScreen.UpdateMessage("Saving...");
		SingletonMonobehavior<PlayerData>.Instance.SaveToServer(new Action(this.UpdateAfterPurchase), this.OnSaveFailed);
	}

	private void RetrySavePlayerData()
	{
		// OnSaveFailed has already popped the loading dialog, so it is shown again before the save
		// is retried.
		DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Loading3_PurchaseLoading") + "...", false, null, true), true, new Action(this.SavePlayerData));
	}

	private void UpdateAfterPurchase()
	{
		this.purchaseResult = new PurchaseResult();
		// The success alert is shown only after the pop completes.
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, new Action(this.ShowPurchaseSuccess));
	}

	protected void OnPurchaseCompleteAlertDismissed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
	}

	private void ShowReceiptError(int error)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
		// The error number is appended directly after the localized message; dismissing the alert
		// opens the support page for that code.
		DialogScreen.Alert(Localization.Get("Trouble1_GoogleReceiptMessage") + error + " " + Localization.Get("Trouble1_Reset"), delegate
		{
			this.SendSupportTicket(error);
		});
	}

	private void SendSupportTicket(int error)
	{
		// The reason text includes the error code and the app version name.
		string reason = this.EscapeUrlParam(string.Concat(new object[]
		{
			"Sending ticket from error code ",
			error,
			" with app version ",
			Utils.GetVersionName(),
			"."
		}));
		string menuOption = this.EscapeUrlParam("AndroidStore - Purchase_Error");
		UnityEngine.Application.OpenURL("https://support.example/contact?reason=" + reason + "&menu-option=" + menuOption);
	}

	private string EscapeUrlParam(string param)
	{
		return UnityEngine.WWW.EscapeURL(param).Replace("+", "%20");
	}

	private void ShowAlert(string msg, EventDelegate.Callback positive)
	{
		DialogScreen.Alert(msg, positive);
	}

	private void OnOfferItemGranted(GrantOfferItemResult result)
	{
		this.SavePlayerData();
	}

	private void OnOfferItemGrantFailed(PlayFabError error)
	{
		// The PlayFab error enum is passed on as its integer value.
		this.ShowReceiptError((int)error.Error);
	}

	private void OnSaveFailed(PlayFabError error)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
		// Retry saves again behind a new loading dialog; Close restarts the client.
		DialogScreen.Context context = new DialogScreen.Context(Localization.Get("Trouble1_GoogleCheckout"), true, null, true);
		context.setPositiveButton(Localization.Get("Loading3_Retry") + "...", new EventDelegate.Callback(this.RetrySavePlayerData));
		context.setNegativeButton(Localization.Get("Loading3_Close"), new EventDelegate.Callback(NetworkManager.RestartClient));
		DialogScreen.ShowDialog(context, false, null);
	}

	private void ShowPurchaseSuccess()
	{
		// Plays the inspector-set confirmation sound at full volume; dismissing the alert pops the
		// state machine once more.
		MasterAudio.PlaySoundAndForget(this.confirmationSound, 1f, null, 0f, null);
		DialogScreen.Alert(Localization.Get("Loading3_PurchaseSuccess"), new EventDelegate.Callback(this.OnPurchaseCompleteAlertDismissed));
	}
}
