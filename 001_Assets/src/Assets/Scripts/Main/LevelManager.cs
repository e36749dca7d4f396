/*
 * Keeps the state of the current level as a singleton: the level data, the stage prefab path, the
 * level and stage numbers, and the stage list fetched from the DataProvider. OnLevelLoadRequest
 * and OnRequestLevelData fill the stage list from the DataProvider's level data, and
 * OnLevelLoadRequest also picks the prefab path of the chosen stage. The getters that read
 * levelData need AssignLevelData to have run first, and IsValidData reports whether it has.
 * RequestLoadLevel records the scene name and starts the LoadLevel coroutine, which resets the
 * state machines and enters battle control before changing scenes.
 */
using System.Collections;
using UnityEngine;

public class LevelManager : SingletonMonobehavior<LevelManager>
{
	public LevelData levelData;

	public string stagePrefabLocation;

	public int currentStageNumber;

	public int currentLevelNumber;

	public StageInformationContainer[] allStagesForLevel;

	public SceneLoader localSceneLoader;

	/// <summary>
	/// Results of the finished stage, stored by AssignLevelResultsData and handed back by
	/// GetResults.
	/// </summary>
	private LevelResultsData endingStageDataForLoadLevel;

	private string _sceneToLoadInto;

	public string SceneToLoadInto
	{
		get
		{
			return _sceneToLoadInto;
		}
		set
		{
			_sceneToLoadInto = value;
		}
	}

	public void AssignPersistentLevelData(string newStagePrefabLocation)
	{
		stagePrefabLocation = newStagePrefabLocation;
	}

	public void AssignLevelData(LevelData newLevelData)
	{
		levelData = newLevelData;
	}

	public void AssignLevelResultsData(LevelResultsData newResultsData)
	{
		endingStageDataForLoadLevel = newResultsData;
	}

	public string GetCurrentPrefabLocation()
	{
		return stagePrefabLocation;
	}

	public LevelResultsData GetResults()
	{
		return endingStageDataForLoadLevel;
	}

	public int GetNumberOfStagesInCurrentLevel()
	{
		if (allStagesForLevel != null)
		{
			return allStagesForLevel.Length;
		}
		// -1 marks that no stage list has been fetched yet, which keeps it apart from a level with
		// zero stages.
		return -1;
	}

	public bool IsValidData()
	{
		return levelData != null;
	}

	/// <summary>
	/// Team 0 gets player 1's saviors and every other id gets player 2's; levelData must already be
	/// assigned.
	/// </summary>
	public SelectedSaviorInfo[] GetTeamSelectedSaviors(int teamId)
	{
		if (teamId == 0)
		{
			return levelData.player1SelectedSaviors;
		}
		return levelData.player2SelectedSaviors;
	}

	public int NumberOfPlayersOnTeam(int teamId)
	{
		return 1;
	}

	/// <summary>
	/// Ids of 1 and above count as AI, so player 0 is the only human side.
	/// </summary>
	public bool IsPlayerAi(int playerId)
	{
		return playerId >= 1;
	}

	public int GetCurrentLevelId()
	{
		return levelData.currLevelId;
	}

	public DifficultyType GetCurrentDifficulty()
	{
		return levelData.currDifficulty;
	}

	public IEnumerator LoadLevel(string levelName)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState(StateMachineId.BattleControl, null, false, null, false);
		// Waits a quarter second of scaled game time after entering battle control, before any
		// scene load.
		yield return new WaitForSeconds(0.25f);
		if (!string.IsNullOrEmpty(levelName))
		{
			// Any non-empty name loads MainMenuScene; a null or empty name loads nothing.
			Application.LoadLevel("MainMenuScene");
		}
	}

	public void RequestLoadLevel(string levelNameToLoad)
	{
		// The scene name is stored before the coroutine starts, so it can be read during the wait.
		SceneToLoadInto = levelNameToLoad;
		StartCoroutine(LoadLevel(levelNameToLoad));
	}

	public void StageSelected(int stageNumber)
	{
	}

	public void OnLevelLoadRequest(string sceneName, int levelID, int stageOrder)
	{
		currentLevelNumber = levelID;
		currentStageNumber = stageOrder;
		allStagesForLevel = SingletonMonobehavior<DataProvider>.Instance.LevelData.GetAllStageInformationsForCurrentLevel(currentLevelNumber);
		SceneToLoadInto = sceneName;
		// stageOrder indexes the array directly, so it is zero-based and must be below the stage
		// count, e.g. a level with 3 stages takes 0 to 2.
		stagePrefabLocation = allStagesForLevel[stageOrder].stagePrefabLocation;
	}

	public void OnRequestLevelData(Command cmd)
	{
		CommandRequestLevelData commandRequestLevelData = cmd as CommandRequestLevelData;
		if (commandRequestLevelData != null)
		{
			currentLevelNumber = commandRequestLevelData.LevelNumber;
			// The stage list is looked up by LevelId, while LevelNumber is what gets stored; the
			// stage number and prefab path are left unchanged.
			allStagesForLevel = SingletonMonobehavior<DataProvider>.Instance.LevelData.GetAllStageInformationsForCurrentLevel(commandRequestLevelData.LevelId);
		}
	}
}
