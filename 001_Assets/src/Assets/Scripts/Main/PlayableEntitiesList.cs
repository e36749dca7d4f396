/*
 * Holds the entity types a side may spawn, built from a comma-separated string by Parse and
 * queried with CanSpawn. SetupActualPlayableEntities then replaces each type with the player's
 * current upgraded unit, so it must run only after PlayerDataManager exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayableEntitiesList
{
	public List<EntityType> list;

	/// <summary>
	/// Throws if list was never assigned.
	/// </summary>
	public int NumPlayable => list.Count;

	public bool CanSpawn(EntityType type)
	{
		return list.Contains(type);
	}

	public void SetupActualPlayableEntities()
	{
		if (list == null)
		{
			return;
		}
		if (!SingletonMonobehavior<PlayerDataManager>.Exists)
		{
			Debug.LogError("PlayerDataManger does not exist, meaning we can't check to see if player currently has entity type to spawn!  Suspect this function is being called too early, at loadup of title screen");
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			EntityType currentUnitLevel = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetCurrentUnitLevel(list[i]);
			// A result of None leaves the entry unchanged.
			if (currentUnitLevel != EntityType.None)
			{
				list[i] = currentUnitLevel;
			}
		}
	}

	public static PlayableEntitiesList Parse(string strToParse, string[] enumStrArray)
	{
		PlayableEntitiesList playableEntitiesList = new PlayableEntitiesList();
		playableEntitiesList.list = new List<EntityType>();
		string[] array = strToParse.Split(',');
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			if (!string.IsNullOrEmpty(text))
			{
				// The index found in enumStrArray is cast straight to EntityType, so the array
				// must list the enum's names in value order. Empty pieces, as in "A,,B" or after a
				// trailing comma, are skipped, and -1 means the name has no match.
				int num = Utils.FindIndexIgnoreCase(enumStrArray, text);
				if (num != -1)
				{
					EntityType item = (EntityType)num;
					playableEntitiesList.list.Add(item);
				}
				else
				{
					Debug.LogError("Bad input string for parsing: Enum " + text + "does not exist, ignoring. Be sure to remove this instance from the level");
				}
			}
		}
		return playableEntitiesList;
	}
}
