/*
 * A buff on one target. It applies the data and schedules removal after the given time. It
 * recycles itself either then or, with the timer stopped, as soon as its target is reported
 * leaving; reports about any other entity are ignored.
 */
using UnityEngine;

public class BuffSingle : Buff {

    #region Members

    protected EntityBase targetEntity;

    #endregion  // Members
    #region Public Implementation

    public void ApplyBuffToEntity(float time, EntityBase entity)
    {
        targetEntity = entity;
        ApplyEffect(targetEntity);
        this.InvokeAsCoroutine(OnBuffEnded, time);
    }

    public override void RemoveEntityFromBuff(EntityBase entity)
    {
        if (entity == targetEntity)
        {
            StopAllCoroutines();
            BuffManager.Instance.RecycleBuff(this);
        }
    }

    #endregion  // Public Implementation
    #region Protected Implementation

    protected void OnBuffEnded()
    {
        RemoveEffect(targetEntity);
        BuffManager.Instance.RecycleBuff(this);
    }

    #endregion  // Protected Implementation
}
