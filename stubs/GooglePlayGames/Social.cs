// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the social platform of a device where nobody signs
// in, so authenticating and reporting achievement progress both call back false.
using System;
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

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(false);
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
