using UnityEngine;
using Triggers;

public class SkipTutorialButton : MonoBehaviour 
{
    /// <summary>
    /// Scene in which skipping only leaves the tutorial state without ending the battle.
    /// </summary>
    public string endTutorialScene = "TutorialScene";

    public void OnClick()
    {
        // Time scale is set back to 1 so that a paused tutorial does not leave the game frozen.
        Time.timeScale = 1;

        SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, null);

        if (Application.loadedLevelName != endTutorialScene)
        {

            // Outside the tutorial scene, skipping ends the battle with a PlayerDefeated command,
            // then pops a second state.
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(1, CommandId.PlayerDefeated));

            SingletonMonobehavior<StateMachineManager>.Instance.Pop(false, null);
        }
    }
}
