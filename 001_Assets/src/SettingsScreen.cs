/*
 * Settings screen that, in Start, hooks its optional buttons to credits, a support email, the
 * daily bonus, Google Play sign-in toggling and a full local data reset, and adds debug actions
 * only when cheats are on. Volume settings are saved when the screen exits.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using PlayFab;
using Soomla.Store;

public class SettingsScreen : UIScreen {

	public SoundSliders soundSliders;
	public UIButton resetDemoButton;
	public UIButton unlockNextLevelButton;
	public UIButton creditsButton;
	public UIButton addPlayerXpButton;
	public UIButton googlePlayButton;
    public UIButton dailyBonusButton;
	public UILabel googlePlayText;
	public UIButton supportButton;


	public override void OnEnter() {
		if (GoogleAnalyticsV3.instance != null) {
			GoogleAnalyticsV3.instance.LogScreen("Settings Screen");
		}
	}

	/// <summary>
	/// Saves the volume settings and passes no context on to the next state.
	/// </summary>
	public override object OnExit() {
		SingletonMonobehavior<VolumeControl>.Instance.Save();
		return null;
	}

	protected void Start() {
		// Every button is checked before use, so a layout without one of them still works.
		if(soundSliders != null) {
			soundSliders.InitializeSliders();
		}
		if(creditsButton) {
			EventDelegate.Add(creditsButton.onClick, ShowCredits);
		}
		if(supportButton) {
			EventDelegate.Add(supportButton.onClick,EmailSupport);
		}
        if(dailyBonusButton) {
            EventDelegate.Add(dailyBonusButton.onClick, ConsecutiveDayData.ShowDailyBonus);
        }
		if(googlePlayButton) {
			if(!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
				googlePlayText.text = "" + "" + " " + "Google Play" + "";
			} else {
				googlePlayText.text = "Google Play";
			}
			EventDelegate.Add(googlePlayButton.onClick, ToggleGPlay);
		}
		if(resetDemoButton) {
			EventDelegate.Add(resetDemoButton.onClick, ResetDemo);
		}
		
		// Debug tools appear only with cheats on: the first DisplayDebug panel found, including
		// inactive ones, plus the unlock-level and add-XP buttons.
		if(Cheats.cheat) {
			DisplayDebug[] dbgs = this.GetComponentsInChildren<DisplayDebug>(true);
			if(dbgs != null && dbgs.Length > 0) {
				dbgs[0].DisplayPanel();
			}
			if(unlockNextLevelButton) {
				EventDelegate.Add(unlockNextLevelButton.onClick, UnlockNextLevel);
			}
			if(addPlayerXpButton) {
				EventDelegate.Add(addPlayerXpButton.onClick, AddPlayerXP);
			}
		}
	}

	/// <summary>
	/// Signing in is asynchronous and the label is updated in OnGoogleAuthenticated; signing out
	/// takes effect at once and relabels the button here.
	/// </summary>
	void ToggleGPlay() {
		if(!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
			UnityEngine.Social.localUser.Authenticate(OnGoogleAuthenticated);
		} else {
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			googlePlayText.text = Localization.Get("Settings.Settings.GOOGLE_PLAY_EXPANDED");
		}
	}

	void ShowCredits() {
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("CreditsScreen", null, false, null, false);
	}

	/// <summary>
	/// Clears the PlayFab application storage and then deletes everything; if that call throws, the
	/// deletion still runs.
	/// </summary>
	void ResetDemo() {
		try {
			PlayFabDataService.ClearApplicationStorage(() => {
				DeleteGameObjects();
			});
		} catch {
			DeleteGameObjects();
		}
	}

	/// <summary>
	/// Destroys every loaded GameObject, clears saved prefs, local notifications and the stored
	/// device id, then reloads the Startup scene.
	/// </summary>
	void DeleteGameObjects() {
		GameObject[] goDestroy = GameObject.FindObjectsOfType<GameObject>();
		foreach(GameObject go in goDestroy) {
			GameObject.Destroy(go);
		}
		PlayerPrefs.DeleteAll();
		LocalNotifications.RemoveAll();
		PlayFabDataService.DeviceUniqueIdentifier = null;
		Application.LoadLevel("Startup");
	}
	
	void AddPlayerXP() {
		SingletonMonobehavior<PlayerData>.Instance.addXP(1000);
	}

	void UnlockNextLevel() {
		if(WorldMapController.Exists) {
			WorldMapController.Instance.DebugUnlockNextLevel();
		}
	}

	public void EmailSupport() {
		string report = EscapeURL("[AUDIT_LOG]\n Version: " + Utils.GetVersionName() + "\n\nDescribe your issue: ");
		string deviceType = EscapeURL("Device: " + SystemInfo.deviceModel);
		Application.OpenURL("mailto:support@game.example?body=" + report + "&subject=" + deviceType);
	}

	string EscapeURL(string stuff) {
		return WWW.EscapeURL(stuff).Replace("+", "%20");
	}

	/// <summary>
	/// A failed sign-in is only logged and the label is left unchanged.
	/// </summary>
	void OnGoogleAuthenticated(bool success) {
		if(success) {
			googlePlayText.text = Localization.Get("Settings.Settings.GOOGLE_PLAY_CONNECTED");
		} else {
			Debug.Log("Login failed for some reason");
		}
	}
}
