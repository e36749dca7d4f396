using UnityEngine;
using DarkTonic.MasterAudio;
using System;

/// <summary>
/// Popup that turns gems into gold for a requested gold amount.
/// </summary>
public class CurrencyScreen : UIScreen
{
	public const string ScreenName = "Popup_Currency";
	public UIButton GetGoldButton;
	// Gravite spent
	public UILabel GemAmountLabel;
	// Gold to receive
	public UILabel GoldAmountLabel;
	public string confirmationSound;
	
	protected EventDelegate.Callback GoldPurchasedListener;
	protected bool GoldPurchased;
	
	// Gravite needed to purchase Gold
	protected uint GemsNeeded;
	
	protected Context context;

	// Purchasable gold amounts
	private uint goldAmount;

	public class Context
	{
		public uint goldNeeded;
		public EventDelegate.Callback GoldPurchasedListener;
		public bool success;
		
		public Context(uint gold, EventDelegate.Callback goldPurchased)
		{
			goldNeeded = gold;
			GoldPurchasedListener = goldPurchased;
		}
	}

	public override object OnExit()
	{
		return context;
	}
	
	/// <summary>
	/// Adds listener to button press, Displays gravite needed to buy
	/// </summary>
	public override void OnCreate (object contextData)
	{
	    if (GoogleAnalyticsV3.instance != null)
	    {
		    GoogleAnalyticsV3.instance.LogScreen("DisplayCurrency");
	    }
	    
	    // A hard cast, so a wrong context type throws. A null context leaves the labels and button
	    // untouched.
	    context = (Context)contextData;

		if (context != null)
		{
			GoldAmountLabel.text = context.goldNeeded.ToString("N0");
			// Gem cost comes from the catalog rate for the gold needed. The gold granted is
			// recomputed from these gems on purchase.
			GemsNeeded = SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.GetGemsToGoldRate(context.goldNeeded);

			if (GetGoldButton != null)
			{
				EventDelegate.Set(GetGoldButton.onClick, this.OnBuyGoldWithGems);
			}
			GemAmountLabel.text = GemsNeeded.ToString();
		}

	}

	// The amount to add can be changed by modifying the playfab catalog
	protected void OnBuyGoldWithGems()
	{
		// If player has enough gravite, purchase gold
		if (SingletonMonobehavior<PlayerData>.Instance.Gems.HasAtLeast(GemsNeeded))
		{
			PurchaseGoldWithGravite();
		}
		else
		{
			// Otherwise, let player buy more gravite
			GraviteScreen.Show();
		}
		
	}

	const string getGoldTransaction = "GetGold";
	private void PurchaseGoldWithGravite()
	{
		goldAmount = SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.GetGoldForGemsRate(GemsNeeded);
		// Any exception marks context.success false. The screen is popped either way.
		try
		{
			PlayerData.Instance.Gold.Add(goldAmount, getGoldTransaction);
			PlayerData.Instance.SpendGems(GemsNeeded, getGoldTransaction);
			var gemsParcel = new WorldMapParcelGravite();
			
			// Negative so the parcel shows gems spent.
			gemsParcel.newGravite = (int)(-GemsNeeded);
			MessageQueueController.Instance.AddParcel(gemsParcel);
			
			var goldParcel = new WorldMapParcelGold();
			goldParcel.newGold = (int)goldAmount;
			MessageQueueController.Instance.AddParcel(goldParcel);
			
			GoldPurchased = true;
			context.success = true;
		}
		catch (Exception)
		{
			context.success = false;
		}

		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
	}

	public override void OnStateResult(object result)
	{
		// Coming back from the gravite screen, a purchase result retries the gold buy. Anything
		// else closes this screen.
		var purchase = result as GraviteScreen.PurchaseResult;
		if (purchase != null)
		{
			PurchaseGoldWithGravite ();
		}
		else
		{
			SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
		}
	}
	
	public void OnDestroy()
	{
		// Logged only when the screen closes without a gold purchase.
		if (!GoldPurchased)
		{
			if (GoogleAnalyticsV3.instance != null)
			{
				GoogleAnalyticsV3.instance.LogEvent("DisplayCurrency", "Open", "SpentGravite", (long)GemsNeeded);
			}
		}
	}
	
	private void PlayConfirmationSound()
	{
		MasterAudio.PlaySound3DAndForget(confirmationSound);
	}


	//this function will be called by whichever class wants to add more gold. this will open up the currency purchase screen.
	public static void GetGold(uint goldNeeded, EventDelegate.Callback goldPurchased)
	{
		// The caller gets the Context back from OnExit and reads success there.
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState(CurrencyScreen.ScreenName, new Context(goldNeeded, goldPurchased));
	}
}
