/*
 * Animates an experience bar after a battle: Awake captures the progress before the award, AwardXP
 * adds the battle payout and keeps the list of level-ups it causes, and FillMeter grows the bar
 * frame by frame, restarting from empty once per level-up. AwardXP must run before StartFillBar,
 * because FillMeter reads the level-up list. After the last level-up, the registered completion
 * actions run and player data is saved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class XPBar:MonoBehaviour
{
	// settings
	public float xpFillRate = 0.02f;
	/// <summary>
	/// Local x offset added to the fill effect's position along the bar.
	/// </summary>
	public float fillFxOffset = 5f;

	//game objects
	public UILabel levelLabel;
	public UISprite fillMeter;
	public GameObject fx_fill;
	public GameObject spawnLevelUp;

	//private variables
	float xpNextLevel;
	float xpCurrentLevel;
	float xpThreshHold;
	float fillWidth;
	List<LevelUp> levelList;
	int levelUpIndex;
	System.Action CompleteAction;

	public void Awake ()
	{	levelLabel.text = PlayerData.Instance.level.ToString();
		fillWidth = fillMeter.width;
		xpNextLevel = PlayerData.Instance.xpForNextLevel();
		xpCurrentLevel = PlayerData.Instance.xpForCurrentBaseLevel();
		// XP earned within the current level; base 100, next 300 and xp 150 give 50 and a fill of
		// 0.25.
		xpThreshHold = PlayerData.Instance.xp - xpCurrentLevel;
		fillMeter.fillAmount = xpThreshHold/(xpNextLevel-xpCurrentLevel);
	}

	public void AwardXP()
	{	float xpToAward = SingletonMonobehavior<BattleManager>.Instance.GetExperiencePayout();
		bool alreadyBeatLevel = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetTimesStageBeaten(SingletonMonobehavior<BattleManager>.Instance.GetCurrentLevelNumber(),
		                                                                                                 								SingletonMonobehavior<BattleManager>.Instance.GetCurrentStageNumber()) > 1;
		
		//half the XP is the player has already beat the level
		if (alreadyBeatLevel)
		{	xpToAward *= 0.5f;
		}

		// The cast drops any fraction left after halving.
		levelList = PlayerData.Instance.addXP((uint)xpToAward);
	}

	/// <summary>
	/// Handlers accumulate with +=; all of them run once filling completes.
	/// </summary>
	public void SetOnCompleteAction(System.Action completeAction)
	{	CompleteAction += completeAction;
	}
	
	public void StartFillBar()
	{	StartCoroutine(FillMeter());
	}
	
	public IEnumerator FillMeter()
	{	float xpToDate = PlayerData.Instance.xp;

		//cap the ending position
		if (xpToDate > xpNextLevel)
		{	xpToDate = xpNextLevel;
		}

		//calculate the sprite fill target
		fillMeter.fillAmount = xpThreshHold/(xpNextLevel-xpCurrentLevel);
		// Capping at the next level's XP keeps a level-up pass from filling past a full bar.
		float targetFill = (xpToDate-xpCurrentLevel)/(xpNextLevel-xpCurrentLevel);
		fx_fill.gameObject.SetActive(true);

		// The do-while steps at least once per call; a 0.5 target at 0.02 per frame takes about 25
		// frames and may end slightly past the target.
		do
		{	fillMeter.fillAmount += xpFillRate;

			//update the fx location
			fx_fill.gameObject.transform.localPosition = new Vector3(fillMeter.fillAmount * fillWidth + fillFxOffset, 0f);
			yield return null;
		}
		while (fillMeter.fillAmount < targetFill);
		fx_fill.gameObject.SetActive(false);

		//check for level ups
		if (levelList.Count > 0)
		{	if (levelUpIndex < levelList.Count)
			{	//fade the background music and play the song
				MasterAudio.FadePlaylistToVolume(1f, 0.1f);
				MasterAudio.StartPlaylist(Const.P_LevelUpTheme);

				//set up the fields for the new level
				uint tempLevel = levelList[levelUpIndex].level;
				levelLabel.text = tempLevel.ToString();
				// The finished level's top becomes the new base, and a threshold of 0 restarts the
				// bar empty on the next pass.
				xpCurrentLevel = xpNextLevel;
				xpNextLevel = PlayerData.Instance.xpForLevel(tempLevel+1);
				xpThreshHold = 0;

				//spawn level up
				TextCallout.ShowText("Level Up!", Color.blue, spawnLevelUp, TextCallout.TextStyle.LevelUpText);

				//recurse
				levelUpIndex++;
				// Each nested pass handles the next level-up; only the innermost pass signals
				// completion.
				yield return StartCoroutine(FillMeter());
			}
			else
			{	SignalCompletion();
			}
		}
		else
		{	SignalCompletion();
		}
	}

	void SignalCompletion()
	{	if (CompleteAction != null)
		{	CompleteAction();
		}

		SingletonMonobehavior<PlayerData>.Instance.Save();
	}
}
