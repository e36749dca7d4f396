// Stand-in for UTNotifications' Manager and ReceivedNotification: the device's local notifications. It keeps the
// notifications scheduled (by id, with the time each is due; scheduling an id again replaces it) until they are
// cancelled. A host or a test plays the player tapping a scheduled notification (Tap), which raises OnNotificationClicked.
using System;
using System.Collections.Generic;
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

		public event Action<ReceivedNotification> OnNotificationClicked;

		// The notifications waiting to be shown, by id, with the time each is due; read by a host or a test.
		public IReadOnlyDictionary<int, DateTime> ScheduledNotifications { get { return scheduled; } }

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
		}

		public void CancelAllNotifications()
		{
			scheduled.Clear();
		}

		// The player taps the scheduled notification with this id: it leaves the device and the app is told.
		public void Tap(int id)
		{
			if (!scheduled.Remove(id))
				return;
			if (OnNotificationClicked != null)
				OnNotificationClicked(new ReceivedNotification(id));
		}
	}
}
