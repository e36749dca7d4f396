/*
 * Holds the data for one local notification: title, text, fire time, a numeric id, and an optional
 * screen key and extra data.
 */
using System;
using Triggers;

internal class LocalNotificationEvent
{
	public string title;

	public string text;

	public long uid;

	public DateTime launchTime;

	public string bundleKey;

	public string bundleData;

	public LocalNotificationEvent()
	{
	}

	/// <summary>
	/// Passing null for screenToLaunch or extraData leaves bundleKey or bundleData null.
	/// </summary>
	public LocalNotificationEvent(string titleName, string notifcationText, DateTime eventLaunchTime, int id, string screenToLaunch = null, string extraData = null)
	{
		title = titleName;
		text = notifcationText;
		launchTime = eventLaunchTime;
		uid = id;
		if (screenToLaunch != null)
		{
			bundleKey = screenToLaunch;
		}
		if (extraData != null)
		{
			bundleData = extraData;
		}
	}

	public void Process()
	{
	}
}
