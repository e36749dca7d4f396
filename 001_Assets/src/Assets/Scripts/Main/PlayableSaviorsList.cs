/*
 * Holds the savior types a side may spawn, parsed from a comma-separated string and checked with
 * CanSpawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayableSaviorsList
{
	public List<SaviorType> list;

	public int NumPlayable => list.Count;

	public bool CanSpawn(SaviorType type)
	{
		return list.Contains(type);
	}

	public static PlayableSaviorsList Parse(string strToParse, string[] enumStrArray)
	{
		PlayableSaviorsList playableSaviorsList = new PlayableSaviorsList();
		playableSaviorsList.list = new List<SaviorType>();
		string[] array = strToParse.Split(',');
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			if (!string.IsNullOrEmpty(text))
			{
				// Each name's index in enumStrArray is cast to SaviorType, so the array must
				// follow the enum's order. Empty pieces are skipped, and names that have no match
				// are logged and dropped.
				int num = Utils.FindIndexIgnoreCase(enumStrArray, text);
				if (num != -1)
				{
					SaviorType item = (SaviorType)num;
					playableSaviorsList.list.Add(item);
				}
				else
				{
					Debug.LogError("Bad input string for parsing: Enum " + text + "does not exist, ignoring. Be sure to remove this instance from the level");
				}
			}
		}
		return playableSaviorsList;
	}
}
