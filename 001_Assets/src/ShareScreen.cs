/*
 * Share screen that offers an Android email invite, a link to a Facebook page and a Facebook
 * connect flow that pays a one-time currency reward. Connecting runs in this order: the SDK is
 * initialized if needed, the player logs in with read permissions, the buttons switch to the
 * connected state, the reward is granted through PlayFab, and the Facebook account is linked. A
 * PlayerPrefs flag records that the reward was paid. OnCreate and logout read that flag to choose
 * between the reward button and the plain connect button.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;

public class ShareScreen : UIScreen
{
	public UIButton emailInvite;

	public UIButton facebookVisit;
	
	public UILabel facebookRewardLabel;

	public UIButton facebookReward;

	public UIButton facebookConnect;

	public UIButton facebookConnected;

	/// <summary>
	/// PlayerPrefs key; it is set to 1 only after PlayFab confirms the reward grant.
	/// </summary>
	string FACEBOOK_CONNECTED = "FacebookConnected";
	/// <summary>
	/// The default is 25. OnCreate replaces it with the catalog bundle's durable-currency amount
	/// when the "FacebookRewardBundle" item is found.
	/// </summary>
	uint FACEBOOK_REWARD_AMOUNT = 25;
	
	public override void OnCreate (object contextData)
	{
		if(emailInvite)
		{
			EventDelegate.Add(emailInvite.onClick, HandleEmailInvite);
		}

		if(facebookVisit)
		{
			EventDelegate.Add(facebookVisit.onClick, HandleFacebookVisit);
		}

		// The email and visit buttons are optional and null-checked, but the three Facebook
		// buttons must be assigned. Reward and connect both start the same login flow.
		EventDelegate.Set(facebookReward.onClick, HandleFacebookReward);
		
		EventDelegate.Set(facebookConnect.onClick, HandleFacebookReward);

		EventDelegate.Set(facebookConnected.onClick, HandleFacebookLogout);

		bool connected = PlayerPrefs.GetInt(FACEBOOK_CONNECTED, 0) == 1;

		// Exactly one Facebook button is shown. If logged in, it is "connected". Otherwise a flag
		// of 0 shows the reward button and a flag of 1 shows the plain connect button.
		if(FB.IsLoggedIn) {
			facebookReward.gameObject.SetActive(false);
			
			facebookConnect.gameObject.SetActive(false);
			
			facebookConnected.gameObject.SetActive(true);
		} else {
			facebookReward.gameObject.SetActive(!connected);
			
			facebookConnect.gameObject.SetActive(connected);
			
			facebookConnected.gameObject.SetActive(false);
		}

		if(facebookRewardLabel)
		{
			CatalogItem item;
			
			if (SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.itemLookup.TryGetValue("FacebookRewardBundle", out item))
			{
				item.Bundle.BundledVirtualCurrencies.TryGetValue("fg_durable_currency", out FACEBOOK_REWARD_AMOUNT);

				facebookRewardLabel.text = FACEBOOK_REWARD_AMOUNT + "COMMON_GRAVITE_ABBREVIATION";
			}
		}
	}

	#region Email Invite

	private void HandleEmailInvite()
	{
		// Builds an Android SEND intent with a plain-text body and opens it through a chooser
		// titled "Email" from Unity's current activity. AndroidJavaObject works only in an Android
		// player.
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[]{"android.intent.action.SEND"});

		intentObject.Call<AndroidJavaObject>("setType", "text/plain");

		//Body text of email that user is sending 
		intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", "Come play Savior!");

		intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", "");
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaClass intentObjectClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		currentActivity.Call("startActivity", intentObjectClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Email"));
	}

	#endregion

	#region Facebook Connection

	private void HandleFacebookVisit()
	{
		// Enter Facebook Page
		StateMachineManager.Instance.Pop(true, null);

		// The screen is popped first, so it is already closed when the browser opens.
		Application.OpenURL("https://www.facebook.com/lordador/");
	}

	private void HandleFacebookReward()
	{
		// Init completes asynchronously, so login continues in OnFacebookInit. OnHideUnity pauses
		// the game while Facebook's UI covers it.
		if(!FB.IsInitialized) {
			FB.Init(OnFacebookInit, OnHideUnity);
		} else {
			FB.ActivateApp();
			
			HandleFacebookLogin();
		}
	}

	private void OnFacebookInit()
	{
		if(FB.IsInitialized) {
			FB.ActivateApp();

			HandleFacebookLogin();
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void HandleFacebookLogin()
	{
		var permissions = new List<string>() { "public_profile", "email", "user_friends" };

		FB.LogInWithReadPermissions(permissions, OnFacebookLogin);
	}

	private void HandleFacebookLogout()
	{
		FB.LogOut();
		
		bool connected = PlayerPrefs.GetInt(FACEBOOK_CONNECTED, 0) == 1;
		
		facebookReward.gameObject.SetActive(!connected);
		
		facebookConnect.gameObject.SetActive(connected);
		
		facebookConnected.gameObject.SetActive(false);

		DialogScreen.Alert(Localization.Get("UI_AS_UNLINK_ALERT") + "COMMON_ALERT_SUFFIX", null);
	}

	private void OnFacebookLogin(ILoginResult result)
	{
		// The callback checks FB.IsLoggedIn rather than the result, so a cancelled or failed login
		// leaves the buttons unchanged.
		if(FB.IsLoggedIn) {
			facebookReward.gameObject.SetActive(false);

			facebookConnect.gameObject.SetActive(false);

			facebookConnected.gameObject.SetActive(true);

			AddFacebookReward();

			LinkFacebookAccountRequest request = new LinkFacebookAccountRequest();

			request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
			
			// With ForceLink false, PlayFab does not take over a Facebook account already linked
			// to another player. All callbacks are null, so the link outcome is not observed.
			request.ForceLink = false;
			
			PlayFabClientAPI.LinkFacebookAccount(request, null, null, null);
		}
	}

	private void AddFacebookReward()
	{
		bool connected = PlayerPrefs.GetInt(FACEBOOK_CONNECTED, 0) == 1;

		// The flag is set only in AddFacebookRewardSuccess, so a failed grant can be retried while
		// a paid reward is never paid again on this device.
		if(!connected)
		{
			AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest();

			request.VirtualCurrency = "fg_durable_currency";

			request.Amount = (int)FACEBOOK_REWARD_AMOUNT;

			PlayFabClientAPI.AddUserVirtualCurrency(request, AddFacebookRewardSuccess, AddFacebookRewardFail, null);
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if(!isGameShown) {
			// A time scale of 0 freezes time-based gameplay until Facebook hands control back.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	#endregion

	#region Facebook PlayFab Reward Handling

	private void AddFacebookRewardSuccess(ModifyUserVirtualCurrencyResult result)
	{
		PlayerPrefs.SetInt(FACEBOOK_CONNECTED, 1);
		
		// The gained amount is queued so the world map can show it later.
		SingletonMonobehavior<MessageQueueController>.Instance.AddParcel( new WorldMapParcelGravite() { newGravite = (int)FACEBOOK_REWARD_AMOUNT } );
		
		StateMachineManager.Instance.Pop(true, null);

		DialogScreen.Alert(Localization.Get("UI_AS_LINK_ALERT") + "COMMON_ALERT_SUFFIX", null);
	}

	private void AddFacebookRewardFail(PlayFabError error)
	{
		// Confirming re-runs AddFacebookReward. The flag is still unset, so the grant is attempted
		// again.
		DialogScreen.Confirm(Localization.Get("UI_AS_LINK_ERROR"), AddFacebookReward, null);
	}

	#endregion
}
