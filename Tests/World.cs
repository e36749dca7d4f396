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
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Program.RegisterScenes();
		return EngineHost.PersistentDataPath;
	}
}
