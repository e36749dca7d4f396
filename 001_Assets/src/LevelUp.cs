/*
 * Constructing one stores the new level and its XP, then logs an analytics event and broadcasts a
 * level-up command, each only when that service exists.
 */
using UnityEngine;

public class LevelUp
{
	public uint level;
	public uint xpForLevel;
	public LevelUp (uint newlevel,uint xp){
		level=newlevel;
		xpForLevel = xp;
		if (GoogleAnalyticsV3.instance != null) {
			GoogleAnalyticsV3.instance.LogEvent("Level", "Level Up - New Level", "Level" + level, level);
		}
		if (CommandController.Exists) {
			CommandController.Instance.BroadcastCommand(new CommandPlayerLevelUp (level));
		}

		// Added gameplay tutorial
		if (WorldMapTutorialProcessor.Exists 
			&& level == 5) 
		{
			// At level 5 this stores 1 under the tutorial's preference key.
			PlayerPrefs.SetInt(WorldMapTutorialProcessor.Instance.showChallengeLevels,1);
		}
	}
}
