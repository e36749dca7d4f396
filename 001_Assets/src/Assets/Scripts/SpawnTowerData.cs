/*
 * Plain data describing one tower to spawn, read by TowerFoundation.PlaceTower.
 */
using UnityEngine;

public class SpawnTowerData 
{
	public EntityType type;
	public DamageType damageType;
	
	public GameObject prefab;
	public int spawnCost;
	public int spawnTickInc;
}
