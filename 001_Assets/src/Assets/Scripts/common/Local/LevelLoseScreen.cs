/*
 * Fills two labels, when the screen wakes, with a localized loss reason and a localized suggestion
 * chosen from the values the BattleManager singleton holds. The retry and ok buttons let the
 * player leave by broadcasting a command through the CommandController singleton. The public
 * message strings act as keys for Localization.Get and can be changed per instance in the
 * inspector. Destroying the screen sets the time scale back to 1.
 */
using UnityEngine;

public class LevelLoseScreen : UIScreen {

	/// <summary> Label that says why you lost</summary>
	public UILabel loseReasonLabel;
	/// <summary> Suggestion on how to do better </summary>
	public UILabel loseSuggestionLabel;

	private CommandId mCommandId;

	/// <summary> Place to review on the store </summary>
	public string reviewUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";

	public string lostByTimeMessage = "You are out of gravite.  Be sure to get more to spawn army units.  Buy it with real money or definitely get daily free gravite.  Hurry!";

	public string lostByDestructionMessage = "Your castle was destroyed.  You need to defend your castle! Spawn more army units to stall your opponent while you are waiting for your saviors to cool down.  ";

	public string spawnMoreTroopsMessage = "GO TO YOUR ARMY UPGRADE SCREEN AND SPAWN AS MANY UNITS AS YOU CAN DURING THIS LEVEL. ";

	public string upgradeUnitsMessage = "Go to your army upgrade screen. Level up the units in your starting card deck. ";

	public string useMoreSaviorsMessage = "Use your savior intelligently. Remember to cast more often and archer general is strong in early levels.";

	public string rememberRPSMessage = "Charge is good vs archer, archer is good vs turret, turret is good vs charge.";

	public string utilizeRangeMessage = "Tank turrets and place slow towers at the death zone. Archer and archer general need to be at the back. Archer tower needs to be at the death zone.";

	public string useMorePaidSaviorsMessage = "Buy more saviors, use more saviors. Saviors are generally stronger than army units.";

	public string useFodderUnitsMessage = "Fodder units are cheap but weak. Use them during early match to protect your key units yet spawning more. If you have money, buy more.";

	public string buyMoreGraviteMessage = "Buy more Gravite from your store.";

	public void Awake()
	{
        // Each label is filled only if it is assigned, so a layout may leave either one out.
        if (loseReasonLabel != null)
		{
			loseReasonLabel.text = getLoseReason();
		}
		if (loseSuggestionLabel != null)
		{
			loseSuggestionLabel.text = getLoseSuggestion();
		}
	}

	/// <summary> Get what decided the end of the battle. </summary>
	private string getLoseReason()
	{
		// Without a BattleManager the field is returned as it stands, without going through
		// Localization.
		if(SingletonMonobehavior<BattleManager>.Exists)
		{
	        switch(SingletonMonobehavior<BattleManager>.Instance.loseReason)
	        {
	            // Running out of time is the one reason with its own message.
	            case BattleLoseReason.outOfTime: return Localization.Get(lostByTimeMessage);
	            case BattleLoseReason.castleDestroyed: return Localization.Get(lostByDestructionMessage);
	            // Any other reason, castleDestroyed included, shows the destruction message.
	            default: return Localization.Get(lostByDestructionMessage);
	        }
		}
		return lostByDestructionMessage;
	}

	/// <summary> What advice can we give? </summary>
	private string getLoseSuggestion()
	{
		// A missing BattleManager, or a suggestion value that matches no case, falls through to
		// the upgrade-units message below.
		if(SingletonMonobehavior<BattleManager>.Exists)
		{
		    switch(SingletonMonobehavior<BattleManager>.Instance.loseSuggestion)
		    {
                case BattleLoseSuggestion.spawnMoreTroops: return Localization.Get(spawnMoreTroopsMessage);
                case BattleLoseSuggestion.buyMoreGravite: return Localization.Get(buyMoreGraviteMessage);
		        case BattleLoseSuggestion.rememberRPS: return Localization.Get(rememberRPSMessage);
		        case BattleLoseSuggestion.upgradeUnits: return Localization.Get(upgradeUnitsMessage);
		        case BattleLoseSuggestion.useFodderUnits: return Localization.Get(useFodderUnitsMessage);
		        case BattleLoseSuggestion.useMorePaidSaviors: return Localization.Get(useMorePaidSaviorsMessage);
		        case BattleLoseSuggestion.useMoreSaviors: return Localization.Get(useMoreSaviorsMessage);
		        case BattleLoseSuggestion.utilizeRange: return Localization.Get(utilizeRangeMessage);
		    }
		}
        return Localization.Get(upgradeUnitsMessage);
	}
	
	/// <summary> Restore the normal time scale </summary>
	private void OnDestroy()
	{
		// Setting the scale back to 1 makes scaled time run at normal speed after the screen is
		// gone, whatever scale was in effect while it showed.
		Time.timeScale = 1;
	}

	public void OnRetryButtonPressed()
	{
		// Restarting goes through a broadcast command, so whatever listens for BattleRestart does
		// the work rather than this screen.
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new Command(CommandId.BattleRestart));
	}

	public void OnOkButtonPressed()
	{
        // Leaving the level likewise only broadcasts LevelCleanUp.
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new Command(CommandId.LevelCleanUp));
    }
}
