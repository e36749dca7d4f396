using System.Collections.Generic;

namespace MEC
{
	// The obfuscator's string table of the castles; the strings are recovered from their use.
	static class CastleStrings
	{
		/// <summary>
		/// A duplicate id would throw when the class is first used.
		/// </summary>
		static readonly Dictionary<int, string> strings = new Dictionary<int, string>
		{
			// CastleController: the castle's animation clips
			{ 41795, "Idle" },
			{ 43299, "Intro" },

			// CastleSpawner
			{ 43301, "player" },
			{ 43325, "CastleSpawner: the parent's name holds no player number" },
			{ 43665, "right " },
			{ 43682, "No castle prefab for the " },
			{ 43688, "left " },
			{ 43724, " castle of player " },
			{ 43740, "Could not instantiate the " },
			{ 43775, " has no CastleController" },

			// CastleSwap
			{ 43543, "CastleSwap: swapFor is not set" }
		};

		/// <summary>
		/// An unknown id throws KeyNotFoundException; there is no fallback text.
		/// </summary>
		public static string Get(int id)
		{
			return strings[id];
		}
	}
}
