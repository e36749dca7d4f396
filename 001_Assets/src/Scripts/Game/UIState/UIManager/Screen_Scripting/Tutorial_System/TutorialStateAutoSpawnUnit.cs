using UnityEngine;

public class TutorialStateAutoSpawnUnit : TutorialState
{
	//simple struct to store the unit and then what rail this should be spawned to (for allied units)
	[System.Serializable]
	public struct SpawnUnitData
	{
		public EntityType type;
		public int railId;
	}

	public SpawnUnitData[] spawnUnits;

	//which player to spawn for
	public int playerId;

	override public void OnEnterState()
	{
		base.OnEnterState();

		//spawn all units
		for(int i = 0; i < spawnUnits.Length; i++)
		{
			SpawnUnitData curData = spawnUnits[i];

			//broadcast spawn unit command with the id of the unit, the rail and the fact that this is a tutorial, so hide the icons
			CommandSpawnUnit createdCmd = new CommandSpawnUnit(playerId, curData.type, curData.railId, -1, true);
			CommandController.Instance.BroadcastCommand(createdCmd);
		}

		MoveToNextState();
	}
}
