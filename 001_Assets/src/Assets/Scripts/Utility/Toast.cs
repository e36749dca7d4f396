using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

public class Toast : SingletonMonobehavior<Toast> {

  public const float DurationShort = 3; // Duration in seconds
  public const float DurationLong = 10;

  public GameObject prefab;

  bool mToastInProgress;

  public Queue<KeyValuePair<string, float>> messages = new Queue<KeyValuePair<string, float>>();

  /// <summary>
  /// Shows a string to the player for the specified time.
  /// </summary>
  /// <param name="text">String to display.</param>
  /// <param name="duration">Time in seconds to show the toast.</param>
  public static void Show(string text, float duration = DurationShort) {

    if (SingletonMonobehavior<Toast>.Instance.messages.Count > 1) {
      return;
    }

    SingletonMonobehavior<Toast>.Instance.messages.Enqueue(new KeyValuePair<string, float>(text, duration));

    if (SingletonMonobehavior<Toast>.Instance.mToastInProgress) {
      return;
    }

    ShowToast();
  }

  /// <summary>
  /// Clear all toast messages.
  /// </summary>
  public static void ClearAllToasts( ) {
    
      SingletonMonobehavior<Toast>.Instance.mToastInProgress = false;

      // first stop the coroutine that is running for toast, every time you call this function all previous tweens will stop
      SingletonMonobehavior<Toast>.Instance.StopAllCoroutines();
      
      // second clear out the message list, this will clear all current messages
      SingletonMonobehavior<Toast>.Instance.messages.Clear();
      
      // third destroy all Toast objects within the camera
      for( int i = SingletonMonobehavior<Toast>.Instance.transform.childCount - 1; i >= 0; --i )
      {
          UnityEngine.Object.Destroy( SingletonMonobehavior<Toast>.Instance.transform.GetChild( i ).gameObject );
      }
  }

  static void ShowToast() {
    var kvp = SingletonMonobehavior<Toast>.Instance.messages.Dequeue();

    var go = (GameObject) Instantiate(SingletonMonobehavior<Toast>.Instance.prefab);

    go.transform.parent = SingletonMonobehavior<Toast>.Instance.transform;
    go.transform.localScale = Vector3.one;

    var uiLabel = go.GetComponent<UILabel>();
    uiLabel.text = kvp.Key;

    go.transform.localPosition += new Vector3(0, -75, 0);

    var tP = TweenPosition.Begin(go, 1, Vector3.zero);
    tP.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    var tA = TweenAlpha.Begin(go, 1, 1);
    tA.from = 0;

    SingletonMonobehavior<Toast>.Instance.mToastInProgress = true;

    Action funcToBeCalled = () => {

      int count = SingletonMonobehavior<Toast>.Instance.messages.Count;
      if (count > 0) {
        ShowToast();
      } else {
        SingletonMonobehavior<Toast>.Instance.mToastInProgress = false;
      }

      TweenAlpha t = TweenAlpha.Begin( go, 0.5f, 0f );

      EventDelegate.Add(t.onFinished, SingletonMonobehavior<Toast>.Instance.FinishFade );
    };

    SingletonMonobehavior<Toast>.Instance.InvokeAsCoroutine(funcToBeCalled, kvp.Value);
  }

    public void FinishFade( )
    {
        Destroy( ( ( MonoBehaviour )UITweener.current ).gameObject );
    }
  
}
