using Triggers;
using UnityEngine;

/// <summary>
/// SaviorButton which has no usage, but costs either gems or items whenever it
/// is used.
/// </summary>
public class SaviorCostButton : SaviorButton
{
    /// <summary>
    /// Label which shows how many gems it costs to buy this savior.
    /// </summary>
    public UILabel gemCostLabel;

    /// <summary>
    /// Label which shows how many items the user has of this type.
    /// </summary>
    public UILabel itemCostLabel;

    /// <summary>
    /// User can pay gems to deploy savior.
    /// </summary>
    public GameObject gemCost;

    /// <summary>
    /// User can use items to deploy savior.
    /// </summary>
    public GameObject itemCost;

    int cost;

    SaviorType type;

	public override void AssignSavior (int newPlayerId, TeamSaviorInfo newSaviorInfo)
	{
        base.AssignSavior(newPlayerId, newSaviorInfo);

        cost = newSaviorInfo.cost;

	    type = newSaviorInfo.saviorType;

        gemCostLabel.text = cost.ToString();

        UpdateCounter();
	}

    /// <summary>
    /// new hides the base Awake, so base.Awake() is called explicitly. Registration is skipped when
    /// no CommandController exists yet.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();

        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SaviorCostDeducted, HandleSaviorCost);
        }
    }

    protected void OnDestroy()
    {
        base.OnDestroy();

        if (SingletonMonobehavior<CommandController>.Exists)
        {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.SaviorCostDeducted, HandleSaviorCost);
        }
    }

    void HandleSaviorCost(Command command)
    {
        CommandSaviorCostDeducted costCommand = command as CommandSaviorCostDeducted;

        if(costCommand != null)
        {
            // Only deductions for this button's savior type refresh the counter.
            if (costCommand.savior == type)
            {
                UpdateCounter();
            }
        }
    }

    /// <summary>
    /// Owned items take priority over gems. With 3 owned, uses becomes 3 and the item label shows
    /// 3. With none, uses becomes -1 and the gem cost is shown. Without PlayerData nothing changes.
    /// </summary>
    void UpdateCounter()
    {
        int itemCount = cost;

        if (SingletonMonobehavior<PlayerData>.Exists)
        {
            int saviorCount = SingletonMonobehavior<PlayerData>.Instance.GetSaviorCount(type);
            
            if (saviorCount > 0)
            {
                itemCount = saviorCount;

                uses = saviorCount;

                PayGold(false);

                itemCostLabel.text = itemCount.ToString();

                return;
            }

            uses = -1;
            PayGold(true);
        }
    }

    /// <summary>
    /// true shows the gem cost and false the item cost, so exactly one of the two is active.
    /// </summary>
    private void PayGold(bool p)
    {
        gemCost.SetActive(p);

        itemCost.SetActive(!p);
    }
}
