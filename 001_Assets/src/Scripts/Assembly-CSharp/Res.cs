using System.Collections.Generic;

// The obfuscator's string table of the rails and waves; the strings are recovered from their use.
static class Res
{
	static readonly Dictionary<int, string> strings = new Dictionary<int, string>
	{
		{ 44080, "Tutorial" },
		{ 61575, "type" }
	};

	public static string LoadStr(int id)
	{
		return strings[id];
	}
}
