/*
 * Condition that is true when any child in its condition group is true.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class OrCondition : Condition
    {
        [NonSerialized]
        public bool expanded = true;

        public Conditions conditions;

        public override bool Evaluate()
        {
            // Evaluation stops at the first true child, so the children after it are not
            // evaluated. An empty group yields false.
            foreach (var cond in this.conditions.conditions)
                if (cond.Evaluate())
                    return true;

            return false;

        }

        protected virtual void OnDestroy()
        {
            DestroyImmediate(this.conditions, true);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            OrCondition e = base.DeepCopy(trigger, parent) as OrCondition;

            e.conditions = this.conditions.DeepCopy(trigger, e) as Conditions;

            return e;
        }
    }
}
