/*
 * Base for buff components. Each buff keeps one EntityBuffData that points back to itself, so
 * whoever holds that data can reach and notify the buff. Subclasses decide how an entity leaves
 * the buff.
 */
using UnityEngine;

public abstract class Buff : MonoBehaviour {

    [NotEditable]
    public EntityBuffData buffData = new EntityBuffData();

    public void AssignNewBuffStats(BuffType type, float buffPower)
    {
        buffData.buffType = type;
        buffData.buffPower = buffPower;
        buffData.linkedBuff = this;
    }

    protected void ApplyEffect(EntityBase entity)
    {
        entity.AddBuff(buffData);
    }

    protected void RemoveEffect(EntityBase entity)
    {
        entity.RemoveBuff(buffData);
    }

	public abstract void RemoveEntityFromBuff(EntityBase entity);
}
