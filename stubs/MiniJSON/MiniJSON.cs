// Stand-in for MiniJSON: decodes JSON text with System.Text.Json into the shapes its callers walk (objects as Hashtable,
// arrays as ArrayList, then string, double, bool and null) and remembers whether the last decode succeeded.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	static bool lastDecodeOk;

	public static object jsonDecode(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				object value = Convert(doc.RootElement);
				lastDecodeOk = true;
				return value;
			}
		}
		catch (JsonException)
		{
			lastDecodeOk = false;
			return null;
		}
	}

	public static bool lastDecodeSuccessful() { return lastDecodeOk; }

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = Convert(p.Value);
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
