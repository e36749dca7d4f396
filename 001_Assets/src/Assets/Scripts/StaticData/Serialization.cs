/// <summary>
/// Parses text into a T through JsonHelper's shared Json.NET settings.
/// </summary>
public static class Serialization
{
    public static T Deserialize<T>(string text)
    {
        return text.FromJson<T>();
    }
}
