using UnityEngine;

class LevelWinTutorial : WorldMapTutorial
{
	LevelWinScreen victoryScreen;
	public string starsRewardsName = "Battles_Won_Go";//Game Object Name of widget/go
	public string xpRewardName = "XP_collected_Box";
	public string graviteRewardName = "Gravite_Reward_box";
	public string goldRewardName = "Gold_Reward_box";

	public string starsDescription = "Each time you complete a level you're awarded stars, in points. For each star you get, you're awarded battle points, required for promotions.";
	public string xpDescription = "Every battle you complete you're awarded experience. When you accumulate enough experience, you will level up and be granted access to more game play content.";
	public string graviteDescription = "Every battle you complete you're awarded Gravite. Gravite is a rare and valuable resource, only attainable by winning battles.";
	public string goldDescription = "Every battle you complete you're awarded Gold. Gold is used for a variety of things, but is mainly used to purchase units.";

	public string firstTimeRewardsDescription = "The first time you complete a level you'll earn bonus rewards.";

	public float overDrawSize = 1.5f;

	public void Awake()
	{
		currStateIndex = 0;
		victoryScreen = GameObject.Find("VictoryScreen").GetComponentInChildren<LevelWinScreen>();
    	MoveToNextState();
	}

	override protected void MoveToNextState()
	{
	    UIWidget target = null;
	    switch(currStateIndex)
	    {
	        case 0:
	            target = ItemWithName(starsRewardsName);
	            if(target == null)
	                return;
	            CalloutGuide(starsDescription, target, MoveToNextState, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            currStateIndex++;
	            break;
	        case 1:
	        	victoryScreen.StartFillBar();
	            target = ItemWithName(xpRewardName);
	            if(target == null)
	                return;
	            CalloutGuide(xpDescription, target, MoveToNextState, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            currStateIndex++;
	            break;
	        case 2:
	        	victoryScreen.StartGraviteReward();
	            GameObject go = GameObject.Find(graviteRewardName);
	            if (go == null)
	                return;
	            UIWidget graviteReward = go.GetComponent<UIWidget>();
	            if(graviteReward == null)
	                return;
	            CalloutGuide(graviteDescription, graviteReward, MoveToNextState, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	           	currStateIndex++;
	            break;
	        case 3:
	        	victoryScreen.StartGoldReward();
	            target = ItemWithName(goldRewardName);
	            if(target == null)
	                return;
	            CalloutGuide(goldDescription, target, MoveToNextState, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            currStateIndex++;
	            break;
	        case 4:
	            target = victoryScreen.backgroundSprite;
	            if(target == null)
	                return;
	            CalloutGuide(firstTimeRewardsDescription, target, MoveToNextState, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            currStateIndex++;
	            break;
	        default:
	            PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.levelWinTutorialKey, 1);
	            break;
	    }
	}
}
