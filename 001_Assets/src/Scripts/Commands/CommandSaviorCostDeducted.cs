/*
 * Defines the savior kinds, plus a per-player command saying which savior's cost was deducted.
 */
using UnityEngine;


public enum SaviorType
{
	Flamebane = 0,
	Oaf,
	Mistweaver,
	TrollTruck,
	Heal,
	MeteoriteStorm,
	Nuke,
	Metamorphiser,

	/// <summary>
	/// Count is 8, the number of saviors listed above it.
	/// </summary>
	Count,
	None
}

public class CommandSaviorCostDeducted : UserCommand
{
	public SaviorType savior;

    public CommandSaviorCostDeducted(int playerId, SaviorType saviorType) : base(playerId, CommandId.SaviorCostDeducted)
    {
		savior = saviorType;
    }
}
