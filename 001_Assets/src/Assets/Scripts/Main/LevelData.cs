/*
 * Holds the chosen level id, difficulty and each player's selected saviors, in a form Unity can
 * serialize.
 */
using System;
using Triggers;
using UnityEngine;

[Serializable]
public class LevelData
{
	public int currLevelId;

	public DifficultyType currDifficulty = DifficultyType.Easy;

	public SelectedSaviorInfo[] player1SelectedSaviors;

	public SelectedSaviorInfo[] player2SelectedSaviors;
}
