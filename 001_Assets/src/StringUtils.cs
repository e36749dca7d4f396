using System.Collections.Generic;

// The obfuscator's string table of the notifications; the strings are recovered from their use.
static class StringUtils
{
	/// <summary>
	/// Entries with and without a trailing space are distinct keys.
	/// </summary>
	static readonly Dictionary<int, string> strings = new Dictionary<int, string>
	{
		{ 45741, "DailyBonus" },
		{ 45873, "Clicked" },
		{ 45882, "Notification" },
		{ 45890, "Notification " },
		{ 45904, "Upgrade" },
		{ 45924, "default" }
	};

	/// <summary>
	/// An unknown id throws KeyNotFoundException.
	/// </summary>
	public static string Get(int id)
	{
		return strings[id];
	}
}
