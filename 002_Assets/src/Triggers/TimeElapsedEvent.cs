/*
 * One-shot event that, once registered, waits a delay on a coroutine run by the trigger's
 * controller and then fires once. Unregister stops the wait if it is still pending.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Triggers
{
    [Serializable]
    public class TimeElapsedEvent : Event
    {
        IEnumerator enumerator;

        public Entry secondsEntry { get { return this.descriptor.entries[0]; } }

        public override void Initialize(Trigger trigger, Element parent = null)
        {
            base.Initialize(trigger, parent);

            this.CreateEntries();
        }

        public override void Register()
        {
            this.enumerator = Run();
            this.trigger.controller.StartCoroutine(this.enumerator);
        }
       
        private IEnumerator Run()
        {
            // The delay is read as a boxed float when the coroutine starts during Register, so
            // later edits to the entry do not change a pending wait.
            float seconds = (float) this.secondsEntry.Resolve();

            yield return new WaitForSeconds(seconds);

            // Fires with a null context. Firing again requires another Register.
            if (this.Fired != null) this.Fired(null);
        }

        public override void Unregister()
        {
            this.trigger.controller.StopCoroutine(this.enumerator);
            this.enumerator = null;
        }

        private void CreateEntries()
        {
            this.descriptor.entries.Clear();

            Entry seconds = new Entry(this.trigger);
            seconds.dataType = typeof(float);
            seconds.name = "seconds";
            seconds.type = EntryType.Value;
            this.descriptor.entries.Add(seconds);
        }
    }
}
