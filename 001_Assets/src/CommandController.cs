/*
 * Routes commands to listeners through a list of multicast delegates, with one slot per CommandId
 * indexed by its integer value. Awake fills the slots with no-op delegates. RegisterAction and
 * UnregisterAction add or remove handlers, and BroadcastCommand invokes the slot for a command's
 * type. Out-of-range ids are logged on register and unregister, and OnDestroy sets every slot to
 * null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

internal class CommandController : SingletonMonobehavior<CommandController> 
{
	private readonly List<Action<Command>> _commandActions = new List<Action<Command>>(59);

	protected override void Awake() 
	{
		base.Awake();

		// Each slot starts as a do-nothing delegate, so a broadcast before any registration runs
		// quietly.
		for (var i = 0; i < 59; i++)
			_commandActions.Add(x => { } );
	}

	protected override void OnDestroy() 
	{
		foreach (var id in (CommandId[])Enum.GetValues(typeof(CommandId))) 
			UnregisterAllActionsOfType(id);
	}

	public List<Action<Command>> CommandActions { get { return _commandActions; } }

	public void RegisterAction(CommandId cmdType, Action<Command> commandAction) 
	{
		try
		{
			Action<Command> localCommandAction = CommandActions[(int)cmdType];
			// A handler is added only to a non-null slot, so once UnregisterAllActionsOfType nulls
			// a slot, later registrations for that id are dropped.
			if (commandAction != null && localCommandAction != null)
				_commandActions[(int)cmdType] += commandAction;
		} 
		catch (ArgumentOutOfRangeException e) 
		{
			Debug.LogError(e.Message);
		}
	}

	public void UnregisterAction(CommandId cmdType, Action<Command> commandAction) 
	{
		try
		{
			Action<Command> localCommandAction = CommandActions[(int)cmdType];
			if (commandAction != null && localCommandAction != null)
				_commandActions[(int)cmdType] -= commandAction;
		} 
		catch (ArgumentOutOfRangeException e)
		{
			Debug.LogError(e.Message);
		}
	}

	public void UnregisterAllActionsOfType(CommandId cmdType) 
	{
		try
		{
			if (CommandActions[(int)cmdType] != null) 
				_commandActions[(int)cmdType] = null;
		} 
		catch (ArgumentOutOfRangeException)
		{
			return;
		}
	}

	public void BroadcastCommand(Command cmd) 
	{
		// The loop body runs once for a non-null command and not at all for null.
		for (Command localCommand = cmd; localCommand != null; localCommand = null) 
		{
			if (_commandActions[(int)cmd.CommandType] != null)
				_commandActions[(int)cmd.CommandType].Invoke(cmd);
			else
				Debug.Log("No listeners registered for command type: " + cmd.GetType().Name);
		}
	}
}
