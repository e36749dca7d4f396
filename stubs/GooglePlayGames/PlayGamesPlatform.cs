// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): the sign-in service of a device where no
// player signs in (only a test does, through UnityEngine.Social.SignedIn), so the platform is not authenticated and its
// events go nowhere.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		readonly IEventsClient events = new SignedOutEvents();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		// Makes Play Games the platform behind UnityEngine.Social; either way nobody is signed in here.
		public static void Activate()
		{
		}

		public IEventsClient Events { get { return events; } }

		// Nobody signs in on this device, unless a test signs a player in (UnityEngine.Social.SignedIn).
		public bool IsAuthenticated() { return UnityEngine.Social.SignedIn; }

		public void SignOut()
		{
			UnityEngine.Social.SignedIn = false;
		}

		// Events count only for a signed-in player: with nobody signed in they are dropped.
		sealed class SignedOutEvents : IEventsClient
		{
			public void IncrementEvent(string eventId, uint stepsToIncrement)
			{
			}
		}
	}
}
