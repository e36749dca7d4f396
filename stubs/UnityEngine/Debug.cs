// Stand-in for UnityEngine.Debug: the log goes to the console; this is a development build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write("", message); }

		public static void Log(object message, Object context) { Write("", message); }

		public static void LogWarning(object message) { Write("Warning: ", message); }

		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }

		public static void LogError(object message) { Write("Error: ", message); }

		public static void LogError(object message, Object context) { Write("Error: ", message); }

		public static void LogException(Exception exception) { Write("Exception: ", exception); }

		/// <summary>
		/// Both DrawLine overloads draw nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

		public static void Break() { }

		static void Write(string kind, object message)
		{
			Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}
	}
}
