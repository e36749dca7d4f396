/*
 * Pauses any running battle while a gem-purchase popup is open, wires its button to open
 * GraviteScreen, and records a purchase in a shared Context. The Context given to GetGems reaches
 * OnCreate, gets marked by OnStateResult, and is returned from OnExit.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System;

public class BuyMoreGemsScreen : UIScreen
{
	public const string ScreenName = "Popup_BuyMoreGems";
	public UIButton GetGoldButton;
	public string confirmationSound;
	
	protected EventDelegate.Callback GoldPurchasedListener;
	
	protected Context context;

	public class Context
	{
		public System.Action GemPurchasedListener;
		public bool success;
		
		public Context(System.Action gemsPurchased)
		{
			GemPurchasedListener = gemsPurchased;
		}
	}

    public override object OnExit()
	{
		return context;
	}
	
	public override void OnCreate( object contextData )
    {
		context = (Context)contextData;

	    if (SingletonMonobehavior<BattleManager>.Exists)
	    {
		    SingletonMonobehavior<BattleManager>.Instance.SetPaused(true);
		}
	    if (GoogleAnalyticsV3.instance != null)
	    {
		    GoogleAnalyticsV3.instance.LogScreen("BuyMoreGemsScreen");
	    }
	    
	   // The button is wired only when a Context was supplied.
	   if (context != null)
		{
			if (GetGoldButton != null)
			{
				EventDelegate.Set(GetGoldButton.onClick, this.OnBuyGems);
			}
		}
    }
	
	/// <summary>
	/// Undoes the pause from OnCreate when the popup is torn down.
	/// </summary>
	public void OnDestroy()
	{
	    if (SingletonMonobehavior<BattleManager>.Exists)
	    {
		    SingletonMonobehavior<BattleManager>.Instance.SetPaused(false);
	    }
	}

	protected void OnBuyGems()
	{
		GraviteScreen.Show();
	}

	public override void OnStateResult(object result)
	{
		
		// Any result that is not a PurchaseResult, null included, leaves success false; the popup
		// pops itself either way.
		GraviteScreen.PurchaseResult purchaseResult = result as GraviteScreen.PurchaseResult;
		if (purchaseResult != null)
		{
			context.success = true;
		}

		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
	}


	/// <summary>
	/// Pushes this screen with a new Context wrapping the callback.
	/// </summary>
	public static void GetGems(System.Action gemsPurchased)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState(BuyMoreGemsScreen.ScreenName, new Context(gemsPurchased));
	}
}
