// Stand-in for the HUD Text add-on of NGUI: Add shows a text or a signed number in a colour as a UILabel child for its
// stay time, after which the label is dropped.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	readonly List<KeyValuePair<float, UILabel>> shown = new List<KeyValuePair<float, UILabel>>();

	public void Add(object obj, Color c, float stayDuration)
	{
		string text;
		if (obj is int || obj is float || obj is double || obj is long)
		{
			float value = System.Convert.ToSingle(obj);
			if (value == 0f)
				return;
			text = (value > 0f ? "+" : "-") + Mathf.Abs(Mathf.RoundToInt(value));
		}
		else
			text = obj == null ? "" : obj.ToString();
		var go = new GameObject("HUDText entry");
		go.layer = gameObject.layer;
		go.transform.SetParent(transform, false);
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		label.color = c;
		shown.Add(new KeyValuePair<float, UILabel>(Time.time + stayDuration, label));
	}

	void Update()
	{
		foreach (KeyValuePair<float, UILabel> entry in shown.ToArray())
		{
			if (entry.Key > Time.time)
				continue;
			shown.Remove(entry);
			if (entry.Value != null)
				Object.Destroy(entry.Value.gameObject);
		}
	}
}
