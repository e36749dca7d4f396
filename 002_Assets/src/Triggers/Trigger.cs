/*
 * A ScriptableObject that ties events, an AND-combined condition set and an action group to a map
 * of named variables. RegisterEvents subscribes to each child event. When one fires, the trigger
 * stores the event's context, checks its conditions, runs its actions synchronously and then
 * clears the context. Default variables are defined on Initialize and again after each
 * deserialization. DeepCopy clones the object and rebinds its elements and variables to the clone.
 */
using UnityEngine;
using System;

namespace Triggers
{
    [Serializable]
    public class Trigger : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField]
        public Events events;

        [SerializeField]
        public AndCondition conditions;

        [SerializeField]
        public Actions actions;

        [SerializeField]
        public VariableMap variables = new VariableMap();

        /// <summary>
        /// Set only while OnEventFired runs; otherwise it is null.
        /// </summary>
        [NonSerialized]
        public object context;

        public TriggerController controller;

        public void Initialize()
        {
            this.DefineDefaultVariables();
        }

        [Action("Trigger", "Run", "Run [c:trigger], check conditions: [0:bool]")]
        public void Run(bool checkConditions = true)
        {
            // Actions run when checkConditions is false, or when it is true and the conditions
            // evaluate to true.
            if(!checkConditions || (checkConditions && this.CheckConditions()))
                actions.Run();
        }

        [Condition("Trigger", "Check Conditions", "Test conditions of [c:trigger]")]
        public bool CheckConditions()
        {
            return this.conditions.Evaluate();
        }

        public void RegisterEvents()
        {
            this.events.Register();

            // Registration and subscription happen in this order here, and UnregisterEvents undoes
            // both, so the trigger stops receiving fires.
            foreach (var trigEvent in this.events.events)
                trigEvent.Fired += OnEventFired;
        }

        public void UnregisterEvents()
        {
            this.events.Unregister();

            foreach (var evt in this.events.events)
                evt.Fired -= OnEventFired;
        }

        [Condition("Trigger", "Get Variable", "Get variable from [c:trigger] named [0:name]")]
        public Variable GetVariable(string name)
        {
            Variable output;

            // An unknown name yields null rather than throwing, so callers must check the result.
            if (this.variables.TryGetValue(name, out output))
                return output;

            return null;
        }

        private void DefineDefaultVariables()
        {
            // Index A and Index B are hidden, writable ints that start at 0. The other three are
            // hidden, read-only callables computed from the trigger, so OwnerObject and Controller
            // depend on controller being set.
            this.DefineVariable(0, "Index A", VariableType.Value, true, false);
            this.DefineVariable(0, "Index B", VariableType.Value, true, false);

            this.DefineVariable(new Callable<Trigger>((Trigger t) => t), "This");
            this.DefineVariable(new Callable<GameObject>((Trigger t) => t.controller.gameObject), "OwnerObject");
            this.DefineVariable(new Callable<TriggerController>((Trigger t) => t.controller), "Controller");
        }

        public Variable DefineVariable(object initialValue, string name, VariableType type, bool hidden, bool readOnly)
        {
            // A duplicate name is rejected with a logged error and a null return, and the existing
            // variable is left untouched.
            if (this.variables.ContainsKey(name))
            {
                Debug.LogError("Variable with the name " + name + " is already defined.");
                return null;
            }

            Variable variable = new Variable(this);
            variable.value = initialValue;
            // The data type comes from the runtime type of the initial value, so 0 gives int and a
            // null initial value throws.
            variable.dataType = initialValue.GetType();
            variable.name = name;
            variable.type = type;
            variable.isHidden = hidden;
            variable.isReadOnly = readOnly;

            this.variables.Add(variable.name, variable);

            return variable;
        }

        public Variable DefineVariable(object initialValue, string name, bool readOnly = false)
        {
            return this.DefineVariable(initialValue, name, VariableType.Value, false, readOnly);
        }

        public Variable DefineVariable<T>(Callable<T> callable, string name)
        {
            if (this.variables.ContainsKey(name))
            {
                Debug.LogError("Variable with the name " + name + " is already defined.");
                return null;
            }

            Variable variable = new Variable(this);
            // The typed callable is wrapped in an untyped one, and its static type T becomes the
            // variable's data type.
            variable.callable = new _Callable((Trigger t) => callable(t));
            variable.dataType = typeof(T);
            variable.name = name;
            variable.type = VariableType.Callable;
            variable.isHidden = true;
            variable.isReadOnly = true;

            this.variables.Add(variable.name, variable);

            return variable;
        }

        private void OnEventFired(object context)
        {
            // The context is cleared as soon as Run returns, so only work done synchronously
            // inside Run can see it.
            this.context = context;
            this.Run(true);
            this.context = null;
        }

        public void OnAfterDeserialize()
        {
            // Runs after every load. If a default name already exists in the map, DefineVariable
            // logs an error instead of replacing it.
            this.DefineDefaultVariables();
        }

        public void OnBeforeSerialize()
        {
        }

        public Trigger DeepCopy()
        {
            // Instantiate copies the serialized fields, but the element references still point at
            // the originals. Each group is therefore deep-copied with the clone as its trigger and
            // no parent.
            Trigger copy = Instantiate(this) as Trigger;

            copy.events = this.events.DeepCopy(copy, null) as Events;
            copy.conditions = this.conditions.DeepCopy(copy, null) as AndCondition;
            copy.actions = this.actions.DeepCopy(copy, null) as Actions;

            // The variables are copied against the clone as well, so they belong to it rather than
            // to this trigger.
            copy.variables = this.variables.DeepCopy(copy);

            return copy;
        }
    }
}
