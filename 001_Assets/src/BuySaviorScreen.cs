/*
 * Gem purchase popup for one more slot: premium savior, free savior or unit. Buy opens it with a
 * Context naming the slot, and OnCreate maps that slot to a catalog item id, shows its gem price
 * and hooks the buy button. A press either spends gems and completes at once, or opens
 * GraviteScreen and completes when that screen returns a PurchaseResult. Completing expands the
 * slot, marks the new slot and pops the state, handing the slot type back through OnExit.
 */
using PlayFab.ClientModels;
using UnityEngine;

public class BuySaviorScreen : UIScreen
{
    public UIButton buyButton;
    public UILabel priceLabel;
    public UISprite itemSprite;

    protected object result;
    protected Context context;

    protected static string StateName = "BuySavior";

    protected CatalogItem catalogItem;
    /// <summary>
    /// Indexed by the SlotType value, so the enum order must match this array; a slot value of 3 or
    /// more is out of range.
    /// </summary>
    protected string[] itemIds = new string[]{"15-02", "15-01", "15-03"};
    /// <summary>
    /// Used as the price when the catalog item is not found; otherwise it is overwritten by the
    /// item's "GE" price lookup.
    /// </summary>
    protected uint gemCost = 400;

    /// <summary>
    /// Static convenience function to let a state-machine pop up this screen-state.
    /// </summary>
    public static void Buy(SlotType type)
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState(StateName, new Context(type));
    }

    public override void OnCreate(object contextData)
    { 
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Store/BuySaviorScreen");
        }
        // Any other context, null included, leaves the screen with no slot, no price and no buy
        // handler.
        if (!(contextData is Context))
            return;

        context = contextData as Context;

        string itemId = itemIds[(int) context.slot];
        if (SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue(itemId, out catalogItem))
        {
            if( catalogItem.VirtualCurrencyPrices.TryGetValue("GE", out gemCost ) )
            {
                priceLabel.text = gemCost.ToString();
            }
        }
        if (catalogItem == null)
            Debug.LogError("Unable to find catalog item for " + itemId);


        if (buyButton != null)
        {   
            EventDelegate.Set(buyButton.onClick, TryPurchase);
        }
    }

    /// <summary>
    /// TrySubtract is taken here to succeed only when the balance covers gemCost. Otherwise the gem
    /// shop opens, and OnStateResult finishes the purchase if it reports a PurchaseResult.
    /// </summary>
    void TryPurchase()
    {
        if (SingletonMonobehavior<PlayerData>.Instance.Gems.TrySubtract(gemCost))
        {
            Purchase();
        }
        else
        {
            GraviteScreen.Show();
        }
    }

    void Purchase()
    {
        // Set first so OnExit returns the purchased slot to the state below once Pop runs.
        result = context.slot;

        bool purchased = SingletonMonobehavior<PlayerData>.Instance.PurchaseItem(catalogItem.ItemId, "GE");

        Currency.TrackSpend(gemCost);

        // Queues a negative gem change, e.g. -400, for the world map to report.
        SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGravite(){newGravite = ( int) -gemCost});

        SingletonMonobehavior<PlayerData>.Instance.SyncWithServer(null, null);

        if (context.slot == SlotType.Premium)
        {
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ExpandPaidSaviorSlots();
            // After expanding, the newest slot is the last entry of the chosen list, so its index
            // is Length - 1.
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SetNewlyUnlockedSlot(context.slot, SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenPremiumSaviors(true).Length - 1);
        }
        else if (context.slot == SlotType.Free )
        {
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ExpandFreeSaviorSlots();
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SetNewlyUnlockedSlot(context.slot, SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenFreeSaviors(true).Length - 1);
        }
        else if (context.slot == SlotType.Unit )
        {
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ExpandUnitSlots();
            SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SetNewlyUnlockedSlot(context.slot, SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenUnits(true).Length - 1);
        }

        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
    }

	public override object OnExit()
	{
        return result;
    }

    /// <summary>
    /// Only a PurchaseResult from the gem shop finishes the purchase; any other result leaves the
    /// popup open.
    /// </summary>
    public override void OnStateResult(object result)
    {
        if (result is GraviteScreen.PurchaseResult)
        {
            Purchase();
        }
    }

    public class Context
    {
        public SlotType slot;

        public Context(SlotType theSlot)
        {
            slot = theSlot;
        }
    }
}
