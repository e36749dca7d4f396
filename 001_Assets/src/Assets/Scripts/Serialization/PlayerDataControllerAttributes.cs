/*
 * Marker attributes: one tags a class with a PlayerDataScope, the other tags fields.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class PlayerDataControllerAttribute : Attribute
{
	public readonly PlayerDataScope scope;

	public PlayerDataControllerAttribute(PlayerDataScope scope)
	{
		this.scope = scope;
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class CloudSerializableAttribute : Attribute
{
}
