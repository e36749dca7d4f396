/*
 * Holds an offer's name, start time and length in hours, and works out its end time from these
 * each time it is read.
 */
using System;

public class LimitedTimeOffer
{
	public DateTime startTime;
	public int durationInHours;
	public string nameOfOffer;

	/// <summary>
	/// Day of month at expiry: a start on the 30th at 20:00 with 10 hours ends on the 1st, at hour
	/// 6.
	/// </summary>
	public int OfferEndDay
	{
		get
		{
			return startTime.AddHours(durationInHours).Day;
		}
	}

	public int OfferEndHour
	{
		get
		{
			return startTime.AddHours(durationInHours).Hour;
		}
	}

	public DateTime expirationTime
	{
		get
		{
			return startTime.AddHours(durationInHours);
		}
	}

	public LimitedTimeOffer(string name, DateTime start, int duration)
	{
		nameOfOffer = name;
		startTime = start;
		durationInHours = duration;
	}
}
