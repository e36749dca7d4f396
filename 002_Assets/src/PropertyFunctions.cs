/*
 * Reads a named field or property from any object through reflection and returns its current value
 * as object, so triggers can reach members without a dedicated function.
 */
using System;
using System.Reflection;
using System.Linq;
using UnityEngine;

using Triggers;

public static class PropertyFuncs
{
	[Action("Logic", "Get Member",
		"Get [0:object].[1:member]")]
	public static object GetProperty(object context, string memberName)
	{
		MemberInfo[] members = context.GetType().GetMember(memberName);

		// GetMember with no binding flags finds only public members, and an unknown name throws
		// rather than returning null.
		if(members.Length == 0)
			throw new Exception("Could not get member of name "+memberName);

		MemberInfo member = members.First();

		if(member is PropertyInfo)
			return (member as PropertyInfo).GetValue(context, null);
		else
			return (member as FieldInfo).GetValue(context);
	}
}
