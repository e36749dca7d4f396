using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine for each test: nothing loaded, a new persistentDataPath, the Host's scenes registered.
static class World
{
	public static string Reset()
	{
		EngineHost.Reset();
		BattleManager.battleGoing = false; // a static that a battle torn down mid-fight leaves set
		// A new folder for each test, so no save carries over from one test to the next.
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		foreach (TimedUpgradeItem item in TimedUpgradePool.GetItems()) // the static pool of running upgrades: a new player has none
			TimedUpgradePool.Remove(item);
		Program.RegisterScenes();
		return EngineHost.PersistentDataPath;
	}

	// Boots to the world map, as a player who has seen the title screen or not, and waits for its first screen.
	public static State Boot(bool titleSeen)
	{
		Reset();
		if (titleSeen)
			PlayerPrefs.SetInt("TitleScreenShown", 1);
		return Start();
	}

	// Starts the game from its first scene and waits for the world map's first screen.
	public static State Start()
	{
		// Registered here as well, since Start can also be called without Reset.
		Program.RegisterScenes();
		Application.LoadLevel(Program.FirstScene);
		return Settle();
	}

	// The state on top once the world map's UI settles; the boot's "Ready" dialog (a second start on a day) is answered.
	public static State Settle()
	{
		// At most 500 frames, until the WorldMap scene is loaded and its top state exists and has
		// stopped tweening.
		for (int frame = 0; frame < 500 && (Application.loadedLevelName != "WorldMap" || StateMachineManager.Instance.CurrentStateNode == null || StateMachineManager.Instance.CurrentStateNode.State.IsTweening); frame++)
		{
			// In the sqnbjet scene an open dialog is answered with its positive button.
			if (Application.loadedLevelName == "sqnbjet" && DialogScreen.GetCurrentState() != null)
				UICamera.Notify(DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>().positiveButton.gameObject, "OnClick", null);
			EngineHost.Step(1);
		}
		// Ten more frames once the top state stops tweening, before it is returned.
		EngineHost.Step(10);
		return StateMachineManager.Instance.CurrentStateNode.State;
	}
}
