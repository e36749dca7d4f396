using UnityEngine;
using System;

[Serializable]
public class SpawnUnitCommand{
    public EntityType type;
    public int spawnRail;       //define paths in the units spawn, skip this if the wave is using a selected path
    public int railToPath = -1; //this is so waves will work off a selected path
    public float waitUntilSpawn = 0.5f;

    public override string ToString() {
        return "Unit Type " + type + " " + spawnRail + " assigned to " + railToPath;
    }
    public void Copy(SpawnUnitCommand rhs) {
        type = rhs.type;
        spawnRail = rhs.spawnRail;
        railToPath = rhs.railToPath;
        waitUntilSpawn = rhs.waitUntilSpawn;
    }
}
