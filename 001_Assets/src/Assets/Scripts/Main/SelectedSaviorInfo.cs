/*
 * Serializable pair of a SaviorType and an integer cost.
 */
using System;
using UnityEngine;

[Serializable]
public class SelectedSaviorInfo
{
	public SaviorType saviorType;

	public int cost;
}
