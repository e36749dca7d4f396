// Stand-in for the Facebook SDK (Facebook.Unity): it initialises, but nobody logs in on this device, so a login comes
// back cancelled, there is no access token and FB.IsLoggedIn stays false.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(Action onInitComplete, Action<bool> onHideUnity)
		{
			IsInitialized = true;
			onInitComplete();
		}

		// Tells Facebook's app analytics that the app was opened: nothing is sent from here.
		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			callback(new CancelledLogin());
		}

		// Nobody is logged in, so there is nothing to log out.
		public static void LogOut()
		{
		}

		sealed class CancelledLogin : ILoginResult
		{
		}
	}

	public class AccessToken
	{
		// No login, no token.
		public static AccessToken CurrentAccessToken { get; }

		public string TokenString { get; }
	}

	public interface ILoginResult
	{
	}
}
