/*
 * Keeps store market items in memory keyed by product id and persists them as JSON in
 * CompressedDataCache under one key. The marketItems getter loads the saved copy on first access
 * and keeps it; if loading or parsing throws, it logs the error and uses an empty dictionary.
 * setMarketItems replaces the map and writes it back, and shouldRefresh reports whether the saved
 * copy is missing or more than a day old.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Levelup;
using Soomla.Store;

public class AppStoreSKUProvider {
    const string PLAYER_PREFS_ID = @"SkuDetails";

    public AppStoreSKUProvider() {
    }

    private static Dictionary<string, MarketItem> _MarketItems;

    public static Dictionary<string, MarketItem> marketItems {
        get {
            if (_MarketItems == null) {
                try {
                    _MarketItems = (CompressedDataCache.GetData(PLAYER_PREFS_ID)).FromJson<Dictionary<string, MarketItem>>();
                } catch (Exception e) {
                    _MarketItems = new Dictionary<string, MarketItem>();
                    Debug.LogError(e.ToString());
                }
            }

            return _MarketItems;
        }
    }

    public static void setMarketItems(List<MarketItem> items) {
        _MarketItems = new Dictionary<string, MarketItem>();
        for(int i = 0; i < items.Count; i++) {
            // Items that share a ProductId overwrite one another, so the last one in the list
            // wins.
            _MarketItems[items[i].ProductId] = items[i];
        }
        CompressedDataCache.SetData(PLAYER_PREFS_ID, _MarketItems.ToJson());
    }

    public static bool shouldRefresh() {
        if (!CompressedDataCache.HasDomain(PLAYER_PREFS_ID)) {
            return true;
        }

        // 24 * 60 * 60 = 86400 seconds, compared against the current Unix time in seconds, so data
        // saved at 1000 goes stale once now passes 87400.
        return CompressedDataCache.getLastModifiedTime(PLAYER_PREFS_ID) + 24 * 60 * 60 < (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }

    static AppStoreSKUProvider() {
    }
}
