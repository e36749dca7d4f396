/*
 * Formats durations as two-digit minutes:seconds, prefixing hours only when the hour part is
 * nonzero.
 */
using UnityEngine;

public static class TimeFormatter
{
	public static string FormattedTime (System.TimeSpan time)
	{	if (time.Hours > 0)
		{	return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}
		
		// With zero hours, 90 seconds gives "01:30".
		return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
	}

	public static string FormattedTime(double time)
	{	System.TimeSpan span = System.TimeSpan.FromSeconds(time);
		return FormattedTime(span);
	}
}
