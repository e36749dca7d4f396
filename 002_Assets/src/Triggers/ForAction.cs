/*
 * Loop action that sets up a variable entry and from and to entries. On Run it writes the loop
 * counter into the named trigger variable and runs its nested action group once for each integer
 * from the start value up to, but not including, the end value.
 */
using System;

namespace Triggers
{
    [Serializable]
    public class ForAction : Action
    {
        [NonSerialized]
        public bool expanded = true;

        public Actions actions;

        /// <summary>
        /// These three accessors rely on CreateEntries adding the entries in exactly this order.
        /// </summary>
        public Entry varEntry { get { return this.descriptor.entries[0]; } }
        public Entry fromEntry { get { return this.descriptor.entries[1]; } }
        public Entry toEntry { get { return this.descriptor.entries[2]; } }

        public override void Initialize(Trigger trigger, Element parent = null)
        {
            base.Initialize(trigger, parent);

            this.CreateEntries();
        }

        public override void Run()
        {
            Variable variable = this.trigger.GetVariable(this.varEntry.variableName);

            // The resolved values are unboxed directly to int, so each entry must yield a boxed
            // int.
            int from = (int) this.fromEntry.Resolve();
            int to = (int) this.toEntry.Resolve();

            variable.Set(from);

            // Trace with from 0 and to 3: the variable is set to 0 and the actions run, then it
            // becomes 1 and 2 with a run each, and finally 3, when the test fails. The body runs
            // three times and the variable ends equal to to. If from is not below to, the body
            // never runs, but the variable still holds from.
            for (int i = from; i < to; variable.Set(++i))
                actions.Run();
        }

        protected virtual void OnDestroy()
        {
            DestroyImmediate(this.actions, true);
        }

        private void CreateEntries()
        {
            // Clearing first means repeated Initialize calls leave exactly three entries, with
            // defaults 0 and 10.
            this.descriptor.entries.Clear();

            Entry prop = new Entry(this.trigger);
            prop.dataType = typeof(Variable);
            prop.name = "variable";
            prop.type = EntryType.Variable;
            this.descriptor.entries.Add(prop);

            Entry from = new Entry(this.trigger);
            from.dataType = typeof(int);
            from.value = 0;
            from.name = "from";
            from.type = EntryType.Value;
            this.descriptor.entries.Add(from);

            Entry to = new Entry(this.trigger);
            to.dataType = typeof(int);
            to.name = "to";
            to.value = 10;
            to.type = EntryType.Value;
            this.descriptor.entries.Add(to);
        }

        public override Element DeepCopy(Trigger trigger, Element parent = null)
        {
            ForAction e = base.DeepCopy(trigger, parent) as ForAction;

            e.actions = this.actions.DeepCopy(trigger, e) as Actions;

            return e;
        }
    }
}
