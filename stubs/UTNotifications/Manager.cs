// Stand-in for UTNotifications' Manager and ReceivedNotification: the device's local notifications. It keeps the
// notifications scheduled (by id, with the time each is due; scheduling an id again replaces it) until they are
// cancelled, and logs both.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public readonly int id;

		internal ReceivedNotification(int id)
		{
			this.id = id;
		}
	}

	public sealed class Manager
	{
		static readonly Manager instance = new Manager();
		readonly Dictionary<int, DateTime> scheduled = new Dictionary<int, DateTime>();
		bool initialized;

		public static Manager Instance { get { return instance; } }

		// The notifications waiting to be shown, by id, with the time each is due; read by a test.
		public IReadOnlyDictionary<int, DateTime> ScheduledNotifications { get { return scheduled; } }

		// Nobody taps a notification here, so the handlers are never called.
		public event Action<ReceivedNotification> OnNotificationClicked { add { } remove { } }

		public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			initialized = true;
		}

		public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
		{
			if (!initialized)
			{
				Debug.LogError("UTNotifications: ScheduleNotification before Manager.Initialize");
				return;
			}
			scheduled[id] = triggerDateTime;
			Debug.Log("UTNotifications: " + id + " \"" + text + "\" at " + triggerDateTime.ToString("ddd yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
		}

		public void CancelAllNotifications()
		{
			if (scheduled.Count > 0)
				Debug.Log("UTNotifications: " + scheduled.Count + " cancelled");
			scheduled.Clear();
		}
	}
}
