/*
 * Shared reflection and text helpers for triggers. A bracketed format string is split into plain
 * text and placeholder pieces. Descriptors get their entry lists from a method's parameters or a
 * property's declaring type, strings are parsed back into typed values, and members are created,
 * listed and assigned by reflection. The helpers hold no state, writing only into the descriptor
 * or object they are given.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;
using Triggers;
using Object = UnityEngine.Object;

namespace Triggers
{
	public static class TriggerUtils
	{
		public const char FormatContextChar = 'c';
		public const string FormatPrefix  = "[";
		public const string FormatPostfix = "]";

		public static string[] SplitFormattedString(string format, bool inclusive = false)
		{
			return SplitFormattedString(format, FormatPrefix, FormatPostfix, inclusive);
		}

		/// <summary>
		/// Cuts consumed text off t once per placeholder: with inclusive false, "a[0:int]b" gives
		/// "a", "0:int", "b"; with inclusive true the brackets stay, giving "a", "[0:int]", "b".
		/// Empty text before a placeholder and an empty tail are not added, so "[x][y]" gives only
		/// "x" and "y".
		/// </summary>
		public static string[] SplitFormattedString(string format, string prefix, string postfix, bool inclusive = false)
		{
			var result = new List<string>();

			var t = format;

			while(true)
			{
				var index = t.IndexOf(prefix);

				if(index == -1)
				{
					if(t.Length > 0)
						result.Add(t);
					break;
				}

				if(index != 0)
				{
					// skipping over empty strings
					result.Add(t.Substring(0, index)); // add first string
				}

				index += prefix.Length;

				var end = t.IndexOf(postfix, index);

				if(end == -1)
				{
					throw new Exception(
						"Expecting prefix! Make sure each { has a } in " +
						"your formatted string.");
				}

				// Widening by one step on each side keeps exactly one character of prefix and
				// postfix, matching the one-character default brackets; the indices are restored
				// before t is cut.
				if(inclusive)
				{
					index--;
					end++;
				}

				result.Add(t.Substring(index, end - index));

				if(inclusive)
				{
					index++;
					end--;
				}

				t = t.Substring(end + postfix.Length);
			}

			return result.ToArray();
		}

		public static List<Entry> BuildEntries(
			MemberInfo info, 
			Descriptor descriptor,
			Trigger trigger)
		{
			// The overloads store their result in descriptor.entries; this dispatcher itself
			// returns null in every case.
			if(info is MethodInfo) BuildEntries((info as MethodInfo), descriptor, trigger);
			if(info is PropertyInfo) BuildEntries((info as PropertyInfo), descriptor, trigger);
			return null;
		}

		public static void BuildEntries(
			MethodInfo info,
			Descriptor descriptor,
			Trigger trigger)
		{
			var parameters = info.GetParameters();
			var n = parameters.Length;
			var entries = descriptor.entries = new List<Entry>();
			// Slots are pre-filled with one null per parameter so each placeholder lands at its
			// own index whatever order it appears in; a parameter with no placeholder keeps a null
			// slot.
			entries.AddRange(Enumerable.Repeat(default(Entry), n));

			foreach(var child in descriptor.text.children)
			{
				if(!child.isPlainText)
				{
					var entry = new Entry(trigger);
					entry.name = child.text;
					
					if(child.isContext)
					{
						entry.isContext = true;
						// A context entry takes no parameter slot; it is typed as the declaring
						// type and kept on descriptor.context instead.
						entry.dataType = info.DeclaringType;
						descriptor.context = entry;
					}
					else
					{
						entry.isContext = false;
						
						if(child.index < 0 || child.index >= n)
							throw new Exception("Invalid argument index "+child.index+".");
						
						entry.dataType = parameters[child.index].ParameterType;
						entries[child.index] = entry;
					}
				}
			}
		}

		public static void BuildEntries(
			PropertyInfo info,
			Descriptor descriptor,
			Trigger trigger)
		{
			descriptor.entries = new List<Entry>();
			foreach(var child in descriptor.text.children)
			{
				if(!child.isPlainText)
				{
					var entry = new Entry(trigger);
					entry.name = child.text;

					if(child.isContext)
					{
						entry.isContext = true;
						entry.dataType = info.DeclaringType;
						descriptor.context = entry;
					}
					else
					{
						throw new Exception("Properties with arguments is not supported.");
					}
				}
			}
		}

		/// <summary>
		/// Returns false only for a null or unsupported type; for supported types it returns true
		/// even when parsing fails, leaving obj unchanged, except enums, where an unknown name
		/// makes Enum.Parse throw.
		/// </summary>
		public static bool ParseValue(ref object obj, Type type, string value)
		{
			if(type == null)
			{
				return false;
			}
			else if(type == typeof(int))
			{
				int v;
				if(Int32.TryParse(value, out v))
					obj = v;
			}
			else if(type == typeof(float))
			{
				float v;
				if(Single.TryParse(value, out v))
					obj = v;
			}
			else if(type == typeof(double))
			{
				double v;
				if(Double.TryParse(value, out v))
					obj = v;
			}
			else if(type == typeof(bool))
			{
				bool v;
				if(Boolean.TryParse(value, out v))
					obj = v;
			}
			else if(type == typeof(string))
			{
				obj = value;
			}
			else if(type == typeof(Vector2))
			{
				Vector2 v;
				if(ParseVector2(value, out v))
					obj = v;
			}
			else if(type == typeof(Vector3))
			{
				Vector3 v;
				if(ParseVector3(value, out v))
					obj = v;
			}
			else if(type == typeof(Vector4))
			{
				Vector4 v;
				if(ParseVector4(value, out v))
					obj = v;
			}
			else if(type.IsEnum)
			{
				obj = Enum.Parse(type, value);
			}
			else
			{
				return false;
			}
			return true;
		}

		public static bool ParseVector2(string value, out Vector2 vec)
		{
			// Drops the first and last characters as brackets, so "(1.5, 2)" splits into "1.5" and
			// " 2"; extra parts are ignored, and a part that is not a number makes Single.Parse
			// throw.
			string[] parts = value.Substring(1, value.Length - 2).Split(',');
			vec = default(Vector2);
			if(parts.Length < 2)
				return false;
			vec.x = Single.Parse(parts[0]);
			vec.y = Single.Parse(parts[1]);
			return true;
		}

		public static bool ParseVector3(string value, out Vector3 vec)
		{
			string[] parts = value.Substring(1, value.Length - 2).Split(',');
			vec = default(Vector3);
			if(parts.Length < 3)
				return false;
			vec.x = Single.Parse(parts[0]);
			vec.y = Single.Parse(parts[1]);
			vec.z = Single.Parse(parts[2]);
			return true;
		}

		public static bool ParseVector4(string value, out Vector4 vec)
		{
			string[] parts = value.Substring(1, value.Length - 2).Split(',');
			vec = default(Vector4);
			if(parts.Length < 4)
				return false;
			vec.x = Single.Parse(parts[0]);
			vec.y = Single.Parse(parts[1]);
			vec.z = Single.Parse(parts[2]);
			vec.w = Single.Parse(parts[3]);
			return true;
		}

		/// <summary>
		/// Structs without a declared parameterless constructor reach the last branch and come back
		/// zero-filled, while Unity objects are created without running any constructor.
		/// </summary>
		public static object Default(Type type)
		{
			if(type == typeof(string))
				return "";
			else if(type.IsSubclassOf(typeof(Object)))
				return FormatterServices.GetUninitializedObject(type);
			else if(type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			else
				return FormatterServices.GetUninitializedObject(type);
		}

		public static bool IsValueType(Type type)
		{
			if(type.IsValueType || type == typeof(string))
				return true;
			else
				return false;
		}

		public static MemberInfo[] GetAllWritableMembers(Type type)
		{
			var f = from field in type.GetFields() 
				select (MemberInfo)field;
			var p = type.GetProperties().Where(
				prop => prop.CanWrite).Select(
					prop => (MemberInfo)prop);
			// Union drops any member listed twice, and only public members appear because the
			// default GetFields and GetProperties return only those.
			return f.Union(p).ToArray();
		}

		public static void SetMember(object obj, MemberInfo member, object value)
		{
			if(member.MemberType == MemberTypes.Property)
			{
				(member as PropertyInfo).SetValue(obj, value, null);
			}
			else if(member.MemberType == MemberTypes.Field)
			{
				(member as FieldInfo).SetValue(obj, value);
			}
			else
			{
				throw new Exception("Invalid member type.");
			}
		}
	}
}
