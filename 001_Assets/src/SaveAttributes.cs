/*
 * Marker attributes for saving: a class names its save location, and its fields are marked as
 * saved values or saved lists.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class SaveLocationAttribute : Attribute
{
	public readonly SaveLocations location;

	public SaveLocationAttribute(SaveLocations location)
	{
		this.location = location;
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class SaveFieldAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class SaveListFieldAttribute : Attribute
{
}
