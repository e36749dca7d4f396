using Triggers;
using UnityEngine;

/// <summary>
/// Used to change player GPT up.
/// </summary>
public class PerTickButton : MonoBehaviour {

    protected void OnClick()
    {
        // Each click broadcasts a change of +25 with both leading arguments 0.
        CommandChangePlayerGold command = new CommandChangePlayerGold(0, 0, 25);
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(command);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
