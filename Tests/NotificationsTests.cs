using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Leaving the game schedules the local notifications in the session window that AnalyticsDataController
// computes from the player's sessions, and returning cancels them; an achievement is reported once.
public class NotificationsTests
{
	static void LoadGlobal()
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
	}

	[Fact]
	public void LeavingSchedulesInTheSessionWindowAndReturningCancels()
	{
		LoadGlobal();
		AnalyticsDataController analytics = NotificationDirector.Instance.notificationDataController;
		// Two weeks of sessions at one hour, far from now: the windows move around that hour, away from this one.
		int hour = DateTime.Now.Hour < 12 ? 16 : 4;
		// Days 1 to 14 exist in every month. The session hour is in the other half of the day from
		// now, so the window stays off the current hour.
		for (int day = 1; day <= 14; day++)
			analytics.RegisterSession(new DateTime(DateTime.Now.Year, DateTime.Now.Month, day, hour, 0, 0), TimeSpan.FromMinutes(20));

		EngineHost.ApplicationPause(true);
		var scheduled = UTNotifications.Manager.Instance.ScheduledNotifications;
		// Ids 2, 3 and 4 are scheduled. The keys are ordered so the check does not depend on
		// dictionary order.
		Assert.Equal(new[] { 2, 3, 4 }, scheduled.Keys.OrderBy(id => id));
		foreach (DateTime time in scheduled.Values)
		{
			// Single makes each time's weekday fall in exactly one window.
			NotificationWindow window = analytics.notificationWindow.Single(w => analytics.IsInWindowRange((int)time.DayOfWeek, w));
			Assert.NotInRange(DateTime.Now.Hour, window.startWindowTime, window.endWindowTime);
			Assert.InRange(time.Hour, window.startWindowTime, window.endWindowTime);
		}

		EngineHost.ApplicationPause(false);
		// scheduled is the manager's live dictionary, emptied by the cancel on return.
		Assert.Empty(scheduled);
	}

	// Sessions late in the evening give a window that runs past midnight (20 to 1): a time outside it moves to the
	// window's start, a time inside stays.
	[Fact]
	public void AnEveningWindowRunsPastMidnight()
	{
		LoadGlobal();
		AnalyticsDataController analytics = NotificationDirector.Instance.notificationDataController;
		for (int day = 1; day <= 14; day++)
			analytics.RegisterSession(new DateTime(DateTime.Now.Year, DateTime.Now.Month, day, 22, 0, 0), TimeSpan.FromMinutes(20));
		// Sessions at 22:00 give the window 20 to 1 on every weekday.
		Assert.All(analytics.notificationWindow, w => Assert.Equal((20, 1), (w.startWindowTime, w.endWindowTime)));

		DateTime day3 = DateTime.Now.Date.AddDays(3);
		// 10:00 is outside the window and moves to 20:00 the same day. 22:00 is inside and stays.
		Assert.Equal(day3.AddHours(20), analytics.GetNearestAvailableTime(day3.AddHours(10)));
		Assert.Equal(day3.AddHours(22), analytics.GetNearestAvailableTime(day3.AddHours(22)));
	}

	[Fact]
	public void AnAchievementIsReportedOnce()
	{
		LoadGlobal();
		AchievementManager achievements = AchievementManager.Instance;
		// The list is cleared so reports from earlier tests do not count.
		Social.Reported.Clear();
		achievements.UnlockAchievement(achievements.MMA_Tourist);
		// While signed out, the unlock reports nothing.
		Assert.Empty(Social.Reported);
		Social.SignedIn = true;
		try
		{
			// Two unlocks while signed in give only one report.
			achievements.UnlockAchievement(achievements.MMA_Tourist);
			achievements.UnlockAchievement(achievements.MMA_Tourist);
		}
		finally
		{
			// Sign-in is reset in finally so other tests start signed out.
			Social.SignedIn = false;
		}
		Assert.Equal(new[] { "MMA_Tourist" }, Social.Reported);
	}
}
