/*
 * Walks the player through the victory screen's rewards one callout at a time: stars, XP, Gravite,
 * gold, then the first-time bonus. Awake resets step and runs the first step. Each callout gets
 * NextStep as its callback, so the shared step counter moves the sequence along until the default
 * case records completion in PlayerPrefs.
 */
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
		step = 0;
		// Requires an object named VictoryScreen in the scene, because the Find result is used
		// without a check.
		victoryScreen = GameObject.Find("VictoryScreen").GetComponentInChildren<LevelWinScreen>();
    	NextStep();
	}

	override protected void NextStep()
	{
	    UIWidget target = null;
	    switch(step)
	    {
	        case 0:
	            target = GetWorldMapWidget(starsRewardsName);
	            // A missing widget returns without advancing step, so a later call retries this
	            // same step.
	            if(target == null)
	                return;
	            // Step is incremented after the callout is shown, so the callback's NextStep call
	            // enters the next case.
	            ShowTutorialCallout(starsDescription, target, NextStep, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            step++;
	            break;
	        case 1:
	        	// The XP fill animation starts before the widget lookup, so it runs even if no
	        	// callout follows.
	        	victoryScreen.StartFillBar();
	            target = GetWorldMapWidget(xpRewardName);
	            if(target == null)
	                return;
	            ShowTutorialCallout(xpDescription, target, NextStep, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            step++;
	            break;
	        case 2:
	        	victoryScreen.StartGraviteReward();
	            // The Gravite box is looked up by GameObject.Find and its own UIWidget, not
	            // through GetWorldMapWidget.
	            GameObject go = GameObject.Find(graviteRewardName);
	            if (go == null)
	                return;
	            UIWidget graviteReward = go.GetComponent<UIWidget>();
	            if(graviteReward == null)
	                return;
	            ShowTutorialCallout(graviteDescription, graviteReward, NextStep, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	           	step++;
	            break;
	        case 3:
	        	victoryScreen.StartGoldReward();
	            target = GetWorldMapWidget(goldRewardName);
	            if(target == null)
	                return;
	            ShowTutorialCallout(goldDescription, target, NextStep, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            step++;
	            break;
	        case 4:
	            // The last callout points at the screen's background sprite rather than a named
	            // widget.
	            target = victoryScreen.backgroundSprite;
	            if(target == null)
	                return;
	            ShowTutorialCallout(firstTimeRewardsDescription, target, NextStep, overDrawSize, UIWidget.Pivot.Top, CalloutMaskShape.Rectangle);
	            step++;
	            break;
	        default:
	            // Reached once step passes 4; storing 1 under the processor's key marks this
	            // tutorial as seen.
	            PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.levelWinTutorialKey, 1);
	            break;
	    }
	}
}
