/*
 * Holds named trigger variables whose value is stored directly, produced by a callable, or read
 * from and written to a same-named public field on the trigger's current context. Each variable
 * saves its value and type as strings and rebuilds them through TriggerUtils.ParseValue after
 * loading. The map saves its entries as a list of non-hidden variables and rebuilds the dictionary
 * from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Triggers
{
	public delegate T Callable<T>(Trigger context);

	public delegate object _Callable(Trigger context);

	public enum VariableType
	{
		Value,
		EventContext,
		Callable
	}

	[System.Serializable]
	public class Variable : ISerializationCallbackReceiver
	{
		public Trigger trigger;
		[SerializeField]
		private string valueAsString;
		[SerializeField]
		private string typeAsString;

		public string name = "";
		public VariableType type = VariableType.Value;
		[System.NonSerialized] [HideInInspector]
		public bool isHidden = false;

		[System.NonSerialized]
		public object value = 0;
		[System.NonSerialized]
		public Type dataType = typeof(int);
		public bool isReadOnly = false;
		[System.NonSerialized]
		public _Callable callable;

		public Variable(Trigger trigger)
		{
			this.trigger = trigger;
		}

		public Variable(Variable other)
		{
			name = other.name;
			type = other.type;
			trigger = other.trigger;
			isHidden = other.isHidden;
			// Reference values end up shared with other rather than cloned, and the same callable
			// delegate is reused.
			value = other.value;
			valueAsString = other.valueAsString;
			dataType = other.dataType;
			typeAsString = other.typeAsString;
			isReadOnly = other.isReadOnly;
			callable = other.callable;
		}

		public object Get()
		{
			switch(this.type)
			{
			case VariableType.Value:
				return value;
			case VariableType.Callable:
				return callable(trigger);
			case VariableType.EventContext:
				var type = trigger.context.GetType();
				var f = type.GetField(name);
				if(f == null)
					throw new Exception("Context ("+type+") does not have a member named "+name);
				return f.GetValue(trigger.context);
			default:
				throw new Exception("Invalid variable type.");
			}
		}

		public void Set(object value)
		{
			if(this.isReadOnly)
			{
				Debug.LogWarning("Trying to set a read-only variable "+this.name);
				return;
			}

			var valueType = value == null ? null : value.GetType();

			// Null is accepted only when dataType is a reference type; otherwise the runtime type
			// must be assignable, so an int dataType rejects the string "5" while an object
			// dataType takes anything. The check runs before the switch, so a mismatched value on
			// a callable fails with this type message.
			if(valueType == null ? dataType.IsValueType : !dataType.IsAssignableFrom(valueType))
			{
				throw new Exception("Data type ("+dataType+") is not assignable from value "+
				                    "type ("+valueType+")");
			}

			switch(this.type)
			{
			case VariableType.Value:
				this.value = value;
				break;
			case VariableType.Callable:
				throw new Exception("Can't set a callable.");
			case VariableType.EventContext:
				var type = trigger.context.GetType();
				var f = type.GetField(name);
				if(f == null)
					throw new Exception("Context (" + type + ") does not have a member named "+name);
				f.SetValue(trigger.context, value);
				break;
			default:
				throw new Exception("Invalid variable type.");
			}
		}

		public void OnAfterDeserialize()
		{
			dataType = Type.GetType(typeAsString);
			if(dataType != null)
				TriggerUtils.ParseValue(ref this.value, dataType, valueAsString);
		}

		public void OnBeforeSerialize()
		{
			this.valueAsString = value == null ? "null" : value.ToString();
			this.typeAsString = dataType == null ? "" : dataType.AssemblyQualifiedName;
		}

		public override string ToString()
		{
			return this.name;
		}
	}

	[System.Serializable]
	public class VariableMap : Dictionary<string, Variable>, ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<Variable> _variables;

		public void OnAfterDeserialize()
		{
			Clear();
			// Keys are rebuilt from each variable's name rather than from the key it was stored
			// under, and two variables with the same name make Add throw.
			_variables.ForEach(var => Add(var.name, var));
			_variables = null;
		}

		public void OnBeforeSerialize()
		{
			// Hidden variables are left out, so they are gone after a save and reload.
			_variables = new List<Variable>(
				Values.Where(var => !var.isHidden));
		}

		/// <summary>
		/// Each variable is copied and pointed at the given trigger, keeping its original key.
		/// </summary>
		public VariableMap DeepCopy(Trigger trigger)
		{
			var c = new VariableMap();
			foreach(var pair in this)
			{
				var v = new Variable(pair.Value);
				v.trigger = trigger;
				c.Add(pair.Key, v);
			}
			return c;
		}
	}
}
