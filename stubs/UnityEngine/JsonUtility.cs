// Stand-in for UnityEngine.JsonUtility, through System.Text.Json: the fields Unity serializes (public or
// [SerializeField]), no properties, enums as numbers.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFieldsOnly } }
		};

		static void UnityFieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
				return;
			info.Properties.Clear();
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Readonly fields pass this check, and the type needs no Serializable
					// attribute; Unity serializes neither readonly fields nor nested classes
					// lacking [Serializable].
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || info.Properties.Any(p => p.Name == f.Name))
						continue;
					FieldInfo field = f;
					JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = o => field.GetValue(o);
					p.Set = (o, v) => field.SetValue(o, v);
					info.Properties.Add(p);
				}
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			object read = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), options);
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f != null)
						f.SetValue(objectToOverwrite, f.GetValue(read));
				}
			}
		}
	}
}
