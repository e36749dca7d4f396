// Stand-in for NGUI's EventDelegate: a callback kept in a list (a button's onClick, a tween's onFinished), given as a
// delegate or as a target script and a method name found by reflection, with parameters whose values are passed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public object value;
		internal Type expectedType;
	}

	[SerializeField]
	MonoBehaviour mTarget;
	[SerializeField]
	string mMethodName;
	[SerializeField]
	Parameter[] mParameters;

	// Run once, then dropped from its list (UIPlayTween waits on tweens this way).
	internal bool oneShot;

	Callback mCallback;
	MethodInfo mMethod;

	// As a view's serialized onClick list makes it.
	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
		var target = call == null ? null : call.Target as MonoBehaviour;
		// A method of a script is kept by name too, so that a copy made by Instantiate still calls it.
		if (target != null && call.Method.GetParameters().Length == 0 && call.Method.DeclaringType.IsInstanceOfType(target) && !call.Method.Name.Contains("<"))
		{
			mTarget = target;
			mMethodName = call.Method.Name;
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// One entry per parameter of the target method; callers fill in their values before the delegate runs.
	public Parameter[] parameters
	{
		get
		{
			MethodInfo method = Method;
			int count = method == null ? 0 : method.GetParameters().Length;
			if (mParameters == null || mParameters.Length != count)
			{
				var fresh = new Parameter[count];
				for (int i = 0; i < count; i++)
					fresh[i] = mParameters != null && i < mParameters.Length ? mParameters[i] : new Parameter();
				mParameters = fresh;
			}
			for (int i = 0; i < count; i++)
				mParameters[i].expectedType = method.GetParameters()[i].ParameterType;
			return mParameters;
		}
	}

	MethodInfo Method
	{
		get
		{
			if (mMethod == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
			{
				for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == mMethodName && (mMethod == null || m.GetParameters().Length < mMethod.GetParameters().Length))
							mMethod = m;
			}
			return mMethod;
		}
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		MethodInfo method = Method;
		if (mTarget == null || method == null)
			return false;
		Parameter[] ps = parameters;
		var args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			args[i] = Convert(ps[i].value, ps[i].expectedType);
		try
		{
			method.Invoke(mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
		return true;
	}

	static object Convert(object value, Type type)
	{
		if (value == null)
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type.IsInstanceOfType(value))
			return value;
		if (type.IsEnum)
			return Enum.ToObject(type, value);
		return System.Convert.ChangeType(value, type);
	}

	bool Same(EventDelegate other)
	{
		if (mCallback != null && other.mCallback != null)
			return mCallback.Equals(other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && mTarget != null && mMethodName == other.mMethodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del == null)
				continue;
			del.Execute();
			if (del.oneShot && i < list.Count && list[i] == del)
				list.RemoveAt(i--);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		var del = new EventDelegate(callback);
		Set(list, del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, new EventDelegate(callback)); }

	internal static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
	{
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Same(del))
				return existing;
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		var probe = new EventDelegate(callback);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Same(probe))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
