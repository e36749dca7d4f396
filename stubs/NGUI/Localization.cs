// Stand-in for NGUI's Localization: Get answers from the dictionary in the Resources text asset "Localization" (CSV:
// a header "KEY,English,..." then one row per key) in its first language, and falls back to the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> entries;
	static string[] languages = new string[0];
	static string loadedFrom;

	static void Load()
	{
		if (entries != null && loadedFrom == EngineHost.ResourcesRoot)
			return;
		loadedFrom = EngineHost.ResourcesRoot;
		entries = new Dictionary<string, string[]>();
		languages = new string[0];
		var asset = Resources.Load<TextAsset>("Localization");
		if (asset == null)
			return;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0)
			return;
		languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int i = 1; i < rows.Count; i++)
		{
			List<string> row = rows[i];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
				continue;
			var values = new string[languages.Length];
			for (int k = 0; k < values.Length; k++)
				values[k] = k + 1 < row.Count ? row[k + 1].Replace("\\n", "\n") : "";
			entries[row[0]] = values;
		}
	}

	// The language of the first column of the dictionary.
	public static string language
	{
		get
		{
			Load();
			return languages.Length > 0 ? languages[0] : "English";
		}
	}

	public static string Get(string key)
	{
		Load();
		string[] values;
		if (key == null || !entries.TryGetValue(key, out values))
			return key;
		return values.Length > 0 && !string.IsNullOrEmpty(values[0]) ? values[0] : key;
	}

	// Rows of comma-separated fields; a field in double quotes may hold commas, line breaks and doubled quotes.
	static List<List<string>> ParseCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					field.Append(text[++i]);
				else if (c == '"')
					quoted = false;
				else
					field.Append(c);
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				row.Add(field.ToString());
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else
				field.Append(c);
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		rows.RemoveAll(r => r.Count == 1 && r[0].Length == 0);
		return rows;
	}
}
