/*
 * Counts a label's number toward a target as the tween runs, starting from the number the label
 * already shows and writing each rounded step back.
 */
using System.Globalization;
using UnityEngine;

// Tweens the number that a label shows, counting from one value to another.
public class TweenLabelValue : UITweener
{
	public int from;
	public int to;

	UILabel mLabel;

	public UILabel cachedLabel
	{
		get
		{
			if (mLabel == null)
			{
				mLabel = GetComponent<UILabel>();
			}
			return mLabel;
		}
	}

	public int value
	{
		get
		{
			int number;
			// Text that does not parse, such as an empty label, reads as 0, so the count then
			// starts from 0.
			int.TryParse(cachedLabel.text, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number);
			return number;
		}
		set
		{
			cachedLabel.text = value.ToString(LocalizationManager.DEFAULT_NUMBER_FORMAT);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// From 0 to 10, factor 0.25 gives 2.5, which RoundToInt turns into 2; factor 1 lands
		// exactly on to.
		value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}

	public static TweenLabelValue Begin(GameObject go, float duration, int value)
	{
		TweenLabelValue comp = UITweener.Begin<TweenLabelValue>(go, duration);
		comp.from = comp.value;
		comp.to = value;

		// A zero or negative duration sets the final value at once and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
