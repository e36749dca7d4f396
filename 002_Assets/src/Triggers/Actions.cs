/*
 * Groups actions into a list that runs as a single action, so blocks of actions can nest inside
 * other elements. The list is created on enable when it is absent, and the children run in list
 * order. Destroying the group destroys each child. DeepCopy rebuilds the list from copies whose
 * parent is the new group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class Actions : Action
    {
        [NonSerialized] public bool expanded = true;

        [SerializeField] public List<Action> actions;

        public override void Run()
        {
            foreach (Action action in actions)
                action.Run();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (actions == null)
                actions = new List<Action>();
        }

        public void Add(Action action)
        {
            actions.Add(action);
        }

        public void Remove(Action action)
        {
            actions.Remove(action);
        }

        protected virtual void OnDestroy()
        {
            // Passing true lets Unity destroy children that are saved as assets.
            foreach (Action action in actions)
                DestroyImmediate(action, true);
        }


        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            var copy = base.DeepCopy(trigger, parent) as Actions;
            copy.actions = new List<Action>(actions.Count);
            foreach (Action action in actions)
            {
                var temp = action.DeepCopy(trigger, copy) as Action;
                copy.actions.Add(temp);
            }

            return copy;
        }
    }
}
