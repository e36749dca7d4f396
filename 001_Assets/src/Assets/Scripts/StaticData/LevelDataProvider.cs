/*
 * Answers lookups against the inherited data array of level definitions, each holding its stage
 * definitions. Levels are found by levelId and stages by stageOrder within a level, returning the
 * first match or null. The two bulk getters return new arrays, so callers can change the array
 * itself without touching stored data. The container objects inside are still shared.
 */
using System;

/// <summary>
/// To be directly saved/loaded
/// </summary>
[Serializable]
public class LevelDataProvider : TextStaticDataLoader<LevelInformationContainer[]>
{
    public LevelInformationContainer[] GetAllLevelData()
    {
        // Shallow copy: the array is new, but each element is the same LevelInformationContainer
        // instance as in data.
        var returnData = new LevelInformationContainer[data.Length];
        for(int i = 0; i < data.Length; ++i)
            returnData[i] = data[i];

        return returnData;
    }

	public StageInformationContainer[] GetAllStageInformationsForCurrentLevel(int levelNum)
    {
		var levelInfo = GetLevelInfo(levelNum);
		var returnData = new StageInformationContainer[levelInfo.stageInfos.Length];
		for (int i = 0; i < levelInfo.stageInfos.Length; ++i)
			returnData[i] = levelInfo.stageInfos[i];


		return returnData;
    }

	public StageInformationContainer GetStageInfo(int levelNum, int stageNum)
    {
		// Lookup is by levelId, not array position.
		var levelInfo = GetLevelInfo(levelNum);
	    if (levelInfo != null)
	    {
	        // Matches stageOrder rather than stageId, so stageNum 2 returns the stage ordered
	        // second, or the first such stage if several share that order.
	        foreach (var stageInfo in levelInfo.stageInfos)
	            if (stageInfo.stageOrder == stageNum)
					return stageInfo;
        }

        return null;
    }


	public LevelInformationContainer GetLevelInfo(int levelNum)
    {
        // Linear scan on levelId; with duplicate ids only the earliest entry is ever found.
        foreach(var levelInfo in data)
            if(levelInfo.levelId == levelNum)
                return levelInfo;

        return null;
    }
}

public class LevelProgressionInformation
{
    public bool unlocked;
    public int levelId;
    public int levelOrder;
    public string levelName;
    public bool levelNewlyUnlocked;
    public int challengeLevelsUnlockedAt;
    public int firstChallengeLevel;
    public StageProgressionInformation[] stageProgressions;
}

public class LevelInformationContainer
{
    public string sceneName;
    public int levelId;
    public string levelName;
    public int levelOrder;
    public int challengeLevelsUnlockedAt;
    public int firstChallengeLevel;
	public StageInformationContainer[] stageInfos;
}

public class StageProgressionInformation
{
    public bool stageNewlyUnlocked;
    public int stageId;
    public int stageOrder;
    public int highestStarCount;
    public float bestTime;
    public string displayName;
    public bool unlocked;
    public int beaten;
    public int timesPlayed;
}

public class StageInformationContainer
{
    public string sceneName;
    public int stageId;
    public int stageOrder;
    public string displayName;
    public string stagePrefabLocation;
    public bool isLastStageInLevel;
}
