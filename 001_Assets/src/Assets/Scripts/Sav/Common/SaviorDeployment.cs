/*
 * Spawns a savior from the battle prefab for its type and places it according to how it is
 * deployed. The base Deploy takes the prefab at index 0 for the command's savior type, spawns it
 * through ObjectPool, resets its local scale to the prefab's and returns its SaviorBase component.
 * Each subclass calls that base step, then casts the command to its own command type and passes
 * the extra spawn data to DeploySavior. SpawnSaviorTarget broadcasts a target-location command
 * through the CommandController singleton.
 */
using UnityEngine;

/// <summary>
/// Handles Saviors' basic spawning routines.
/// </summary>
public abstract class SaviorDeployment
{
	protected SaviorDeployment() {
	}
	
	public virtual SaviorBase Deploy(CommandSpawnSavior command) {
		// Instantiate
		var prefab = BattleManager.Instance.GetPrefab(command.saviorInfo.saviorType, 0);
		var obj = ObjectPool.Spawn(prefab);
		// Copying the prefab's scale makes every spawn start from the prefab's size, whatever
		// scale the spawned object had before.
		obj.transform.localScale = prefab.transform.localScale;
		
		// Store
		var type = obj.GetComponent<SaviorBase>();
		
		return type;
	}
	
	/// <summary>
	/// The duration defaults to 0 and is passed into the target command unchanged.
	/// </summary>
	public virtual void SpawnSaviorTarget(int playerId, Vector3 location, float duration=0f) {
		// Create a Command for target
		CommandSaviorTargetLocation commandTarget = new CommandSaviorTargetLocation(playerId, location, duration);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(commandTarget);
	}
}

public class SaviorRailDeployment : SaviorDeployment {
	public SaviorRailDeployment() {
	}
	
	public override SaviorBase Deploy(CommandSpawnSavior command) 
	{
		// Deploy expects a CommandSpawnRailSavior; the as-cast yields null for any other command
		// type.
		var railCommand = command as CommandSpawnRailSavior; // DO NOT DELETE
		
		// Deploy
		var savior = base.Deploy(command) as SaviorAlongRailBase;
		savior.DeploySavior(
			railCommand.saviorInfo.saviorType, 
			railCommand.PlayerId, 
			railCommand.spawnRailId, 
			railCommand.spawnLocation);
		
		return savior;
	}
}

public class SaviorPlayerCastleDeployment : SaviorDeployment {
	public SaviorPlayerCastleDeployment() {
	}
	
	public override SaviorBase Deploy(CommandSpawnSavior command) 
	{
		var railCommand = command as CommandSpawnRailSavior; // DO NOT DELETE
		
		// Deploy
		var savior = base.Deploy(command) as SaviorAlongRailBase;
		savior.DeploySavior(
			railCommand.saviorInfo.saviorType, 
			railCommand.PlayerId, 
			railCommand.spawnRailId, 
			railCommand.spawnLocation);
		
		return savior;
	}
}

public class SaviorGroundDeployment : SaviorDeployment {
	public SaviorGroundDeployment() {
	}
	
	public override SaviorBase Deploy(CommandSpawnSavior command) 
	{
		// Deploy expects a CommandSpawnGroundSavior; the as-cast yields null for any other command
		// type.
		var groundCommand = command as CommandSpawnGroundSavior; // DO NOT DELETE
		var savior = base.Deploy(command);
		
		// Setup for movement and rotation
		savior.transform.position = groundCommand.spawnLocation;
		// Position and rotation are set before DeploySavior runs, so the savior already stands at
		// its spawn pose when it is activated.
		savior.transform.rotation = groundCommand.spawnRot;
			
		// Deploy
		savior.DeploySavior(
			groundCommand.saviorInfo.saviorType, 
			groundCommand.PlayerId);
		
		return savior;
	}
}
