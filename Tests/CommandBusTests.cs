using UnityEngine;
using Xunit;

// The command bus: a command broadcast through the Global scene's CommandController reaches the actions registered
// for its id, with its fields, until they are unregistered.
public class CommandBusTests
{
	[Fact]
	public void BroadcastReachesRegisteredActionUntilUnregistered()
	{
		World.Reset();
		Application.LoadLevel("Global");
		// Two frames let the Global scene's objects wake, so that CommandController.Instance
		// exists before anything is registered.
		EngineHost.Step(2);

		string received = null;
		System.Action<Command> action = cmd => received = ((CommandDebugTest)cmd).DebugPrint;
		CommandController.Instance.RegisterAction(CommandId.DebugTest, action);
		CommandController.Instance.BroadcastCommand(new CommandDebugTest("first"));
		Assert.Equal("first", received);

		// The delegate kept in a variable is passed back here. After that, the second broadcast
		// must leave received at "first".
		CommandController.Instance.UnregisterAction(CommandId.DebugTest, action);
		CommandController.Instance.BroadcastCommand(new CommandDebugTest("second"));
		Assert.Equal("first", received);
	}
}
