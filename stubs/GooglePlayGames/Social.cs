// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the social platform of a device where nobody signs
// in, so authenticating and reporting achievement progress both call back false. Only a test's own call (SignedIn)
// signs a player in; the achievements reported for that player are kept in Reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new SignedOutUser();

		// Set only by a test: a player is signed in.
		public static bool SignedIn { get; set; }

		public static readonly List<string> Reported = new List<string>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (SignedIn)
				Reported.Add(achievementID);
			callback(SignedIn);
		}

		sealed class SignedOutUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				callback(false);
			}
		}
	}
}
