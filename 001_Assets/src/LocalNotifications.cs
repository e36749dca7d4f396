// The local notifications scheduled on the device.
public static class LocalNotifications
{
	/// <summary>
	/// Cancels every notification UTNotifications has scheduled, whoever scheduled it.
	/// </summary>
	public static void RemoveAll()
	{
		UTNotifications.Manager.Instance.CancelAllNotifications();
	}
}
