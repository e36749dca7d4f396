/*
 * A menu element slot that tracks only whether it is empty.
 */
using UnityEngine;

public class MenuElementSlot : MenuElement
{
	public bool isEmpty = true;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
