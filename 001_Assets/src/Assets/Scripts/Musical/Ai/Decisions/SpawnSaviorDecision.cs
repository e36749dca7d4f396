/*
 * One AI savior spawn: which savior it is, its effect and the rail it goes on.
 */
using UnityEngine;

public struct SpawnSaviorDecision
{
	public SaviorEffectType effectType;
	public SaviorType type;
	public int railId;

	public override string ToString()
	{
		return "Spawn savior of type: " + type + " (" + effectType + ") at rail " + railId;
	}
}
