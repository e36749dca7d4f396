/*
 * Shows a row of daily login reward cards, marks each as claimed, ready or locked from the
 * consecutive-day data, and highlights the one card the player may claim now. Clicking that card
 * picks a random entry from the "dailyBonus" catalog bundle, rolls an amount from its day-specific
 * range, shows the amount on the card and grants it. Day numbers are 1-based while card indices
 * are 0-based, so card i stands for day i+1.
 */
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections.Generic;

class DailyBonusScreen: UIScreen
{
	/// <summary>
	/// 1-based reward day currently offered; HighLightNext advances it.
	/// </summary>
	int day;
	/// <summary>
	/// Days logged in so far; later days stay locked and are never highlighted.
	/// </summary>
	int daysLoggedInAtTop;

	public UIGrid dayGrid;
	/// <summary>
	/// Grid children in order; index i is day i+1.
	/// </summary>
	List<Transform> rewardDayObjectsList;
	/// <summary>
	/// Card that shows the granted reward; null when no day is highlighted.
	/// </summary>
	RewardCard currentRewardTarget;

	public override void OnCreate(object contextData)
	{	base.OnCreate(contextData);

		this.day = ConsecutiveDayData.currentRewardDay;
		this.daysLoggedInAtTop = ConsecutiveDayData.daysLoggedIn;
		if (dayGrid != null)
		{
			this.rewardDayObjectsList = dayGrid.GetChildList();
		}
		// When the tutorial's first-time flag is set, it is cleared and the bonus is recorded as
		// shown.
		if (SingletonMonobehavior<WorldMapTutorialProcessor>.Exists && PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.showDailyBonusFirstTimeKey,0)!=0)
		{
			PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.showDailyBonusFirstTimeKey,0);
			PlayerPrefs.SetInt (SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.dailyBonusShown,1);	
		}

		if (GoogleAnalyticsV3.instance != null)
		{	GoogleAnalyticsV3.instance.LogScreen("DailyBonus");
		}

		// Populate any daily rewards we may have already
		PopulateCards();

		// Highlight the day available to collect
		HighlightDay(day);
	}

	string dailyBonusItem = "dailyBonus";
	void SelectBundleReward()
	{	CatalogItem item;
		// Without the catalog bundle nothing is granted or shown.
		bool foundItem = DataProvider.Instance.playfabCatalog.itemLookup.TryGetValue(dailyBonusItem, out item);
		if (! foundItem)
		{	return;
		}

		// Select a random one from the bundle
		if (item.Bundle != null && item.Bundle.BundledItems != null)
		{	int randomIndex = Random.Range(0, item.Bundle.BundledItems.Count);
			// Random.Range with ints excludes the upper bound, so each bundled entry is equally
			// likely.
			string bundledItemKey = item.Bundle.BundledItems[randomIndex];
			CatalogItem bundledItem;
			bool foundBundleItem = DataProvider.Instance.playfabCatalog.itemLookup.TryGetValue(bundledItemKey, out bundledItem);
			if (foundBundleItem)
			{	int value = GetRewardValue(bundledItem);

				// Grant the bonus
				if (bundledItem.Bundle != null && bundledItem.Bundle.BundledVirtualCurrencies != null)
				{	uint virtualCurrencyValue;
					string rewardCurrency = null;
					// Gravite is checked first, so it wins when a bundle holds both currencies.
					if (bundledItem.Bundle.BundledVirtualCurrencies.TryGetValue(Const.CURRENCY_GRAVITE, out virtualCurrencyValue))
					{	rewardCurrency = Const.CURRENCY_GRAVITE;
					}
					else if (bundledItem.Bundle.BundledVirtualCurrencies.TryGetValue(Const.CURRENCY_GOLD, out virtualCurrencyValue))
					{	rewardCurrency = Const.CURRENCY_GOLD;
					}
					else
					{	Debug.Log("SelectBundleReward never found valid reward currency");
					}
					
					// Set the card for display
					if (currentRewardTarget != null)
					{	currentRewardTarget.currencyType = rewardCurrency;
						currentRewardTarget.numberGiven = value;
					}
					
					ConsecutiveDayData.GrantAward(rewardCurrency, value);
				}
			}
		}
	}
	
	int GetRewardValue(CatalogItem bundledItem)
	{
		if (bundledItem == null)
		{	return -1;
		}

		// Check for day-specific value
		string key = "rewardValue" + day;
		// Ranges come from the attribute "rewardValue" plus the day, e.g. "rewardValue3" on day 3.
		if (bundledItem.Attributes != null)
		{	string value;
			if (bundledItem.Attributes.TryGetValue(key, out value))
			{	int[] reward = GetRewardMinMidMax(value);
				// Integer Random.Range excludes the max, so "100,200" yields 100 to 199; gold
				// amounts are then rounded to the nearest ten.
				if (reward != null)
				{	int rewardValue = Random.Range(reward[0], reward[1]);

					if (bundledItem.Bundle.BundledVirtualCurrencies != null && bundledItem.Bundle.BundledVirtualCurrencies.ContainsKey(Const.CURRENCY_GOLD))
					{	rewardValue = UtilsMath.RoundToNearestTen(rewardValue);
					}
					
					return rewardValue;
				}
			}
		}
		
		// -1 marks a missing item, attribute or range.
		return -1;
	}

	int[] GetRewardMinMidMax(string rewardMinMaxString)
	{
		if (rewardMinMaxString == null || rewardMinMaxString.Length < 1)
		{	return null;
		}

		int[] reward = new int[2];
		int comma = rewardMinMaxString.IndexOf(',');
		// A missing comma, or one in first place, yields null; text after the first comma must
		// parse as one integer or int.Parse throws.
		if (comma < 1)
		{	return null;
		}
		// For example, "50,150" becomes {50, 150}.
		reward[0] = int.Parse(rewardMinMaxString.Substring(0, comma));
		reward[1] = int.Parse(rewardMinMaxString.Substring(comma + 1));

		return reward;
	}

	void PopulateCards()
	{
		if (rewardDayObjectsList == null)
		{	return;
		}

		// Set each card's claim state
		for (int i = 0; i < rewardDayObjectsList.Count; i++)
		{	RewardCard card = rewardDayObjectsList[i].gameObject.GetComponent<RewardCard>();
			if (card == null)
			{	continue;
			}
			
			// Example: day 3 with 4 days logged in and 7 cards gives cards 0-1 claimed, 2-3 ready,
			// and 4-6 locked showing days 5 to 7.
			int cardDay = i;
			if (cardDay < day - 1)
			{	card.ShowClaimed();
			}
			else
			{
				if (i > daysLoggedInAtTop - 1)
				{
					card.SetLocked(i + 1);
					continue;
				}
				card.SetReadyToClaim();
			}
		}
	}

	public void HighLightNext()
	{	// Move on to the next day, and highlight it if the player has logged in for it
		day++;
		// Past the last card there is nothing to highlight.
		if (day > rewardDayObjectsList.Count)
		{	return;
		}

		if (day <= daysLoggedInAtTop)
		{	HighlightDay(day);
		}
	}

	void HighlightDay(int day)
	{	// Find the card representing the given day, and highlight only it
		if (rewardDayObjectsList == null || rewardDayObjectsList.Count == 0)
		{	return;
		}

		bool foundTarget = false;
		for (int i = 0; i < rewardDayObjectsList.Count; i++)
		{	RewardCard card = rewardDayObjectsList[i].gameObject.GetComponent<RewardCard>();
			if (card == null || card.button == null)
			{	continue;
			}

			bool highlight = false;
			// Only the offered day's card is highlighted, and only if the player has logged in
			// that many days; its click then grants the reward.
			if (i == day - 1 && day <= daysLoggedInAtTop)
			{	highlight = true;
				currentRewardTarget = card;
				foundTarget = true;
				EventDelegate.Add(card.button.onClick, new EventDelegate.Callback(SelectBundleReward));
			}

			// Buttons of all other cards are disabled, so only the highlighted card can be
			// clicked.
			card.button.enabled = highlight;
			card.HighLightCard(highlight);
		}

		if (! foundTarget)
		{	currentRewardTarget = null;
		}
	}
}
