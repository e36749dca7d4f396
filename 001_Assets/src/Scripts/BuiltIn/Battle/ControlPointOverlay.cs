/*
 * Shows the capture label for the local player's race on a control point. SetContext stores the
 * context, and SetUI asks BattleManager for the race of contextData.playerId. It then enables the
 * human, elf or rock label. Labels are only ever turned on here, and other races enable nothing.
 * DestroyOverlay removes the overlay by entering the "BattleCallout_Empty" state.
 */
using UnityEngine;

public class ControlPointOverlay : MonoBehaviour, IMenuContext
{
    public UILabel humanCapture;
    public UILabel elfCapture;
    public UILabel rockCapture;

    private ControlPointContextData contextData;

    private void SetUI()
    {
        ControlPointContextData data = contextData;
        if (data == null)
        {
            return;
        }
        // Returns without changes when no BattleManager exists, leaving the labels as they were.
        if (!SingletonMonobehavior<BattleManager>.Exists)
        {
            return;
        }
        RaceType playerRace = SingletonMonobehavior<BattleManager>.Instance.GetPlayerRace(contextData.playerId);
        SetUI(playerRace);
    }

    private void SetUI(RaceType race)
    {
        switch (race)
        {
            case RaceType.Human:
                humanCapture.gameObject.SetActive(true);
                break;
            case RaceType.Elf:
                elfCapture.gameObject.SetActive(true);
                break;
            case RaceType.Rock:
                rockCapture.gameObject.SetActive(true);
                break;
        }
    }

    public void DestroyOverlay()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState("BattleCallout_Empty", null, false, null, false);
    }

    public void SetContext(object contextData)
    {
        // Any other type becomes null, which SetUI treats as nothing to show.
        this.contextData = (contextData as ControlPointContextData);
        SetUI();
    }

    public void OnEnter()
    {
    }

    public void OnExit()
    {
    }
}
