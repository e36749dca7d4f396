using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps track of game logic related to engagement. 
/// Takes care of scheduling notifications to reengage the player.
/// </summary>
class NotificationDirector : SingletonMonobehavior<NotificationDirector> {

	
	internal AnalyticsDataController notificationDataController;
	internal AnalyticsDataController genericDatamodel { get { return notificationDataController; } }

	DateTime sessionLaunchTime;/// Records DateTime of application launch.
	int launchNotificationId;/// Value containing id of the notification used to open the application

#region Monobehavior
	/// <summary>
	/// The click handler is hooked before Initialize. Anything left scheduled is cancelled so
	/// nothing fires during play, and the session clock starts here.
	/// </summary>
	public new void Awake() {
		base.Awake();

		UTNotifications.Manager.Instance.OnNotificationClicked +=OnNotificationClicked;
		UTNotifications.Manager.Instance.Initialize(false, 0, false);
		UTNotifications.Manager.Instance.CancelAllNotifications();
		// This is local wall-clock time, so a device clock change during a session skews the
		// session length.
		sessionLaunchTime = System.DateTime.Now;
		notificationDataController = new AnalyticsDataController();
	}
#endregion

#region notification interface

	/// <summary>
	/// Function caled when a notification is clicked.
	/// </summary>
	public void OnNotificationClicked(UTNotifications.ReceivedNotification notification) {
		if (GoogleAnalyticsV3.instance != null)
			GoogleAnalyticsV3.instance.LogEvent(StringUtils.Get(45882), StringUtils.Get(45873), StringUtils.Get(45890) + notification.id, 0);
		// Only positive ids are kept. ProcessNotification treats an id of 0 or less as nothing
		// pending.
		if (notification.id > 0) launchNotificationId = notification.id;
	}

	/// <summary>
	/// Calculates the total minutes player has spent playing in current session.
	/// </summary>
	/// <returns>The total minutes spent touching the game.</returns>
	public int GetMinutesInAppSinceLaunch() {
		// The cast truncates, so 89 seconds gives 1 minute.
		return (int)(System.DateTime.Now - sessionLaunchTime).TotalMinutes;
	}

	/// <summary>
	/// Processes the notification.
	/// </summary>
	public void ProcessNotification() {
		// Early returns leave launchNotificationId set, so a later call can still handle it. Once
		// handled the id becomes -1. Ids other than 1 and 2 are cleared without changing state.
		if (!ClientTimeout.Exists)
			return;

		int id = launchNotificationId;
		if (id <= 0 || !SingletonMonobehavior<StateMachineManager>.Exists || ClientTimeout.Instance.WillRestart())
			return;

		if (launchNotificationId == 1) {
			StateMachineManager.Instance.EnterState(StringUtils.Get(45904));
		} else if (launchNotificationId == 2) {
			StateMachineManager.Instance.EnterState(StringUtils.Get(45741));
		}

		launchNotificationId = -1;
	}
#endregion

#region application status hooks
	
	/// <summary>
	/// On pause, notifications are scheduled and the session is recorded. On resume, they are
	/// cancelled and the clock restarts, so paused time is not counted.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			CancelFutureNotifications();
			notificationDataController.RegisterSession(sessionLaunchTime, System.DateTime.Now - sessionLaunchTime);
		} else {
			UTNotifications.Manager.Instance.CancelAllNotifications();
			sessionLaunchTime = System.DateTime.Now;
		}
	}

	public void OnApplicationQuit() {
		CancelFutureNotifications();
		notificationDataController.RegisterSession(sessionLaunchTime, System.DateTime.Now - sessionLaunchTime);
	}
#endregion

#region internal
	
	/// <summary>
	/// Schedules all notifications that ignore the notification time window.
	/// </summary>
	void ScheduleAllStaticNotifications() {
		List<LocalNotificationEvent> staticNotifications = NotificationWindowUtilities.GetNextNotificationEventsIgnoreTimeWindow();
		foreach(LocalNotificationEvent notificationItem in staticNotifications) {
			// The uid is narrowed to int to serve as the notification id.
			UTNotifications.Manager.Instance.ScheduleNotification(notificationItem.launchTime, notificationItem.title, notificationItem.text, (int)notificationItem.uid, null, StringUtils.Get(45924));
		}
	}
	
	/// <summary>
	/// Schedules all pending dynamic notifications at the nearest allowed time.
	/// </summary>
	void CancelFutureNotifications() {
		List<LocalNotificationEvent> futureNotifications = NotificationWindowUtilities.GetNextNotificationEvents();
		if (futureNotifications != null)
		foreach(LocalNotificationEvent notificationItem in futureNotifications) {
			// This overwrites launchTime on the event object itself.
			notificationItem.launchTime = notificationDataController.GetNearestAvailableTime(notificationItem.launchTime);
			UTNotifications.Manager.Instance.ScheduleNotification(notificationItem.launchTime, notificationItem.title, notificationItem.text, (int)notificationItem.uid, null, StringUtils.Get(45924));
		}

		ScheduleAllStaticNotifications();
	}

}
#endregion
