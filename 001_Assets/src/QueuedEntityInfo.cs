/*
 * Holds what a spawner needs to create an entity and where to send it. Assign copies all eight
 * fields from another instance, so prefab and spawnParent end up referencing the same objects.
 */
using UnityEngine;

/// <summary>
/// Base data for multiple entities to be spawned
/// </summary>
public class QueuedEntityInfo
{
    public GameObject prefab;

    public EntityType type;
    public DamageType damageType;

    public int teamLayer;

    public float unitRadius;

    public int playerId;

    public Transform spawnParent;

    public int travelToRail;

    public void Assign(QueuedEntityInfo info)
    {
        this.prefab = info.prefab;
        this.type = info.type;
        this.damageType = info.damageType;
        this.teamLayer = info.teamLayer;
        this.unitRadius = info.unitRadius;
        this.playerId = info.playerId;
        this.spawnParent = info.spawnParent;
        this.travelToRail = info.travelToRail;
    }
}
