using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[SaveLocation(SaveLocations.ANALYTICS)]
class AnalyticsDataController : PlayerDataControllerBase {

	[SaveListField]
	public List<NotificationTimeSpan> sessions;

	[SaveListField]
	public List<NotificationWindow> notificationWindow;

	/// <summary>
	/// At time of first load, the time that the notifications will be allowed to be sent to user.
	/// </summary>
	[SaveField]
	public double tempPlayNotificationHourWindow = 3;
	[SaveField]
	public int latestTimeCanSendNotification = 23;

	/// <summary>
	/// The minimum session count.
	/// </summary>
	[SaveField]
	public int minimumSessionCount = 3;

	/// <summary>
	/// The month cut off that deletes all sessions older than x month.
	/// </summary>
	[SaveField]
	public int removeSessionMonth = 3;


	/// <summary>
	/// Loading falls back to a fresh state: empty sessions and the default windows, saved straight
	/// away.
	/// </summary>
	public AnalyticsDataController() : base() {
		if (!Load()) {
			CreateNewAndSave();
		}
	}

	/// <summary>
	/// Resets all the analytics to a default empty state.
	/// </summary>
	private void CreateNewAndSave() {
		this.sessions = new List<NotificationTimeSpan>();
		notificationWindow = new List<NotificationWindow>();
		SetDefaultNotificationWindow();
		Save();
	}

	/// <summary>
	/// Evaluates the notification window.
	/// </summary>
	public void EvaluateNotificationWindow() {
		// if not enough sessions don't worry.
		if (sessions.Count < minimumSessionCount) return;

		// for every notification window recalculate the time to send notifications
		foreach (NotificationWindow window in notificationWindow) {
			// Duration-weighted mean start hour of the sessions on this window's days.
			double average = CalculatePlayTimeAverage(window);
			int hoursPlayed = CalculateSpread(window);
			// -1 means too few sessions fall on this window's days, so the window keeps its hours.
			if (hoursPlayed < 0) continue;

			// the latest the user should play is hours played spread
			double lastTime = average - hoursPlayed*0.25;
			double firstTime = average + hoursPlayed*0.75;

			// Wrap across midnight so both hours fall back into 0..23 before the clamp.
			if (lastTime < 0) lastTime = 24 + lastTime;
			if (firstTime > 23) firstTime -= 24;

			window.endWindowTime = Mathf.Clamp((int)firstTime, 0, 23);
			// lastTime becomes the window start and firstTime the window end.
			window.startWindowTime = Mathf.Clamp((int)lastTime, 0, 23);
		}
		Save();
	}

	/// <summary>
	/// Calculates the spread of time that user plays game in.
	/// </summary>
	/// <returns>The spread.</returns>
	/// <param name="window">Window.</param>
	int CalculateSpread(NotificationWindow window) {
		// minHour starts above any real hour so the first matching session lowers it.
		int maxHour = 0;
		int minHour = 24;
		int sessions = 0;

		foreach (NotificationTimeSpan session in this.sessions) {
			if (!IsInWindowRange((int)session.startTime.DayOfWeek, window)) continue;
			sessions ++;
			int hour = session.startTime.Hour;
			if (hour > maxHour) maxHour = hour;
			if (hour < minHour) minHour = hour;

		}

		if (sessions < minimumSessionCount) return -1;
		// Example: sessions at 19h and 22h give 3, raised to 5; a 10-hour spread is cut to 8.
		return Mathf.Clamp(maxHour - minHour, 5, 8);
	}

	/// <summary>
	/// Calculates the play time average.
	/// </summary>
	/// <returns>The play time average.</returns>
	/// <param name="window">Window.</param>
	double CalculatePlayTimeAverage(NotificationWindow window) {
		double totalMins = 0;
		List<double> sessionTimes = new List<double>();
		foreach (NotificationTimeSpan session in this.sessions) {
			// get value only if between profered dates.
			if (IsInWindowRange((int)session.startTime.DayOfWeek, window)) {
				// Hour times minutes, so dividing by total minutes weights each start hour by
				// session length.
				sessionTimes.Add(session.startTime.TimeOfDay.TotalHours * session.duration.TotalMinutes);
				totalMins += session.duration.TotalMinutes;
			}
		}
		// Example: 30 min at 18h and 90 min at 22h give (540 + 1980) / 120 = 21. With no matching
		// sessions the list is empty and 0 is returned.
		double average = 0;
		for (int i = 0; i < sessionTimes.Count; i++) {
			average += sessionTimes[i] / totalMins;
		}
		return average;
	}

	/// <summary>
	/// Sets the notification windows to default.
	/// </summary>
	public void SetDefaultNotificationWindow () {
		// Clear and re-add, so the list always holds exactly these two windows afterwards.
		if (notificationWindow == null) notificationWindow = new List<NotificationWindow>();
		notificationWindow.Clear();
		//weekday routine
		NotificationWindow weekday = new NotificationWindow("0-0-1-0-1-5-12-8-18", 1, 5, 12, 17);
		//weekend routine
		NotificationWindow weekend = new NotificationWindow("0-0-1-0-6-0-13-8-18", 6, 0, 13, 18);
		notificationWindow.Add(weekday);
		notificationWindow.Add(weekend);
		Save();
	}


// Window calculations
#region window calculations
	/// <summary>
	/// Returns a boolean indicating whether a time is in EARLIEST allowed window within its datetime.
	/// </summary>
	/// <returns><c>true</c>, if in window range was completed, <c>false</c> otherwise.</returns>
	/// <param name="time">Time.</param>
	private bool IsInWindowRange(DateTime time) {
		DateTime now = DateTime.Now;
		TimeSpan timeUntilLatencyUp = (time - now);
		// True only if the time is under tempPlayNotificationHourWindow hours away, its
		// day-of-month is not later than today's, and its hour is before
		// latestTimeCanSendNotification.
		if (timeUntilLatencyUp.TotalHours < tempPlayNotificationHourWindow && (time.Day - now.Day) < 1 && time.Hour < latestTimeCanSendNotification) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Finds the closest available time within a notification window and returns it.
	/// </summary>
	/// <returns>The nearest available time.</returns>
	/// <param name="requestedTime">Requested time.</param>
	public DateTime GetNearestAvailableTime(DateTime requestedTime) {
		// A time already allowed is returned unchanged.
		if (IsInWindowRange(requestedTime)) return requestedTime;

		DateTime nearestTime = requestedTime;
		for (int i = 0; i < notificationWindow.Count; i++) {
			NotificationWindow window = notificationWindow[i];
			// Any window hour outside 0..23 resets all windows to the defaults.
			if (window.startWindowTime > 23 || window.startWindowTime < 0|| window.endWindowTime > 23|| window.endWindowTime < 0) {
				SetDefaultNotificationWindow();
				i = 0;
				continue;
			}
			if (!IsInWindowRange(((int)requestedTime.DayOfWeek), window)) continue;

			// Only for windows that don't wrap midnight: a time past the end hour moves to the
			// start hour of the next day and is checked again.
			if (window.startWindowTime <= window.endWindowTime && (requestedTime.Hour > window.endWindowTime || (requestedTime.Hour == window.endWindowTime && requestedTime.Minute > 0))) {
				// time is out of window maximum. move time to next day
				nearestTime = nearestTime.AddDays(1);
				DateTime nd = new DateTime(nearestTime.Year, nearestTime.Month, nearestTime.Day, window.startWindowTime, 0, 0);
				nearestTime = nd;
				nearestTime = GetNearestAvailableTime(nearestTime);

			} else if (requestedTime.Hour < window.startWindowTime) {
				// Before the start hour: move to the start hour of the same day.
				nearestTime = new DateTime(requestedTime.Year, requestedTime.Month, requestedTime.Day, window.startWindowTime, 0, 0);
			}
		}
		return nearestTime;
	}

// notification window manipulation
	/// <summary>
	/// Determines whether a day is within range of a window.
	/// </summary>
	/// <returns><c>true</c> if is in window range the specified dayOfWeek window; otherwise, <c>false</c>.</returns>
	/// <param name="dayOfWeek">Day of week.</param>
	/// <param name="window">Window.</param>
	public bool IsInWindowRange(int dayOfWeek, NotificationWindow window) {
		int start = window.startDay;
		int end = window.endDay;
		// When startDay > endDay the range wraps the week. Example: start 6, end 0 matches
		// Saturday (6) and Sunday (0) but not Wednesday (3).
		return (start <= end) ? (dayOfWeek >= window.startDay && dayOfWeek <= window.endDay) : (window.startDay > dayOfWeek ? dayOfWeek <= window.endDay : true);
	}
#endregion window calculations
#region comparitive session data

	/// <summary>
	/// Removes old local playtime sessions from analytics database.
	/// </summary>
	void RemoveOldSessions() {
		DateTime time = DateTime.Now;
		int timeMonth = time.Month;
		// Months are compared without the year. Example: removeSessionMonth 3 gives filter -9; a
		// session in month 2 seen in month 12 differs by -10 and is removed.
		int filter = (-12 + removeSessionMonth);

		// Walk backwards so removing an entry doesn't skip the next one.
		for (int i = sessions.Count - 1; i >= 0; i--) {
			
			int month = sessions[i].startTime.Month;
			month -= timeMonth;

			if ((month < 0 && month < filter) || month > removeSessionMonth) {
				sessions.Remove(sessions[i]);
			}
		}
	}
	
	/// <summary>
	/// Calculates the total playtime (based on MINUTES)
	/// </summary>
	/// <returns>The total minutes played.</returns>
	public int GetTotalMinutesPlayed() {
		int res = 0;
		foreach (NotificationTimeSpan session in sessions) {
			res += (int)session.duration.TotalMinutes;
		}
		// Adds the minutes of the current run, which are not yet a stored session.
		if (NotificationDirector.Exists) {
			res += NotificationDirector.Instance.GetMinutesInAppSinceLaunch();
		}
		return res;
	}

	/// <summary>
	/// Registers a session to be logged for communicative data later.
	/// </summary>
	/// <param name="startTime">Start time.</param>
	/// <param name="duration">Duration.</param>
	public void RegisterSession (DateTime startTime, TimeSpan duration) {
		NotificationTimeSpan session = new NotificationTimeSpan(startTime, duration);
		sessions.Add(session);
		// Order matters: prune old sessions before re-evaluating, so stale play times don't shift
		// the windows.
		RemoveOldSessions();
		EvaluateNotificationWindow();
		Save();
	}
#endregion comparitive session data


}
