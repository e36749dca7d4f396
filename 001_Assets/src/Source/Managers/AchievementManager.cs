/*
 * Unlocks achievements at most once per device: a PlayerPrefs flag keyed by the achievement id is
 * checked first, progress of 100 is reported only while Play Games is authenticated, and the flag
 * is set only after a successful report.
 */
using GooglePlayGames;

public class AchievementManager : SingletonMonobehavior<AchievementManager>
{
	internal string continueAchievement = "CgkIl8_Boo4QEAIQBg";

	internal string iWillCatchUpAchievement = "CgkIl8_Boo4QEAIQCA";

	internal string trapinatorAchievement = "CgkIl8_Boo4QEAIQCw";

	internal string chapterOneAchievement = "CgkIl8_Boo4QEAIQBQ";

	internal string chapterTwoAchievement = "CgkIl8_Boo4QEAIQCg";

	internal string MMA_Slayer = "MMA_Slayer";

	internal string MMA_Samson = "MMA_Samson";

	internal string MMA_Tourist = "MMA_Tourist";

	internal string MMA_OneandDone = "MMA_OneandDone";

	internal string firstMultiplayerGame = "firstMultiplayerGame";

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Reports the achievement once, if the player is signed in
	/// </summary>
	/// <param name="achievement"></param>
	public void UnlockAchievement(string achievement)
	{
		var unlocked = UnityEngine.PlayerPrefs.GetInt(achievement, 0);
		// Any nonzero value means an earlier report succeeded, so nothing is sent again.
		if (unlocked != 0)
		{
			return;
		}

		// check out credentials first
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) return;
		// unlock things
		UnityEngine.Social.ReportProgress(achievement, 100.0, success =>
		{
			// Leaving the flag unset on failure lets a later call retry the report.
			if (success)
			{
				UnityEngine.PlayerPrefs.SetInt(achievement, 1);
			}
		});
	}
}
