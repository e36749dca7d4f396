/*
 * Supplies one input to a trigger element, chosen by type: a literal value, the result of an
 * Invoker call, or a named trigger variable. Resolve produces the runtime value, IsValid checks
 * that the entry is filled in, and changing the value or variable name raises Changed. Unity
 * cannot save Type or object fields, so the type is kept by assembly-qualified name and the value
 * as text, and both are restored after deserialization.
 */
using System;
using UnityEngine;
using System.Linq;
using Object = System.Object;

namespace Triggers
{
    [Serializable]
    public sealed class Entry : ISerializationCallbackReceiver
    {
        public event System.Action Changed;

        public string name;
        public EntryType type = EntryType.Invalid;

        /// <summary>
        /// Starts as int with a boxed 0, so a new entry holds a usable value before any type is
        /// set.
        /// </summary>
        [NonSerialized] private Type _dataType = typeof(int);
        public Type dataType
        {
            get { return _dataType; }
            set { SetType(value); }
        }

        [NonSerialized]
        private object _value = 0;
        public object value
        {
            get { return _value; }
            set { SetValue(value); }
        }

        [SerializeField]
        private string dataTypeName;
        [SerializeField]
        private string valueAsString;
        public Descriptor descriptor = new Descriptor();
        public bool isContext = false;

        [SerializeField] private string _variableName;
        public string variableName
        {
            get { return _variableName; }
            set { SetVariableName(value); }
        }
        public Invoker invoker;
        public Trigger trigger;

        public Entry(Trigger trigger)
        {
            this.trigger = trigger;
            this.type = EntryType.Value;
        }

        public object Resolve()
        {
            switch (type)
            {
                case EntryType.Value:
                    // Each child entry whose name matches a writable member of dataType writes its
                    // resolved result into that member of value. For example, a child named x sets
                    // value.x, and children with unmatched names are skipped.
                    if (descriptor.entries.Count > 0)
                    {
                        var members = TriggerUtils.GetAllWritableMembers(dataType);
						
						// ToDictionary throws if two members share a name.
						var memberMap = members.ToDictionary(x => x.Name);
                        foreach (var entry in descriptor.entries)
                        {
                            if (memberMap.ContainsKey(entry.name))
                            {
                                TriggerUtils.SetMember(value, memberMap[entry.name], entry.Resolve());
                            }
                        }
                    }
                    return value;
                case EntryType.Invoke:
                    return invoker.Invoke();
                case EntryType.Variable:
                    var variable = trigger.GetVariable(variableName);
                    if (variable == null)
                        throw new Exception("Variable " + variableName + " was not found!");
                    return variable.Get();
            }
            throw new Exception("Invalid Entry type.");
        }

        public bool IsValid(bool recurseChildren = true)
        {
            switch (type)
            {
                case EntryType.Value:
                    // Only non-null is checked here; child entries of a value entry are not
                    // validated.
                    return value != null;
                case EntryType.Invoke:
                    if (invoker == null) return false;
                    // With recursion, each child entry of the call must itself be valid.
                    if (recurseChildren)
                    {
                        foreach (var entry in descriptor.entries)
                        {
                            if (!entry.IsValid(recurseChildren)) return false;
                        }
                    }
                    return true;
                case EntryType.Variable:
                    return !string.IsNullOrEmpty(variableName);
            }

            throw new Exception("Invalid Entry type.");
        }

        public void SetType(Type type)
        {
            if (type == null) return;
            // A new type resets the value to that type's default, which raises Changed; null or
            // the same type leaves everything as it is.
            if (dataType == type) return;
            value = TriggerUtils.Default(type);
            _dataType = type;
        }

        public void SetValue(object value)
        {
            // Compares references, so a newly boxed number equal to the old one still counts as a
            // change and raises Changed.
            if (_value != value)
            {
                _value = value;
                if (Changed != null)
                    Changed();
            }
        }

        public void SetVariableName(string varName)
        {
            if (_variableName != varName)
            {
                _variableName = varName;
                if (Changed != null)
                    Changed();
            }
        }

        public Type GetActualType()
        {
            switch (type)
            {
                case EntryType.Variable:
                    var variable = trigger.GetVariable(variableName);
                    return variable.dataType;
                case EntryType.Invoke:
                    return invoker.GetReturnType();
                default:
                    return dataType;
            }
        }

        public override string ToString()
        {
            string name = "";
            switch (type)
            {
                case EntryType.Value:
                    name = (value == null) ? "" : value.ToString();
                    break;
                case EntryType.Invoke:
                    name = invoker.memberInfo.Name;
                    break;
                case EntryType.Variable:
                    name = variableName;
                    break;
            }
            // Falls back to the entry's own name when the chosen text is empty, for example for a
            // value entry holding null.
            return string.IsNullOrEmpty(name) ? this.name : name;
        }

        public void OnBeforeSerialize()
        {
            dataTypeName = (dataType == null) ? "" : dataType.AssemblyQualifiedName;
            // Saved as ToString text and parsed back for value entries in OnAfterDeserialize.
            valueAsString = (value == null) ? "" : value.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Type.GetType gives null for a name it cannot resolve, and SetType then keeps the old
            // type.
            dataType = Type.GetType(dataTypeName);
            switch (type)
            {
                case EntryType.Value:
                    TriggerUtils.ParseValue(ref _value, dataType, valueAsString);
                    break;
                case EntryType.Invoke:
                    // Unity serializes plain classes by value, so after loading, the invoker's
                    // descriptor is pointed back at this entry's own descriptor.
                    invoker.descriptor = descriptor;
                    break;
            }
        }

        public Entry DeepCopy(Trigger trigger)
        {
            if (trigger == null) return null;
            var copy = new Entry(trigger);
            copy.name = this.name;
            copy.type = this.type;
            // Value is set after dataType, whose setter would reset it; the value object itself is
            // shared with the original, not cloned.
            copy.dataType = this.dataType;
            copy.value = this.value;
            copy.variableName = this.variableName;
            copy.descriptor = this.descriptor.DeepCopy(trigger);
            // The new invoker is built against the copy's descriptor rather than the original's.
            copy.invoker = this.invoker == null ? null : new Invoker(this.invoker, copy.descriptor);
            copy.isContext = this.isContext;
            copy.trigger = trigger;
            return copy;
        }
    }
}
