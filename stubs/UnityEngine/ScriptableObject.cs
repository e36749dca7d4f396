// Stand-in for UnityEngine.ScriptableObject: CreateInstance runs the constructor, then Awake and OnEnable as Unity does.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			Engine.Register(this);
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.FillDefaults(so, 0);
			Enable(so);
			return so;
		}

		internal static void Enable(ScriptableObject so)
		{
			Messages.Send(so, "Awake", null);
			Messages.Send(so, "OnEnable", null);
		}
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
