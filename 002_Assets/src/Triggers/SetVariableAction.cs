/*
 * Action that writes a resolved value into a named trigger variable. It keeps its value entry in
 * step with that variable: whenever the variable entry reports a change, the value entry is reset
 * to a literal holding the default for the variable's data type.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Triggers
{
    public class SetVariableAction : Action, ISerializationCallbackReceiver
    {
        public Entry varEntry { get { return this.descriptor.entries[0]; } }
        public Entry valueEntry { get { return this.descriptor.entries[1]; } }

        public override void Initialize(Trigger trigger, Element parent = null)
        {
            base.Initialize(trigger, parent);

            this.CreateEntries();
        }

        public override void Run()
        {
            Variable variable = this.trigger.GetVariable(this.varEntry.variableName);
            object resolved = this.valueEntry.Resolve();

            // GetVariable returns null for an unknown name, so the named variable must exist on
            // the trigger.
            variable.Set(resolved);
        }

        void OnDisable()
        {
            this.varEntry.Changed -= OnValueChanged;
        }

        private void CreateEntries()
        {
            this.descriptor.entries.Clear();

            Entry prop = new Entry(this.trigger);
            prop.dataType = typeof(Variable);
            prop.name = "variable";
            prop.type = EntryType.Variable;
            // Subscribing here covers newly created entries; loaded entries are subscribed in
            // OnAfterDeserialize.
            prop.Changed += OnValueChanged;
            this.descriptor.entries.Add(prop);

            Entry value = new Entry(this.trigger);
            value.dataType = typeof(int);
            value.value = 0;
            value.name = "value";
            value.type = EntryType.Value;
            this.descriptor.entries.Add(value);
        }

        private void OnValueChanged()
        {
            Variable variable = this.trigger.GetVariable(this.varEntry.variableName);
            this.valueEntry.type = EntryType.Value;
            // The value entry takes the selected variable's type, so that variable must exist when
            // the selection changes.
            this.valueEntry.dataType = variable.dataType;
            this.valueEntry.value = TriggerUtils.Default(this.valueEntry.dataType);
        }

        public void OnAfterDeserialize()
        {
            // Removing the handler before adding it keeps exactly one subscription, even if this
            // runs more than once.
            this.varEntry.Changed -= OnValueChanged;
            this.varEntry.Changed += OnValueChanged;
        }

        public void OnBeforeSerialize()
        {

        }
    }
}
