/*
 * Drives one upgrade item's panel through a waiting state (pay gold to start) and an upgrading
 * state (progress, time left, pay gems to finish). SetTimedItem redraws the panel from the item's
 * state and starts a repeating coroutine that calls UpgradeUpgrade. That method refreshes progress
 * and calls Upgrade once the item reports complete. Purchases spend the player's currency, post a
 * parcel to the message queue, and then reuse SetTimedItem or Upgrade. OnEnable and OnDisable
 * restart and stop the timer, and the caller supplies the mode and callbacks through the setters.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System;

/// <summary>
/// Timed Upgrade Widget
/// 
/// This handles the upgrading of either units, abilities or anything else really with standard timing
/// 	
/// </summary>
public class TimedUpgradeWidget : MonoBehaviour
{
	/// <summary>
	/// Default and FinishOnly are handled the same way here; DisplayOnly shows progress without gem
	/// finishing and offers a collect button once complete.
	/// </summary>
	public enum Mode
	{
		Default,
		FinishOnly,
		DisplayOnly
	}
	//----------------------------------------------------------------------
	//This code belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	protected Mode mode = Mode.Default;

	/// <summary>
	/// Swapped by state: the default container while waiting, the upgrading container while
	/// upgrading.
	/// </summary>
	public GameObject DefaultContainer;
	public GameObject UpgradingContainer;

	public UIButton UpgradeButton;
	public UILabel GoldButtonLabel;
	public UILabel TimeLabel;

	public UIButton FinishButton;
	public UIProgressBar ProgressBar;
	public UILabel TimeLeftLabel;
	public UILabel ButtonGemCostLabel;

	public UISprite ThumbNail;

	public UIButton CollectButton;

	public UILabel Description;


	/// <summary>
	/// Set only by SetTimedItem; most handlers assume it is not null.
	/// </summary>
	protected TimedUpgradeItem item;
	/// <summary>
	/// Receives the item plus the value returned by item.OnUpgrade, or null in DisplayOnly mode.
	/// </summary>
	protected Action<TimedUpgradeItem, System.Object> OnUpgradeComplete;
	protected Action OnUpgradeStarted;

	/// <summary>
	/// Set when finishing was refused for lack of gems; SetScreenResult reads and clears it.
	/// </summary>
	protected bool IsWaitingForGravitePurchase = false;


	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void OnEnable () 
	{
		// OnDisable stops the timer coroutine, so re-applying the item restarts it when an
		// upgrading item becomes visible again.
		if(item != null) SetTimedItem(item);
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void OnDisable () 
	{
		StopAllCoroutines();
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	// Set the timed item and refresh the widget
	public void SetTimedItem(TimedUpgradeItem timedItem)
	{	
		item = timedItem;
		switch(item.UpgradeState)
		{
			// None only stops the timer and leaves the containers as they were.
			case TimedUpgradeItem.State.None : 
				
				StopAllCoroutines();
				
				break;
			case TimedUpgradeItem.State.Upgrading :

				//only add gravite finish button to item if state is upgrading
				if (mode != Mode.DisplayOnly)
				{
					// Outside DisplayOnly, the finish button is wired to spend gems and the
					// collect button is hidden.
					if (FinishButton != null)
					{
						FinishButton.gameObject.SetActive(true);
						EventDelegate.Set(FinishButton.onClick , FinishGraviteClick);	
						FinishButton.isEnabled = true;
					}

					if (CollectButton != null)
					{
						CollectButton.gameObject.SetActive(false);
					}
				}
					 
				if(DefaultContainer != null) DefaultContainer.SetActive(false);
				if(UpgradingContainer != null) UpgradingContainer.SetActive(true);
						
				if(GoldButtonLabel != null) GoldButtonLabel.text = Localization.Get("ui_text_finish_for_gravite");
				if(ButtonGemCostLabel != null) ButtonGemCostLabel.text = item.GemCost().ToString(LocalizationManager.DEFAULT_NUMBER_FORMAT);
				if(ProgressBar != null) ProgressBar.value = item.GetPercentageComplete();
				if(ThumbNail != null) timedItem.GetThumbView(ThumbNail);

				//only start the coroutine while the widget is active
				if(isActiveAndEnabled) this.InvokeRepeatingAsCoroutine(UpgradeUpgrade, 0f, 1f);

				//display only / displays the ability or unit asset when complete
				if(mode == Mode.DisplayOnly)
				{
					// In DisplayOnly, an already finished item goes straight to the collect state;
					// other modes finish when the timer calls Upgrade.
					if(item.IsComplete() == true)
					{
						if (FinishButton != null)
						{
							FinishButton.gameObject.SetActive(false);
						}

						if (CollectButton != null)
						{
							CollectButton.gameObject.SetActive(true);
							EventDelegate.Set(CollectButton.onClick , () => item.ShowItem());	
						}
					}
				}

				break;

			case TimedUpgradeItem.State.Waiting :

				// Waiting state: the upgrade button starts a gold purchase.
				if (UpgradeButton != null)
				{
					EventDelegate.Set(UpgradeButton.onClick , UpgradeClicked);	
					UpgradeButton.isEnabled = true;
				}

				if(DefaultContainer != null) DefaultContainer.SetActive(true);			
				if(UpgradingContainer != null) UpgradingContainer.SetActive(false);
				
				if(GoldButtonLabel != null) GoldButtonLabel.text = item.GetGoldCost().ToString(LocalizationManager.DEFAULT_NUMBER_FORMAT);
			  	if(TimeLabel != null) TimeLabel.text = item.GetTotalTime();
				break;
		}
		// Runs for every state, including None.
		if(Description != null) Description.text = item.GetDescription();
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void ButtonEnabled(bool enabled)
	{
		// Both buttons must be assigned, since neither is null-checked here.
		UpgradeButton.isEnabled = enabled;
		FinishButton.isEnabled = enabled;
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void SetMode(Mode newMode)
	{
		mode = newMode;
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void SetOnUpgradeComplete(Action<TimedUpgradeItem, System.Object> action)
	{
		OnUpgradeComplete = action;
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	public void SetOnUpgradeStarted(Action action)
	{
		OnUpgradeStarted = action;
	}
	
	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	// starts the upgrade for gold
	// if the player lacks gold, they will be redirected to the currency screen
	private void UpgradeClicked()
	{
		var goldCost = item.GetGoldCost();
		// A negative cost ends the click with no purchase.
		if(goldCost < 0) return;
		
		if(SingletonMonobehavior<PlayerData>.Instance.Gold.HasEnough((uint)goldCost) == false)
		{
			// Example: a cost of 500 with 300 held asks for 200 more and passes this method as the
			// callback.
			CurrencyScreen.GetGold((uint)(goldCost - (long)SingletonMonobehavior<PlayerData>.Instance.Gold.amount), UpgradeClicked);
			return;
		}
		
		string purchase = SingletonMonobehavior<PlayerData>.Instance.Gold.SpendCurrency((uint)goldCost, "_upgrade" + item.GetUniqueId());
		Currency.UpdateAllSources((uint)goldCost);
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGold
		                                                {
															newGold = -goldCost
		                                                });
		
		// The state changes before the pool add and SetTimedItem, so the refresh draws the
		// upgrading layout and starts the timer.
		item.UpgradeState = TimedUpgradeItem.State.Upgrading;
		TimedUpgradePool.AddItem(item);
		SetTimedItem(item);
        MasterAudio.PlaySoundAndForget("UpgradeBuy");
        
        if (OnUpgradeStarted != null) OnUpgradeStarted();
		TimedUpgradeScreen.ShowDialog(item);
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	// complete upgrade
	private void FinishGraviteClick()
	{
		switch(mode)
		{
			case Mode.DisplayOnly:
				// DisplayOnly opens the item's dialog instead of spending gems.
				TimedUpgradeScreen.ShowDialog(item, mode == Mode.DisplayOnly);
				break;
			case Mode.FinishOnly:
			case Mode.Default:

				uint graviteCost = (uint)item.GemCost();
				
				if(SingletonMonobehavior<PlayerData>.Instance.Gems.HasEnough(graviteCost) == true)
				{
					// Disabled before the spend so the button cannot be pressed again during this
					// finish.
					FinishButton.isEnabled = false;
					SingletonMonobehavior<PlayerData>.Instance.SpendGravite(graviteCost, item.GetUniqueId());
					// A negative amount, sent as the same parcel type that TeamUiEconomy's
					// listener animates.
					SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGravite
					                                                 {
																		newGravite = (int)-graviteCost
					                                                 });
				
					// Log the gravite spend for analytics
					if (GoogleAnalyticsV3.instance != null) GoogleAnalyticsV3.instance.LogEvent("Gravite", "Spend", item.GetDescription(), (long)graviteCost);
					
					Upgrade();
						
				}
				else
				{
					// Remembered so that SetScreenResult can retry this click once the gem screen
					// returns a result.
					IsWaitingForGravitePurchase = true;
                    GraviteScreen.Show();
				}
				break;

		}
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	//open with gravite screen
	public void SetScreenResult(System.Object result)
	{
        GraviteScreen.PurchaseResult graviiteResult = result as GraviteScreen.PurchaseResult;
		// Retries only for a purchase result with a pending request and an item still upgrading;
		// the flag is cleared in every case, so later results do not retry.
		if( graviiteResult != null && IsWaitingForGravitePurchase && (item.UpgradeState == TimedUpgradeItem.State.Upgrading))
		{
			FinishGraviteClick();
		}

		IsWaitingForGravitePurchase = false;
	}

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	// calls the oncomplete
	public void Upgrade()
	{
		// DisplayOnly leaves the item and pool untouched and passes a null result; other modes
		// apply the upgrade and drop the item from the pool.
		switch(mode)
		{
			case Mode.DisplayOnly:
				if (FinishButton != null)
				{
					FinishButton.gameObject.SetActive(false);
				}
					
				if (CollectButton != null)
				{
					CollectButton.gameObject.SetActive(true);
					EventDelegate.Set(CollectButton.onClick , () => item.ShowItem());	
				}
				if(OnUpgradeComplete != null) OnUpgradeComplete(item, null);
			break;
			default:

				//Define the args for OnUpgradeComplete
				var result = item.OnUpgrade();
				TimedUpgradePool.Remove(item);
				
				//Call Upgrade Complete Action (if set)
				if(OnUpgradeComplete != null) OnUpgradeComplete(item, result);
			break;
		}
	}	

	//----------------------------------------------------------------------
	//This function belongs to TimedUpgradeWidget
	//----------------------------------------------------------------------
	private void UpgradeUpgrade()
	{
		// Called repeatedly by the coroutine started in SetTimedItem.
		if(item.IsComplete() == true)
		{
			Upgrade();
			// Stopping here ends the repeating call, so Upgrade runs once per completion.
			StopAllCoroutines();
		}
		else
		{
			// ProgressBar must be assigned while an item is upgrading.
			ProgressBar.value = item.GetPercentageComplete();
			if(TimeLeftLabel != null)
				TimeLeftLabel.text = item.GetTimeLeft();
		}
		// The gem cost is redrawn on every tick, including the final one.
		if(ButtonGemCostLabel != null) ButtonGemCostLabel.text = item.GemCost().ToString(LocalizationManager.DEFAULT_NUMBER_FORMAT);
	}

}
