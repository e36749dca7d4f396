/*
 * Two plain data holders: a named window made of start and end day values plus start and end time
 * values, and a span that pairs a start time with a duration.
 */
using System;

internal class NotificationWindow
{
	public int startDay;

	public int endDay;

	public int startWindowTime;

	public int endWindowTime;

	public string windowName;

	public NotificationWindow(string identifier, int begin, int end, int startTime, int endTime)
	{
		windowName = identifier;
		startDay = begin;
		endDay = end;
		startWindowTime = startTime;
		endWindowTime = endTime;
	}

	public NotificationWindow()
	{
	}
}

internal class NotificationTimeSpan
{
	public DateTime startTime;

	public TimeSpan duration;

	public NotificationTimeSpan(DateTime time, TimeSpan span)
	{
		startTime = time;
		duration = span;
	}
}
