using UnityEngine;
using System;
using System.Reflection;
using Triggers;
using CommandTag = CommandId;

[Serializable]
public class CommandEvent : Triggers.Event, UnityEngine.ISerializationCallbackReceiver {

	public CommandTag eventId;

	[NonSerialized]
	/// <summary>
	/// The type of command data for this command.
	/// The variables on this command will be drawn from the CommandData's fields.
	/// </summary>
	public System.Type dataType;

	[UnityEngine.SerializeField]
	private string dataTypeAsString;

	protected virtual void OnDestroy() {
		UndefineTriggerVariables();
	}

	public void DefineTriggerVariables() {
		// define our local settings, all the fields in our command data, as variables on our trigger
		var fields = dataType.GetFields();
		foreach (var field in fields) {
			if (System.Attribute.IsDefined(field, typeof(HideInTriggerEditor))) continue;

			var defaultValue = TriggerUtils.Default(field.FieldType);
			trigger.DefineVariable(defaultValue, field.Name, VariableType.EventContext, false, true);
		}
	}

	/// <summary>
	/// Skips the same hidden fields as DefineTriggerVariables, so only variables it defined are
	/// removed.
	/// </summary>
	public void UndefineTriggerVariables() {
		var fields = dataType.GetFields();
		foreach (var field in fields) {
			if (System.Attribute.IsDefined(field, typeof(HideInTriggerEditor))) continue;

			trigger.variables.Remove(field.Name);
		}
	}

	public void OnAfterDeserialize() {
		// Unity does not serialize System.Type, so the type is rebuilt from its saved name after
		// loading; an unresolved name leaves dataType null.
		dataType = System.Type.GetType(dataTypeAsString);
	}

	public void OnBeforeSerialize() {
		// Keeps the previously saved name when dataType is null.
		if (dataType != null) dataTypeAsString = dataType.ToString();
	}
	
	public override void Register() {
		// No-op when no CommandController exists.
		if (!CommandController.Exists) return;

		CommandController.Instance.RegisterAction(eventId, OnCommandRecieved);
	}

	public override void Unregister() {
		if (!CommandController.Exists) return;

		CommandController.Instance.UnregisterAction(eventId, OnCommandRecieved);
	}

	private void OnCommandRecieved(Command cmd) {
		if (Fired != null) Fired(cmd);
	}

}
