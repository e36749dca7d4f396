using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The boot, from the splash scene to the world map: the store, the PlayFab account, the catalog and the
// player's sync; a second boot on the same device finds the account again.
public class BootTests
{
	internal static void Boot()
	{
		Program.RegisterScenes();
		Application.LoadLevel(Program.FirstScene);
		// Stops at the WorldMap or after 300 frames, so a boot stuck elsewhere ends where the
		// asserts can see it.
		for (int frame = 0; frame < 300 && Application.loadedLevelName != "WorldMap"; frame++)
			EngineHost.Step(1);
	}

	static JsonElement Accounts(string path)
	{
		// The server's accounts file sits in the data path, so its count shows whether a boot
		// created an account.
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(path, "PlayFabServer.json"))).RootElement.GetProperty("Accounts");
	}

	// A new process: the engine starts over on the same device.
	internal static void Restart(string path)
	{
		EngineHost.Reset();
		// The same data path keeps the saved prefs and accounts, as on the same device.
		EngineHost.PersistentDataPath = path;
		// A second boot is not a first login.
		BootLoader.firstTimeLoggingIn = false;
	}

	[Fact]
	public void FirstBootCreatesTheAccountAndTheSecondFindsIt()
	{
		string path = World.Reset();
		Boot();
		Assert.Equal("WorldMap", Application.loadedLevelName);
		Assert.True(Soomla.Store.SoomlaStore.Initialized);
		Assert.Equal(1, Accounts(path).GetArrayLength());
		string id = Accounts(path)[0].GetProperty("PlayFabId").GetString();
		Assert.Equal(id, PlayerData.Instance.PlayFabId);
		Assert.Equal(id, PlayerPrefs.GetString("pfid"));
		Assert.NotEmpty(DataProvider.Instance.playfabCatalog.Catalog);
		Assert.True(PlayerData.Instance.lastSyncTime > 0);

		Restart(path);
		Boot();
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// Still one account: the second boot found it rather than creating another.
		Assert.Equal(1, Accounts(path).GetArrayLength());
		Assert.Equal(id, PlayerData.Instance.PlayFabId);
	}

	// A session the server no longer knows: the sync is refused, the boot stops on the game's dialog, whose OK forgets
	// the session and restarts the client: the "Restart" scene starts the game over from its first scene, which logs in again.
	[Fact]
	public void LostSessionStopsOnItsDialogWhoseOkLogsInAgain()
	{
		string path = World.Reset();
		Boot();
		string id = PlayerData.Instance.PlayFabId;
		Restart(path);
		// A session value the server does not know.
		PlayerPrefs.SetString("PFSession", "lost");
		Boot();
		Assert.Equal("sqnbjet", Application.loadedLevelName);
		DialogScreen dialog = DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>();
		Assert.Equal("_offline_service_unavailable_error", dialog.DialogMessage.text);

		// Kept to check the restart destroys it: Unity's == null is true for a destroyed object.
		CommandController global = CommandController.Instance;
		UICamera.Notify(dialog.positiveButton.gameObject, "OnClick", null);
		var scenes = new System.Collections.Generic.List<string>();
		// A scene name is recorded only when it changes, so the list is the order of loads.
		for (int frame = 0; frame < 300; frame++, EngineHost.Step(1))
			if (scenes.Count == 0 || scenes[scenes.Count - 1] != Application.loadedLevelName)
				scenes.Add(Application.loadedLevelName);
		Assert.Equal(new[] { "sqnbjet", "Restart", "Startup", "sqnbjet", "WorldMap" }, scenes);
		Assert.True(global == null);
		// Logging in again finds the same account.
		Assert.Equal(id, PlayerData.Instance.PlayFabId);
	}
}
