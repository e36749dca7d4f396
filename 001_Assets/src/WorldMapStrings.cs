/*
 * Holds a fixed lookup from integer ids to the texts that the world map controller and the
 * challenge and loadout tutorials use, grouped as below. Get returns the text for an id.
 */
using System.Collections.Generic;

// The obfuscator's string table of the world map; the strings are recovered from their use.
static class WorldMapStrings
{
	/// <summary>
	/// A collection initializer calls Add, so a duplicate id would throw when the class first
	/// initialises; nothing here changes the table afterwards.
	/// </summary>
	static readonly Dictionary<int, string> strings = new Dictionary<int, string>
	{
		// WorldMapController
		{ 35915, "TitleScreenShown" },
		{ 35928, "Title Screen" },
		{ 35942, "TitleTheme" },
		{ 35947, "TitlePlayList" },
		{ 35953, "Titlescreen_Main" },
		{ 36108, "TUT_WORLDMAP_BATTLE_BUTTON" },
		{ 36138, "No level information for level id " },
		{ 36164, "MainScreen_StageSelect" },
		{ 36230, "WorldMapPlayList" },
		{ 36252, "No level button for the current level" },
		{ 36275, "MainScreen_WorldMap" },
		{ 36295, "WorldMapBattleButtonTutorial" },
		{ 36309, "Game completed" },
		{ 44080, "Tutorial" },

		// ChallengeLevelsTutorial and LoadoutTutorialOne
		{ 36197, "Stage_Panel" },
		{ 36207, "Stage_Grid" },
		{ 36208, "TUT_CHALLENGE_UNLOCKED_STAGES" },
		{ 36339, "Btn_Battle" },
		{ 36372, "TUT_LOADOUT_STAGE_PROGRESS" },
		{ 36379, "Loadout_Panel" },
		{ 36427, "TUT_LOADOUT_DESCRIPTION" },
		{ 36433, "TUT_LOADOUT_BATTLE_BUTTON" },
		{ 36479, "Loadout panel not found" },
		{ 36510, "TUT_CHALLENGE_ARENA" },
		{ 36536, "TUT_CHALLENGE_EVENT" },
		{ 36550, "Stage panel not found" },
		{ 36566, "Stage grid not found" },
		{ 36577, "No stage cards in the stage grid" },
		{ 36597, "Challenge stage card not found" },
		{ 36749, "Battle button not found" },
		{ 47182, "Arena" },
		{ 47195, "Event" }
	};

	public static string Get(int id)
	{
		// An unknown id throws KeyNotFoundException; there is no fallback text.
		return strings[id];
	}
}
