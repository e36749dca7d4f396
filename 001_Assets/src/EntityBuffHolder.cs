/*
 * Fixed-size buff list for one entity. Slots [0, numCurrBuffs) hold the active data, with at most
 * one entry per buff type. Adding a type that is already present, or adding when the list is full,
 * evicts an entry. The evicted entry's owning Buff is told to drop the entity before its slot is
 * overwritten.
 */
using UnityEngine;
using System;

public class EntityBuffHolder {

    public EntityBuffData[] currBuffs;
    public int numCurrBuffs;

    #region Public Implementation

    public void AddBuff(EntityBuffData newBuff, EntityBase entity)
    {
        for (int i = 0; i < numCurrBuffs; ++i)
        {
            EntityBuffData currBuff = currBuffs[i];
            if (currBuff.buffType == newBuff.buffType)
            {
                // The same type replaces rather than stacks; the old buff is told first so it
                // stops tracking this entity.
                currBuffs[i].linkedBuff.RemoveEntityFromBuff(entity);
                currBuffs[i] = newBuff;
                return;
            }
        }

        if (numCurrBuffs == currBuffs.Length)
        {
            Debug.Log("The buff limit is breached. Time to overwrite the stacking limit. User knows about this case though.");
            // When full, slot 0 is evicted. With a limit of 3 and three different types held, a
            // fourth type replaces whatever sits in slot 0.
            currBuffs[0].linkedBuff.RemoveEntityFromBuff(entity);
            currBuffs[0] = newBuff;
        }
        else
        {
            currBuffs[numCurrBuffs] = newBuff;
            numCurrBuffs++;
        }
    }

    public void RemoveBuff(EntityBuffData removeBuff, EntityBase entity)
    {
        int index = Array.FindIndex(currBuffs, x => x == removeBuff);
        if (index == -1)
        {
            Debug.LogError(EC.Buff_CannotRemoveBuff);
            return;
        }

        // The removed entry is swapped to the last live slot, then its buff is notified and the
        // slot cleared, keeping live entries packed.
        numCurrBuffs--;
        Utils.Swap<EntityBuffData>(currBuffs, index, numCurrBuffs);
        currBuffs[numCurrBuffs].linkedBuff.RemoveEntityFromBuff(entity);
        currBuffs[numCurrBuffs] = null;
    }

    public bool HasBuff(EntityBuffData hasThisBuff, EntityBase entity)
    {
        Debug.Log("numCurrBuffs = ");
        int index = Array.FindIndex(currBuffs, x => x == hasThisBuff);
        Debug.Log((index >= 0));
        return index >= 0;
    }

    public bool HasBuffType(BuffType buffType)
    {
        for (int i = 0; i < numCurrBuffs; ++i)
        {
            if (currBuffs[i].buffType == buffType)
                return true;
        }
        return false;
    }

    public void Clear(EntityBase effectedEntity)
    {
        for (int i = 0; i < numCurrBuffs; ++i)
        {
            Buff linkedBuff = currBuffs[i].linkedBuff;
            // Unity's bool conversion skips linked buffs that are null or whose object was
            // destroyed.
            if (linkedBuff)
            {
                linkedBuff.RemoveEntityFromBuff(effectedEntity);
            }
            currBuffs[i] = null;
        }
        numCurrBuffs = 0;
    }

    #endregion  // Public Implementation
}
