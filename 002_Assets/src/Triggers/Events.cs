/*
 * Groups a trigger's events into one element. Register, Unregister, deep copy and destruction are
 * passed on to each child in list order. Add, Remove and Insert edit the list without raising any
 * notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Triggers
{
    [Serializable]
    public class Events : Event
    {
        [NonSerialized]
        public bool expanded = true;

        [SerializeField]
        public List<Event> events;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Makes sure the list exists before Add, Register or the copy code use it.
            if (this.events == null) this.events = new List<Event>();
        }

        public void Add(Event ev)
        {
            this.events.Add(ev);
        }

        public void Remove(Event ev)
        {
            this.events.Remove(ev);
        }

        public void Insert(int index, Event ev)
        {
            this.events.Insert(index, ev);
        }

        protected virtual void OnDestroy()
        {
            // The true flag lets child events that are saved as assets be destroyed too.
            foreach (var ev in this.events)
                UnityEngine.Object.DestroyImmediate(ev, true);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            Events e = base.DeepCopy(trigger, parent) as Events;

            // Replacing the list keeps the copy from sharing children with this group. Each child
            // is copied with the new group as its parent.
            e.events = new List<Event>(this.events.Count);

            foreach (var ev in this.events)
            {
                Event ev2 = ev.DeepCopy(trigger, e) as Event;
                e.events.Add(ev2);
            }

            return e;
        }

        public override void Register()
        {
            foreach (var ev in this.events)
                ev.Register();
        }

        public override void Unregister()
        {
            foreach (var ev in this.events)
                ev.Unregister();
        }
    }
}
