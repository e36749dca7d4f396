using UnityEngine;

// The area of the tutorial guide screen where a drag should end.
public class DragArea : MonoBehaviour
{
	public UIWidget areaWidget;

	public void SetArea(Vector3 center, float areaWidth, float areaHeight)
	{
		transform.localPosition = center;
		areaWidget.SetDimensions((int)areaWidth, (int)areaHeight);
	}
}
