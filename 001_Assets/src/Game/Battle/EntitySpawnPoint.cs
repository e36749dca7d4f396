/*
 * Caches the required EntityBase on Awake, so other code can reach this spawn point's entity
 * through myEntity. It also requires a CircleCollision.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(EntityBase), typeof(CircleCollision))]
[DisallowMultipleComponent]
public class EntitySpawnPoint : MonoBehaviour
{
    #region Properties (public)
    [NonSerialized]
    public EntityBase myEntity;
    #endregion

    #region Methods (Unity)
    void Awake()
    {
        myEntity = GetComponent<EntityBase>();
    }
    #endregion
}
