using UnityEngine;
using Xunit;

// The UI state stack of the Global scene: states load their screens from the prefab files, stack, pop back,
// and dialogs call back when a button is clicked.
public class ScreensTests
{
	static StateMachineManager LoadGlobal()
	{
		World.Reset();
		Application.LoadLevel("Global");
		EngineHost.Step(2);
		return StateMachineManager.Instance;
	}

	[Fact]
	public void StatesStackPopAndDialogsCallBack()
	{
		StateMachineManager manager = LoadGlobal();
		State credits = manager.EnterState("CreditsScreen");
		// The state's screen spawns over the following frames.
		EngineHost.Step(5);
		Assert.True(credits.SpawnInstance.activeInHierarchy);
		Assert.NotNull(credits.SpawnInstance.GetComponent<CreditsScreen>());

		bool confirmed = false;
		var context = new DialogScreen.Context("Leave the battle?");
		context.setPositiveButton("Yes", () => confirmed = true);
		DialogScreen.ShowDialog(context);
		EngineHost.Step(5);
		DialogScreen dialog = DialogScreen.GetCurrentState().SpawnInstance.GetComponent<DialogScreen>();
		// The dialog stacks on credits at depth 2 and hides the screen below it.
		Assert.Equal(2, manager.getStateDepth());
		Assert.Equal("Leave the battle?", dialog.DialogMessage.text);
		Assert.False(credits.SpawnInstance.activeSelf);

		// This is sent as NGUI sends a click to a button.
		UICamera.Notify(dialog.positiveButton.gameObject, "OnClick", null);
		EngineHost.Step(5);
		Assert.True(confirmed);
		Assert.Equal(1, manager.getStateDepth());
		// Unity's overloaded == treats the destroyed dialog as null, though the reference is kept.
		Assert.True(dialog == null);
		Assert.True(credits.SpawnInstance.activeSelf);
	}

	// A screen entered over an overlay that is the only state shown stacks above it.
	[Fact]
	public void AScreenEntersOverALoneOverlay()
	{
		StateMachineManager manager = LoadGlobal();
		// The last argument true enters credits as the lone overlay that ComingSoon must stack
		// above.
		manager.EnterState("CreditsScreen", null, false, null, true);
		EngineHost.Step(5);
		manager.EnterState("ComingSoon");
		EngineHost.Step(5);
		Assert.Equal(2, manager.getStateDepth());
		Assert.Equal("ComingSoon", manager.CurrentStateNode.State.StateName);
	}

	[Fact]
	public void BackKeyPopsTheTopState()
	{
		StateMachineManager manager = LoadGlobal();
		manager.EnterState("CreditsScreen");
		EngineHost.Step(5);
		EULAScreen.Show(null);
		EngineHost.Step(5);
		Assert.Equal(2, manager.getStateDepth());

		// Escape pops only the EULA and leaves credits on top.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(5);
		Assert.Equal(1, manager.getStateDepth());
		Assert.Equal("CreditsScreen", manager.CurrentStateNode.State.StateName);
	}
}
