/*
 * Holds the map's tower foundations and, for each player, the list of towers that player may
 * build, and carries out tower placement requests. Initialize must run before any per-player call:
 * it builds one spawn list per player from that player's prefabs, then gives each foundation its
 * index and this map. A placement finds the player's entry for the tower type and checks that a
 * battle is running, that the player can pay and that the foundation accepts the player. It then
 * broadcasts a gold change and tells the foundation to place the tower.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerFoundationMap : MonoBehaviour {
    [NotEditable]
    public TowerFoundation[] towerFoundations;

    private List<SpawnTowerData>[] playerToTowerSpawningData;

    public int NumberOfFoundations {
        get { return towerFoundations.Length; }
    }

    /// <summary>
    /// Returns null both for an index outside the array and for a foundation whose object is
    /// inactive in the hierarchy.
    /// </summary>
    public TowerFoundation GetFoundation(int foundationId) {
        if (foundationId >= 0 && foundationId < towerFoundations.Length) {
            return towerFoundations[foundationId].gameObject.activeInHierarchy ? towerFoundations[foundationId] : null;
        }
        return null;
    }

    public void Initialize() {
        int playerCount = BattleManager.Instance.GetPlayerCount();
        playerToTowerSpawningData = new List<SpawnTowerData>[playerCount];
        for (int i = 0; i < playerCount; ++i) {
            playerToTowerSpawningData[i] = new List<SpawnTowerData>();
            FillSpawningData(i);
        }
        for (int i = 0; i < towerFoundations.Length; ++i) {
            towerFoundations[i].Initialize(i, this);
        }
    }

    public int PlayerBuildableTowerFoundationCount(int playerId) {
        int result = 0;
        foreach (TowerFoundation foundation in towerFoundations) {
            if (foundation.CanSpawnTower(playerId)) {
                result++;
            }
        }
        return result;
    }

    public bool CanSpawn(int playerId, EntityType towerType, int towerLocationId) {
        var towersData = GetSpawningData(playerId);
        var towerData = GetTowerData(towersData, towerType);
        if (towersData != null && towerData != null) {
            return CanSpawn(towerData, playerId, towerLocationId);
        }
        return false;
    }

    /// <summary>
    /// With overridePlayerCheck set, the battle, gold and foundation checks are all skipped, but
    /// the player's list and a matching tower type are still required.
    /// </summary>
    public void SpawnTower(int playerId, int towerLocationId, EntityType towerType, bool overridePlayerCheck = false) {
        var towersData = GetSpawningData(playerId);
        if (towersData == null) {
            return;
        }
        var towerData = GetTowerData(towersData, towerType);
        if (towerData == null) {
            return;
        }
        if (!overridePlayerCheck && !CanSpawn(towerData, playerId, towerLocationId)) {
            return;
        }
        // The cost is negated, so a spawnCost of 50 becomes a change of -50, sent along with the
        // tower's gold tick increase. The charge is broadcast before the foundation places the
        // tower.
        CommandChangePlayerGold changeGold = new CommandChangePlayerGold(playerId, -towerData.spawnCost, towerData.spawnTickInc);
        CommandController.Instance.BroadcastCommand(changeGold);
        var foundation = towerFoundations[towerLocationId];
        foundation.PlaceTower(playerId, towerData);
    }

    public List<SpawnTowerData> GetSpawningData(int playerId) {
        return playerToTowerSpawningData[playerId];
    }

    private bool CanSpawn(SpawnTowerData towerData, int playerId, int towerLocationId) {
        if (BattleManager.Exists && BattleManager.battleGoing) {
            bool playerAffordTower = BattleManager.Instance.CanPlayerAfford(playerId, towerData.spawnCost);
            bool towerSpawnPossible = towerFoundations[towerLocationId].CanSpawnTower(playerId);
            return playerAffordTower && towerSpawnPossible;
        }
        return false;
    }

    /// <summary>
    /// Linear search: if several entries share a type, the first one wins, and null means the
    /// player has no tower of that type.
    /// </summary>
    private SpawnTowerData GetTowerData(List<SpawnTowerData> towersData, EntityType towerType) {
        for (int i = 0; i < towersData.Count; ++i) {
            var towerData = towersData[i];
            if (towerData.type == towerType) {
                return towerData;
            }
        }
        return null;
    }

    private void FillSpawningData(int playerId) {
        var towerPrefabs = BattleManager.Instance.GetPlayerEntityPrefabs(playerId);
        var towersSpawningData = GetSpawningData(playerId);
        for (int i = 0; i < towerPrefabs.Count; ++i) {
            var towerPrefabData = towerPrefabs[i];
            // Prefabs without an EntityTower component are skipped, so only towers enter the spawn
            // list. Cost and tick increase come from the type's shared tower data.
            var towerComponent = towerPrefabData.prefab.GetComponent<EntityTower>();
            if (towerComponent == null) {
                continue;
            }
            EntityTowerData towerData;
            BattleManager.Instance.GetEntitySharedData(towerPrefabData.type, out towerData);
            SpawnTowerData spawnData = new SpawnTowerData {
                prefab = towerPrefabData.prefab,
                spawnCost = towerData.cost,
                spawnTickInc = towerData.goldTickIncrease,
                type = towerPrefabData.type,
                damageType = towerPrefabData.damageType
            };
            towersSpawningData.Add(spawnData);
        }
    }
}
