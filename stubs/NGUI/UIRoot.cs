// Stand-in for NGUI's UIRoot: the top of the UI, whose height in virtual pixels follows the screen (Flexible, between
// a minimum and a maximum) or is fixed (Constrained); it scales itself so that this height spans two world units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.Constrained)
				return manualHeight;
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}

	void Awake() { Scale(); }

	void Update() { Scale(); }

	void Scale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
