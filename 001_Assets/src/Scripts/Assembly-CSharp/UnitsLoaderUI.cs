/*
 * Builds the unit bar at Start. It takes the UI player's entity prefabs and creates a UnitButton
 * for each prefab that has an EntityMovement and is not one of the three tutorial types. The
 * UIGrid lays them out, and the dead-zone widget is sized to cover the row. While the object is
 * enabled it also listens for commands: SpawnUnitNanny fades the spawn helper in, and a SpawnUnit
 * from player 0 fades it out and then deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitsLoaderUI : MonoBehaviour
{
    public GameObject UnitButton;
    public DeadZoneWidget deadZoneWidget;
    Transform unitButtonParent;

    public GameObject SpawnUnitHelper;

    void OnEnable()
    {
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SpawnUnitNanny, ShowNannyHelper);
        // These registrations are matched by the unregistrations in OnDisable, so handlers never
        // outlive the enabled object.
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SpawnUnit, UnitSpawnedPlayerInfo);
    }

    void OnDisable()
    {
        SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SpawnUnitNanny, ShowNannyHelper);
        SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SpawnUnit, UnitSpawnedPlayerInfo);
    }

    void ShowNannyHelper(Command command)
    {
        SpawnUnitHelper.SetActive(true);
        // Fades to full alpha over 0.5 s. Setting from to 0 after Begin makes the fade start
        // transparent. Clearing onFinished removes a ResetSpawnHelper left by an earlier fade-out,
        // so the helper is not turned off again after fading in.
        var fade = TweenAlpha.Begin(SpawnUnitHelper, 0.5f, 1f);
        fade.from = 0f;
        fade.onFinished.Clear();
    }

    void UnitSpawnedPlayerInfo(Command command)
    {
        var spawnCommand = command as CommandSpawnUnit;
        if (spawnCommand != null)
        {
            // Only player 0's spawns hide the helper; any other command is ignored.
            if (spawnCommand.playerNum == 0)
            {
                var fade = TweenAlpha.Begin(SpawnUnitHelper, 0.5f, 0f);
                fade.SetOnFinished(ResetSpawnHelper);
            }
        }
    }

    void ResetSpawnHelper()
    {
        SpawnUnitHelper.SetActive(false);
    }

    void Start()
    {
        unitButtonParent = transform;
        int playerID = BattleManager.uiPlayerId;
        List<EntityPrefabData> entityList = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEntityPrefabs(playerID);
        LoadUnitButtons(entityList);
        // Reposition runs after all buttons are parented, so the grid lays them all out together.
        unitButtonParent.GetComponent<UIGrid>().Reposition();
    }

    public void LoadUnitButtons(List<EntityPrefabData> entityList)
    {
        int numberProcessed = 0;
        for(int i = 0; i < entityList.Count; i++)
        {
            EntityMovement entMov = entityList[i].prefab.GetComponent<EntityMovement>();

            if(entMov != null)
            {
                switch(entityList[i].type)
                {
                    case (EntityType.HumanMusketeerTutorial):
                    case (EntityType.HumanWizardTutorial):
                    case (EntityType.HumanPikemanTutorial):
                    {
                        // This continue moves the for loop on to the next entity, so tutorial
                        // units get no button.
                        continue;
                    }
                }

                GameObject newObj = (GameObject)Object.Instantiate(UnitButton, Vector3.zero, Quaternion.identity);
                if(newObj == null)
                {
                    Debug.LogError("FAILED to make a copy of UnitButton based on UnitsLoaderUI");
                    // A failed copy is logged and skipped, and it is not counted in
                    // numberProcessed.
                    continue;
                }

                UnitButton unitScript = newObj.GetComponent<UnitButton>();
                if(unitScript)
                {
                    unitScript.AssignEntity(entityList[i]);
                }

                Transform newObjTrans = newObj.transform;
                newObjTrans.parent = unitButtonParent;
                newObjTrans.localPosition = Vector3.zero;
                newObjTrans.localScale = unitButtonParent.localScale;
                numberProcessed++;

                // Each created button is announced by its GameObject name as soon as it is in
                // place.
                SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandBattleUIButtonDrawn(unitScript.gameObject.name));
            }
        }

        // The width is 180 for each button. For example, 4 buttons give a 720 by 180 widget.
        deadZoneWidget.Widget.width = 180 * numberProcessed;
        deadZoneWidget.Widget.height = 180;

        // The widget moves right by half its width and up 180. This adds to its current position,
        // so each call shifts it further.
        deadZoneWidget.transform.localPosition += new Vector3((180 * numberProcessed) / 2, 180, 0);
    }
}
