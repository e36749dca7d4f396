using UnityEngine;

// The text that explains a highlighted area of the tutorial guide screen.
public class GuideExplaination : MonoBehaviour
{
	// Pixels away the text is from the highlighted area
	public float textOffset = 15;

	public UILabel explainLabel;

	public void DisplayTextAroundArea(Vector3 center, float areaWidth, float areaHeight, string explainText)
	{
		explainLabel.text = explainText;

		var offsetUp = Vector3.up * (areaHeight/2 + textOffset + explainLabel.height/2);
		var pos = center + offsetUp;

		var edgePos = Screen.currentResolution.height/2f;
		if (pos.y + explainLabel.height/2 > edgePos)
		{
			// bottom
			pos = center - offsetUp;
		}

		transform.localPosition = pos;
	}
}
