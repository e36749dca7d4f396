using System;

public class ClientTimeout : SingletonMonobehavior<ClientTimeout> {

	private const long RestartTime = 28800; //8 hours

	private long _resumeTime;

	private void Awake()
	{
		base.Awake();

		UpdateTime();
	}

	
	/// <summary>
	/// Update the current time
	/// </summary>
	private void UpdateTime()
	{
		_resumeTime = GetTime();
	}

	/// <summary>
	/// Get the current time (in seconds)
	/// </summary>
	private long GetTime()
	{
		var n = DateTime.UtcNow;
		var epocStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		var ts = (long)(n - epocStart).TotalSeconds;

		return ts;
	}

	/// <summary>
	/// Determine whether or not the client will restart on resume
	/// </summary>
	public bool WillRestart()
	{
		return (_resumeTime + RestartTime) < GetTime();
	}

    /// <summary>
    /// Pause callback
    /// </summary>
    public void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			if (WillRestart())
			{
				//Restart the client
				NetworkManager.RestartClient();
			}
		}

		UpdateTime();
	}
}
