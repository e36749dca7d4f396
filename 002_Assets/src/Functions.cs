/*
 * Static wrappers over boolean logic, string, integer and Unity logging operations, each tagged
 * with a Condition attribute when it returns bool and an Action attribute otherwise. Every
 * attribute gives a category, a display name and a format string. In that format string, the
 * leading number of each bracketed marker such as [0:bool] matches the position of the parameter
 * it stands for. The methods keep no state and can be called in any order.
 */
using System;
using Triggers;
using UnityEngine;

using Object = UnityEngine.Object;

public static class Logic
{
	[Condition("Logic", "Return True",
		"Return true")]
	public static bool ReturnTrue()
	{
		return true;
	}

	[Condition("Logic", "Return False",
		"Return false")]
	public static bool ReturnFalse()
	{
		return false;
	}

	[Condition("Logic", "Return Bool",
		"Return([0:bool])")]
	public static bool ReturnBool(bool value)
	{
		return value;
	}

	[Condition("Logic", "Not",
		"Not([0:bool])")]
	public static bool Not(bool value)
	{
		return !value;
	}

	[Condition("Logic", "Compare",
		"[0:object]equals[1:object]")]
	public static bool Compare(object lhs, object rhs)
	{
		return lhs.Equals(rhs);
	}
}

public static class StringFuncs
{
	[Condition("String", "Equals",
		"Is [0:string] equal to [1:string]?")]
	public static bool Equals(string a, string b)
	{
		return a == b;
	}

	[Condition("String", "Not Equals",
		"Is [0:string] not equal to [1:string]?")]
	public static bool NotEquals(string a, string b)
	{
		return a != b;
	}

	[Action("String", "Length",
		"Length of [0:string]")]
	public static int Length(string a)
	{
		return a.Length;
	}

	[Action("String", "From Int",
		"ToString([0:int])")]
	public static string FromInt(int a)
	{
		return a.ToString();
	}

	[Action("String", "Concatenate",
		"[0:string] + [1:string]")]
	public static string Concatenate(string a, string b)
	{
		return a + b;
	}

	[Action("String", "Substring",
		"Substring([0:string], [1:start], [2:end])")]
	public static string Substring(string a, int start, int end)
	{
		return a.Substring(start, end - start);
	}

	[Action("String", "To String",
		"ToString([0:object])")]
	public static string ToString(object value)
	{
		return value.ToString();
	}
}

public static class IntegerFuncs
{
	[Action("Integer", "Add",
		"[0:integer] + [1:integer]")]
	public static int Add(int a, int b)
	{
		return a + b;
	}

	[Action("Integer", "Subtract",
		"[0:integer] - [1:integer]")]
	public static int Subtract(int a, int b)
	{
		return a - b;
	}

	[Action("Integer", "Multiply",
		"[0:integer] * [1:integer]")]
	public static int Multiply(int a, int b)
	{
		return a * b;
	}

	[Action("Integer", "Divide",
		"[0:integer] / [1:integer]")]
	public static int Divide(int a, int b)
	{
		return a / b;
	}

	[Condition("Integer", "Equals",
		"[0:integer] == [1:integer]")]
	public static bool Equals(int a, int b)
	{
		return a == b;
	}

	[Condition("Integer", "Not Equals",
		"[0:integer] != [1:integer]")]
	public static bool NotEquals(int a, int b)
	{
		return a != b;
	}
}

public static class DebugFuncs
{
	[Triggers.Action("Debug", "Log",
		"Log [0:message]")]
	public static void Log(string a)
	{
		Debug.Log(a);
	}

	[Triggers.Action("Debug", "Log Error",
		"Log [0:error]")]
	public static void LogError(string a)
	{
		Debug.LogError(a);
	}

	[Triggers.Action("Debug", "Log Warning",
		"Log [0:warning]")]
	public static void LogWarning(string a)
	{
		Debug.LogWarning(a);
	}
}
