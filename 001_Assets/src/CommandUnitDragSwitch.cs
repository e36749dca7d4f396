/*
 * A command with no parameters, sent under CommandId.UnitDragSwitch.
 */
using UnityEngine;

public class CommandUnitDragSwitch : UserCommand
{
	public CommandUnitDragSwitch() : base(CommandId.UnitDragSwitch) { }
}
