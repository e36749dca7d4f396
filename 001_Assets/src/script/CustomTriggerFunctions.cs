/*
 * Holds the catalogue of trigger conditions and actions. Each public method carries a Condition or
 * Action attribute with a category, a display name and a template whose numbered slots follow the
 * method's parameter order. Conditions compare their two arguments. Actions broadcast commands,
 * pause or resume time, toggle clicker and wave spawning, look up UI components, and fill callout
 * contexts handed to TutorialCallout.Show. Most actions locate scene objects with GameObject.Find
 * by fixed or composed names and quietly return when a lookup fails. Battle messages get their id
 * appended to their object name, so later calls can find, skip or disable them by that id.
 */
using UnityEngine;
using Triggers;

public static class CustomTriggerFunctions {
	/// EQUALITY ///

    [Condition(
        "EntityType", "Compare EntityType",
        "[0:EntityType] == [1:EntityType]")]
    public static bool EntityTypeEquals(EntityType lhs, EntityType rhs) {
        return lhs == rhs;
    }

    [Condition(
        "SaviorType", "Compare SaviorType",
        "[0:SaviorType] == [1:SaviorType]")]
    public static bool SaviorTypeEquals(SaviorType lhs, SaviorType rhs) {
        return lhs == rhs;
    }

    [Condition(
        "String", "String Contains",
        "[0:string] contains [1:string]")]
    public static bool ContainsString(string lhs, string rhs) {
        // string.Contains is ordinal and case-sensitive: "Soldier" contains "old" but not "Old". A
        // null lhs or rhs throws instead of returning false.
        return lhs.Contains(rhs);
    }

    
    /// COMMANDS ///

    [Action(
        "Command", "Broadcast Command",
        "Broadcast [0:command]")]
    public static void BroadcastCommand(Command cmd)
    {
        // Hands the command to the CommandController singleton, which does the actual delivery to
        // listeners.
        CommandController.Instance.BroadcastCommand(cmd);
    }
    
    [Action(
        "Resources", "Spawn Random Clicker",
        "Spawn Random Clicker")]
    public static void SpawnRandomClicker()
    {
        ResourceClickerManager.Instance.SpawnClickerNoPos();
    }

    /// INTEGERS ///

    [Action(
        "Integer", "Increment",
        "Increment [0:int]")]
    public static int IncrementInteger(int toInc)
    {
      // The argument is passed by value, so the trigger only sees the increase through this return
      // value. In the default unchecked context, int.MaxValue wraps to int.MinValue.
      return toInc + 1;
    }

    /// Time ///
    [Action(
        "Time", "Enable Time",
        "Time enabled is [0:bool]")]
    public static void EnableTime(bool enabled)
    {

      // Time stops whenever it is disabled, and also whenever no BattleManager exists. For
      // example, enabled = true outside a battle still sets timeScale to 0.
      if (!enabled || !BattleManager.Exists)
      {
        Time.timeScale = 0f;
      }

      else
      {
        // Resuming restores the battle's own speed from currentTimeScale rather than a fixed 1, so
        // any faster battle speed is kept.
        Time.timeScale = BattleManager.Instance.currentTimeScale;
      }
    }


    /// COMPONENTS ///
    [Action(
        "Components", "Get UnitButton",
        "Get UnitButton component on [0:object]")]
    public static UnitButton GetUnitButtonComponent(GameObject obj)
    {
      // GetComponent returns null when the object has no UnitButton, so callers such as
      // HighlightUnitButton must handle null.
      return obj.GetComponent<UnitButton>();
    }

    [Action(
        "Components", "Get UnitButtonByName",
        "Get UnitButton component on [0:string]")]
    public static UnitButton GetUnitButtonComponentByName(string obj)
    {
      // There is no check on Find's result here. A name with no active object in the scene throws
      // a NullReferenceException instead of returning null.
      UnitButton uButton = GameObject.Find(obj).GetComponent<UnitButton>();
      return uButton;
    }

    [Action(
        "Components", "Get UnitButtonByType",
        "Get UnitButton component of [0:EntityType]")]
    public static UnitButton GetUnitButtonComponentByType(EntityType type)
    {
      // Without PlayerDataManager the upgrade level cannot be resolved, so the lookup stops with
      // null and a log line.
      if (!PlayerDataManager.Exists)
      {
        Debug.Log("No PlayerDataManager?");
        return null;
      }
      // The button is named after the unit's current upgrade level, not the type passed in.
      // GetCurrentUnitLevel maps the base type first, and the search then uses "UnitButton_" plus
      // that level's name.
      EntityType newType = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(type);

      GameObject uButtonTemp = GameObject.Find("UnitButton_" + newType.ToString());
      // A null return lets HighlightUnitButton skip the highlight when the button is not on
      // screen.
      if (uButtonTemp == null)
      {
        return null;
      }
      UnitButton uButton = uButtonTemp.GetComponent<UnitButton>();
      return uButton;
    }

    [Action(
        "Components", "Get SaviorButtonByName",
        "Get SaviorButton component on [0:string]")]
    public static SaviorButton GetSaviorButtonComponentByName(string obj)
    {
      // Like the by-name UnitButton lookup, a missing object makes the following GetComponent
      // throw rather than return null.
      GameObject objTemp = GameObject.Find(obj);

      SaviorButton sButton = objTemp.GetComponent<SaviorButton>();
      return sButton;
    }

    [Action(
        "Progress", "Get current type for unit",
        "Get the upgrade type for [0:EntityType]")]
    public static EntityType GetCurrentEntityLevel(EntityType type)
    {
        // The body always returns on its first pass, so this loop behaves like a single if check.
        while (!PlayerDataManager.Exists) {
            Debug.Log("No PlayerDataManager?");
            return EntityType.None;
        }
      EntityType temp = PlayerDataManager.Instance.UpgradeProgress.GetCurrentUnitLevel(type);
      return temp;
    }

    /// UI ///
    [Action(
        "UI", "Highlight the selected widget",
        "Highlight [0:UIWidget] with message [1:string] and id [2:int] at alignment [3:UIWidget.Pivot] with rectMask [4:bool]")]
    public static void HighlightWidgetByName(string gameObjectName, string message, int highlightNum, UIWidget.Pivot alignment, bool useRectMask)
    {
      // The first template slot is labelled UIWidget, but the method receives the object's name
      // and resolves the widget itself.
      GameObject obj = GameObject.Find(gameObjectName);
      if (obj == null)
      {
        return;
      }
      UIWidget widget = obj.GetComponent<UIWidget>();

      if (widget == null)
      {
        return;
      }
      WidgetContext context = new WidgetContext();

      // Only the circle shape is set explicitly. With useRectMask true, the context keeps whatever
      // mask shape WidgetContext starts with.
      if (useRectMask == false)
      {
          context.maskShape = CalloutMaskShape.Circle;
      }

      // message is used as a localization key, not as display text.
      context.message = Localization.Get(message);
      context.overDrawRatio = 1.25f;
      context.widgetFocus = widget;
      context.alignment = alignment;
      // The trigger's id is passed on as the callout's screenOrder.
      context.screenOrder = highlightNum;
      context.onClickCallback = null;
      TutorialCallout.Show(context);
    }
    
    [Action(
        "UI", "Highlight the selected unit button",
        "Highlight [0:UnitButton] with message [1:string] and wait for drag: [2:bool]")]
    public static void HighlightUnitButton(UnitButton button, string message, bool waitForDrag)
    {
      if (button == null)
      {
        return;
      }
      // The UIButton is read from the same GameObject as the UnitButton. Without one, no callout
      // is shown.
      UIButton obj = button.gameObject.GetComponent<UIButton>();
      if (obj == null)
      {
        return;
      }
      ButtonContext context = new ButtonContext();
      context.message = Localization.Get(message);
      context.button = obj;
      context.onClickCallback = null;
      context.maskShape = CalloutMaskShape.Circle;
      context.overDrawRatio = 1.25f;
      // waitForDrag is passed on as waitForDragStart; alignment is fixed to Right for unit
      // buttons.
      context.waitForDragStart = waitForDrag;
      context.alignment = UIWidget.Pivot.Right;
      TutorialCallout.Show(context);
    }
    
    [Action(
        "UI", "Highlight the selected savior button",
        "Highlight [0:SaviorType] with message [1:string]")]
    public static void HighlightSaviorButton(SaviorType type, string message)
    {
      // Savior buttons are found by the composed name "SaviorButton_" plus the enum name.
      GameObject obj = GameObject.Find("SaviorButton_" + type.ToString());
      if (obj == null)
      {
        return;
      }
      UIButton widget = obj.GetComponent<UIButton>();
      if (widget == null)
      {
        return;
      }
      ButtonContext context = new ButtonContext();
      context.message = Localization.Get(message);
      context.button = widget;
      context.maskShape = CalloutMaskShape.Circle;
      context.onClickCallback = null;
      // Unlike the unit-button variant, drag waiting is always on here and the alignment is Left.
      context.waitForDragStart = true;
      context.alignment = UIWidget.Pivot.Left;
      TutorialCallout.Show(context);
    }

    [Action(
        "UI", "Highlight the minimap",
        "Highlight minimap with message [0:string]")]
    public static void HighlightMiniMap(string message)
	{
		GameObject obj = GameObject.Find("MiniMap");
		if (obj == null)
		{
			return;
		}
		UIWidget widget = obj.GetComponent<UIWidget>();
			
		if (widget == null)
		{
			return;
		}
		// Only message, focus and callback are set, so mask shape, overdraw and alignment keep
		// WidgetContext's starting values.
		WidgetContext context = new WidgetContext();
		context.message = Localization.Get(message);
		context.widgetFocus = widget;
		context.onClickCallback = null;
		TutorialCallout.Show(context);
	}
	
        [Action(
        "UI", "Highlight an alpine tower",
        "Highlight an alpine tower with message [0:string]")]
	  public static void HighlightAlpineTower(string message)
	{
		// Only the object literally named AlpineTower01 is found; other towers are not searched.
		GameObject obj = GameObject.Find("AlpineTower01");
		if (obj == null)
		{
		  return;
		}
		WorldSpaceObjectContext context = new WorldSpaceObjectContext();
		context.message = Localization.Get(message);
		context.gameObj = obj;
		// BattleManager.Instance is used without an Exists check. The camera comes from the
		// children of the battle camera object.
		context.camera = BattleManager.Instance.GetBattleCamera().GetComponentInChildren<Camera>();
		context.onClickCallback = null;
		context.overDrawRatio = 4f;
		TutorialCallout.Show(context);
	}
	
    [Action(
        "UI", "Highlight a resource clicker",
        "Highlight a resource clicker with message [0:string]")]
	public static void HighlightResourceClicker(string message)
	{
		// Targets the object named ResourceClicker_R; any other clicker in the scene is ignored.
		GameObject obj = GameObject.Find("ResourceClicker_R");
		if (obj == null)
		{
		  return;
		}
		WorldSpaceObjectContext context = new WorldSpaceObjectContext();
		context.message = Localization.Get(message);
		context.gameObj = obj;
		context.camera = BattleManager.Instance.GetBattleCamera().GetComponentInChildren<Camera>();
		context.onClickCallback = null;
		context.overDrawRatio = 4f;
		context.alignment = UIWidget.Pivot.Top;
		TutorialCallout.Show(context);
		
	}

	    [Action(
        "UI", "Highlight a path",
        "Highlight a path with message [0:string] and id [1:int]")]
	public static void HighlightTutorialPath(string message, int messageId)
	{
		GameObject pathGround = GameObject.Find("Highlight_PathGround");
		GameObject obj = GameObject.Find("TutorialPath");
		// Both objects are required: pathGround supplies the size of the highlight and
		// TutorialPath is the focus object.
		if (pathGround == null)
		{
		  return;
		}
		if(obj == null) {
			return;
		}
		
		
		Mesh mesh = pathGround.GetComponent<MeshFilter>().mesh;
		Rect objectBounds = new Rect();
		// Bounds extents are half-sizes, and x and z span the ground plane. A ground mesh 10 units
		// wide and 4 deep gives width 5 and height 2.
		objectBounds.width = mesh.bounds.extents.x;
		objectBounds.height = mesh.bounds.extents.z;
		
		WorldSpaceObjectContext context = new WorldSpaceObjectContext();
		context.message = Localization.Get(message);
		context.gameObj = obj;
		context.camera = BattleManager.Instance.GetBattleCamera().GetComponentInChildren<Camera>();
		context.onClickCallback = null;
		context.overDrawRatio = 2f;
		context.objectBounds = objectBounds;
		// The id sets the callout's screenOrder, as highlightNum does for widget highlights.
		context.screenOrder = messageId;
		TutorialCallout.Show(context);
	}
	
	[Action(
        "Resources", "Deactivate Resource Clicker Manager",
        "Stop clickers spawning")]
	public static void DeactivateResourceClickerManager() {
		// Stopping depends on a ResourceClickerManager sitting on the object named Clickers. If
		// either is missing, nothing happens and nothing is logged.
		GameObject obj = GameObject.Find("Clickers");
		if (obj == null)
		{
		  return;
		}
		ResourceClickerManager manager = obj.GetComponent<ResourceClickerManager>();
		  
		if (manager == null)
		{
		  return;
		}
		manager.DeActivate();
	}
	
	[Action(
        "Resources", "Activate Resource Clicker Manager",
        "Start clickers spawning")]
	public static void ActivateResourceClickerManager() {
		// This mirrors the deactivate action and looks up the same Clickers object.
		GameObject obj = GameObject.Find("Clickers");
		if (obj == null)
		{
		  return;
		}
		ResourceClickerManager manager = obj.GetComponent<ResourceClickerManager>();
		  
		if (manager == null)
		{
		  return;
		}
		manager.Activate();
	}
	//Camera//
    [Action(
        "Camera", "Move Camera percent",
        "Move camera [0:float] percent along path at order [1:int]")]
    public static void MoveBattleCameraAlongPath(float percent, int moveId) {
        // With no BattleManager the camera never moves, and so the finished command for moveId is
        // never broadcast.
        if (!BattleManager.Exists) {
            Debug.LogError("No BattleManager");
        }
        else {
            // When the move completes, the callback broadcasts CommandCameraFinishedAutoMove
            // carrying moveId, so a trigger can wait for that particular move to end.
            BattleManager.Instance.GetBattleCamera().AutoMoveToPercent(percent,
                () => CommandController.Instance.BroadcastCommand(new CommandCameraFinishedAutoMove(moveId)),
                true
            );
        }
    }
    //END CAMERA//
    
    //TEXT CREATION//
	[Action(
        "UI", "Spawn Dialog",
        "Spawn a dialogue with text [0:string] at sequence [1:int]")]
    public static void SpawnTextDialogue(string message, int tutorialSequence)
    {
		// Resources.Load paths are relative to a Resources folder and have no file extension.
		string path = "Prefabs/GUI/InterfaceDependent/TutorialSequence/Tutorial_Dialogue";
		
	    // NGUITools.AddChild instantiates the prefab under the UI root found through
	    // StateMachineManager.
	    GameObject defaultPopUp = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, Resources.Load(path) as GameObject);

	    UILabel textObj = defaultPopUp.transform.GetComponentInChildren<UILabel>();
		var guidePopUp = defaultPopUp.GetComponent<GuidePopupExplaination>();
		// Unity objects convert to false when missing, so popUpNumber is only set if the prefab
		// has GuidePopupExplaination.
		if(guidePopUp)
		{
			guidePopUp.popUpNumber = tutorialSequence;
		}
		// The text is localized from the message key and written into the first UILabel found in
		// the popup.
		if(textObj != null)
		{
			textObj.text = Localization.Get(message);
		}
    }
	
	[Action(
        "UI", "Spawn RPS Dialog",
        "Spawn a dialogue with the Rock-Paper-Scissors chart id [0:int]")]
    public static void SpawnRPSDialogue(int tutorialSequence)
    {

		string path = "Prefabs/GUI/InterfaceDependent/TutorialSequence/Tutorial_RockPaperScissors";
	    GameObject defaultPopUp = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, Resources.Load(path) as GameObject);

	    
		// This dialog carries no text of its own; only its sequence number is set.
		var guidePopUp = defaultPopUp.GetComponent<GuidePopupExplaination>();
		if(guidePopUp)
		{
			guidePopUp.popUpNumber = tutorialSequence;
		}
    }

	[Action(
        "UI", "Spawn Saboteur Tutorial Dialog",
        "Spawn a dialogue for the saboteur mode tutorial id [0:int]")]
    public static void SpawnSaboteurDialogue(int tutorialSequence)
    {

		string path = "Prefabs/GUI/InterfaceDependent/TutorialSequence/Tutorial_Invasion_01";
	    GameObject defaultPopUp = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, Resources.Load(path) as GameObject);

	    
		// As in the RPS dialog, the tutorial id is the only data passed to the prefab.
		var guidePopUp = defaultPopUp.GetComponent<GuidePopupExplaination>();
		if(guidePopUp)
		{
			guidePopUp.popUpNumber = tutorialSequence;
		}
    }

	[Action(
        "UI", "Spawn Transparent Battle Message",
        "Spawn battle message with text [0:string] with id [1:int] at [2:Vector2] with color [3:BattleTextColor]")]
    public static void SpawnTransparentBattleMessage(string text, int id, Vector2 pos, BattleTextColor color)
    {
	    string path = "Prefabs/GUI/InterfaceDependent/BattleMessages/TransparentBattleMessage";
        // This guard stops duplicates. A second call with an id whose message is still active
        // returns without spawning a new one.
        if (GameObject.Find("TransparentBattleMessage" + id) != null)
        {
            return;
        }
		GameObject defaultPopUp = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, Resources.Load(path) as GameObject);
		Utils.RemoveCloneFromName(defaultPopUp);
		// Suffixing the id produces the name that the guard above and
		// DisableTransparentBattleMessage search for.
		defaultPopUp.name = defaultPopUp.name + id;
	    UILabel textObj = defaultPopUp.transform.GetComponentInChildren<UILabel>();
		if (textObj != null)
		{
			Color textColor = Color.white;
			// action maps to yellow, warning to red, and any other value stays white.
			switch(color)
			{
				case BattleTextColor.action:
					textColor = Color.yellow;
					break;
				case BattleTextColor.warning:
					textColor = Color.red;
					break;
			}
			textObj.text = Localization.Get(text);
			textObj.color = textColor;
		}
		
		// When OverlayUI or its BattleScreen is missing, the message stays where AddChild placed
		// it under the UI root.
		GameObject battleScreen = GameObject.Find("OverlayUI");
		BattleScreen battleScreenComp = null;
        if (battleScreen != null)
		{
			battleScreenComp = battleScreen.gameObject.GetComponentInChildren<BattleScreen>();
		}
		if(battleScreenComp == null) { return; }
		GameObject picDisplayPos = battleScreenComp.messagePos;
		// The message is reparented to the screen's messagePos and then centred on it, which
		// overrides any position given.
		defaultPopUp.transform.parent = picDisplayPos.gameObject.transform;
		defaultPopUp.transform.localPosition = Vector3.zero;
    }
    [Action(
        "UI", "Disable All Battle Messages",
        "Disable all battle messages")]
    public static void DisableBattleMessages()
    {
        GameObject root = StateMachineManager.GetUIRoot().gameObject;
        // GetComponentsInChildren skips inactive objects here. Messages are deactivated rather
        // than destroyed, and GameObject.Find ignores inactive objects, so a later spawn with the
        // same id passes the duplicate guard.
        foreach (var v in root.GetComponentsInChildren<TransparentBattleMessage>())
        {
            v.gameObject.SetActive(false);
        }
    }
	[Action(
        "UI", "Spawn Transparent Battle Message that fades out",
        "Spawn (FADING) battle message with text [0:string] with id [1:int] at [2:Vector2] with color [3:BattleTextColor]")]
    public static void SpawnTransparentBattleMessageFadeOut(string text, int id, Vector2 pos, BattleTextColor color)
    {

	    string path = "Prefabs/GUI/InterfaceDependent/BattleMessages/TransparentBattleMessageFadeOut";
        // Fading messages use their own name prefix, so their ids are checked separately from the
        // plain messages.
        if (GameObject.Find("TransparentBattleMessageFadeOut" + id) != null)
        {
			Debug.LogWarning("This id already exists");
            return;
        }
		GameObject defaultPopUp = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, Resources.Load(path) as GameObject);
		Utils.RemoveCloneFromName(defaultPopUp);
		defaultPopUp.name = defaultPopUp.name + id;
	    UILabel textObj = defaultPopUp.transform.GetComponentInChildren<UILabel>();
		if (textObj != null)
		{
			Color textColor = Color.white;
			switch(color)
			{
				case BattleTextColor.action:
					textColor = Color.yellow;
					break;
				case BattleTextColor.warning:
					textColor = Color.red;
					break;
			}
			// The text is assigned as given, without passing through Localization.Get.
			textObj.text = text;
			textObj.color = textColor;
		}
		// Unlike the plain variant, pos becomes the local position under the UI root, with z fixed
		// at 0.
		defaultPopUp.transform.localPosition = new Vector3(pos.x, pos.y, 0);
    }
    [Action(
        "UI", "Disable Transparent Battle Message",
        "Disable transparent battle message with id [0:int]")]
    public static void DisableTransparentBattleMessage(int id)
    {
        // The name "TransparentBattleMessage" plus id never matches a fading message, whose name
        // continues with "FadeOut" before the id.
        string pathText = "TransparentBattleMessage" + id;
        var obj = GameObject.Find(pathText);
        if (obj)
        {
            obj.SetActive(false);
        }
    }
    
	
	
	//BATTLE
	[Action(
        "Battle", "Enable Waves",
        "Waves will be enabled [0:bool]")]
    public static void EnableSpawning(bool enableWaves)
    {
		  if(!BattleManager.Exists)
		  {
		  	Debug.LogError("No BattleManager");
			return;
		  }
		  // The flag is passed straight to ToggleUnitSpawning, so the same action both turns waves
		  // on and turns them off.
		  BattleManager.Instance.ToggleUnitSpawning(enableWaves);
		}
    [Action(
        "Battle", "Start Waves",
        "Waves will start")]
    public static void StartWaves()
    {
		if(!BattleManager.Exists)
		{
			Debug.LogError("No BattleManager");
			return;
		}
        // Waves are started through whatever wave controller GetWaveControllerFromOverride
        // returns.
        BattleManager.Instance.GetWaveControllerFromOverride().StartWaves(); 
		}
    [Action(
        "MiniMap", "Enable UnitIconTween",
        "Unit icons will tween [0:bool]")]
	public static void EnableMiniMapUnitIconTween(bool enableTween) {
		GameObject obj = GameObject.Find("MiniMap");
		if (obj == null)
		{
		  Debug.LogError("No MiniMap");
		  return;
		}
		// Only icons under the MiniMap object are affected, each with every UITweener beneath it.
		MiniMapUnitIcon[] comps = obj.transform.GetComponentsInChildren<MiniMapUnitIcon>();
		foreach (MiniMapUnitIcon comp in comps)
		{
			GameObject objTemp = comp.gameObject;
			UITweener[] tweeners = objTemp.GetComponentsInChildren<UITweener>();
			foreach (UITweener tweener in tweeners) {
				// Each tweener is rewound before being switched on or off, so enabling starts the
				// animation from its first frame.
				tweener.ResetToBeginning();
				tweener.enabled = enableTween;
				if (!enableTween) {
					// On disable, the icon's scale is set back to 1, so it is not frozen at a
					// mid-tween size.
					objTemp.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
			
		}
	}

}
