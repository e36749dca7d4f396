/*
 * Title screen that waits until the CommandController singleton exists, then binds the start
 * button to broadcast CommandTitleScreenStart.
 */
using System.Collections;
using UnityEngine;

public class TitleScreen : UIScreen
{
  public UIEventListener startButton;
  bool _bIsHandlingPress = false;

  // Use this for initialization
  IEnumerator Start()
  {
    while (!SingletonMonobehavior<CommandController>.Exists)
    {
      yield return null;
    }

    BindListenerToDelegate(startButton, OnStartPressed);
  }

  public void OnStartPressed(GameObject pressedObject)
  {
    if (_bIsHandlingPress)
    {
      return;
    }

    _bIsHandlingPress = true;
    // DelayPress runs up to its yield inside StartCoroutine, so the command is broadcast before
    // the flag is cleared on the next line.
    StartCoroutine(DelayPress());
    _bIsHandlingPress = false;
  }

  IEnumerator DelayPress()
  {
    _bIsHandlingPress = true;
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandTitleScreenStart());
    _bIsHandlingPress = false;
    yield return null;
  }
}
