/*
 * Each call takes the next spawn command from a WaveController and, unless it is null, of type
 * NumTypes, on rail -1, or lacks prefab data for the player, sets the brain's wait and broadcasts
 * a spawn command and a wave-launch notice for its rail.
 */
using UnityEngine;


public class WaveProcessor {

	AiBrain brain;

	public void Initialize(AiBrain Brain)	{
		brain = Brain;
	}
	
	/// <summary>
	/// Initialize must run first, since brain is used once a unit comes back.
	/// </summary>
	public void Process(WaveController waves) {
		if (waves == null)
			return;

		SpawnUnitCommand current = waves.GetUnit(); //Gets the next unit to spawn.
		if (current != null) {
			SpawnUnitCommand loadedCommand = current;
            EntityType spawnCommand = loadedCommand.type;
            switch (spawnCommand) {
                case EntityType.NumTypes:
                    return;
            }
            if (loadedCommand.spawnRail == -1) {
				return;
			}
            brain.SetWaitBetweenActions(loadedCommand.waitUntilSpawn);
			EntityPrefabData loadedUnitData = BattleManager.Instance.GetPlayerEntityPrefabData(brain.playerId, loadedCommand.type);
			if(loadedUnitData == null)
				return;

			CommandSpawnUnit c = new CommandSpawnUnit(brain.playerId, loadedCommand.type, loadedCommand.spawnRail, loadedCommand.railToPath, false);
			CommandController.Instance.BroadcastCommand(c);

			//Wave behaviour
			CommandController.Instance.BroadcastCommand(new CommandUnitLaunchedFromWave(loadedCommand.spawnRail));
		}


	}
}
