/*
 * Extends PlayFab's GetCatalogItemsResult so it can hold the catalog, persist it as JSON in
 * CompressedDataCache and index items by ItemId. Refresh fetches catalog version "1", saves it,
 * rebuilds the index and then calls onComplete, while Load restores a saved copy. The two rate
 * methods take GemPack1's bundled "ST" amount as the exchange rate and fall back to 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Levelup;
using PlayFab;
using PlayFab.ClientModels;

public class PlayfabCatalog : GetCatalogItemsResult {
    private const string PLAYER_PREFS_ID = @"Inventory";

    public Dictionary<string, CatalogItem> itemLookup = new Dictionary<string, CatalogItem>();

    public PlayfabCatalog() {
    }

    public void Load() {
        if (CompressedDataCache.HasDomain(PLAYER_PREFS_ID)) {
            var json = CompressedDataCache.GetData(PLAYER_PREFS_ID);
            // Overwrites this object's fields from the saved JSON. The index is then rebuilt
            // because it is built from Catalog.
            json.FromJsonOverwrite(this);
            SetupLookupTable();
        }
    }

    /// <summary>
    /// Divides and rounds up. At rate 10, 25 gives ceil(2.5) = 3, and 0 gives 0.
    /// </summary>
    public uint GetGemsToGoldRate(uint goldNeeded) {
        CatalogItem gemPackItem;
        if (itemLookup.TryGetValue(StoreAssets.GemPack1.ItemId, out gemPackItem)) {
            uint gemChangeRate;
            if (gemPackItem.Bundle.BundledVirtualCurrencies.TryGetValue(@"ST", out gemChangeRate)) {
                return (uint)Mathf.Ceil((float)goldNeeded / (float)gemChangeRate);
            }
        }

        return (uint)Mathf.Ceil((float)goldNeeded / 10);
    }

    /// <summary>
    /// Multiplies instead, so 5 gems at rate 10 give 50; the uint product wraps on overflow in an
    /// unchecked context.
    /// </summary>
    public uint GetGoldForGemsRate(uint gems) {
        CatalogItem gemPackItem;
        if (itemLookup.TryGetValue(StoreAssets.GemPack1.ItemId, out gemPackItem)) {
            uint gemChangeRate;
            if (gemPackItem.Bundle.BundledVirtualCurrencies.TryGetValue(@"ST", out gemChangeRate)) {
                return gems * gemChangeRate;
            }
        }
        return gems * 10;
    }


    public void Save() {
        CompressedDataCache.SetData(PLAYER_PREFS_ID, this.ToJson());
        SetupLookupTable();
    }

    /// <summary>
    /// Builds a fresh dictionary so removed items drop out. Dictionary.Add throws on a duplicate or
    /// null ItemId.
    /// </summary>
    void SetupLookupTable() {
        itemLookup = new Dictionary<string, CatalogItem>();
        if (Catalog != null) {
            for (int i = 0; i < Catalog.Count; i++) {
                var item = Catalog[i];
                itemLookup.Add(item.ItemId, item);
            }
        }
    }

    public void Refresh(Action onComplete, ErrorCallback errorCallback) {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest {
            CatalogVersion = "1"
        }, (catalogItemCatalog) => {
            Catalog = catalogItemCatalog.Catalog;
            // Saves before onComplete, so the callback sees the persisted, indexed catalog. On
            // failure only errorCallback runs and Catalog stays as it was.
            Save();
            onComplete();
        }, errorCallback, null);
    }

    public bool shouldRefresh() {
        if (!CompressedDataCache.HasDomain(PLAYER_PREFS_ID)) {
            return true;
        }

        // The catalog is considered stale after 2 * 60 * 60 = 7200 seconds.
        return CompressedDataCache.getLastModifiedTime(PLAYER_PREFS_ID) + (2 * 60 * 60) < (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }
}
