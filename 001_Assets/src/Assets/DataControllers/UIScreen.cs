/*
 * Base for screens: Visible reads the GameObject's own active flag, and its setter calls
 * OnSetVisible only when the value changes. The other hooks do nothing by default.
 * BindListenerToDelegate adds a click handler, skipping a null listener; calling it twice makes
 * the handler run twice.
 */
using System;
using UnityEngine;

public class UIScreen : MonoBehaviour
{
	public bool allowBackButtonPressed = true;
	public virtual bool Visible
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			if (value != Visible)
			{
				OnSetVisible(value);
			}
		}
	}

	public virtual bool OnBackButtonPressed()
	{
		return true;
	}

	public virtual void OnCreate(object contextData)
	{
	}

	public virtual void OnEnter()
	{
	}

	public virtual object OnExit()
	{
		return null;
	}

	public virtual void OnStateResult(object result)
	{
	}

	protected virtual void OnSetVisible(bool visible)
	{
		base.gameObject.SetActive(visible);
	}

	protected static void BindListenerToDelegate(UIEventListener listener, UIEventListener.VoidDelegate handler)
	{
		if (listener != null)
		{
			listener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(listener.onClick, handler);
		}
	}
}
