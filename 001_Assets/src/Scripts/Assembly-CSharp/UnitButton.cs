/*
 * A button that deploys one unit type, either by click or by drag. AssignEntity prepares a
 * reusable CommandSpawnUnit. A click sends it to the rails RailManager last recorded, and a drag
 * highlights the rail under the pointer and deploys there on release. Tutorial trigger actions set
 * a highlight, which turns on the group-10 tweens and can force a click instead of a drag. Each
 * frame the enabled state follows CanSpawnUnit, unless SetButtonStateEnabled(false) has locked the
 * button off.
 */
using System.Collections.Generic;
using UnityEngine;
using Triggers;

public class UnitButton : DragDeployButton
{
    public UILabel cost;

    public UIButton button;

    public UISprite damageTypeSprite;
    public UISprite weaponSprite;

    CommandSpawnUnit _spawnCommand;
    int playerId;
    int numberToSpawn;
    /// <summary>
    /// While true, the highlight tweens start again after a drag ends or is cancelled.
    /// </summary>
    bool isHighlighted = false;
    /// <summary>
    /// While true, UpdateCanClickButton keeps the button disabled whatever CanSpawnUnit says.
    /// </summary>
    bool isButtonStateEnabledSet = false;
    /// <summary>
    /// While true, starting a drag is refused and a tutorial command is broadcast; a click or
    /// StopHighlightButton clears it.
    /// </summary>
    bool needClickToSpawn = false;    

    public void AssignEntity(EntityPrefabData newEntityToSpawn)
    {
        playerId = newEntityToSpawn.playerId;
        numberToSpawn = newEntityToSpawn.numberToSpawn;
        // Both rail ids start at 0 and money is used. ResetSpawnCommandData restores these before
        // each click or deploy sets the real rails.
        _spawnCommand = new CommandSpawnUnit(this.playerId, newEntityToSpawn.type, 0, 0, true);
        cost.text = newEntityToSpawn.cost.ToString();

        string sprite = newEntityToSpawn.iconSpawnSpriteName;
        button.gameObject.name = "UnitButton_" + newEntityToSpawn.type;
        // Drops a trailing "_Special", so a type ending in _Special gets the same name as its
        // plain form. UnitsLoaderUI broadcasts this name.
        if (button.gameObject.name.EndsWith("_Special"))
            button.gameObject.name = button.gameObject.name.Remove(button.gameObject.name.Length - "_Special".Length);

        dragSprite.spriteName = sprite;
        weaponSprite.spriteName = sprite;
        string damageTypeStr = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIcon(newEntityToSpawn.damageType);
        damageTypeSprite.spriteName = damageTypeStr ; 
        
        bool canSpawn = BattleManager.Instance.CanSpawnUnit(_spawnCommand.PlayerId, _spawnCommand._unitToSpawn);
        if (!canSpawn)
            button.SetState(UIButtonColor.State.Disabled, true);
    }

    [Action("UnitButton", "Assign Button Type", "Assign [0:EntityType] on [c:UnitButton]")]
    public void AssignEntityAction(EntityType type)
    {
        // Prefab data is always looked up for player 0.
        var entityData = BattleManager.Instance.GetPlayerEntityPrefabData(0, type);
        AssignEntity(entityData);
    }

    void EnableGUI(bool enable)
    {
        foreach (var tween in gameObject.transform.GetComponentsInChildren<UITweener>())
        {
            // Only tweens in group 10 are touched. Each is rewound first, and when disabled its
            // scale goes back to one, so it does not stop part-way through a scale.
            if (tween.tweenGroup == 10)
            {
                tween.ResetToBeginning();
                tween.enabled = enable;

                if (!enable)
                    tween.gameObject.transform.localScale = new Vector3(1,1,1);
            }
        }
    }

    [Action("UnitButton", "Highlight Button For user", "[c:UnitButton]: Requires click [0:bool] (otherwise drag)")]
    public void HighlightButton(bool requiresClick)
    {
        // Click mode turns off UIDragObject so only a click can spawn. Otherwise the button is
        // just marked as highlighted for dragging.
        if (requiresClick)
        {
            needClickToSpawn = true;
            var drag = this.gameObject.GetComponent<UIDragObject>(); 
            if (drag != null)
            {
                drag.enabled = false;
            }
        }
        else
            isHighlighted = true;

        EnableGUI(true);
    }

    [Action("UnitButton", "Stop Highlighting a Unit Button", "Stop highlighting [c:UnitButton]")]
    public void StopHighlightButton()
    {
        if (needClickToSpawn)
        {
            var drag = this.gameObject.GetComponent<UIDragObject>(); 
            if (drag != null)
            {
                drag.enabled = true;
            }
            needClickToSpawn = false;
        }

        isHighlighted = false;
        EnableGUI(false);
    }

    [Action("UnitButton", "Enable ButtonState", "State will be enabled is [0:bool] on [c:UnitButton]")]
    public void SetButtonStateEnabled(bool isEnable)
    {
        if (isEnable)
        {
            button.isEnabled = true;
            // Clearing the lock lets UpdateCanClickButton set the enabled state from CanSpawnUnit
            // again on the next frame.
            isButtonStateEnabledSet = false;
        }
        else
        {
            button.isEnabled = false;
            isButtonStateEnabledSet = true;
        }
    }
 
    public override void Cancel()
    {
        // Calls the base OnDragEnd directly, skipping this class's override, then restores the
        // highlight and moves the drag sprite back to its start.
        base.OnDragEnd();

        if (isHighlighted)
            EnableGUI(true);

        dragSprite.transform.position = SpriteStartPosition;
    }

    protected void ResetSpawnCommandData()
    {
        _spawnCommand.closestRailToDeployArea = 0;
        _spawnCommand.railToSpawnOn = 0;
        _spawnCommand.useMoney = true;
    }

    protected override void OnDragStart()
    {
        EnableGUI(false);

        // In click mode the drag is refused before base.OnDragStart, so the drag sprite stays
        // hidden and no deploy follows.
        if (needClickToSpawn)
        {
            CommandController.Instance.BroadcastCommand(new CommandTutorialMustClickToSpawn());
            return;
        }

        dragSprite.gameObject.SetActive(true);

        base.OnDragStart();
    }

    protected void OnClick()
    {
        if (_spawnCommand != null)
        {
            ResetSpawnCommandData();

            if (isHighlighted)
            {
                isHighlighted = false;
                EnableGUI(false);
            }

            if (needClickToSpawn)
            {
                var drag = this.gameObject.GetComponent<UIDragObject>(); 
                if (drag != null)
                    drag.enabled = true;

                needClickToSpawn = false;
                EnableGUI(false);
            }

            // Without a RailManager a click broadcasts nothing.
            if (SingletonMonobehavior<RailManager>.Exists)
            {
                // Rail ids are clamped to between 0 and the rail count. For example, a
                // LastRailDeployedToId of -1 with 3 rails becomes 0.
                _spawnCommand.closestRailToDeployArea = 
                    Mathf.Clamp(SingletonMonobehavior<RailManager>.Instance.LastRailDeployedToId, 0, SingletonMonobehavior<RailManager>.Instance.GetNumberOfRails());
                _spawnCommand.railToSpawnOn = 
                    Mathf.Clamp(SingletonMonobehavior<RailManager>.Instance.LastSpawnRailId, 0, SingletonMonobehavior<RailManager>.Instance.GetNumberOfRails());

                CommandController.Instance.BroadcastCommand(_spawnCommand);
            }
        }
    }

    protected override void OnDragEnd()
    {
        base.OnDragEnd();

        dragSprite.gameObject.SetActive(false);

        if (isHighlighted == true)
            EnableGUI(true);
    }

    protected override void OnDeployReset()
    {
        base.OnDeployReset();

        if (CanSpawnUnit())
            button.SetState(UIButtonColor.State.Normal, true);
        else
            button.SetState(UIButtonColor.State.Disabled, true);

        isHighlighted = false;

        EnableGUI(false);
    }

    protected override void OnDeploy()
    {
        base.OnDeploy();

        // Passing false turns the highlight off. -1 means the pointer is not over a rail this unit
        // may use, so the drop does nothing.
        int closestRailId = HighlightClosestRail(false);
        if (closestRailId == -1)
            return;

        ResetSpawnCommandData();
        _spawnCommand.railToSpawnOn = closestRailId;
        CommandController.Instance.BroadcastCommand(_spawnCommand);
        // Runs the button's NGUI onClick delegates so their listeners also see a deploy made by
        // dragging.
        EventDelegate.Execute(button.onClick);

        if (SingletonMonobehavior<RailManager>.Exists)
        { 
            // The spawn rail is only stored while no rail has been deployed to (id below 0), and
            // OnClick later reads it as railToSpawnOn.
            if (SingletonMonobehavior<RailManager>.Instance.LastRailDeployedToId < 0)
            {
                SingletonMonobehavior<RailManager>.Instance.LastSpawnRailId = closestRailId;
            }
        }

        SingletonMonobehavior<RailManager>.Instance.ReDrawPath();
    }

    protected override bool OnDragCanDeploy()
    {
        // HighlightClosestRail(true) runs first, so the rail under the pointer is lit on every
        // check, even when the base class refuses the deploy.
        return HighlightClosestRail(true) != -1 && base.OnDragCanDeploy();
    }

    protected int HighlightClosestRail(bool highLight)
    {
        // highlight the closest rail on the screen if we can deploy onto that rail
        var railManager = SingletonMonobehavior<RailManager>.Instance;

        Vector3 railPos;
        // The rail nearest the mouse is the one highlighted. If there is a current spawn point,
        // the id returned is that spawn point's rail instead, and only if CanSpawnOnRail allows
        // this player and unit count there.
        int last = railManager.ClosestRailToMouse(Input.mousePosition, out railPos);
        // lets check to see if the point is valid for this unit
        var spawnPoint = railManager.GetCurrentSpawnPoint();

        bool cannotSpawn = true;
        if (spawnPoint)
        {
            int pointingRailId = spawnPoint.railPosition.railId;
            cannotSpawn = !railManager.CanSpawnOnRail(pointingRailId, playerId, numberToSpawn);
            railManager.HighLightRail(last, highLight);
            last = pointingRailId;
        }
        else
        {
            railManager.HighLightRail(last, highLight);
        }

        // With no spawn point, cannotSpawn stays true, so the rail is highlighted but -1 is
        // returned.
        if (cannotSpawn)
        {
            last = -1;
        }

        return last;
    }

    void Update()
    {
        UpdateCanClickButton();
    }

    void UpdateCanClickButton()
    {
        if(!isButtonStateEnabledSet)
        {
            if (BattleManager.Exists)
            {
                bool canSpawn = CanSpawnUnit();
                button.isEnabled = canSpawn;
            }
        }
        else
        {
            button.isEnabled = false;
        }
    }

    bool CanSpawnUnit()
    {
        // Reads the command built in AssignEntity, so AssignEntity must have run before this is
        // called.
        return BattleManager.Instance.CanSpawnUnit(_spawnCommand.PlayerId, _spawnCommand._unitToSpawn);
    }
}
