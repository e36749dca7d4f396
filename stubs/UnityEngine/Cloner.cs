// Stand-in for the copy Unity makes in Object.Instantiate: a new object tree whose serialized fields (public or
// [SerializeField], of the types Unity serializes) are copied, references inside the tree pointing at the clones,
// with ISerializationCallbackReceiver called on both sides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Type[] bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var so = original as ScriptableObject;
			if (so != null)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				map[so] = copy;
				CopyObject(so, copy, map, 0);
				copy.name = so.name + "(Clone)";
				ScriptableObject.Enable(copy);
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Engine.SuspendWake();
			try
			{
				GameObject clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyObject(pair.Key, pair.Value, map, 0);
				if (position.HasValue)
					clone.transform.position = position.Value;
				if (rotation.HasValue)
					clone.transform.rotation = rotation.Value;
				return (Object)map[original];
			}
			finally
			{
				Engine.ResumeWake();
			}
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var clone = new GameObject(source.name);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelfValue = source.activeSelfValue;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				Component copy = clone.AddComponent(c.GetType());
				var behaviour = c as Behaviour;
				if (behaviour != null)
					((Behaviour)copy).enabledValue = behaviour.enabledValue;
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
			return clone;
		}

		static void CopyObject(object source, object target, Dictionary<object, object> map, int depth)
		{
			var receiver = source as ISerializationCallbackReceiver;
			if (receiver != null)
				receiver.OnBeforeSerialize();
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				object value;
				if (TryCloneValue(f.GetValue(source), f.FieldType, map, depth, out value))
					f.SetValue(target, value);
			}
			receiver = target as ISerializationCallbackReceiver;
			if (receiver != null)
				receiver.OnAfterDeserialize();
		}

		// As Unity's serializer leaves them on a new object: no serialized field of a serializable class, list or array is
		// null (to the serializer's depth limit).
		internal static void FillDefaults(object target, int depth)
		{
			if (depth > 7)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(target) != null || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || !IsSerializable(t) || t.IsValueType)
					continue;
				object value;
				if (t.IsArray)
					value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					value = Activator.CreateInstance(t, true);
				else
					continue;
				if (!t.IsArray && !(value is IList))
					FillDefaults(value, depth + 1);
				f.SetValue(target, value);
			}
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && !bookkeeping.Contains(t); t = t.BaseType)
			{
				bool native = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (native || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
						yield return f;
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly)
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool TryCloneValue(object value, Type declared, Dictionary<object, object> map, int depth, out object result)
		{
			result = null;
			if (!IsSerializable(declared) || depth > 10)
				return false;
			if (value == null)
				return true;
			Type type = value.GetType();
			var unityObject = value as Object;
			object mapped;
			if (unityObject != null)
				result = map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
			else if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Namespace == "UnityEngine"))
				result = value;
			else if (type.IsArray)
			{
				var source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					if (TryCloneValue(source.GetValue(i), type.GetElementType(), map, depth + 1, out element))
						copy.SetValue(element, i);
				}
				result = copy;
			}
			else if (value is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object cloned;
					TryCloneValue(item, element, map, depth + 1, out cloned);
					copy.Add(cloned);
				}
				result = copy;
			}
			else
			{
				// The copy keeps the value's runtime type, so an instance of a subclass stays a
				// subclass, in fields and in list or array elements alike. Unity's serializer, for
				// a field without [SerializeReference], writes and rebuilds such a value as the
				// declared type, so the subclass's own fields are lost.
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				CopyObject(value, copy, map, depth + 1);
				result = copy;
			}
			return true;
		}
	}
}
