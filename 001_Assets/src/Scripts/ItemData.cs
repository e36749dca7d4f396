/*
 * Abstract item base holds sprite name, cost, name and description; both subclasses add an effect
 * type and a level defaulting to -1.
 */
using UnityEngine;

public abstract class ItemData : MonoBehaviour
{
	public string SpriteName;
	public int Cost;

	public string Name;
	public string Description;
}



public class SaviorItem : ItemData
{	public SaviorEffectType effectType;
	public int level = -1;
}


public class TowerItem : ItemData
{	public SaviorEffectType effectType;
	public int level = -1;
}
