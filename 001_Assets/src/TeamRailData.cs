/*
 * Serializable holders for per-team progress, entities and team data, and for a player's spawn
 * points.
 */
using System;
using System.Collections.Generic;

#region TeamRailData
[Serializable]
public class TeamRailData
{
	public float progressOnRail;
	public float progressOnVisualRail;
	public List<EntityBase> entities;
	public TeamData teamData;
};

class PlayerRailData
{
	public List<RailSpawnPoint> spawnPoints;
};
#endregion
