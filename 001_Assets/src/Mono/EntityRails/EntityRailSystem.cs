using System.Collections.Generic;
using Triggers;
using UnityEngine;


/// <summary>
/// Entity rail sysetm is a set of entity rails that connect to one another.
/// The system manages all the entities that are within it, including being aware of their team units.
/// </summary>
public class EntityRailSystem : MonoBehaviour
{
    /// <summary>
    /// The paths that this system uses to define the rails.
    /// </summary>
    public EntityPath[] entityPaths;


    /// <summary>
    /// The max number of units that can exist on the rail for each team
    /// </summary>
    public int maxUnitsPerTeam = 100;

    private List<EntityRail> entityRails = new List<EntityRail>();

    public bool Active
    {
        get
        {
            for (int r = 0; r < entityRails.Count; r++)
            {
                EntityRail rail = entityRails[r];
                if (
                    !rail.Active)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public int PointCount
    {
        get
        {
            if (!Active)
            {
                return 0;
            }

            int numInSystem = 0;
            for(int r = 0; r < entityRails.Count; r++)
            {
                EntityRail rail = entityRails[r];

                numInSystem += rail.PointCount;
            }

            return numInSystem;
        }
    }

    public int NumberOfRails
    {
        get
        {
            return entityRails.Count;
        }
    }

    /// <summary>
    /// Keep track of any edge collisions are are currently on this system of rails
    /// </summary>
    public List<CircleCollision> EdgeRailCollisions
    {
        get; private set;
    }

    public void SetupSystem(int railSystemId)
    {
        EdgeRailCollisions = new List<CircleCollision>(maxUnitsPerTeam);

        setupAllRails();
    }

    public int TeamUnitsInSystem(int teamId)
    {
        int numInSystem = 0;
        for(int r = 0; r < entityRails.Count; r++)
        {
            EntityRail rail = entityRails[r];

            numInSystem += rail.TeamUnitsOnRail(teamId);
        }

        return numInSystem;
    }

    public int MostCrystalsOnASide()
    {
        BattleManager battleManager = BattleManager.Instance;

        int numTeams = battleManager.GetTeamCount();
        int[] teamRailCount = new int[numTeams];

        for (int r = 0; r < entityRails.Count; r++)
        {

            EntityRail rail = entityRails[r];

            int numPlayers = battleManager.GetPlayerCount();
            for (int i = 0; i < numPlayers; i++)
            {
                int railCountOnRail = rail.GetSpawnPointList(i).Count;
                int teamId = battleManager.GetPlayerTeamData(i).teamId;

                teamRailCount[teamId] += railCountOnRail;
            }

        }

        int bestCount = 0;
        for (int t = 0; t < teamRailCount.Length; t++)
        {
            int railCount = teamRailCount[t];

            if (railCount > bestCount)
            {
                bestCount = railCount;
            }

        }

        return bestCount;
    }

    /// <summary>
    /// Keep track of any edge collisions are are currently on this system of rails
    /// </summary>
    public void AddEdgeCollision(CircleCollision collision)
    {
        EdgeRailCollisions.Add(collision);
    }

    /// <summary>
    /// Remove a edge collision from our system
    /// </summary>
    public void RemoveEdgeCollision(CircleCollision collision)
    {
        Utils.RemoveUnordered(EdgeRailCollisions, collision);

    }

    private void setupAllRails()
    {
        for (int i = 0; i < entityPaths.Length; i++)
        {
            EntityPath path = entityPaths[i];

            for(int j = 0; j < path.pathRails.Length; j++)
            {
                EntityRail rail = path.pathRails[j];

                Utils.AddUnique(entityRails, rail);
                rail.SetParentRailSystem(this);
            }

        }
    }

    /// <summary>
    /// Retrieve the rail registered to our system by its index.
    /// </summary>
    /// <param name="railIndex"></param>
    /// <returns></returns>
    public EntityRail GetRailByIndex(int railIndex)
    {
        int i = railIndex;
        if(railIndex >= entityRails.Count || i < 0)
        {
            return null;
        }

        return entityRails[railIndex];
    }

    private bool checkIfAnyCrystalsOnSide(int playerId)
    {
        for (int r = 0; r < entityRails.Count; r++)
        {

            EntityRail rail = entityRails[r];

            int numSpawnPoints = rail.GetSpawnPointList(playerId).Count;

            if (numSpawnPoints > 0)
            {
                return true;
            }
        }

        return false;
    }

    public EntityBase GetClosestUnitOnSystem(int teamId)
    {
        float closestDist = float.MaxValue;
        EntityBase closestUnit = null;

        foreach (EntityPath path in entityPaths)
        {
            EntityBase foundBase = null;
            float foundDist = path.FindClosestUnitOnPath(teamId, ref foundBase);

            if (foundDist < closestDist)
            {
                closestDist = foundDist;
                closestUnit = foundBase;
            }
        }

        return closestUnit;
    }

    /// <summary>
    /// Is there space for the unit to spawn on this rail?
    /// </summary>
    /// <param name="playerId"></param>
    /// <returns></returns>
    public bool CanSpawnOnRail(int playerId)
    {
        return checkIfAnyCrystalsOnSide(playerId);
    }

    /// <summary>
    /// Check if we can spawn on the rail, and if we have the space to spawn enough units for all towers that this player controls
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="numToSpawn"></param>
    /// <returns></returns>
    public bool CanSpawnOnRail(int playerId, int numToSpawn)
    {
        bool canSpawnOnRail = checkIfAnyCrystalsOnSide(playerId);

        TeamData teamData = BattleManager.Instance.GetPlayerTeamData(playerId);
        int numInSystem = TeamUnitsInSystem(teamData.teamId);

        bool hasSpace = numInSystem + numToSpawn <= maxUnitsPerTeam;

        if (canSpawnOnRail)
        {
            return hasSpace;
        }

        return false;
    }
}
