// Stand-in for NGUI's UIButton: on the OnClick message (UICamera.Notify or a real click) it runs its onClick list while
// it is enabled, with UIButton.current set meanwhile; disabling it turns off its collider and shows the Disabled state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			var c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			var c = GetComponent<Collider>();
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	void OnClick()
	{
		if (!isEnabled)
			return;
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}
