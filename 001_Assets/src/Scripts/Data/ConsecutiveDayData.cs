/*
 * Tracks a daily login streak and reward day in PlayerPrefs, keyed by day of year.
 * ProcessDailyReward runs at login and decides whether the last reward day was yesterday.
 * CalculateDailyRewards then advances the days-logged count (moduloKey), which is capped at
 * maxAllowedConsecutiveDays. GrantAward pays a currency reward and then advances the reward
 * counter (counterKey), resetting both in some cases.
 */
using System;
using UnityEngine;

internal class ConsecutiveDayData 
{
    private static string timestampKey = "day_timestamp";
    private static string counterKey = "day_counter";
    private static string moduloKey = "day_modulo";
    private static string multiKey = "day_multi";
    private static string lastLoginDay = "lastLoginDay";
    private static int maxAllowedConsecutiveDays = 5;

	public static int currentRewardDay
	{
		get
		{
			return PlayerPrefs.GetInt(counterKey, 0);
		}
	}

    /// <summary>
    /// Types other than "gravite" or "gold" grant nothing but still advance the counter; without
    /// PlayerData nothing changes.
    /// </summary>
    public static void GrantAward(string type, int amount)
    {
        if (!SingletonMonobehavior<PlayerData>.Exists)
            return;

        switch (type)
        {
            case "gravite":
                Currency.TrackGemsEarned((uint)amount);
                SingletonMonobehavior<PlayerData>.Instance.AddPendingGems((uint)amount, "Daily Quest " + amount + " Reward");
                SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGravite { newGravite = amount });
                break;
            case "gold":
                Currency.TrackGoldEarned((uint)amount);
                SingletonMonobehavior<PlayerData>.Instance.Gold.Increment((uint)amount, "Daily Quest " + amount + " Reward");
                SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new WorldMapParcelGold { newGold = amount });
                break;
        }

        // A missing counter defaults to 1, so the step gives 2. && binds before ||, so a reset
        // happens past 5, or when the step passes the days logged while multiKey marks the streak
        // broken; e.g. counter 2, days 3, multi 1 gives num 3 and stores 3.
        var num = PlayerPrefs.GetInt(counterKey, 1) + 1;

        if (num > maxAllowedConsecutiveDays || num > PlayerPrefs.GetInt(moduloKey, 0) && PlayerPrefs.GetInt(multiKey, 0) == 0)
        {
            ResetRewardValues();
        } 
        else 
        {
            PlayerPrefs.SetInt(counterKey, num);
        }
    }

    public static int daysLoggedIn
    {
        get
        {
            return PlayerPrefs.GetInt(moduloKey, 0);
        }
    }

    private static void CalculateDailyRewards(int num, bool isUnbroken)
    {
        var val1 = PlayerPrefs.GetInt(counterKey, 0);
        var val2 = PlayerPrefs.GetInt(moduloKey, 0);
        var rewardDay = PlayerPrefs.GetInt(timestampKey, 0);
		
        // A broken streak with the counter ahead of the days logged starts over from zero.
        // Otherwise, a gap of more than one day since the stored timestamp only clears multiKey
        // and keeps the timestamp.
        if (val1 > val2 && !isUnbroken) 
        {
            ResetRewardValues();
            val1 = 0;
            val2 = 0;
        } 
        else if (val1 != 0 && val2 != 0 && num - rewardDay > 1) 
        {
            PlayerPrefs.SetInt(multiKey, 0);
            return;
        }

		PlayerPrefs.SetInt(timestampKey, num);

		// On a first run with both values at 0, the counter becomes 1, the day counts as unbroken,
		// multiKey is 1 and days becomes 1.
		if (val1 < 1) 
        {
            val1 = 1;
            isUnbroken = true;
            PlayerPrefs.SetInt(counterKey, val1);
        }

        PlayerPrefs.SetInt(multiKey, Convert.ToInt32(isUnbroken));

        if (!isUnbroken)
            return;

        val2++;

        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("achievement", "unlock", val2 + "_cons_day", val1);
        }

        // Past the cap the day is still logged to analytics, but the stored count stays at 5.
        if (val2 > maxAllowedConsecutiveDays) 
            return;

        PlayerPrefs.SetInt(moduloKey, val2);
    }

    private static void ResetRewardValues()
    {
        var key = moduloKey;
        var val = 0;
        PlayerPrefs.SetInt(counterKey, 0);
        PlayerPrefs.SetInt(key, val);
        PlayerPrefs.SetInt(timestampKey, DateTime.Now.DayOfYear);
    }

    public static bool ProcessDailyReward()
    {
        DateTime now = DateTime.Now;
        int yearDay1 = now.DayOfYear;
        int rewardDay = PlayerPrefs.GetInt(timestampKey, -1);

        int loginDay = PlayerPrefs.GetInt(lastLoginDay, 0);

        PlayerPrefs.SetInt(lastLoginDay, yearDay1);
        // A second call on the same day returns true and does nothing else.
        if (yearDay1 == loginDay)
            return true;

        bool flag = yearDay1 - rewardDay == 1;
        // Day 1 after a stored day 365 or 366 counts as consecutive across New Year; e.g. stored
        // 41 and today 42 also gives true.
        if (yearDay1 == 1)
        {
            switch (rewardDay)
            {
                case 365:
                case 366:
                    flag = true;
                    break;
            }
        }
  
	    CalculateDailyRewards(yearDay1, flag);

        return false;
    }

    public static void ShowDailyBonus()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState(Const.S_DailyBonus);
    }

    internal static void StartFinaleCutscene()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Cutscene_finale_1");
    }
}
