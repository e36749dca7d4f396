/*
 * Wraps a nested Conditions group as one condition that holds only when every child holds. It
 * stops at the first false, and an empty group yields true. The group is destroyed with this
 * element and deep-copied with this element as its parent.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class AndCondition : Condition
    {
        [NonSerialized] public bool expanded = true;

        public Conditions conditions;

        public override bool Evaluate()
        {
            foreach (Condition condition in conditions.conditions)
            {
                if (!condition.Evaluate())
                    return false;
            }
            return true;
        }

        protected virtual void OnDestroy()
        {
            DestroyImmediate(conditions, true);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            var copy = base.DeepCopy(trigger, parent) as AndCondition;
            copy.conditions = conditions.DeepCopy(trigger, copy) as Conditions;
            return copy;
        }
    }
}
