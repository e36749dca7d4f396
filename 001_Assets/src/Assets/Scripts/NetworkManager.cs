/*
 * Turns PlayFab errors into dialogs and keeps an online/offline flag in PlayerPrefs. A
 * NotAuthenticated error asks the player to log in again, which wipes credentials and loads the
 * "Restart" scene. ErrorHandler also takes ServiceUnavailable, showing a reconnect countdown that
 * ends by calling the retry callback, or going straight to the skip callback when already offline.
 * Each handler returns true when it dealt with the error and false otherwise.
 */
using UnityEngine;
using PlayFab;

public class NetworkManager 
{
	protected static string pref_offline = "PrefOffline";
	/// <summary>
	/// Shared static countdown shown in the reconnect dialog, reset to 5 for each
	/// ServiceUnavailable error and lowered once per tick.
	/// </summary>
	protected static int 	NetworkCountdown = 5;
	
	static public bool ErrorHandler(PlayFabError error, EventDelegate.Callback retryCallback,EventDelegate.Callback skipOverCallback)
	{
		if (error.Error == PlayFabErrorCode.NotAuthenticated)
		{
			DialogScreen.Alert(Localization.Get("_offline_service_unavailable_error"),ReLogin);
			return true;
		}
		else if(error.Error == PlayFabErrorCode.ServiceUnavailable)
		{
			if (!IsOnline() && skipOverCallback != null)
			{
				skipOverCallback();
				return true;
			}
			DialogScreen.Context dc = new DialogScreen.Context(Localization.Get("_connection_error")+ "\n\n"+Localization.Get("_reconnecting")+"...\n"+NetworkCountdown, 
																	   false,null, false);
			dc.setNegativeButton(Localization.Get("_skip_over"),skipOverCallback);
			DialogScreen.ShowDialog(dc,false);
			// Start count down
			NetworkCountdown = 5;
			State state = DialogScreen.GetCurrentState();
			// Each tick shows the current count and then lowers it: ticks show 5, 4, 3, 2, 1, 0,
			// and on the sixth the count reaches -1, so the coroutines stop, retryCallback runs
			// and the dialog state is popped.
			state.InvokeRepeatingAsCoroutine(() => {
				string message = Localization.Get("_connection_error")+ "\n\n"+Localization.Get("_reconnecting")+"...\n"+NetworkCountdown;
				DialogScreen.UpdateMessage(message);
				NetworkCountdown--;
				if (NetworkCountdown < 0)
				{
					state.StopAllCoroutines() ;
					DialogScreen.UpdateMessage(Localization.Get("_offline_mode") + "..." );
					if (retryCallback != null) retryCallback();
					StateMachineManager.Instance.Pop();
				}
			}
			, 0, 1);
			return true;
		}
		return false;
	}
	
	static public bool ErrorHandlerNoOffline(PlayFabError error, EventDelegate.Callback retryCallback)
	{
		if (error.Error == PlayFabErrorCode.NotAuthenticated)
		{
			DialogScreen.Alert(Localization.Get("_offline_service_unavailable_error"),ReLogin);
			return true;
		}
		return false;
	}
	
	static public bool IsOnline()
	{
		// Offline is stored as 1 and online as 0; a missing key reads as 0, so a fresh install
		// counts as online.
		return PlayerPrefs.GetInt(pref_offline,0) == 0;
	}
	
	static public void setOnline(bool online)
	{
		PlayerPrefs.SetInt(pref_offline, online?0:1);
		PlayerPrefs.Save();
	}
	
	static public void GoOffline()
	{
		if (!IsOnline()) return;
		setOnline(false);
	}

	static public void ReLogin()
	{
		PlayFab.PlayFabData.ForgetAllCredentials();
		RestartClient();
	}
	
	static public void RestartClient()
	{
		string restartScene = "Restart";
		if (SingletonMonobehavior<StateMachineManager>.Exists)
		{
			StateMachineManager.Instance.ResetAllStateMachines();	
		}
		Application.LoadLevelAsync(restartScene);
	}
}
