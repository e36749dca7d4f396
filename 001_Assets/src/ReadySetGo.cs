/*
 * Plays a ready, set, go countdown. After three frames Start enables all three tween objects
 * through Utils.UiPlayTweenSetActive and then shows only the ready tween. The public ReadyDone and
 * SetDone methods move the display on to the set and go tweens. GoDone pops the state machine back
 * to its top state and broadcasts ReadySetGoFinished. No counter is kept, so calling these methods
 * out of order simply shows whichever tween they name.
 */
using System.Collections;
using UnityEngine;

public class ReadySetGo : UIScreen
{
    public UIPlayTween ready;
    public UIPlayTween set;
    public UIPlayTween go;

    private IEnumerator Start()
    {
        // Waits three frames before touching the tweens.
        yield return null;
        yield return null;
        yield return null;
        SetStatus();
        ShowReady();
        yield break;
    }

    private void SetStatus()
    {
        if (ready != null)
        {
            GameObject gameObject = ready.gameObject;
            bool value = true;
            Utils.UiPlayTweenSetActive(gameObject, value);
        }
        if (set != null)
        {
            Utils.UiPlayTweenSetActive(set.gameObject, true);
        }
        if (go != null)
        {
            Utils.UiPlayTweenSetActive(go.gameObject, true);
        }
    }

    /// <summary>
    /// Sets each assigned tween's object active or inactive and plays forward only the ones turned
    /// on. Null tweens are skipped, so an unassigned slot is harmless.
    /// </summary>
    private void SetTweenStatus(bool readyValue, bool setValue, bool goValue)
    {
        if (ready != null)
        {
            ready.gameObject.SetActive(readyValue);
            if (readyValue)
            {
                ready.Play(true);
            }
        }
        if (set != null)
        {
            set.gameObject.SetActive(setValue);
            if (setValue)
            {
                set.Play(true);
            }
        }
        if (go != null)
        {
            go.gameObject.SetActive(goValue);
            if (goValue)
            {
                go.Play(true);
            }
        }
    }

    private void ShowReady()
    {
        SetTweenStatus(true, false, false);
    }

    public void ReadyDone()
    {
        ShowSet();
    }

    private void ShowSet()
    {
        SetTweenStatus(false, true, false);
    }

    public void SetDone()
    {
        ShowGo();
    }

    private void ShowGo()
    {
        SetTweenStatus(false, false, true);
    }

    /// <summary>
    /// Pops the state stack first and only then broadcasts ReadySetGoFinished.
    /// </summary>
    public void GoDone()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.PopToTop(false);
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new UserCommand(CommandId.ReadySetGoFinished));
    }
}
