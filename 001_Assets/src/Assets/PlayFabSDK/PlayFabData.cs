/*
 * Persists the PlayFab client session key in PlayerPrefs under "PFSession": Awake restores it into
 * PlayFabClientAPI.AuthKey, and OnApplicationQuit and the AuthKey setter write the client API's
 * current key back. LoadAll runs after a login to copy the client key into AuthKey, firing
 * LoggedIn, and to store the player's id under "pfid"; ForgetAllCredentials clears both in-memory
 * copies and the stored session entry.
 */
using UnityEngine;

namespace PlayFab
{
	public class PlayFabData : PlayFab.Internal.SingletonMonoBehaviour<PlayFabData>
	{
		public static bool KeepSessionKey = true;
		public static bool IsActive;

		private static string authKey;
		private static string sessionKey = "PFSession";

		public static event LoggedInEventHandler LoggedIn;

		public static string TitleId { get; set; }

		public static string CatalogVersion { get; set; }

		public static string AuthKey
		{
			get { return authKey; }
			// Saving reads PlayFabClientAPI.AuthKey rather than value, so the stored key follows
			// the client API's copy; LoggedIn fires afterwards with value.
			set
			{
				authKey = value;
				SaveAuthKey();
				if (LoggedIn != null)
					LoggedIn(value);
			}
		}

		void Awake()
		{
			LoadAuthKey(sessionKey);
		}

		void OnApplicationQuit()
		{
			SaveAuthKey();
		}

		public static void LoadAuthKey(string key = "PFSession")
		{
			if (PlayerPrefs.HasKey(key))
			{
				string savedKey = PlayerPrefs.GetString(key);
				if (savedKey != null)
					PlayFabClientAPI.AuthKey = savedKey;
			}
		}

		public static void SaveAuthKey()
		{
			// A null key is never written, so a stored session stays until ForgetAllCredentials
			// deletes it.
			if (PlayFabClientAPI.AuthKey != null)
			{
				PlayerPrefs.SetString(sessionKey, PlayFabClientAPI.AuthKey);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// After a login: keeps the new session and the player's PlayFab id.
		/// </summary>
		public static void LoadAll()
		{
			AuthKey = PlayFabClientAPI.AuthKey;
			storePlayFabId();
		}

		public static void storePlayFabId()
		{
			PlayerPrefs.SetString("pfid", SingletonMonobehavior<PlayerData>.Instance.PlayFabId);
			PlayerPrefs.Save();
		}

		public static void deletePlayFabId(string key)
		{
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		public static void ForgetAllCredentials()
		{
			PlayFabClientAPI.AuthKey = null;
			authKey = null;
			PlayerPrefs.DeleteKey(sessionKey);
			PlayerPrefs.Save();
		}
	}
}
