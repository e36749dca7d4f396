/*
 * Carries the chosen level, stage and difficulty; the difficulty defaults to 0 when omitted.
 */
using UnityEngine;

public class CommandStageSelected : UserCommand 
{
	public int levelNumber, stageNumber, difficultyNumber;

	public CommandStageSelected(int levelNum, int stageNum, int difficulty = 0) : base(CommandId.StageSelected)
    {
		levelNumber = levelNum;
		stageNumber = stageNum;
		difficultyNumber = difficulty;
    }
}
