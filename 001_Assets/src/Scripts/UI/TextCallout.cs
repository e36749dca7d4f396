using UnityEngine;

// A number or a short text that pops up over a UI object or over a point of the world, stays a while and goes.
public class TextCallout : MonoBehaviour
{
	public enum TextStyle
	{
		Default,
		GraviteText,
		LevelUpText,
		EnergyText
	}

	public TextStyle style;

	HUDText hudText;

	// Seconds the text of this style stays up
	public float StayDuration
	{
		get
		{
			switch (style)
			{
				case TextStyle.LevelUpText:
					return 2.5f;
				case TextStyle.EnergyText:
					return 1f;
				default:
					return 1.5f;
			}
		}
	}

	public static TextCallout ShowText(int amount, Color color, GameObject parent, TextStyle style = TextStyle.Default)
	{
		TextCallout callout = Create(parent, style);
		callout.Show(amount, color);
		return callout;
	}

	public static TextCallout ShowText(string text, Color color, GameObject parent, TextStyle style = TextStyle.Default)
	{
		TextCallout callout = Create(parent, style);
		callout.Show(text, color);
		return callout;
	}

	public static TextCallout ShowText(int amount, Color color, Vector3 worldPosition, TextStyle style = TextStyle.Default)
	{
		TextCallout callout = Create(StateMachineManager.GetUIRoot().gameObject, style);
		callout.gameObject.AddComponent<UIStaticTarget>().setPosition(worldPosition);
		callout.Show(amount, color);
		return callout;
	}

	static TextCallout Create(GameObject parent, TextStyle style)
	{
		GameObject go = new GameObject("TextCallout_" + style);
		go.layer = parent.layer;
		go.transform.SetParent(parent.transform, false);

		TextCallout callout = go.AddComponent<TextCallout>();
		callout.style = style;
		callout.hudText = go.AddComponent<HUDText>();
		return callout;
	}

	// A number is shown with its sign
	void Show(object value, Color color)
	{
		float stay = StayDuration;
		hudText.Add(value, color, stay);
		Destroy(gameObject, stay);
	}
}
