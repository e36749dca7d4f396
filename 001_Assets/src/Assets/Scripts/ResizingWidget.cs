/*
 * Keeps this NGUI widget's size at a fixed offset from target's, measured once in Awake: starting
 * at 120x40 against 100x30, it stays 20 wider and 10 taller every frame.
 */
using UnityEngine;

public class ResizingWidget : MonoBehaviour
{
	public UIWidget target;
	private UIWidget mine;
	private int diffWidth;
	private int diffHeight;
	void Awake() {
		mine = GetComponent<UIWidget>();
		
		if (target)
		{
			diffWidth = mine.width - target.width;
			diffHeight = mine.height - target.height;
		}
	}
	
	void Update() {
		resize();
	}
	private void resize()
	{
		if (target == null) return;
		
		int tWidth = target.width + diffWidth;
		int tHeight = target.height + diffHeight;
		mine.SetDimensions(tWidth,tHeight);
	}
}
