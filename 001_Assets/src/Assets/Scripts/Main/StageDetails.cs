/*
 * A serializable record of one stage's payouts, rewards and progress, stored as plain fields.
 */
using System;

[Serializable]
public class StageDetails
{
	public int levelNumber;

	public int stageNumber;

	public int difficultyNumber;

	public int initialGoldPayOut;

	public int persistentGoldPayout;

	public int experiencePayOut;

	public int minGraviteReward;

	public int maxGraviteReward;

	/// <summary>
	/// An int flag rather than a bool.
	/// </summary>
	public int isLocked;

	public int highScore;

	public int starsUnlocked;

	public bool justUnlocked;
}
