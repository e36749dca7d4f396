/*
 * Keeps the player's local profile (currencies, level and XP, inventory, and queues of server
 * operations not yet sent) and reconciles it with PlayFab. Store purchases and gem changes are
 * applied to local balances at once and queued in the Pending lists. SyncWithServer turns each
 * queued entry into a PlayFab call, removes the entry and saves once the server accepts it, then
 * fetches inventory and balances and re-applies whatever is still queued. The static s_isSyncing
 * flag blocks overlapping syncs and feeds IsSynced. The profile persists to CompressedDataCache as
 * JSON: Awake loads it or initializes defaults, and Save is registered as the Gold and Gems update
 * callback after every load or init.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;


[JsonSerializable(JsonSerializeMode.MarkedOnly)]
public class PlayerData : SingletonMonobehavior<PlayerData>
{
    /// <summary>
    /// Key under which Save, Load, Awake and Reset address the cached profile; SaveToNetwork and
    /// SaveToServer also upload the profile under this key.
    /// </summary>
    public const string Pref_PlayerData = "PlayerData";
    public const string Pref_TitleScreenShown = "TitleScreenShown";
    /// <summary>
    /// ProtocolVersionMismatch compares this against the serialized Version field, so loaded data
    /// carrying any other Version makes it return true.
    /// </summary>
    const int ProtocolVersion = 1;
    /// <summary>
    /// Static, so it is not part of the serialized profile. SyncWithServer sets it, and its final
    /// step or its error handlers clear it. While it is true, further SyncWithServer calls return
    /// false and IsSynced reports false.
    /// </summary>
    static bool s_isSyncing = false;

    [JsonSerialize]
    public string PlayFabId = null;
    [JsonSerialize]
    public long lastSyncTime = 0;
    [JsonSerialize]
    public List<PurchaseItemRequest> PendingPurchases = new List<PurchaseItemRequest>();
    [JsonSerialize]
    public List<SubtractUserVirtualCurrencyRequest> PendingSubtractCurrency = new List<SubtractUserVirtualCurrencyRequest>();
    [JsonSerialize]
    public List<AddUserVirtualCurrencyRequest> PendingAddCurrency = new List<AddUserVirtualCurrencyRequest>();
    [JsonSerialize]
    public List<MarketPurchase> pendingMarketPurchases = new List<MarketPurchase>();
    [JsonSerialize]
    public List<ConsumeItemRequest> PendingConsumeItems = new List<ConsumeItemRequest>();
    [JsonSerialize]
    public List<ItemInstance> InventoryItems = new List<ItemInstance>();

    [JsonSerialize]
    public Currency Gems = new Currency(CurrencyType.GE);
    [JsonSerialize]
    public Currency Gold = new Currency(CurrencyType.GO);

    [JsonSerialize]
    public uint level = 0;
    [JsonSerialize]
    public uint xp = 0;
    [JsonSerialize]
    public int Version = 1;
    [JsonSerialize]
    public string CatalogVersion = "1.0";

    public void Initialize()
    {
        // Replacing the object drops any callbacks registered on the previous one, which is why
        // SetupCurrencyCallbacks runs at the end of this method.
        Gold = new Currency(CurrencyType.GO);
        // The starting grant applies only when the fresh currency reports zero. It goes through
        // Add and is reported to tracking like any other grant.
        if (Gold.amount == 0)
        {
            uint goldStart = 1000;
            Gold.Add(goldStart, "init");
            Currency.TrackGoldGranted(goldStart);
        }

        Gems = new Currency(CurrencyType.GE);
        if (Gems.amount == 0)
        {
            uint gemsStart = 50;
            Gems.Add(gemsStart, "init");
            Currency.TrackGemsGranted(gemsStart);
        }


        // Level 1 makes the first threshold xpForLevel(2), which is 336 XP.
        level = 1;
        xp = 0;
        // Zero keeps CanRefreshData false until a sync stamps a real time.
        lastSyncTime = 0;

        SetupCurrencyCallbacks();
    }

    #region Level/XP

    public uint xpForNextLevel()
    {
        return xpForLevel(level + 1);
    }

    public uint xpForCurrentBaseLevel()
    {
        return xpForLevel(level);
    }

    /// <summary>
    /// Returns the cumulative XP threshold for a level, computed as 100 * level^1.75 and truncated;
    /// levels 0 and 1 need 1. Example: level 2 gives 3.3636 * 100 = 336, and level 3 gives 6.8385 *
    /// 100 = 683.
    /// </summary>
    public uint xpForLevel(uint level)
    {
        if (level <= 1)
            return 1;

        return (uint)(Mathf.Pow(level, 1.75f) * 100f);
    }

    /// <summary>
    /// xp is a running total that is never reset, so each threshold is compared against the whole
    /// total. Returns one LevelUp per level gained, which may be none or several.
    /// </summary>
    public List<LevelUp> addXP(uint newXp)
    {
        var levelUps = new List<LevelUp>();

        // Update XP
        xp += newXp;

        // Recalculate level from XP
        uint levelAttempt;
        // Open-ended loop from the next level upward; it stops at the first level whose threshold
        // xp does not strictly exceed. Example: at level 1 with xp 400, 400 > 336 gives level 2,
        // then 400 > 683 fails, so one LevelUp is returned. At exactly 336 XP no level is gained.
        for (levelAttempt = level + 1; ; levelAttempt++)
        {
            var xpq = xpForLevel(levelAttempt);
            if (xp > xpq)
            {
                level = levelAttempt;
                levelUps.Add(new LevelUp(levelAttempt, xpq));
            }
            else
                break;
        }
        return levelUps;
    }

    #endregion
    #region IAP

    /// <summary>
    /// Returns -1 when the inventory is null, 0 when the item is absent or has no RemainingUses,
    /// and otherwise the remaining uses.
    /// </summary>
    public int GetSaviorCount(SaviorType type)
    {
        if (InventoryItems == null)
            return -1;

        var item = FindInventoryItemInClass(type);
        if (item == null)
            return 0;

        var remainingUses = item.RemainingUses;
        if (remainingUses == null)
            return 0;
        return remainingUses.Value;
    }

    /// <summary>
    /// Decrements the local uses and queues a ConsumeItemRequest for the next sync. The request is
    /// queued even when the item had zero or null uses.
    /// </summary>
    public void ConsumeSavior(SaviorType type)
    {
        if (InventoryItems == null)
            return;

        var item = FindInventoryItemInClass(type);
        if (item == null)
            return;

        var remainingUses = item.RemainingUses;
        if (remainingUses != null && remainingUses > 0)
            item.RemainingUses--;

        // Update or Add PendingConsumeItems
        var found = false;
        // The loop does not stop at the first match, so every entry with the same id (ignoring
        // case) is incremented.
        for (int i = 0; i < PendingConsumeItems.Count; i++)
        {
            if (PendingConsumeItems[i].ItemId.EqualIgnoreCase(item.ItemId))
            {
                PendingConsumeItems[i].ConsumeCount++;
                found = true;
            }
        }
        if (!found)
        {
            var consumeRequest = new ConsumeItemRequest();
            consumeRequest.ItemId = item.ItemId;
            consumeRequest.ConsumeCount = 1;

            PendingConsumeItems.Add(consumeRequest);
        }
    }

    /// <summary>
    /// Compares ItemId against the enum member's name, ignoring case, and returns the first match
    /// or null. It reads InventoryItems without a null check, so both callers check for null first.
    /// </summary>
    ItemInstance FindInventoryItemInClass(SaviorType type)
    {
        for (int i = 0; i < InventoryItems.Count; i++)
        {
            if (InventoryItems[i].ItemId.EqualIgnoreCase(type.ToString()))
                return InventoryItems[i];
        }
        return null;
    }

    /// <summary>
    /// Only the market-purchase queue and the add and subtract currency queues count here;
    /// PendingPurchases and PendingConsumeItems do not. Returns false while a sync is running.
    /// </summary>
    internal bool IsSynced()
    {
        if (pendingMarketPurchases.Count != 0
            || PendingSubtractCurrency.Count != 0
            || PendingAddCurrency.Count != 0
           )
            return false;
        return !s_isSyncing;
    }

    internal bool HasAnyPendingPurchases()
    {
        return pendingMarketPurchases.Count > 0;
    }

    /// <summary>
    /// Saves at once so a receipt survives a restart before it is validated.
    /// </summary>
    internal void AddPendingPurchase(MarketPurchase p)
    {
        pendingMarketPurchases.Add(p);
        Save();
    }

    internal void RemovePendingMarketPurchase(MarketPurchase p)
    {
        pendingMarketPurchases.Remove(p);
        Save();
    }
    internal bool IsSyncing()
    {
        return s_isSyncing;
    }

    /// <summary>
    /// This method and the others down to ClearPendingMarketPurchase are aliases that forward to
    /// IsSyncing, IsSynced, AddPendingPurchase or RemovePendingMarketPurchase with no extra logic.
    /// </summary>
    public bool Busy()
    {
        return IsSyncing();
    }

    public bool IsSyncInProgress()
    {
        return IsSyncing();
    }

    public bool Available()
    {
        return IsSynced();
    }

    public bool IsLoaded()
    {
        return IsSynced();
    }

    public bool IsSyncedWithServer()
    {
        return IsSynced();
    }

    public void addTransaction(MarketPurchase p)
    {
        AddPendingPurchase(p);
    }

    public void AddMarketPurchase(MarketPurchase p)
    {
        AddPendingPurchase(p);
    }

    public void AddPendingMarketPurchase(MarketPurchase p)
    {
        AddPendingPurchase(p);
    }

    public void removeTransaction(MarketPurchase p)
    {
        RemovePendingMarketPurchase(p);
    }

    public void RemoveMarketPurchase(MarketPurchase p)
    {
        RemovePendingMarketPurchase(p);
    }

    public void ClearPendingMarketPurchase(MarketPurchase p)
    {
        RemovePendingMarketPurchase(p);
    }

    public bool ProtocolVersionMismatch()
    {
        return Version != ProtocolVersion;
    }

    /// <summary>
    /// Applies the still-queued operations on top of the balance the server just reported. The net
    /// gem change starts at zero, adds pending gem grants, and subtracts pending gem subtractions
    /// and gem-priced purchases. The net is then added to or removed from Gems. Example: one
    /// pending grant of 20 and one 50-gem purchase give -30, so 30 gems are removed.
    /// </summary>
    void recalcGemBalance()
    {
        // Re-apply any pending operations to fresh balance
        var newBalance = 0;

        for (int i = 0; i < PendingAddCurrency.Count; i++)
        {
            if (PendingAddCurrency[i].VirtualCurrency.EqualIgnoreCase("GE"))
            {
                newBalance += PendingAddCurrency[i].Amount;
            }
        }
        for (int i = 0; i < PendingSubtractCurrency.Count; i++)
        {
            if (PendingSubtractCurrency[i].VirtualCurrency.EqualIgnoreCase("GE"))
            {
                newBalance -= PendingSubtractCurrency[i].Amount;
            }
        }
        for (int i = 0; i < PendingPurchases.Count; i++) // Note: This will have used only Gem or Gold
        {
            if (PendingPurchases[i].VirtualCurrency.EqualIgnoreCase("GE"))
            {
                newBalance -= PendingPurchases[i].Price;
            }
        }

        // Pending consumes are subtracted from the matching items' RemainingUses. This is needed
        // because GetServerData has just replaced InventoryItems with server counts that do not
        // include unsent consumes.
        for (int i = 0; i < PendingConsumeItems.Count; i++)
        {
            for (int n = 0; n < SingletonMonobehavior<PlayerData>.Instance.InventoryItems.Count; n++)
            {
                if (SingletonMonobehavior<PlayerData>.Instance.InventoryItems[n].ItemId.EqualIgnoreCase(PendingConsumeItems[i].ItemId))
                {
                    SingletonMonobehavior<PlayerData>.Instance.InventoryItems[n].RemainingUses -= (int)PendingConsumeItems[i].ConsumeCount;
                }
            }
        }

        // A net of zero leaves Gems untouched.
        if (newBalance > 0)
            Gems.Add((uint)newBalance, "pending_transactions");
        else if (newBalance < 0)
            Gems.Remove((uint)Math.Abs(newBalance), "pending_transactions");
    }

    // Synchronize up to server with pending data. This should get called when
    // entering game, showing pending data to user
    public bool SyncWithServer(Action complete, ErrorCallback errorCallback)
    {
        // Returns false without queueing anything while a sync is running. A true result means the
        // steps were handed to TaskStep.ExecuteList, not that the sync succeeded.
        if (IsSyncing())
            return false;

        s_isSyncing = true;

        // Steps are queued in this order: currency grants, receipt validations, store purchases,
        // currency subtractions, item consumes, and a final server fetch.
        var steps = new List<TaskStep>();

        //---------------------------
        // Run these first
        for (int i = 0; i < PendingAddCurrency.Count; i++)
        {
            // The request travels as step.obj. On success that same reference is removed from the
            // pending list and the profile is saved, so a restart does not resend it.
            steps.Add(new TaskStep(PendingAddCurrency[i], delegate (TaskStep step)
            {
                try
                {
                    var sc = (AddUserVirtualCurrencyRequest)step.obj;
                    PlayFabClientAPI.AddUserVirtualCurrency((AddUserVirtualCurrencyRequest)step.obj,
                        result =>
                        {
                            bool removed = SingletonMonobehavior<PlayerData>.Instance.PendingAddCurrency.Remove(sc);
                            SingletonMonobehavior<PlayerData>.Instance.Save();
                            step.notifyTaskDone();
                        },
                        error =>
                        {
                            if (errorCallback != null)
                                errorCallback(error);
                            step.notifyQuit();
                        });
                }
                catch (Exception e)
                {
                    s_isSyncing = false;
                    if (errorCallback != null)
                        errorCallback(new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = e.Message });
                    step.notifyQuit();
                    return null;
                }
                return null;
            }));
        }

        // Pending Purchases
        // These require replacing with the serverside-determined balance
        if (pendingMarketPurchases.Count > 0)
        {
            for (int i = 0; i < pendingMarketPurchases.Count; i++)
            {
                // Copied into a per-iteration local so each delegate captures its own purchase
                // rather than the loop variable.
                var thisMarketPurchase = pendingMarketPurchases[i];

                steps.Add(new TaskStep(delegate (TaskStep step)
                {
                    try
                    {
                        var request = new ValidateGooglePlayPurchaseRequest()
                        {
                            ReceiptJson = thisMarketPurchase.Extra[MarketUnityIAP.JSON_KEY_PURCHASE_JSON],
                            Signature = thisMarketPurchase.Extra[MarketUnityIAP.JSON_KEY_PURCHASE_SIGNATURE],
                        };

                        PlayFabClientAPI.ValidateGooglePlayPurchase(request,
                            (ValidateGooglePlayPurchaseResult vresult) =>
                            {
                                SingletonMonobehavior<PlayerData>.Instance.RemovePendingMarketPurchase(thisMarketPurchase);
                                step.notifyTaskDone();
                            },
                            (PlayFabError verror) =>
                            {
                                // A receipt PlayFab has already seen is treated as settled: it is
                                // dropped from the queue and the step reports done instead of
                                // failing the sync.
                                if (verror.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
                                {
                                    SingletonMonobehavior<PlayerData>.Instance.RemovePendingMarketPurchase(thisMarketPurchase);
                                    step.notifyTaskDone();
                                    return;
                                }
                                s_isSyncing = false;
                                if (errorCallback != null)
                                    errorCallback(verror);
                                step.notifyQuit();
                            }
                        );
                    }
                    catch (Exception e)
                    {
                        s_isSyncing = false;
                        if (errorCallback != null)
                            errorCallback(new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = e.Message });
                        step.notifyQuit();
                        return null;
                    }
                    return null;
                }));
            }
        }

        //---------------------------
        // Then, Do the rest of the purchases
        for (int i = 0; i < PendingPurchases.Count; i++)
        {
            steps.Add(new TaskStep(PendingPurchases[i], delegate (TaskStep step)
            {
                try
                {
                    var sc = (PurchaseItemRequest)step.obj;
                    PlayFabClientAPI.PurchaseItem((PurchaseItemRequest)step.obj,
                        result =>
                        {
                            bool removed = SingletonMonobehavior<PlayerData>.Instance.PendingPurchases.Remove(sc);
                            SingletonMonobehavior<PlayerData>.Instance.Save();
                            step.notifyTaskDone();
                        },
                        error =>
                        {
                            // These two error codes drop the request from the queue so the next
                            // sync does not retry it.
                            if (error.Error == PlayFabErrorCode.WrongPrice || error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
                            {
                                bool removed = SingletonMonobehavior<PlayerData>.Instance.PendingPurchases.Remove(sc);
                                SingletonMonobehavior<PlayerData>.Instance.Save();
                                step.notifyTaskDone();
                            }
                            s_isSyncing = false;
                            if (errorCallback != null)
                                errorCallback(error);
                            step.notifyQuit();
                        }
                        );
                }
                catch (Exception e)
                {
                    s_isSyncing = false;
                    if (errorCallback != null)
                        errorCallback(new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = e.Message });
                    step.notifyQuit();
                    return null;
                }
                return null;
            }));
        }

        // Subtractions are queued after grants and purchases, following the order built above.
        for (int i = 0; i < PendingSubtractCurrency.Count; i++)
        {
            steps.Add(new TaskStep(PendingSubtractCurrency[i], delegate (TaskStep step)
            {
                try
                {
                    var sc = (SubtractUserVirtualCurrencyRequest)step.obj;
                    PlayFabClientAPI.SubtractUserVirtualCurrency((SubtractUserVirtualCurrencyRequest)step.obj,
                        result =>
                        {
                            bool removed = SingletonMonobehavior<PlayerData>.Instance.PendingSubtractCurrency.Remove(sc);
                            SingletonMonobehavior<PlayerData>.Instance.Save();
                            step.notifyTaskDone();
                        },
                        error =>
                        {
                            bool r = false;
                            PlayerData.s_isSyncing = r;
                            if (errorCallback != null)
                                errorCallback(error);
                            step.notifyQuit();
                        });
                }
                catch (Exception e)
                {
                    s_isSyncing = false;
                    if (errorCallback != null)
                        errorCallback(new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = e.Message });
                    step.notifyQuit();
                    return null;
                }
                return null;
            }));
        }

        //---------------------------
        // Run consume item last
        for (int i = 0; i < PendingConsumeItems.Count; i++)
        {
            // The request is read from step.obj before the try so both callbacks can remove that
            // exact reference.
            steps.Add(new TaskStep(PendingConsumeItems[i], delegate (TaskStep step)
            {
                var c = (ConsumeItemRequest)step.obj;
                try
                {
                    PlayFabClientAPI.ConsumeItem((ConsumeItemRequest)step.obj,
                        result =>
                        {
                            bool removed = SingletonMonobehavior<PlayerData>.Instance.PendingConsumeItems.Remove(c);
                            SingletonMonobehavior<PlayerData>.Instance.Save();
                            step.notifyTaskDone();
                        },
                        error =>
                        {
                            s_isSyncing = false;
                            if (errorCallback != null)
                                errorCallback(error);
                            step.notifyQuit();
                        });
                }
                catch (Exception e)
                {
                    s_isSyncing = false;
                    if (errorCallback != null)
                        errorCallback(new PlayFabError() { Error = PlayFabErrorCode.Unknown, ErrorMessage = e.Message });
                    step.notifyQuit();
                    return null;
                }
                return null;
            }));
        }

        // Final step: fetches inventory and balances, stamps lastSyncTime, saves, marks the
        // network online, re-applies any still-queued operations through recalcGemBalance, and
        // only then clears s_isSyncing.
        steps.Add(new TaskStep(delegate (TaskStep step)
        {
            // Then get the user data
            GetServerData(delegate ()
            {
                {
                    SingletonMonobehavior<PlayerData>.Instance.UpdateSyncTime();
                    SingletonMonobehavior<PlayerData>.Instance.Save();
                    NetworkManager.setOnline(true);
                    SingletonMonobehavior<PlayerData>.Instance.recalcGemBalance();

                    s_isSyncing = false;
                    step.notifyTaskDone();
                }

            }, delegate (PlayFabError error)
            {
                bool r = false;
                PlayerData.s_isSyncing = r;
                if (errorCallback != null)
                    errorCallback(error);
                step.notifyQuit();
            });
            return null;
        }
        ));

        // The last delegate passes errorCallback a generic ServiceUnavailable error; when it fires
        // is decided by TaskStep.ExecuteList.
        TaskStep.ExecuteList(this, steps, complete, delegate ()
        {
            if (errorCallback != null)
                errorCallback(new PlayFabError() { Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = "Could not sync with server. Try again later." });
        });

        return true;
    }

    public bool SyncWithServer()
    {
        return SyncWithServer(null, null);
    }

    public bool SyncPurchaseWithServer(Action complete, ErrorCallback errorCallback)
    {
        return SyncWithServer(complete, errorCallback);
    }

    /// <summary>
    /// Only fetches inventory and balances; the pending queues are not sent.
    /// </summary>
    public void syncInventory(Action complete, ErrorCallback errorCallback)
    {
        GetServerData(complete, errorCallback);
    }

    /// <summary>
    /// Starts a sync only when CanRefreshData is true and no sync is already running.
    /// </summary>
    public void TryServerSync()
    {
        if (CanRefreshData() && !IsSyncing())
        {
            SyncWithServer(null, null);
        }
    }

    protected void UpdateSyncTime()
    {
        lastSyncTime = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// True while fewer than 86400 seconds have passed since lastSyncTime. Example: a sync 3600
    /// seconds ago gives true, and a lastSyncTime of 0 gives false.
    /// </summary>
    private bool CanRefreshData()
    {
        DateTime d = DateTime.UtcNow;
        long currentUTC = (long)(d - new System.DateTime(1970, 1, 1)).TotalSeconds;

        return lastSyncTime + (24 * 60 * 60) > currentUTC;
    }
    #endregion

    #region Add/Subtract Transactions

    /// <summary>
    /// Raises the local balance at once and queues a matching server grant. The int cast rejects
    /// zero and any amount above int.MaxValue: for example, 3000000000 becomes negative and is
    /// ignored.
    /// </summary>
    internal void AddPendingGems(uint amount, string reason)
    {
        if ((int)amount <= 0)
            return;

        Gems.Add(amount, reason);

        this.PendingAddCurrency.Add(
            new AddUserVirtualCurrencyRequest
            {
                Amount = (int)amount,
                VirtualCurrency = "GE",
            });
    }

    /// <summary>
    /// Uses the same guard as AddPendingGems. The local balance drops now, and the server
    /// subtraction waits for the next sync.
    /// </summary>
    internal void SubtractPendingGems(uint amount, string reason)
    {
        if ((int)amount <= 0)
            return;

        Gems.Remove(amount, reason);

        PendingSubtractCurrency.Add(
            new SubtractUserVirtualCurrencyRequest
            {
                Amount = (int)amount,
                VirtualCurrency = "GE",
            });
    }

    public void SpendGems(uint amount, string reason)
    {
        SubtractPendingGems(amount, reason);
    }

    /// <summary>
    /// Forwards to SubtractPendingGems, so it spends gems exactly like SpendGems.
    /// </summary>
    public void SpendGravite(uint amount, string reason)
    {
        SubtractPendingGems(amount, reason);
    }

    #endregion

    #region Store Handlers

    public bool Purchase(string itemId, string currencyType)
    {
        return ProcessPurchase(itemId, currencyType);
    }

    public bool PurchaseItem(string itemId, string currencyType)
    {
        return ProcessPurchase(itemId, currencyType);
    }

    /// <summary>
    /// Only logs an analytics event with a value of 0; balances and queues are not touched.
    /// </summary>
    public void RecordPurchase(string itemId, string currencyType)
    {
        if (GoogleAnalyticsV3.instance != null)
            GoogleAnalyticsV3.instance.LogEvent("Transactions", itemId, currencyType, 0);
    }

    /// <summary>
    /// The price comes from indexer lookups that throw on an unknown item or currency; any
    /// exception is logged and the method returns false. It returns true only when
    /// ProcessPurchaseManual returns a PurchaseItemResult.
    /// </summary>
    internal bool ProcessPurchase(string itemId, string currencyType)
    {
        uint tryPrice;

        try
        {
            tryPrice = SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup[itemId].VirtualCurrencyPrices[currencyType];
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return false;
        }

        var result = ProcessPurchaseManual(new PurchaseItemRequest()
        {
            ItemId = itemId,
            CatalogVersion = CatalogVersion,
            VirtualCurrency = currencyType,
            Price = (int)tryPrice
        });
        return result.GetType() == typeof(PurchaseItemResult);
    }
    #endregion

    #region PlayFab Purchase

    /// <summary>
    /// Local purchase path that returns either a PlayFabError or a PurchaseItemResult. Checks run
    /// in this order: the item exists, the currency is not RM, the item has a price in that
    /// currency, the currency is GE or GO, and the balance covers the price. The catalog price, not
    /// rq.Price, is checked and deducted.
    /// </summary>
    object ProcessPurchaseManual(PurchaseItemRequest rq)
    {
        CatalogItem itemInstance;
        if (!SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(rq.ItemId, out itemInstance))
        {
            return new PlayFabError()
            {
                ErrorMessage = "Unable to find that purchase item"
            };
        }

        if (rq.VirtualCurrency == "RM")
        {
            return new PlayFabError()
            {
                Error = PlayFabErrorCode.WrongVirtualCurrency,
                ErrorMessage = "Trying to purchase item with invalid currency type"
            };
        }

        uint tryPrice;
        if (!itemInstance.VirtualCurrencyPrices.TryGetValue(rq.VirtualCurrency, out tryPrice))
        {
            return new PlayFabError()
            {
                Error = PlayFabErrorCode.WrongVirtualCurrency,
                ErrorMessage = "Trying to purchase item with invalid currency type"
            };
        }

        Currency currency;
        if (rq.VirtualCurrency == "GE")
        {
            currency = Gems;
        }
        else if (rq.VirtualCurrency == "GO")
        {
            currency = Gold;
        }
        else
        {
            return new PlayFabError()
            {
                Error = PlayFabErrorCode.WrongVirtualCurrency,
                ErrorMessage = "Trying to purchase item with invalid currency type"
            };

        }

        if (!currency.Has(tryPrice))
        {
            return new PlayFabError()
            {
                Error = PlayFabErrorCode.InsufficientFunds,
                ErrorMessage = "Trying to purchase item but not sufficient"
            };
        }

        // Deduction, grant and queueing happen together, so local state shows the purchase before
        // the server is told.
        currency.Remove(tryPrice, rq.ItemId);

        grantMarketPurchase(itemInstance);

        // mock data
        PurchaseItemResult i = new PurchaseItemResult();
        // The returned result holds an empty item list; callers here only check its type.
        i.Items = new List<ItemInstance>();

        PendingPurchases.Add(rq);

        if (GoogleAnalyticsV3.instance != null)
            GoogleAnalyticsV3.instance.LogEvent("Transactions", rq.ItemId, currency.ToString(), tryPrice);

        return i;
    }

    /// <summary>
    /// When offline, the purchase is processed locally and the matching callback is called. When
    /// online, the server purchase is followed by a GetServerData refresh before onSuccess, so the
    /// caller sees updated inventory and balances; if that fetch fails, onFailure is called even
    /// though the purchase went through.
    /// </summary>
    void PurchaseItem(PurchaseItemRequest rq, PlayFabClientAPI.PurchaseItemCallback onSuccess, ErrorCallback onFailure)
    {
        if (!NetworkManager.IsOnline())
        {
            var offlineResult = ProcessPurchaseManual(rq);
            if (offlineResult.GetType() == typeof(PurchaseItemResult))
                onSuccess((PurchaseItemResult)offlineResult);
            else
                onFailure((PlayFabError)offlineResult);
            return;
        }

        PlayFabClientAPI.PurchaseItem(rq,
            result =>
            {
                GetServerData(delegate ()
                {
                    onSuccess(result);
                }, onFailure);
            },
            onFailure);

        if (GoogleAnalyticsV3.instance != null)
            GoogleAnalyticsV3.instance.LogEvent("Transactions", rq.ItemId, rq.VirtualCurrency, rq.Price);
    }

    /// <summary>
    /// Bundles grant their gem and gold amounts and recurse into each bundled item. Containers
    /// grant nothing. A single consumable or a non-consumable item goes to updateInventoryItems.
    /// </summary>
    private void grantMarketPurchase(CatalogItem itemInstance)
    {
        var consumable = itemInstance.Consumable;
        var bundle = itemInstance.Bundle;
        var container = itemInstance.Container;

        if (consumable != null)
        {
            if (bundle != null)
            {
                if (bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var currencyPair in itemInstance.Bundle.BundledVirtualCurrencies)
                    {
                        if (currencyPair.Key == CurrencyType.GE.enumToStr())
                            Gems.Add(currencyPair.Value, "transaction_bundle_grant");
                        else if (currencyPair.Key == CurrencyType.GO.enumToStr())
                            Gold.Add(currencyPair.Value, "transaction_bundle_grant");
                    }
                }
                if (bundle.BundledItems != null)
                {
                    var items = bundle.BundledItems;
                    var itemCount = bundle.BundledItemsQuantity;
                    for (int x = 0; x < items.Count; x++)
                    {
                        CatalogItem pfItem;
                        if (!SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(items[x], out pfItem))
                            continue;
                        // Overwrites the catalog entry's UsageCount with the quantity at the same
                        // index, so BundledItems and BundledItemsQuantity are read as parallel
                        // lists. The change stays on the catalog object that itemLookup returned.
                        pfItem.Consumable.UsageCount = (uint)itemCount[x];
                        grantMarketPurchase(pfItem);
                    }
                }
            }
            else if (container != null)
            {
            }
            else
            {
                // Single consumable purchased
                updateInventoryItems(itemInstance, false);
            }
        }
        else
        {
            updateInventoryItems(itemInstance, false);
        }
    }

    /// <summary>
    /// Adds the usage count to every existing entry with the same id (ignoring case) and creates a
    /// new entry only when none exists. With decrementRemaining true, the duplicate search is
    /// skipped and the new entry gets no RemainingUses.
    /// </summary>
    void updateInventoryItems(CatalogItem item, bool decrementRemaining = false)
    {
        var foundDupe = false;

        if (!decrementRemaining)
        {
            for (int i = 0; i < InventoryItems.Count; i++)
            {
                if (!InventoryItems[i].ItemId.EqualIgnoreCase(item.ItemId))
                    continue;
                InventoryItems[i].RemainingUses += (int)item.Consumable.UsageCount.Value;
                foundDupe = true;
            }
        }

        if (!foundDupe)
        {
            var newItem = new ItemInstance();
            newItem.ItemId = item.ItemId;
            newItem.ItemClass = item.ItemClass;
            if (!decrementRemaining)
                newItem.RemainingUses = (int)item.Consumable.UsageCount.Value;
            newItem.PurchaseDate = System.DateTime.Now;
            newItem.DisplayName = item.DisplayName;

            if (item.Consumable.UsagePeriod != null)
            {
                // An expiration is set only when the catalog item defines a usage period.
                newItem.Expiration = new DateTime((long)item.Consumable.UsagePeriod.Value + System.DateTime.Now.ToFileTimeUtc(), DateTimeKind.Utc);
            }
            InventoryItems.Add(newItem);
        }
    }
    /// <summary>
    /// On success, replaces the inventory, sets gems to the server value, reconciles gold through
    /// setGoldTotal, saves, and then calls complete. Negative server balances are ignored, and
    /// errors go to ef.
    /// </summary>
    internal void GetServerData(Action complete, ErrorCallback ef)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest() { },
            delegate (GetUserInventoryResult r)
            {
                int amoun;

                InventoryItems = r.Inventory;
                {
                    if (Gems != null && r.VirtualCurrency.TryGetValue(CurrencyType.GE.enumToStr(), out amoun))
                    {
                        if (amoun >= 0)
                            Gems.Set((uint)amoun, "server_sync");
                    }
                }
                {
                    int val;
                    if (Gold != null && r.VirtualCurrency.TryGetValue(CurrencyType.GO.enumToStr(), out val))
                    {
                        if (val >= 0)
                            setGoldTotal(val);
                    }
                }

                Save();

                complete();
            },
            ef
        );
    }

    /// <summary>
    /// Does not change local Gold; it sends the difference to the server so the server total moves
    /// toward the local amount. Example: local 1200 against server 1000 sends an add of 200, and
    /// local 900 sends a subtract of 100. No callbacks are passed, so the results are not observed.
    /// </summary>
    void setGoldTotal(int total)
    {
        // Comparing as long means a uint amount above int.MaxValue cannot wrap to a negative
        // value.
        if ((long)Gold.amount > total)
        {
            var curCurrencyPair = new AddUserVirtualCurrencyRequest();
            curCurrencyPair.Amount = (int)((long)Gold.amount - total);
            curCurrencyPair.VirtualCurrency = CurrencyType.GO.enumToStr();
            PlayFabClientAPI.AddUserVirtualCurrency(curCurrencyPair, null, null);
        }
        else if ((long)Gold.amount < total)
        {
            var curCurrencyPair = new SubtractUserVirtualCurrencyRequest();
            curCurrencyPair.Amount = (int)(total - (long)Gold.amount);
            curCurrencyPair.VirtualCurrency = CurrencyType.GO.enumToStr();
            PlayFabClientAPI.SubtractUserVirtualCurrency(curCurrencyPair, null, null);
        }
    }

    /// <summary>
    /// Removing the cached domain makes the next Awake fall through to Initialize.
    /// </summary>
    void Reset()
    {
        CompressedDataCache.Remove(Pref_PlayerData);
    }

    /// <summary>
    /// Loads the cached profile when one exists; otherwise starts from fresh defaults.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (CompressedDataCache.HasDomain(Pref_PlayerData))
            Load();
        else
            Initialize();
    }


    /// <summary>
    /// Registers Save as the update callback on each currency that exists. This must run again
    /// whenever the Gold or Gems objects are replaced.
    /// </summary>
    void SetupCurrencyCallbacks()
    {
        if (Gold != null)
        {
            Gold.onUpdate(Save);
        }
        if (Gems != null)
        {
            Gems.onUpdate(Save);
        }
    }

    public void Save()
    {
        CompressedDataCache.SetData(Pref_PlayerData, SimpleJsonSerializer.serialize(this));
    }

    /// <summary>
    /// Passes a null error callback, so onComplete runs only on success and failures are not
    /// reported to the caller.
    /// </summary>
    public void SaveToNetwork(Action onComplete)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
            {
                {Pref_PlayerData, SimpleJsonSerializer.serialize(this)}
            }
        },
        (result) => { onComplete(); },
        null
        );
    }

    /// <summary>
    /// Same upload as SaveToNetwork, but failures go to the caller's onError.
    /// </summary>
    public void SaveToServer(Action onComplete, ErrorCallback onError)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
            {
                {Pref_PlayerData, SimpleJsonSerializer.serialize(this)}
            }
        },
        (result) => { onComplete(); },
        onError
        );
    }

    public void LoadFromNetwork()
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            Keys = new List<string>()
            {
                Pref_PlayerData
            }
        },
        null, null);
    }

    /// <summary>
    /// A last local save when the application quits.
    /// </summary>
    private void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Static; fills the existing singleton from the cache, then re-registers callbacks so Save is
    /// hooked to whatever currency objects the deserialization left in place.
    /// </summary>
    static void Load()
    {
        SimpleJsonSerializer.deserialize(CompressedDataCache.GetData(Pref_PlayerData), SingletonMonobehavior<PlayerData>.Instance);
        SingletonMonobehavior<PlayerData>.Instance.SetupCurrencyCallbacks();
    }
    #endregion
}
