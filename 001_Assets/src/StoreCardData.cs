/*
 * Serializable card data adding label, icon and state-machine name strings.
 */
using UnityEngine;
using System;

[Serializable]
public class StoreCardData : SelectCardData
{
	public string cardLabelName;
	public string storeIconName;
	public string stateMachine;
}
