// Stand-in for the old PlayFab SDK's client API: each call goes to the local server (PlayFabServer) of the current
// persistentDataPath and its answer reaches the caller's callback on the next frame, as a network answer would.
// The client's side (the session ticket kept in AuthKey) belongs to the game process and starts over with a new server.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		public delegate void LoginWithAndroidDeviceIDCallback(LoginResult result);
		public delegate void LoginWithPlayFabCallback(LoginResult result);
		public delegate void RegisterPlayFabUserCallback(RegisterPlayFabUserResult result);
		public delegate void LinkAndroidDeviceIDCallback(LinkAndroidDeviceIDResult result);
		public delegate void LinkFacebookAccountCallback(LinkFacebookAccountResult result);
		public delegate void AddUserVirtualCurrencyCallback(ModifyUserVirtualCurrencyResult result);
		public delegate void SubtractUserVirtualCurrencyCallback(ModifyUserVirtualCurrencyResult result);
		public delegate void PurchaseItemCallback(PurchaseItemResult result);
		public delegate void ConsumeItemCallback(ConsumeItemResult result);
		public delegate void GetUserInventoryCallback(GetUserInventoryResult result);
		public delegate void ValidateGooglePlayPurchaseCallback(ValidateGooglePlayPurchaseResult result);
		public delegate void UpdateUserDataCallback(UpdateUserDataResult result);
		public delegate void GetUserDataCallback(GetUserDataResult result);
		public delegate void GetCatalogItemsCallback(GetCatalogItemsResult result);
		public delegate void GetTitleNewsCallback(GetTitleNewsResult result);

		static PlayFabServer server;
		static int generation;
		static string authKey;

		// The server of the current persistentDataPath; a new path is a new server, and the client starts over, as it
		// does in a new game process (an engine reset).
		static void Connect()
		{
			if (server != null && server.Folder == Application.persistentDataPath && generation == Engine.Generation)
				return;
			generation = Engine.Generation;
			server = new PlayFabServer(Application.persistentDataPath);
			authKey = null;
			PlayFabAnswers.Clear();
		}

		static PlayFabServer Server
		{
			get
			{
				Connect();
				return server;
			}
		}

		public static string AuthKey
		{
			get
			{
				Connect();
				return authKey;
			}
			set
			{
				Connect();
				authKey = value;
			}
		}

		public static bool IsClientLoggedIn() { return AuthKey != null; }

		// The request is served now; the answer (the result or the error) is handed over on the next frame.
		static void Answer<T>(Func<T> serve, Action<T> onResult, ErrorCallback errorCallback)
		{
			T result = default(T);
			PlayFabError error = null;
			try
			{
				result = serve();
			}
			catch (ServerError e)
			{
				// The real SDK reports a failed request through errorCallback. Here only a
				// ServerError is reported that way; any other exception thrown while serving
				// leaves this method at once, and nothing is queued for either callback.
				error = new PlayFabError { Error = e.Code, ErrorMessage = e.Message };
			}
			PlayFabAnswers.Queue(() =>
			{
				if (error == null)
					onResult(result);
				else if (errorCallback != null)
					errorCallback(error);
			});
		}

		static void AnswerLogin(Func<KeyValuePair<string, string>> serve, Action<string> onResult, ErrorCallback errorCallback)
		{
			Answer(serve, session =>
			{
				authKey = session.Value;
				onResult(session.Key);
			}, errorCallback);
		}

		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, LoginWithAndroidDeviceIDCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			AnswerLogin(() => Server.LoginWithAndroidDeviceID(request), id => resultCallback?.Invoke(new LoginResult { PlayFabId = id }), errorCallback);
		}

		public static void LoginWithPlayFab(LoginWithPlayFabRequest request, LoginWithPlayFabCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			AnswerLogin(() => Server.LoginWithPlayFab(request), id => resultCallback?.Invoke(new LoginResult { PlayFabId = id }), errorCallback);
		}

		public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, RegisterPlayFabUserCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			AnswerLogin(() => Server.RegisterPlayFabUser(request), id => resultCallback?.Invoke(new RegisterPlayFabUserResult { PlayFabId = id }), errorCallback);
		}

		public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, LinkAndroidDeviceIDCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.LinkAndroidDeviceID(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, LinkFacebookAccountCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.LinkFacebookAccount(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, AddUserVirtualCurrencyCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.AddUserVirtualCurrency(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, SubtractUserVirtualCurrencyCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.SubtractUserVirtualCurrency(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void PurchaseItem(PurchaseItemRequest request, PurchaseItemCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.PurchaseItem(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void ConsumeItem(ConsumeItemRequest request, ConsumeItemCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.ConsumeItem(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void GetUserInventory(GetUserInventoryRequest request, GetUserInventoryCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.GetUserInventory(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, ValidateGooglePlayPurchaseCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.ValidateGooglePlayPurchase(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, UpdateUserDataCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.UpdateUserData(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, GetUserDataCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.GetUserData(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, GetCatalogItemsCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.GetCatalogItems(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}

		public static void GetTitleNews(GetTitleNewsRequest request, GetTitleNewsCallback resultCallback, ErrorCallback errorCallback, object customData = null)
		{
			Answer(() => Server.GetTitleNews(AuthKey, request), r => resultCallback?.Invoke(r), errorCallback);
		}
	}
}
