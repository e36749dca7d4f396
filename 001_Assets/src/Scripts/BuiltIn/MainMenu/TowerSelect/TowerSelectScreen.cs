/*
 * Tower selection screen bound to one foundation id. SetContext must receive
 * TowerSelectContextData. It then loads tower buttons for that foundation and registers
 * OnTowerControlChanged for TowerControlChanged commands. OnDestroy unregisters the handler if the
 * controller still exists. When a change names this screen's foundation and that id is found in
 * the battle tower map, the handler re-enters "MainMenu_TowerSelect" so the screen is rebuilt.
 */
using System;
using UnityEngine;

public class TowerSelectScreen : MonoBehaviour, IMenuContext
{
    public TowerUiLoader towerButtonLoader;
    private TowerSelectContextData contextData;

    private void OnDestroy()
    {
        if (SingletonMonobehavior<CommandController>.Exists)
        {
            // Skips unregistering when the CommandController singleton no longer exists.
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.TowerControlChanged, new Action<Command>(OnTowerControlChanged));
        }
    }

    private void OnTowerControlChanged(Command command)
    {
        CommandTowerControlChanged changedCommand = command as CommandTowerControlChanged;
        if (changedCommand == null)
        {
            return;
        }
        int towerFoundationId = changedCommand.towerFoundationId;
        int towerFoundationId2 = this.contextData.towerFoundationId;
        // Changes to other foundations are ignored.
        if (towerFoundationId != towerFoundationId2)
        {
            return;
        }
        TowerFoundationMap towerMap = SingletonMonobehavior<BattleManager>.Instance.GetTowerMap();
        // The loop keeps going after a match, so EnterState runs once for every foundation in the
        // map carrying this id.
        for (int num = 0; num < towerMap.NumberOfFoundations; num++)
        {
            TowerFoundation foundation = towerMap.GetFoundation(num);
            if (foundation.GetFoundationId() == changedCommand.towerFoundationId)
            {
                SingletonMonobehavior<StateMachineManager>.Instance.EnterState("MainMenu_TowerSelect", null, false, null, false);
            }
        }
    }

    public void SetContext(object contextData)
    {
        TowerSelectContextData towerSelectContextData = contextData as TowerSelectContextData;
        this.contextData = towerSelectContextData;
        if (this.contextData == null)
        {
            Debug.LogError("Context Data is NULL.");
            return;
        }
        SetupUi();
    }

    public void OnEnter()
    {
    }

    public void OnExit()
    {
    }

    private void SetupUi()
    {
        this.towerButtonLoader.LoadTowerButtons(this.contextData.towerFoundationId);
        // Registration only follows a non-null context, right after the buttons are loaded.
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.TowerControlChanged, new Action<Command>(OnTowerControlChanged));
    }
}
