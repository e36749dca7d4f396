using UnityEngine;

/// <summary>
/// Creates SaviorButtons based off the availablity of savior to player,
/// and adds the buttons to a UIGrid for sorting.
/// </summary>
public class SaviorButtonLoader : MonoBehaviour
{
    /// <summary>
    /// Prefab prefab savior buttons that cost nothing.
    /// </summary>
    public GameObject saviorUsageButton;

    /// <summary>
    /// Prefab prefab savior buttons that cost something.
    /// </summary>
    public GameObject saviorCostButton;

    /// <summary>
    /// Used to resize button area.
    /// </summary>
    public DeadZoneWidget deadZoneWidget;

    /// <summary>
    /// Grid used to contain savior buttons.
    /// </summary>
    public UIGrid saviorButtonGrid;

	// Use this for initialization
	void Start () 
	{
        for (int currentPlayerId = BattleManager.uiPlayerId; currentPlayerId <= BattleManager.uiPlayerId; currentPlayerId++)
	    {
            TeamData team = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(currentPlayerId);

            CreateSaviorButtons(team.availableSaviors,currentPlayerId);
	    }

        saviorButtonGrid.Reposition();
	}

    void CreateSaviorButtons(TeamSaviorInfo[] saviorUsage, int playerId)
    {
        Transform parentTransform = saviorButtonGrid.transform;

        int cellHeight = 0;
        int cellWidth = 0;
        
        for (int i = 0; i < saviorUsage.Length; i++)
        {
            TeamSaviorInfo info = saviorUsage[i];

            GameObject buttonObject;

            if (info.cost > 0)
            {
                buttonObject = (GameObject)Instantiate(saviorCostButton);
            }
            else
            {
                buttonObject = (GameObject)Instantiate(saviorUsageButton);
            }
            
            Transform buttonTransform = buttonObject.transform;

            buttonTransform.parent = parentTransform;

            buttonTransform.localPosition = Vector3.zero;

            buttonTransform.localScale = parentTransform.localScale;

            SaviorButton button = buttonObject.GetComponent<SaviorButton>();

            button.AssignSavior(playerId, info);

            cellHeight = button.dragSprite.height;
            cellWidth = button.dragSprite.width;
        }


        deadZoneWidget.Widget.height = saviorUsage.Length * cellHeight;
		
		deadZoneWidget.Widget.width = cellWidth;

        deadZoneWidget.Widget.height = (int)saviorButtonGrid.cellHeight;

        deadZoneWidget.Widget.width = saviorUsage.Length * (int)saviorButtonGrid.cellWidth;
        
    }

}
