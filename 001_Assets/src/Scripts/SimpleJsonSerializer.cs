/*
 * Lets a class limit its json to the members it marks, on top of Json.NET. The class attribute
 * carries the mode. The resolver reads that mode whenever Json.NET builds a type's contract, and
 * it keeps only the members that carry the member attribute when the mode is MarkedOnly. Both
 * serialize and deserialize share one settings object, so the same filter applies in both
 * directions.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

[AttributeUsage(AttributeTargets.Class)]
public class JsonSerializableAttribute : Attribute
{
    public readonly JsonSerializeMode mode;

    public JsonSerializableAttribute(JsonSerializeMode mode)
    {
        this.mode = mode;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class JsonSerializeAttribute : Attribute
{
}

/// <summary>
/// Json of an object: of a class marked [JsonSerializable(JsonSerializeMode.MarkedOnly)], only its members marked
/// [JsonSerialize]; of any other, its public members. deserialize fills the given object.
/// </summary>
public static class SimpleJsonSerializer
{
    private class MarkedOnlyResolver : DefaultContractResolver
    {
        protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            // Attributes are looked up with inheritance, so a subclass of a MarkedOnly class is
            // filtered as well.
            var marked = type.GetCustomAttributes(typeof(JsonSerializableAttribute), true).Cast<JsonSerializableAttribute>().FirstOrDefault();
            if (marked != null && marked.mode == JsonSerializeMode.MarkedOnly)
                return properties.Where(p => p.AttributeProvider.GetAttributes(typeof(JsonSerializeAttribute), true).Count > 0).ToList();
            return properties;
        }
    }

    /// <summary>
    /// ReferenceLoopHandling.Ignore skips a member that would loop back to an object already being
    /// written, where Json.NET would otherwise throw.
    /// </summary>
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new MarkedOnlyResolver(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };

    public static string serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj, settings);
    }

    public static void deserialize(string json, object target)
    {
        // PopulateObject writes onto the existing target, so any member absent from the json keeps
        // its current value.
        JsonConvert.PopulateObject(json, target, settings);
    }
}
