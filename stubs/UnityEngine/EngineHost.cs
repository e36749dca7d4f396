// The one entry of the stand-in that a host (Host/Program.cs or a test) uses in place of the Unity editor and
// player: where Resources and persistentDataPath are, the scene builders by scene name, and stepping frames.
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");

		public static void RegisterScene(string name, Action builder)
		{
			if (!Engine.sceneOrder.Contains(name))
				Engine.sceneOrder.Add(name);
			Engine.sceneBuilders[name] = builder;
		}

		// The device: its id, and the installed package's name and version (the Android stand-in answers them).
		public static string DeviceId { get; set; } = "standin-device-0001";

		public static string PackageName { get; set; } = "com.game.lanebattle";

		public static int VersionCode { get; set; } = 20;

		public static string VersionName { get; set; } = "1.0";

		public static int ScreenWidth { get; set; } = 1920;

		public static int ScreenHeight { get; set; } = 1080;

		public static void Step(int frames) { Engine.Step(frames); }

		// Input for the next frame: a key pressed.
		public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

		// Input from the next frame on: the mouse at a screen point (pixels from the bottom left), its left button held or not.
		public static void Mouse(Vector2 position, bool held) { Input.SetMouse(position, held); }

		// Input for the next frame: a finger on the screen (Began, then Moved or Stationary, then Ended).
		public static void Touch(int fingerId, Vector2 position, TouchPhase phase) { Input.SetTouch(fingerId, position, phase); }

		// The player leaves the game (true) or comes back to it (false): the scripts get OnApplicationPause, as on a phone.
		public static void ApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static bool Quit { get { return Application.quitRequested; } }

		public static void Reset()
		{
			Engine.Reset();
			Engine.sceneBuilders.Clear();
			Engine.sceneOrder.Clear();
			Application.quitRequested = false;
		}
	}
}
