/*
 * Reports a completed stage by carrying its level number and stage number.
 */
using UnityEngine;

public class CommandStageComplete : UserCommand
{
    public int levelNumber, stageNumber;

    public CommandStageComplete(int levelNum, int stageNum) : base(CommandId.StageComplete)
    {
        levelNumber = levelNum;
        stageNumber = stageNum;
    }
}
