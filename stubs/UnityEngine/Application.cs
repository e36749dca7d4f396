// Stand-in for UnityEngine.Application: scenes loaded by name through the host's builders, the data paths, Quit.
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10
	}

	public static class Application
	{
		internal static bool quitRequested;

		public static string persistentDataPath { get { return Directory.CreateDirectory(EngineHost.PersistentDataPath).FullName; } }

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		public static int loadedLevel { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false, false); }

		public static void LoadLevel(int index) { LoadLevel(Engine.sceneOrder[index]); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLoad(levelName, false, true); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.RequestLoad(levelName, true, true); }

		/// <summary>
		/// This only logs the address. Unity hands it to the system, which opens it in a browser or
		/// a matching app.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit()
		{
			if (quitRequested)
				return;
			Engine.SendToAll("OnApplicationQuit", null);
			quitRequested = true;
		}
	}
}
