/*
 * Branching action that evaluates its condition group once per Run and then runs either the then
 * group or the else group, never both. Copying and destruction cover all three child elements.
 */
using System;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class IfThenElseAction : Action
    {
        [NonSerialized]
        public bool expanded = true;

        [SerializeField]
        public Conditions conditions;

        [SerializeField]
        public Actions actions;
        [SerializeField]
        public Actions elseActions;

        public override void Run()
        {
            if (this.conditions.Evaluate())
            {
                this.actions.Run();
            }
            else
            {
                this.elseActions.Run();
            }
        }

        protected virtual void OnDestroy()
        {
            DestroyImmediate(this.conditions, true);
            DestroyImmediate(this.actions, true);
            DestroyImmediate(this.elseActions, true);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            IfThenElseAction e = base.DeepCopy(trigger, parent) as IfThenElseAction;

            // Each child is copied with the new action as its parent, so the copy shares no
            // sub-elements with this one.
            e.conditions = this.conditions.DeepCopy(trigger, e) as Conditions;
            e.actions = this.actions.DeepCopy(trigger, e) as Actions;
            e.elseActions = this.elseActions.DeepCopy(trigger, e) as Actions;

            return e;
        }
    }
}
