/*
 * Every call goes through one shared settings object. Its resolver picks members by walking the
 * type's base chain, then forces each member to be readable and writable, so private fields and
 * private setters are used. ToJson, FromJson and FromJsonOverwrite differ only in the Json.NET
 * entry point they call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Json of an object's fields and read-write properties, public or not, but those marked [NoSerialize]; objects of
/// subclasses keep their type, so a list of an abstract class reads back. FromJsonOverwrite fills the given object.
/// </summary>
public static class JsonHelper
{
    internal class MemberResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            // Runs from the type up to object but not including it; DeclaredOnly lists each
            // level's own members once, derived members first.
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MemberInfo m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skipping compiler-generated members drops auto-property backing fields, so
                    // such a property is written once, under its own name.
                    if (m.IsDefined(typeof(NoSerializeAttribute), true) || m.IsDefined(typeof(CompilerGeneratedAttribute), true))
                        continue;
                    var field = m as FieldInfo;
                    var property = m as PropertyInfo;
                    // Delegate fields are left out; a property needs a getter, a setter and no
                    // index parameters.
                    if ((field != null && !typeof(Delegate).IsAssignableFrom(field.FieldType)) || (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0))
                        members.Add(m);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // Forced to true so that non-public members are read and written too.
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    /// <summary>
    /// Replace makes reading assign new collections rather than add to ones a constructor already
    /// filled; Ignore skips a reference back to an object that is already being written, instead of
    /// failing.
    /// </summary>
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new MemberResolver(),
        TypeNameHandling = TypeNameHandling.Auto,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };

    public static string ToJson(this object obj)
    {
        return JsonConvert.SerializeObject(obj, settings);
    }

    public static T FromJson<T>(this string json)
    {
        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    public static void FromJsonOverwrite(this string json, object target)
    {
        JsonConvert.PopulateObject(json, target, settings);
    }
}
