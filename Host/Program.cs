// The start: plays Unity's part for the game. It registers the scenes the game loads by name, building in code
// only the objects a scene must hold that the game cannot create itself, loads the first scene, steps frames and
// prints the game's log.
using System;
using UnityEngine;

public static class Program
{
	public const string FirstScene = "Splash";

	public static void RegisterScenes()
	{
		EngineHost.RegisterScene(FirstScene, Splash);
		EngineHost.RegisterScene("sqnbjet", Boot);
	}

	// The first scene: the splash screen, which loads the boot scene.
	static void Splash()
	{
		new GameObject("SplashScreen").AddComponent<SplashScreen>();
	}

	// The boot scene.
	static void Boot()
	{
	}

	public static int Main(string[] args)
	{
		RegisterScenes();
		Application.LoadLevel(FirstScene);
		string scene = "";
		for (int frame = 0; frame < 300 && !EngineHost.Quit; frame++)
		{
			EngineHost.Step(1);
			if (Application.loadedLevelName != scene)
			{
				scene = Application.loadedLevelName;
				Console.WriteLine("[Host] frame " + Time.frameCount + ": scene " + scene);
			}
		}
		Console.WriteLine("[Host] stopped after " + Time.frameCount + " frames in scene " + Application.loadedLevelName);
		return 0;
	}
}
