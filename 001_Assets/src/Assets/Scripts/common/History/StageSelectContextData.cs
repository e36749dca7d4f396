/*
 * Holds one stage's load target, number, id, display name and challenge-unlock thresholds as
 * public fields.
 */
using System.Xml.Serialization;

public class StageSelectContextData
{
	public string levelToLoad;
	public int levelNumber;
	public int levelId;
	public int challengeLevelsUnlockedAt;
	public int firstChallengeLevel;
	public string levelName;

	/// <summary>
	/// The argument order differs from the field order: the name comes fourth, then the unlock
	/// threshold, then the first challenge level.
	/// </summary>
	public StageSelectContextData(string levelLoad, int levelNum, int levelID, string name, int challengesUnlockedAt, int firstChallengeInOrder)
	{
		levelToLoad = levelLoad; levelNumber = levelNum; levelId = levelID; levelName = name; firstChallengeLevel = firstChallengeInOrder; challengeLevelsUnlockedAt = challengesUnlockedAt;
	}
}
