// Stand-in for Google Analytics' GoogleAnalyticsV3: the events, screens, timings and exceptions the game reports go to
// the console log and nowhere else.
using UnityEngine;

public class GoogleAnalyticsV3
{
	public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public void StartSession()
	{
		Debug.Log("Analytics: session started");
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics: screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("Analytics: event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Debug.Log("Analytics: timing " + timingCategory + " / " + timingName + " / " + timingLabel + " = " + timingInterval);
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		Debug.Log("Analytics: exception" + (isFatal ? " (fatal) " : " ") + exceptionDescription);
	}
}
