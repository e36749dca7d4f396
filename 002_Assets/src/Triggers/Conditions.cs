/*
 * Holds a list of conditions and evaluates them as one condition that is true only when each child
 * is true. It creates its list on enable and owns its children, so destroying it destroys them.
 * DeepCopy copies each child with the new group as its parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class Conditions : Condition
    {
        [NonSerialized] public bool expanded = true;

        public List<Condition> conditions;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (conditions == null)
                conditions = new List<Condition>();
        }

        public void Add(Condition condition)
        {
            conditions.Add(condition);
        }

        public void Remove(Condition condition)
        {
            conditions.Remove(condition);
        }

        public override bool Evaluate()
        {
            // Stops at the first false child, so later children are not evaluated; an empty list
            // gives true.
            foreach (Condition condition in conditions)
            {
                if (!condition.Evaluate())
                    return false;
            }
            return true;
        }

        protected virtual void OnDestroy()
        {
            // True allows destroying children that are saved as assets.
            foreach (Condition condition in conditions)
                DestroyImmediate(condition, true);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            var copy = base.DeepCopy(trigger, parent) as Conditions;
            copy.conditions = new List<Condition>(conditions.Count);
            foreach (Condition condition in conditions)
            {
                var temp = condition.DeepCopy(trigger, copy) as Condition;
                copy.conditions.Add(temp);
            }

            return copy;
        }
    }
}
