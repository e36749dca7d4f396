/*
 * Holds one type's spawn data and forwards SpawnUnit calls, with their rail arguments, to its
 * spawnBehavior callback.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public SpawnUnitData data;

    void OnDestroy()
    {
        data = null;
    }

    public void AssignData(SpawnUnitData newData)
    {
        data = newData;
    }

    public void SpawnUnit(int railId, int travelToRail)
    {
        data.spawnBehavior(data, railId, travelToRail);
    }
}
