/*
 * Serializable spawn cost and gold settings for one entity type, with defaults.
 */
using System;

[Serializable]
public class EntitySpawnableData
{
	public int goldOnDeath;
	public int cost = 100;
	public int goldTickIncrease = 10;
	public int maxOutOnField = 100;
}
