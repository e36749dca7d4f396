/*
 * On start, shows the current battle time as a localized "Time" label and passes that time, with
 * the current level and stage numbers, to level progress. Nothing happens without a label or a
 * battle manager.
 */
using UnityEngine;

class WinTimer : MonoBehaviour
{
	public UILabel timerLabel;

	void Start ()
	{
		if (timerLabel != null)
		{	if (SingletonMonobehavior<BattleManager>.Exists)
			{	float currentTime = SingletonMonobehavior<BattleManager>.Instance.CurrentBattleTime;
				timerLabel.text = Localization.Get("Time") + ": " + TimeFormatter.FormattedTime(currentTime);
				
				if (SingletonMonobehavior<PlayerDataManager>.Exists)
				{	SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.CheckAndSetStageCompleteTime(currentTime, 
					                                                                                             SingletonMonobehavior<BattleManager>.Instance.GetCurrentLevelNumber(), 
					                                                                                             SingletonMonobehavior<BattleManager>.Instance.GetCurrentStageNumber());
				}
			}
		}
	}
}
