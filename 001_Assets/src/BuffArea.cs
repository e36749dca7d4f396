/*
 * An area buff. On apply it queries circle overlaps around a point, keeps each live entity hit,
 * applies the buff data to it and schedules OnBuffEnded after the given time. Ending removes the
 * effect from every kept entity and returns the buff to BuffManager for recycling. An entity can
 * also leave early; when the last one leaves, the pending timer is stopped and the buff is
 * recycled at once.
 */
using UnityEngine;
using System;

public class BuffArea : Buff {

    #region Members

    protected int numEntities;
    protected EntityBase[] entities;

    #endregion  // Members
    #region Unity Hooks

    protected void Awake()
    {
        // Sized to the highest unit cap so one buff can hold every entity it might hit.
        int maxEntityUnits = BattleManager.Instance.HighestUnitCap();
        entities = new EntityBase[maxEntityUnits];
    }

    #endregion  // Unity Hooks
    #region Public Implementation

    public void ApplyBuffToArea(float time, Vector3 center, float radius, int layerMask)
    {
        CircleCollision[] colliders = BattleManager.GetOverlapCircleArray();
        int hitCount = CollisionManager.OverlapCircle(center, radius, colliders, layerMask, 0, true);
        numEntities = 0;

        for (int i = 0; i < hitCount; ++i)
        {
            EntityBase hitEntity = colliders[i].GetComponent<EntityBase>();
            if (hitEntity != null && hitEntity.IsAlive())
            {
                entities[numEntities++] = hitEntity;
                ApplyEffect(hitEntity);
            }
        }

        this.InvokeAsCoroutine(OnBuffEnded, time);
    }

    public override void RemoveEntityFromBuff(EntityBase entity)
    {
        int index = Array.FindIndex(entities, x => x == entity);
        if (index == -1)
            return;

        // Swap-remove keeps kept entities packed in [0, numEntities): removing index 1 of 3 moves
        // index 2 into slot 1 and clears slot 2.
        numEntities--;
        Utils.Swap<EntityBase>(entities, index, numEntities);
        entities[numEntities] = null;

        if (numEntities == 0)
        {
            StopAllCoroutines();
            BuffManager.Instance.RecycleBuff(this);
        }
    }

    #endregion  // Public Implementation
    #region Protected Implementation

    protected void OnBuffEnded()
    {
        for (int i = 0; i < numEntities; ++i)
        {
            EntityBase entity = entities[i];
            RemoveEffect(entity);
            entities[i] = null;
        }

        BuffManager.Instance.RecycleBuff(this);
    }

    #endregion  // Protected Implementation
}
