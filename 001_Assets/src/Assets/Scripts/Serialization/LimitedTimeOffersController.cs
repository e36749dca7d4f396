/*
 * Keeps a cloud-saved set of timed offers keyed by name, plus a baseline time recorded when no
 * saved state loads. Start must run first: it loads saved state, or creates an empty dictionary
 * and saves it. CreateNewOffers grants the single first-time offer once a day has passed since
 * that baseline or play time passes sixty minutes. A PlayerPrefs flag then stops it from
 * repeating. Every add or remove saves at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PlayerDataController(PlayerDataScope.Cloud)]
internal class LimitedTimeOffersController : PlayerDataControllerBase
{
	[CloudSerializable]
	private Dictionary<string, LimitedTimeOffer> offersDict;
	[CloudSerializable]
	private DateTime currentTime;
	/// <summary>
	/// Also serves as the PlayerPrefs key whose value 1 marks the first-time offer as granted.
	/// </summary>
	private string firstTimeCheck = "firstTime";
	private int minutesToWait = 60;
	private int daysUntilPurchasing = 1;

	public void Start()
	{
		if (!Load())
		{
			InitializeTimedSystem();
		}
	}

	private void InitializeTimedSystem()
	{
		offersDict = new Dictionary<string, LimitedTimeOffer>();
		currentTime = DateTime.Now;
		Save();
	}

	public bool CreateNewOffers()
	{
		if (IsItTimeForNewOffers())
		{
			AddTimedOffer(firstTimeCheck);
			// Setting the flag makes later checks return false, so Add is not called again with
			// this existing key, which would throw.
			PlayerPrefs.SetInt(firstTimeCheck, 1);
			return true;
		}
		return false;
	}

	private bool IsItTimeForNewOffers()
	{
		// GetInt yields 0 for a missing key, so an unset flag counts as not yet granted.
		int @int = PlayerPrefs.GetInt(firstTimeCheck);
		if (@int == 0)
		{
			TimeSpan timeSpan = DateTime.Now - currentTime;
			// Days counts whole days only, so 23 hours gives 0 and falls through to the play-time
			// check.
			if (timeSpan.Days >= daysUntilPurchasing)
			{
				return true;
			}
			if (SingletonMonobehavior<NotificationDirector>.Exists)
			{
				NotificationDirector instance = SingletonMonobehavior<NotificationDirector>.Instance;
				if (instance.genericDatamodel.GetTotalMinutesPlayed() > minutesToWait)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		return false;
	}

	public void AddTimedOffer(string name, int durationInHours = 24)
	{
		DateTime start = DateTime.Now;
		LimitedTimeOffer value = new LimitedTimeOffer(name, start, durationInHours);
		if (offersDict != null)
		{
			offersDict.Add(name, value);
		}
		Save();
	}

	public void RemoveTimedOffer(string name)
	{
		if (offersDict != null)
		{
			offersDict.Remove(name);
		}
		Save();
	}

	public bool ActiveOffersExist()
	{
		if (offersDict == null)
		{
			return false;
		}
		DateTime now = DateTime.Now;
		foreach (LimitedTimeOffer value in offersDict.Values)
		{
			if (isActive(value, now))
			{
				return true;
			}
		}
		return false;
	}

	public LimitedTimeOffer[] GetAllActiveOffers()
	{
		if (offersDict == null)
		{
			return null;
		}
		List<LimitedTimeOffer> list = new List<LimitedTimeOffer>();
		DateTime now = DateTime.Now;
		foreach (LimitedTimeOffer value in offersDict.Values)
		{
			if (isActive(value, now))
			{
				list.Add(value);
			}
		}
		return list.ToArray();
	}

	public void RemoveAllExpiredOffers()
	{
		if (offersDict != null)
		{
			// Names are gathered first because removing entries while enumerating Values would
			// throw.
			List<string> list = new List<string>();
			DateTime now = DateTime.Now;
			foreach (LimitedTimeOffer value in offersDict.Values)
			{
				if (!isActive(value, now))
				{
					list.Add(value.nameOfOffer);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				offersDict.Remove(list[i]);
			}
			Save();
		}
	}

	private bool isActive(LimitedTimeOffer offer, DateTime curTime)
	{
		if (offer == null)
		{
			return false;
		}
		TimeSpan timeSpan = curTime - offer.expirationTime;
		// Only a positive gap past expirationTime counts as expired, so an offer is still active
		// at the exact expiration instant.
		if (timeSpan.TotalSeconds > 0.0)
		{
			return false;
		}
		return true;
	}
}
