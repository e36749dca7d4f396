/*
 * Shows a store of premium saviors as a row of tabs and, for the selected savior, up to three tome
 * bundle cards priced from the app store, then carries a purchase through the Soomla store,
 * PlayFab receipt validation and an inventory sync. OnCreate builds one tab per savior and selects
 * the first; SelectItem rebuilds the cards; a card's buy button reaches BuyItem, which opens a
 * loading dialog and starts the market purchase. Soomla events hooked up in Start come back into
 * MarketPurchased, MarketPurchaseCancelled and the billing error handlers, which pop the loading
 * dialog and report the result. MarketPurchased waits until player data is loaded, validates the
 * receipt with PlayFab, and on success syncs the inventory before showing the completion alert.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GooglePlayGames;
using DarkTonic.MasterAudio;
using PlayFab;
using PlayFab.ClientModels;
using Soomla.Store;

public class SaviorStoreScreen : UIScreen
{
    /// <summary>
    /// Holds one tab per savior, added in OnCreate; a tab's child index equals its index in
    /// saviors, which SelectItem relies on.
    /// </summary>
    public UITable tabs;
    public UITable cards;
    public GameObject tabPrefab;
    public GameObject cardPrefab;


    /// <summary>
    /// Filled in OnCreate; its order matches the tab order, so a tab index selects the savior
    /// directly.
    /// </summary>
    protected SaviorType[] saviors;
    /// <summary>
    /// Catalog id last passed to BuyItem; PurchaseCurrentProduct reads it later, inside the loading
    /// dialog's callback.
    /// </summary>
    protected string currentProduct;
    protected int currentIndex;
    /// <summary>
    /// State name that Show passes to the state machine to open this screen.
    /// </summary>
    protected static string StateName = "SaviorStoreScreen";

    protected void Start()
    {
        // These are static store events, so OnDestroy removes each handler again; otherwise a
        // destroyed screen would still be called back.
        StoreEvents.OnMarketPurchase += MarketPurchased;
        StoreEvents.OnMarketPurchaseCancelled += MarketPurchaseCancelled;
        StoreEvents.OnBillingNotSupported += BillingNotSupported;
        StoreEvents.OnUnexpectedStoreError += BillingError;
    }


    public void OnDestroy()
    {
        StoreEvents.OnMarketPurchase -= MarketPurchased;
        StoreEvents.OnMarketPurchaseCancelled -= MarketPurchaseCancelled;
        StoreEvents.OnBillingNotSupported -= BillingNotSupported;
        StoreEvents.OnUnexpectedStoreError -= BillingError;
        // Stops the background billing service that OnCreate starts.
        SoomlaStore.StopIabServiceInBg();
    }

    public override void OnCreate(object contextData)
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Savior Store Screen");
        }
        // The store is initialized only once; later openings of this screen reuse it.
        if (!SoomlaStore.Initialized)
        {
            SoomlaStore.Initialize(new StoreAssets());
        }
        SoomlaStore.StartIabServiceInBg();
        saviors = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.UnlockablePremiumSaviors;
        for (int i = 0; i < saviors.Length; i++)
        {
            GameObject newTab = NGUITools.AddChild(tabs.gameObject, tabPrefab);
            UISprite tabSprite = newTab.transform.GetChild(0).GetComponent<UISprite>();
            tabSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorEntry(saviors[i],"icon");
            
            UIButton tabButton = newTab.GetComponent<UIButton>();
            // The delegate calls SelectItem by name, and parameter 0 is fixed to this tab's index,
            // so the third tab calls SelectItem(2).
            EventDelegate onPress = new EventDelegate(this, "SelectItem");
            onPress.parameters[0].value = i;
            EventDelegate.Set(tabButton.onClick, onPress);
        }
        
        // Lays the tabs out once all of them have been added.
        tabs.Reposition();
        SelectItem(0);
    }

    public void SelectItem(int index)
    {
        // Shows the chosen tab in the Normal state and every other tab in the Disabled state.
        for (int i = 0; i < tabs.transform.childCount; i++)
        {
            UIButton tabButton = tabs.transform.GetChild(i).GetComponent<UIButton>();
            
            if (index != i)
            {
                tabButton.SetState(UIButtonColor.State.Disabled, true);
            }
            else
            {
                tabButton.SetState(UIButtonColor.State.Normal, true);
            }
            
        }
        
        
        
        
        SaviorType saviorType = saviors[index];
        // Removes the previous savior's cards before building the new ones.
        NGUITools.DestroyChildren(cards.transform);
        for (int x = 0; x < 3; x++)
        {
            // Builds ids of the form name_bundle_1 to name_bundle_3 from the lower-cased savior
            // name; a savior printed as Ember gives ember_bundle_1, ember_bundle_2 and
            // ember_bundle_3.
            string itemId = saviorType.ToString().ToLower() + "_bundle_" + (x + 1);
            PlayFab.ClientModels.CatalogItem catalogItem;
            // A bundle missing from the PlayFab catalog gets no card, so fewer than three cards
            // can appear.
            if (SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(itemId, out catalogItem))
            {
                GameObject newCard = NGUITools.AddChild(cards.gameObject, cardPrefab);
                SpellBundleCard bundleCard = newCard.GetComponent<SpellBundleCard>();
                if (bundleCard != null)
                {
                    bundleCard.scrollSprite.spriteName = "upgrade_tome_spell_" + (x + 1);
                    bundleCard.saviorSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorEntry(saviorType,"icon");
                    // The tome count shown is the quantity of the bundle's first bundled item.
                    bundleCard.scrollCount.text = catalogItem.Bundle.BundledItemsQuantity[0] + "x " + Localization.Get("LevelResultsScreen.LevelResults.UPGRADE_TOMES");
                    EventDelegate onPress = new EventDelegate(this, "BuyItem");
                    onPress.parameters[0].value = itemId;
                    onPress.parameters[1].value = currentIndex;
                    EventDelegate.Set(bundleCard.buyButton.onClick, onPress);
                    MarketItem promoMarketItem;
                    // The price comes from the app store's market item when one is known for this
                    // id; otherwise the card shows a fixed label.
                    if (AppStoreSKUProvider.marketItems.TryGetValue(itemId, out promoMarketItem))
                    {
                        bundleCard.cost.text = promoMarketItem.MarketPriceAndCurrency;
                    }
                    else
                    {
                        bundleCard.cost.text = "Store Item";
                    }
                }
            }
        }
        cards.Reposition();
        // After a 0.02 second delay, every card is shrunk to zero scale and tweened back to full
        // size over 0.75 seconds with a bounce.
        UnityExtensions.InvokeAsCoroutine(this, () =>
            {
                for (int i = 0; i < cards.transform.childCount; i++)
                {
                    GameObject spellCard = cards.transform.GetChild(i).gameObject;
                    spellCard.transform.localScale = Vector3.zero;
                    TweenScale ts = TweenScale.Begin(spellCard, 0.75f, Vector3.one);
                    ts.method = UITweener.Method.BounceIn;
                }
            }, 0.02f);
    }

    /// <summary>
    /// Stores the product and index in fields because the purchase itself runs later, in the
    /// loading dialog's callback.
    /// </summary>
    public void BuyItem(string catalogId, int index)
    {
        currentProduct = catalogId;
        currentIndex = index;
        PurchaseCurrentProduct();
    }

    private void PurchaseCurrentProduct()
    {
        // The loading dialog stays open through the whole purchase; each outcome handler pops it.
        // If BuyMarketItem throws, the dialog is popped, a generic error is shown and the
        // exception is logged to analytics. The player's PlayFab id is passed to the store as the
        // purchase payload.
        DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Global.Loading") + "...", false, null, true), true, ()=>
        {
            try
            {
                SoomlaStore.BuyMarketItem(currentProduct, SingletonMonobehavior<PlayerData>.Instance.PlayFabId);
            } catch (Exception e)
            {
                SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, delegate
                    {
                        DialogScreen.Alert(Localization.Get("GenericString.GenericString.UNEXPECTED_ERROR"), null);
                    });
                GoogleAnalyticsV3.instance.LogException(e.ToString(), false);
            }
        });
    }

    /// <summary>
    /// Takes one of three paths: with player data loaded it validates the receipt with PlayFab;
    /// while data is syncing it calls itself again after one real-time second; otherwise it starts
    /// a sync and calls itself again when that sync succeeds.
    /// </summary>
    void MarketPurchased(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        if (SingletonMonobehavior<PlayerData>.Instance.IsLoaded())
        {
            DialogScreen.UpdateMessage(Localization.Get("Global.Sync"));
            string receipt = extra["receipt"];
            string signature = extra["token"];
            MarketPurchase marketPurchase = new MarketPurchase(payload, extra);
            // The purchase is added to the player's transaction list before the server call and
            // removed only in the success callback, so a failed validation leaves it there.
            SingletonMonobehavior<PlayerData>.Instance.addTransaction(marketPurchase);
            PurchaseMarketItemAndroidRequest request = new PurchaseMarketItemAndroidRequest()
            {
                ReceiptJson = receipt,
                Signature = signature
            };
            PlayFabDataService.PurchaseMarketItemAndroid(request, (success) =>
            {
                SingletonMonobehavior<PlayerData>.Instance.removeTransaction(marketPurchase);
                MarketPurchaseCompleted(pvi, extra);
            }, (error) =>
            {
                SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
                // An invalid receipt ends with an alert only; no retry is offered.
                if (error.Error == PlayFabErrorCode.InvalidReceipt)
                {
                    DialogScreen.Alert("Market purchase not claimed: invalid server transaction", null);
                    return;
                }
                string errorMessage;
                if (error.Error == PlayFabErrorCode.ServiceUnavailable)
                {
                    errorMessage = "Store service unavailable";
                }
                else {
                    errorMessage = error.ErrorMessage;
                }
                DialogScreen.Context context = new DialogScreen.Context(errorMessage, false);
                // Retry runs the whole flow again behind a new loading dialog; Later only shows
                // the queued-purchase alert.
                context.setPositiveButton("Retry", () =>
                {
                    RetryPurchase(pvi, payload, extra);
                });
                context.setNegativeButton("Later", ShowPurchaseQueuedAlert);
                DialogScreen.ShowDialog(context, false);
            }, null);
        }
        else if (SingletonMonobehavior<PlayerData>.Instance.IsSyncing())
        {
            UnityExtensions.InvokeAsCoroutineRealtime(this, () =>
            {
                MarketPurchased(pvi, payload, extra);
            }, 1f);
        }
        else
        {
            SingletonMonobehavior<PlayerData>.Instance.SyncWithServer(() =>
            {
                MarketPurchased(pvi, payload, extra);
            }, (error) =>
            {
                SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
                string errorMessage;
                if (error.Error == PlayFabErrorCode.ServiceUnavailable)
                {
                    errorMessage = Localization.Get("GenericString.GenericString.REQUEST_ERROR") + " " + Localization.Get("Global.Retry") + "Store Item";
                }
                else {
                    errorMessage = error.ErrorMessage;
                }
                DialogScreen.Context context = new DialogScreen.Context(errorMessage, false);
                context.setPositiveButton(Localization.Get("Global.Retry") + "...", () =>
                {
                    RetryPurchase(pvi, payload, extra);
                });
                // This branch has not reached the addTransaction call above, so choosing Later
                // records the purchase here before showing the queued alert.
                context.setNegativeButton(Localization.Get("MarketPase.MarketPase.UPDATE_LATER"), () =>
                {
                    SingletonMonobehavior<PlayerData>.Instance.addTransaction(new MarketPurchase(payload, extra));
                    ShowPurchaseQueuedAlert();
                });
                DialogScreen.ShowDialog(context, false);
            });
        }
    }

    void ShowPurchaseQueuedAlert()
    {
        DialogScreen.Alert(Localization.Get("MarketPase.MarketPase.SYNC_ERROR_PC") + " " + Localization.Get("Global.Store") + " " + Localization.Get("MarketPase.MarketPase.PURCHASE_QUEUED"), null);
    }

    /// <summary>
    /// Reopens a loading dialog, which the outcome handlers pop, and starts MarketPurchased again
    /// from its callback.
    /// </summary>
    void RetryPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Global.Loading") + "...", false, null, true), true, () =>
        {
            MarketPurchased(pvi, payload, extra);
        });
    }

    /// <summary>
    /// Ignores its arguments and goes straight on to the inventory sync.
    /// </summary>
    void MarketPurchaseCompleted(PurchasableVirtualItem pvi, Dictionary<string, string> extra)
    {
        SyncPurchasedItems();
    }

    void SyncPurchasedItems()
    {
        // Runs while the loading dialog is still open, changing only its message.
        DialogScreen.UpdateMessage("Syncing purchase");
        SingletonMonobehavior<PlayerData>.Instance.syncInventory(PurchasedItemsSynced, PurchasedItemsSyncFailed);
    }

    /// <summary>
    /// Reopens a loading dialog first, because PurchasedItemsSyncFailed popped the previous one.
    /// </summary>
    void RetrySyncPurchasedItems()
    {
        DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("Global.Loading") + "...", false, null, true), true, SyncPurchasedItems);
    }

    /// <summary>
    /// Pops the loading dialog, then plays the purchase sound and shows the completion alert.
    /// </summary>
    void PurchasedItemsSynced()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, () =>
        {
            MasterAudio.PlaySoundAndForget("PurchaseComplete");
            DialogScreen.Alert(Localization.Get("MarketPurchase.MarketPurchase.PURCHASE_COMPLETE"), OnPurchaseCompleteAlertDismissed);
        });
    }

    /// <summary>
    /// Pops one more state from the state machine; it is also used as the button handler when
    /// billing is not supported.
    /// </summary>
    protected void OnPurchaseCompleteAlertDismissed()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
    }

    /// <summary>
    /// Shows a dialog whose only button pops a state through OnPurchaseCompleteAlertDismissed.
    /// </summary>
    void BillingNotSupported()
    {
        DialogScreen.Context context = new DialogScreen.Context(Localization.Get("MarketPurchase.MarketPurchase.BILLING_NOT_SUPPORTED"), true);
        context.setNegativeButton(Localization.Get("GenericString.GenericString.RETURN_TO_MAIN_MENU"), new EventDelegate.Callback(OnPurchaseCompleteAlertDismissed));
        DialogScreen.ShowDialog(context, false);
    }

    /// <summary>
    /// Pops the loading dialog and shows the store error code; dismissing the alert opens a support
    /// email for that code.
    /// </summary>
    void BillingError(int error)
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
        DialogScreen.Alert(Localization.Get("StoreScreen.StoreScreen.MARKET_ERROR_STRING") + error + " " + Localization.Get("StoreScreen.StoreScreen.CONTACT_INFO"),
            ()=>
            {
                EmailStoreSupport(error);
        });
    }

    void EmailStoreSupport(int error)
    {
        // The body and subject are URL-escaped before being placed into the mailto link.
        string report = Utils.EscapeURL("Store error: " + error + "\nVersion: " + Utils.GetVersionName() + "\n\nDescribe your issue: ");
        string subject = Utils.EscapeURL("Store Error");
        Application.OpenURL("mailto:support@game.example?body=" + report + "&subject=" + subject);
    }

    /// <summary>
    /// Pops the loading dialog, then reports the cancellation.
    /// </summary>
    void MarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, delegate
            {
                DialogScreen.Alert(Localization.Get("Market Purchase Cancelled"), null);
            });
    }

    /// <summary>
    /// Pops the loading dialog and offers two choices: retry the inventory sync or restart the
    /// client.
    /// </summary>
    void PurchasedItemsSyncFailed(PlayFabError error)
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);
        DialogScreen.Context context = new DialogScreen.Context(Localization.Get("MarketPase.MarketPase.SYNC_ERROR"), true, null, true);
        context.setPositiveButton(Localization.Get("Global.Retry") + "...", new EventDelegate.Callback(RetrySyncPurchasedItems));
        context.setNegativeButton(Localization.Get("DailyBonusString.DailyBonusString.RESTART_GAME"), new EventDelegate.Callback(NetworkManager.RestartClient));
        DialogScreen.ShowDialog(context, false);
    }

    /// <summary>
    /// Opens this screen by entering its named state in the state machine.
    /// </summary>
    public static void Show()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState(SaviorStoreScreen.StateName, null, false, null, false);
    }

}
