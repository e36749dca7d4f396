using DarkTonic.MasterAudio;
using UnityEngine;
using System.Text;
using System;



/// <summary>
/// handles the ui elements that reflect the current state of the
/// economy for a team this generally updates every frame
/// the income progress bar and the team bank labels are updated here
///
/// It also has support for the message parcel system
/// </summary>
public class TeamUiEconomy : MonoBehaviour
{
    //making the strings 30 characters long by default, so the string building on the income labels
    //do not require resizing

    const int StringSize = 30;
    /// <summary>
    /// Selects which team's TeamData feeds the bank and income labels.
    /// </summary>
    public int teamId;
    public UISprite incomeProgressSprite;
    public UILabel incomeLabel;
    public UILabel bankLabel;


    public UISprite GemCurrency;
    public UISprite GoldCurrency;


    public UILabel GemCurrencyLabel;
    public UILabel GoldCurrencyLabel;


    //most of my labels here only need to be updated when the data for the economy changes

    StringBuilder income;
	
    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    void Awake()
    {
        // Capacity is StringSize chars, so the income text usually builds without growing.
        income = new StringBuilder(StringSize);
    }
	
    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    void OnEnable()
    {
        //only update the ui every time the economy system is changed or a new parcel is received
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.SyncEconomyUi, OnSyncEconomyUi);
        // OnDisable removes both of these command actions.
        SingletonMonobehavior<CommandController>.Instance.RegisterAction( CommandId.CurrencyChange,OnCurrencyChange );

        //currency changes can come from anywhere in the game, so currently use a global listener
        if (SingletonMonobehavior<MessageQueueController>.Instance != null)
            SingletonMonobehavior<MessageQueueController>.Instance.ReceiveMessages<WorldMapParcel>(OnMessageParcelReceived);

        OnMessageParcelReceived(null, null);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    void OnDisable()
    {
        SingletonMonobehavior<CommandController>.Instance.UnregisterAction( CommandId.SyncEconomyUi, OnSyncEconomyUi );
        SingletonMonobehavior<CommandController>.Instance.UnregisterAction( CommandId.CurrencyChange,OnCurrencyChange );
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    void Update()
    {
        //the income progress bar has to be updated every frame in case the separate services
        //that contribute to the team income are removed.
        UpdateIncomeProgress();
    }

    /// <summary>
    /// trigered by sync economy ui command
    /// </summary>
    /// <param name="command"> the command that triggered this function </param>
    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    void OnSyncEconomyUi(Command command)
    {
        UpdateIncomeRates();//resync the labels that could have changed
    }

    /// <summary>
    /// trigered for each parcel taken from the parcel queue
    /// </summary>
    /// <param name="exchangeType"> the type of parcel retreived </param>
    /// <param name="exchangeParcel"> the actual parcel </param>
    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void OnMessageParcelReceived(System.Type exchangeType, MessageParcel exchangeParcel)
    {
		//compare the actual type being sent to the expected type
        if(exchangeType==typeof(WorldMapParcelGravite))
        {
			//extract the parcel
            var graviteExchange= (WorldMapParcelGravite)exchangeParcel;
			//pass to relevant function
            DisplayCurrencyGravite(graviteExchange.newGravite);
			// Only gravite parcels are completed here; other types are not.
			exchangeParcel.complete(exchangeParcel);
        }
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void OnCurrencyChange( Command command )
    {
        CommandCurrencyChange changeCommand = command as CommandCurrencyChange;
        if( changeCommand != null )
        {
            // Only gold changes are shown; other currency types are ignored.
            if( changeCommand.currencyType == CurrencyType.GO )
                DisplayCurrencyGold( changeCommand.Amount );
        }
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DisplayCurrencyGravite(int graviteValue)
    {
        GemCurrency.gameObject.SetActive(true);
        // Display chain: fade the icon in over 0.3 s, tween the label for 0.5 s, hold for 2 s,
        // fade out over 2 s, then deactivate.
        var tweenAlpha = TweenAlpha.Begin(GemCurrency.gameObject, 0.3f, 1);
		tweenAlpha.from = 0;
		tweenAlpha.delay = 0f;
		tweenAlpha.SetOnFinished(()=>DisplayGemCurrencyLabel(graviteValue));
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DisplayGemCurrencyLabel(int amount)
    {
        int children = GemCurrencyLabel.transform.childCount;
        // The callout attaches to the label's first child. Without a child, only the number
        // tweens.
        if (children > 0)
			TextCallout.ShowText(amount, Color.magenta, GemCurrencyLabel.transform.GetChild(0).gameObject, TextCallout.TextStyle.Default); 
        // Gems.amount already includes the gain, so the label counts up from amount minus gain.
        // Example: 120 gems after a gain of 20 tweens from 100 to 120.
        var tweenLabel = TweenLabelValue.Begin(GemCurrencyLabel.gameObject, 0.5f, (int)SingletonMonobehavior<PlayerData>.Instance.Gems.amount);

		//start from the gravite value
		tweenLabel.from = ((int)SingletonMonobehavior<PlayerData>.Instance.Gems.amount - amount);
		tweenLabel.SetOnFinished(FadeGemCurrency);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DisplayCurrencyGold(int goldValue)
    {
        GoldCurrency.gameObject.SetActive(true);
        var tweenAlpha = TweenAlpha.Begin(GoldCurrency.gameObject, 0.3f, 1);
		tweenAlpha.from = 0;
        tweenAlpha.delay = 0f;
        tweenAlpha.SetOnFinished(()=>DisplayGoldCurrencyLabel(goldValue));
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DisplayGoldCurrencyLabel(int amount)
    {
        int children = GoldCurrencyLabel.transform.childCount;
        if (children > 0)
            TextCallout.ShowText(amount, Color.yellow, GoldCurrencyLabel.transform.GetChild(0).gameObject, TextCallout.TextStyle.Default); 
        // Gold.amount does not include the change yet, so the label counts from amount to amount
        // plus change. Example: 50 gold plus 30 tweens from 50 to 80.
        var tweenLabel = TweenLabelValue.Begin(GoldCurrencyLabel.gameObject, 0.5f, (int)SingletonMonobehavior<PlayerData>.Instance.Gold.amount + amount);

		//start from the current amount
		tweenLabel.from = (int)SingletonMonobehavior<PlayerData>.Instance.Gold.amount;
		tweenLabel.SetOnFinished(FadeGoldCurrency);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    /// <summary>
    /// updtes the numbers for the how much currency is being generated every second
    /// for the team.
    /// </summary>

    private void UpdateIncomeRates()
    {
        // Nothing updates when no BattleManager exists.
        if (SingletonMonobehavior<BattleManager>.Exists)
        {
            TeamData data = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(teamId);
            UpdateTotalCurrencyLabel(data);
            UpdateIncomeRate(data);
        }
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void UpdateTotalCurrencyLabel(TeamData data)
    {
        //not trying to cache this value as it varies too much between what the player has actually collected
        //and if new sources of income are lost because the castle is captured by the enemy etc


        TweenLabelValue.Begin(bankLabel.gameObject, 0.25f, data.gold);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void UpdateIncomeRate(TeamData data)
    {
        // Setting Length to 0 clears the builder and keeps its buffer.
        income.Length = 0;
        int incomeRate = data.goldPerTick;
        // The rate is appended with no separator, so the localized text must carry its own
        // spacing.
        income.Append(Localization.Get("ui_text_castle_label_income")).Append(incomeRate);
        incomeLabel.text = income.ToString();
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void UpdateIncomeProgress()
    {
        if (SingletonMonobehavior<BattleManager>.Exists)
        {    
            // The fill runs opposite to the paycheck progress: PercentageToNextPayCheck 0.25 gives
            // fill 0.75. The result is clamped to 0..1.
            incomeProgressSprite.fillAmount = Mathf.Clamp01(1 - SingletonMonobehavior<BattleManager>.Instance.PercentageToNextPayCheck());
        }
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void FadeGemCurrency()
    {
        // Waits 2 s at full alpha before the 2 s fade, and the icon is deactivated only when the
        // fade finishes.
        var tween = TweenAlpha.Begin(GemCurrency.gameObject, 2f, 0);
        tween.from = 1;
		tween.delay = 2f;
        tween.SetOnFinished(DeactivateGemCurrency);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void FadeGoldCurrency()
    {
        var tween = TweenAlpha.Begin(GoldCurrency.gameObject, 2f, 0);
        tween.from = 1;
		tween.delay = 2f;
        tween.SetOnFinished(DeactivateGoldCurrency);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DeactivateGemCurrency()
    {
        GemCurrency.gameObject.SetActive(false);
    }

    //----------------------------------------------------------------------
    //This function belongs to TeamUiEconomy
    //----------------------------------------------------------------------
    private void DeactivateGoldCurrency()
    {
        GoldCurrency.gameObject.SetActive(false);
    }
}
