// Stand-in for Unity's message dispatch: finds a script's method by name (public or private, in the class or its
// bases) and calls it, as Unity does for Awake, Update, SendMessage, Invoke and the like.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						if (found == null || m.GetParameters().Length < found.GetParameters().Length)
							found = m;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		internal static object Call(object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Send(object target, string name, object value)
		{
			if (Find(target.GetType(), name) == null)
				return false;
			Call(target, name, value);
			return true;
		}
	}
}
