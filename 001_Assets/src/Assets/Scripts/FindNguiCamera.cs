/*
 * Initialization step whose Initialize does nothing.
 */
using UnityEngine;

public class FindNguiCamera : InitializationBehavior
{
	public override void Initialize()
	{
	}
}
