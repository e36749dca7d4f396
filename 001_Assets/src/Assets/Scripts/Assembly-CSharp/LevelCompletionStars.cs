/*
 * Scores the finished battle out of three stars, saves the score, then reveals that many star
 * elements one after another. AwardStars must run before StartStarsUnlock or UnlockStars, because
 * it sets the threshold and the count they read. The callback set through SetOnCompleteAction runs
 * after the last awarded star appears.
 */
using System;
using System.Collections;

using DarkTonic.MasterAudio;

using UnityEngine;

public class LevelCompletionStars : MonoBehaviour
{
	public UnlockElement[] stars;
	public float unlockDelay;
	public float unlockCompletionPercent;

	private float completionTimeThreshold;

	public Action onCompleteAction;

	private int starsAwardedThisLevel;

	public void StartStarsUnlock()
	{
		UnlockStars();
	}

	public void SetOnCompleteAction(Action completeAction)
	{
		onCompleteAction += completeAction;
	}

	public void AwardStars()
	{
		if (BattleManager.Exists)
		{
			completionTimeThreshold = unlockCompletionPercent * BattleManager.Instance.battleTimeLimit;
		}

		starsAwardedThisLevel = GetPlayerStars();

		if (PlayerDataManager.Exists)
		{
			PlayerDataManager.Instance.LevelProgress.AddStagePlayerStars(starsAwardedThisLevel, BattleManager.Instance.GetCurrentLevelNumber(), BattleManager.Instance.GetCurrentStageNumber());
		}
	}

	public void UnlockStars()
	{
		int i = 0;
		for (int length = stars.Length; i < length; i++)
		{
			float delay = unlockDelay * (float)i;
			UnlockElement element = stars[i];

			if (i >= starsAwardedThisLevel)
			{
				continue;
			}

			bool isLast = i == starsAwardedThisLevel - 1;

			StartCoroutine(UnlockStar(element, delay, isLast));
		}
	}

	private int GetPlayerStars()
	{
		// One star for finishing, one for castle 0 at full health and one for a battle time within
		// the threshold: with a 0.5 ratio and a 120 s limit, finishing unhurt in 50 s earns 3.
		int playerStars = 1;

		if (BattleManager.Instance.GetCastleCurrentHealth(0) >= BattleManager.Instance.GetCastleMaxHealth(0))
		{
			playerStars++;
		}

		if (BattleManager.Instance.CurrentBattleTime <= completionTimeThreshold)
		{
			playerStars++;
		}

		return playerStars;
	}

	private IEnumerator UnlockStar(UnlockElement star, float delay, bool isLast)
	{
		yield return new WaitForSeconds(delay);

		MasterAudio.PlaySoundAndForget("ShowEventStar", 1f, null, 0f, null);
		star.SetLock(true, false);

		if (isLast)
		{
			if (onCompleteAction != null)
			{
				onCompleteAction();
			}
		}
	}
}
