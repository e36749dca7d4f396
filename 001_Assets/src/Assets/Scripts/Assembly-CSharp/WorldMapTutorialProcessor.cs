/*
 * Each key is a public serialized field, so values set on the scene's instance replace these
 * defaults; other code reads them through the singleton's Instance.
 */
using UnityEngine;

// The PlayerPrefs keys of the world map tutorials (each an int flag).
public class WorldMapTutorialProcessor : SingletonMonobehavior<WorldMapTutorialProcessor>
{
	public string upgradeTutorialKey = "UpgradeTutorial";
	public string upgradeTutorialCompletedKey = "UpgradeTutorialCompleted";
	public string levelWinTutorialKey = "LevelWinTutorial";
	public string loadoutTutorialOneKey = "LoadoutTutorialOne";
	public string battleLoadoutUnitEquipTutorialKey = "BattleLoadoutUnitEquipTutorial";
	public string battleLoadoutUnitEquipTutorialCompletedKey = "BattleLoadoutUnitEquipTutorialCompleted";
	/// <summary>
	/// Lacks the Key suffix of its neighbours but holds a key name in the same way.
	/// </summary>
	public string showChallengeLevels = "ShowChallengeLevels";
	public string gameCompletedKey = "GameCompleted";
	public string showDailyBonusFirstTimeKey = "ShowDailyBonusFirstTime";
	public string dailyBonusShown = "DailyBonusShown";
}
