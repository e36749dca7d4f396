using UnityEngine;

// How a type of AI brain plays, one row of the AI data by brain type (PersistentDataManager.GetAiData).
public class Personality
{
	public float closestArmyOnRail;     // Weight for the rails where the enemy army came furthest
	public float bigSpender;            // Weight for the costliest units and towers
	public float masterTactician;       // Weight for the units whose damage the enemies on the rail are weak to
	public float canAffordWeight;       // Weight for the units the brain can pay for now
	public float timeBetweenActions;    // Seconds the brain waits between its actions
}
