/*
 * Defines the Soomla store contents: one gem currency, five gem packs, thirteen single-use goods
 * and one empty category. They are held in static fields shared by all instances, and each
 * IStoreAssets getter returns a new array over those same objects. PlayfabCatalog uses GemPack1's
 * ItemId as its key for finding the gem exchange rate.
 */
using System.Collections.Generic;
using Soomla.Levelup;
using Soomla.Profile;
using Soomla.Store;

public class StoreAssets : IStoreAssets {
    public StoreAssets() {
    }

    /// <summary>
    /// The arguments are name, description and item id, so the currency's item id is "gem", which
    /// is the id every pack below credits.
    /// </summary>
    public static VirtualCurrency GemCurrency = new VirtualCurrency("ST", "Gem", "gem");
    /// <summary>
    /// Each pack gives an item id, the gem amount it credits and a market purchase with a product
    /// id and price. Gems per unit of price rise with pack size: 500 for 2.49 is about 201, and
    /// 20000 for 49.99 is about 400.
    /// </summary>
    public static VirtualCurrencyPack GemPack1 = new VirtualCurrencyPack("Samll pack of gems", "Gem stack 1", "1.gems.usd", 500, "gem", new PurchaseWithMarket("6", 2.49));
    public static VirtualCurrencyPack GemPack2 = new VirtualCurrencyPack("Medium pack of gems", "Gem stack 2", "2.gems.usd", 1050, "gem", new PurchaseWithMarket("7", 4.99));
    public static VirtualCurrencyPack GemPack3 = new VirtualCurrencyPack("Big pack of gems", "Gem stack 3", "3.gems.usd", 2500, "gem", new PurchaseWithMarket("8", 9.99));
    public static VirtualCurrencyPack GemPack4 = new VirtualCurrencyPack("Bigger pack of gems", "Gem stack 4", "4.gems.usd", 7500, "gem", new PurchaseWithMarket("9", 24.99));
    public static VirtualCurrencyPack GemPack5 = new VirtualCurrencyPack("Biggest pack of gems", "Gem stack 5", "5.gems.usd", 20000, "gem", new PurchaseWithMarket("10", 49.99));


    /// <summary>
    /// Single-use goods take name, description, item id and purchase. Every good here is priced
    /// 150.0. Dragon and Mistweaver use their item id as the market product id, while the Truck and
    /// Metamorph packs use separate bundle ids.
    /// </summary>
    public static VirtualGood DragonPack1 = new SingleUseVG("Dragon Egg - 1 Use", "Dragon Egg - 1 Use", "11.dragon.usd", new PurchaseWithMarket("11.dragon.usd", 150.0));
    public static VirtualGood DragonPack2 = new SingleUseVG("Dragon Egg - 5 Use", "Dragon Egg - 5 Use", "12.dragon.usd", new PurchaseWithMarket("12.dragon.usd", 150.0));
    public static VirtualGood DragonPack3 = new SingleUseVG("Dragon Egg - 25 Use", "Dragon Egg - 25 Use", "13.dragon.usd", new PurchaseWithMarket("13.dragon.usd", 150.0));

    public static VirtualGood TruckPack1 = new SingleUseVG("Truck Transform - 1 Use", "Truck Transform - 1 Use", "21.truck.usd", new PurchaseWithMarket("trolltruck_bundle_1", 150.0));
    public static VirtualGood TruckPack2 = new SingleUseVG("Truck Transform - 5 Use", "Truck Transform - 5 Use", "22.truck.usd", new PurchaseWithMarket("trolltruck_bundle_2", 150.0));
    public static VirtualGood TruckPack3 = new SingleUseVG("Truck Transform - 25 Use", "Truck Transform - 25 Use", "23.truck.usd", new PurchaseWithMarket("trolltruck_bundle_3", 150.0));

    public static VirtualGood MetamorphiserPack1 = new SingleUseVG("Force Metamorph - 1 Use", "Force Metamorph - 1 Use", "31.metamorph.usd", new PurchaseWithMarket("metamorphiser_bundle_1", 150.0));
    public static VirtualGood MetamorphiserPack2 = new SingleUseVG("Force Metamorph - 5 Use", "Force Metamorph - 5 Use", "32.metamorph.usd", new PurchaseWithMarket("metamorphiser_bundle_2", 150.0));
    public static VirtualGood MetamorphiserPack3 = new SingleUseVG("Force Metamorph - 25 Use", "Force Metamorph - 25 Use", "33.metamorph.usd", new PurchaseWithMarket("metamorphiser_bundle_3", 150.0));

    public static VirtualGood MistweaverPack1 = new SingleUseVG("Mistweaver Bundle 1", "Mistweaver Bundle 1", "mistweaver_bundle_1", new PurchaseWithMarket("mistweaver_bundle_1", 150.0));
    public static VirtualGood MistweaverPack2 = new SingleUseVG("Mistweaver Bundle 2", "Mistweaver Bundle 2", "mistweaver_bundle_2", new PurchaseWithMarket("mistweaver_bundle_2", 150.0));
    public static VirtualGood MistweaverPack3 = new SingleUseVG("Mistweaver Bundle 3", "Mistweaver Bundle 3", "mistweaver_bundle_3", new PurchaseWithMarket("mistweaver_bundle_3", 150.0));

    /// <summary>
    /// Its item id is "101", but its market product id is "firstTime".
    /// </summary>
    public static VirtualGood StarterPack = new SingleUseVG("Mix - Starter Pack", "Mix - Starter Pack", "101", new PurchaseWithMarket("firstTime", 150.0));

    /// <summary>
    /// The category lists no item ids.
    /// </summary>
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new List<string>() {});

    public int GetVersion() {
        return 3;
    }
    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[] {
            GemCurrency
        };
    }

    /// <summary>
    /// Returns all thirteen goods, with StarterPack last.
    /// </summary>
    public VirtualGood[] GetGoods() {
        return new VirtualGood[] {
            DragonPack1,
            DragonPack2,
            DragonPack3,

            TruckPack1,
            TruckPack2,
            TruckPack3,

            MetamorphiserPack1,
            MetamorphiserPack2,
            MetamorphiserPack3,

            MistweaverPack1,
            MistweaverPack2,
            MistweaverPack3,
            StarterPack
        };
    }

    /// <summary>
    /// GemPack1 to GemPack5 in ascending size.
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[] {
            GemPack1,
            GemPack2,
            GemPack3,
            GemPack4,
            GemPack5
        };
    }

    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[] {
            GENERAL_CATEGORY
        };
    }
}
