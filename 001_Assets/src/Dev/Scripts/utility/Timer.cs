/// <summary>
/// Counts down a timer: SetTimerIfBigger only raises the time and restarts the total, and
/// Percentage returns current divided by total.
/// </summary>
public class Timer
{
	public float currTime;

	public float totalTime;

	public bool canAdjust = true;

	public Timer()
	{
	}

	public void SetTimerIfBigger(float newTime)
	{
		if (this.canAdjust && newTime > this.currTime)
		{
			this.currTime = newTime;
			this.totalTime = newTime;
		}
	}

	public float Percentage()
	{
		return this.currTime / this.totalTime;
	}
}
