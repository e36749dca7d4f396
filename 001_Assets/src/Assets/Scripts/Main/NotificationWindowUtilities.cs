/*
 * Builds lists of local notification events. GetNextNotificationEvents adds two come-back
 * reminders, then a research-complete notice for the earliest unfinished timed upgrade, plus an
 * events reminder when that timing allows, and then calls MyCloudOffers.
 * GetNextNotificationEventsIgnoreTimeWindow instead gives one event per active limited-time offer.
 * Each kind of event has a fixed id: 1 for research, 2 for the events reminder, 3 and 4 for the
 * come-back reminders and 5 for offers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NotificationWindowUtilities
{
	/// <summary>
	/// Used as the title of every event except the offer-expiration ones.
	/// </summary>
	public static string notificationTitle = "Siege";

	public static List<LocalNotificationEvent> GetNextNotificationEvents()
	{
		List<LocalNotificationEvent> list = new List<LocalNotificationEvent>();
		ComeBackReminders(list);
		TimedUpgradeResearchComplete(list);
		MyCloudOffers(list);
		return list;
	}

	public static List<LocalNotificationEvent> GetNextNotificationEventsIgnoreTimeWindow()
	{
		List<LocalNotificationEvent> list = new List<LocalNotificationEvent>();
		// A new controller is created and started on each call, before its offers are read.
		LimitedTimeOffersController offers = new LimitedTimeOffersController();
		offers.Start();
		if (offers.ActiveOffersExist())
		{
			foreach (LimitedTimeOffer allActiveOffer in offers.GetAllActiveOffers())
			{
				// Fires one hour before the offer expires, for example at 17:00 for an expiry at
				// 18:00. Every offer event shares id 5.
				DateTime fireTime = allActiveOffer.expirationTime.Subtract(new TimeSpan(1, 0, 0));
				LocalNotificationEvent item = new LocalNotificationEvent(Localization.Get("NOTIF_LTI_EXPIRATION_TITLE"), Localization.Get("NOTIF_LTO_EXPIRATION_DESC"), fireTime, 5);
				list.Add(item);
			}
		}
		return list;
	}

	private static void EventsReminder(List<LocalNotificationEvent> nextEvents)
	{
		if (nextEvents == null)
		{
			return;
		}
		DateTime dateTime = DateTime.Now;
		dateTime = dateTime.AddDays(1.0);
		LocalNotificationEvent item = new LocalNotificationEvent(notificationTitle, Localization.Get("NOTIF_EVENTS_REMINDER_DESC"), dateTime, 2);
		nextEvents.Add(item);
	}

	private static void ComeBackReminders(List<LocalNotificationEvent> nextEvents)
	{
		if (nextEvents == null)
		{
			return;
		}
		// Both times count from the moment of the call: three days and ten days ahead.
		DateTime fireTime = DateTime.Now.AddDays(3.0);
		DateTime fireTime2 = DateTime.Now.AddDays(10.0);
		LocalNotificationEvent item = new LocalNotificationEvent(notificationTitle, Localization.Get("NOTIF_COME_BACK_DESC"), fireTime, 3);
		LocalNotificationEvent item2 = new LocalNotificationEvent(notificationTitle, Localization.Get("NOTIF_GAME_CODE_DESC"), fireTime2, 4);
		nextEvents.Add(item);
		nextEvents.Add(item2);
	}

	private static void TimedUpgradeResearchComplete(List<LocalNotificationEvent> nextEvents)
	{
		if (nextEvents == null)
		{
			return;
		}
		List<TimedUpgradeItem> items = TimedUpgradePool.GetItems();
		// With no timed upgrades, only the events reminder is added.
		if (items == null || items.Count == 0)
		{
			EventsReminder(nextEvents);
			return;
		}
		// Keeps the smallest EndTime among unfinished items, and on a tie the first one. If every
		// item is complete, the index stays -1 and nothing at all is added.
		long earliestEndTime = int.MaxValue;
		int earliestIndex = -1;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].EndTime < earliestEndTime && !items[i].IsComplete())
			{
				earliestEndTime = items[i].EndTime;
				earliestIndex = i;
			}
		}
		if (earliestIndex < 0)
		{
			return;
		}
		DateTime dateTime = ConvertFromEpochToDateTime(items[earliestIndex].EndTime);
		TimeSpan timeSpan = dateTime - DateTime.Now;
		// For example, with a window of 8: 2 days 3 hours left gives Days 2 and a reminder; 0 days
		// 5 hours gives a reminder; 0 days 10 hours gives none; exactly 1 day fails both tests and
		// gives none. The research event is added in every case.
		if (timeSpan.Days > 1 || (timeSpan.Days < 1 && timeSpan.Hours < SingletonMonobehavior<NotificationDirector>.Instance.notificationDataController.tempPlayNotificationHourWindow))
		{
			EventsReminder(nextEvents);
		}
		LocalNotificationEvent item = new LocalNotificationEvent(notificationTitle, Localization.Get("NOTIF_RESEARCH_COMPLETE_DESC"), dateTime, 1);
		nextEvents.Add(item);
	}

	public static DateTime ConvertFromEpochToDateTime(long epochTime)
	{
		// Reads epochTime as seconds after the Unix epoch in UTC and returns it as local time;
		// 86400, for example, is one day after the epoch.
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		DateTime result = dateTime.AddSeconds((double)epochTime);
		return result.ToLocalTime();
	}

	private static void MyCloudOffers(List<LocalNotificationEvent> nextEvents)
	{
		if (nextEvents == null || nextEvents.Count == 0)
		{
			return;
		}
	}
}
