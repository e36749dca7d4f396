/*
 * A menu element that, when OnPress is called, invokes every subscribed MenuElementPressedEvent
 * handler with itself; with no subscribers nothing happens.
 */
using UnityEngine;

public class MenuElementButton : MenuElement
{
	public delegate void OnMenuElementPressed(MenuElementButton obj);

	public int level;

	private OnMenuElementPressed menuElementButtonPressed;

	public event OnMenuElementPressed MenuElementPressedEvent
	{
		add
		{
			menuElementButtonPressed += value;
		}
		remove
		{
			menuElementButtonPressed -= value;
		}
	}

	public void OnPress()
	{
		if (menuElementButtonPressed != null)
		{
			menuElementButtonPressed(this);
		}
	}
}
