/*
 * Builds the pre-battle loadout screen for one level: a card for each stage of that level, plus
 * three grids of slots for units, free saviors and premium saviors, all drawn from the player's
 * saved progress. OnCreate reads the StageSelectContextData and the equip slot limits. SetupCards
 * sorts the level's stages by stageOrder and fills one card per stage through SetupCard. The grids
 * are built once from SetupCards and torn down and rebuilt on each later OnEnter. Selecting a card
 * stores its StageCardData in _stageData, which onBattlePressed uses to record the play and
 * broadcast the level load; empty slots route clicks to buy or not-available handlers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class StageSelectScreen : SelectCardScreen<StageCard, StageCardData>
{
  public UILabel screenTitle;
  /// <summary>
  /// Resource path that ShowLoadoutTutorials instantiates when the first loadout tutorial has not
  /// been seen.
  /// </summary>
  public string loadoutTutorialOnePrefabPath = "Content/Cutscenes/LoadoutTutOne";
  public string challengeLevelsTutorialPrefabPath = "Content/Cutscenes/ChallengeLevelsToClearInfo";

  /// <summary>
  /// Filled by SetupCard in card index order; OnEnter scans it to select newly unlocked stages.
  /// </summary>
  private List<StageCard> _cards = new List<StageCard>();
  /// <summary>
  /// The level's stages after sorting by stageOrder; SetupCard indexes it by cardIndex, so it must
  /// be filled before any card is set up.
  /// </summary>
  private StageInformationContainer[] _availableStages;
  private StageSelectContextData _levelData;

  public UIGrid UnitGrid;
  public UIGrid SaviorGrid;
  public UIGrid PremiumSaviorGrid;
  public GameObject unitPrefab; 
  public GameObject unitLockedPrefab; 
  public GameObject saviorPrefab;
  public GameObject premiumSaviorPrefab; 
  public UISprite lockSprite;

  /// <summary>
  /// Stage the battle button loads: set to the last unlocked card during setup, then replaced by
  /// any newly unlocked card in OnEnter or by onCardSelected.
  /// </summary>
  StageCardData _stageData;
  /// <summary>
  /// Slot limits for all three grids and unlock values for the not-bought messages; when null, both
  /// grid builders return without adding any slot.
  /// </summary>
  EquipSlotInfo _slotInfo = null;
  /// <summary>
  /// False until the first OnEnter completes, so SetupCards builds the grids the first time and
  /// every later OnEnter clears and rebuilds them instead.
  /// </summary>
  bool _bEquipGridsSetup = false;
  /// <summary>
  /// Set when a cutscene tutorial prefab is spawned, which blocks every later tutorial on this
  /// screen instance.
  /// </summary>
  bool _bTutorialStarted = false;

  public override void OnCreate(object contextData)
  {
    _levelData = contextData as StageSelectContextData;

    // A missing or wrongly typed context logs an error and returns before base.OnCreate, so no
    // cards or grids are built.
    if (_levelData == null)
    {
      Debug.LogError("contextData is not a valid StageSelectContextData object!");
      return;
    }

    if(SingletonMonobehavior<PlayerDataManager>.Exists)
      SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.ProcessChallengeStage(_levelData.levelId);

    // With English as the language and a level name present, the raw level name is the title;
    // otherwise the localized Setup_Title text is used, followed by a space and the readable level
    // order when PlayerDataManager exists.
    if (screenTitle != null && Utils.EqualIgnoreCase(Localization.language, SystemLanguage.English.ToString()) && _levelData.levelName != null)
      screenTitle.text = _levelData.levelName;
    else
    {
      screenTitle.text = Localization.Get("Setup_Title");
      if(SingletonMonobehavior<PlayerDataManager>.Exists)
      {
        screenTitle.text += " " + SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetUserReadableLevelOrder(_levelData.levelNumber);
      }
    }

    // Stored for the grid builders; unlike the calls above, this line has no Exists check on
    // PlayerDataManager.
    _slotInfo = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetEquipSlotInfo();

    base.OnCreate(contextData);
  }

  public override void OnEnter()
  {
    // Only on re-entry: the old slot objects are destroyed and the grids rebuilt, so the slots
    // match the current saved loadout.
    if (_bEquipGridsSetup)
    {
      NGUITools.DestroyChildren(UnitGrid.transform);  
      NGUITools.DestroyChildren(SaviorGrid.transform);   
      NGUITools.DestroyChildren(PremiumSaviorGrid.transform);   
      SetupLoadoutGrid();
      SetupSpecialAbilitiesGrid();   
    }

    // Each newly unlocked stage becomes the selection, so with several the last in card order
    // wins; its lock is set again with a second argument of false, where SetupCard passes true.
    foreach (StageCard card in _cards)
    {
      if (card.CardData.newlyUnlocked)
      {
        onCardSelected(card.CardData);
        card.SetLock(true, false); 
      }
    }

    base.OnEnter();

    // Marking the grids as built makes the next OnEnter clear and rebuild them rather than adding
    // a second set.
    _bEquipGridsSetup = true;
    // ShowLoadoutTutorials runs 0.25 seconds later, after the unit grid has been filled.
    this.InvokeAsCoroutine(ShowLoadoutTutorials, 0.25f);
  }

  /// <summary>
  /// Only stores the chosen stage; loading waits for onBattlePressed.
  /// </summary>
  public void onCardSelected(StageCardData cardData)
  {
    _stageData = cardData;
  }

  public void onBattlePressed()
  {
    // Uses whatever _stageData holds; the LevelManager request and StagePlayed are skipped when
    // their singletons are absent, but the CommandLoadLevel broadcast always goes out with the
    // same scene name, level id and stageOrder.
    if (SingletonMonobehavior<LevelManager>.Exists)
      SingletonMonobehavior<LevelManager>.Instance.OnLevelLoadRequest
      (
        _stageData.levelName,
        _stageData.levelId,
        _stageData.stageData.stageOrder
      );

    if(SingletonMonobehavior<PlayerDataManager>.Exists)
      SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.StagePlayed(_stageData.levelId, _stageData.stageData.stageId);
    SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandLoadLevel(_stageData.levelName, _stageData.levelId, _stageData.stageData.stageOrder));
  }

  protected override void SetupCards()
  {
    GoogleAnalyticsV3.instance.LogScreen("Loadout Screen - Level: " + _levelData.levelNumber);

    _availableStages = SingletonMonobehavior<DataProvider>.Instance.LevelData.GetAllStageInformationsForCurrentLevel(_levelData.levelId);

    // arrayToSort refers to the same array, so Array.Sort reorders _availableStages in place:
    // stageOrder values 3, 1, 2 become 1, 2, 3, and card index 0 then maps to stageOrder 1.
    StageInformationContainer[] arrayToSort = _availableStages;
    Comparison<StageInformationContainer> comparison = (StageInformationContainer a, StageInformationContainer b) => a.stageOrder.CompareTo(b.stageOrder);
    Array.Sort(arrayToSort, comparison);
    SetupCards(_availableStages.Length);

    // On the first pass the grids are built here; afterwards OnEnter rebuilds them.
    if (!_bEquipGridsSetup)
    {
      SetupLoadoutGrid();
      SetupSpecialAbilitiesGrid();
    }
  }

  /// <summary>
  /// Checks three conditions in a fixed priority and shows only the first that matches, then
  /// returns.
  /// </summary>
  void ShowLoadoutTutorials()
  {
    if (_bTutorialStarted)
      return;

    // A missing key reads as 0, so a player who never finished the first loadout tutorial always
    // gets it first.
    int data = PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.loadoutTutorialOneKey, 0);
    if(data == 0)
    {
      var loadoutTutorialPrefab = UnityEngine.Object.Instantiate(Resources.Load(loadoutTutorialOnePrefabPath));
      _bTutorialStarted = true;
      return;
    }

    // This branch does not set _bTutorialStarted; it clears its own key and sets the completed
    // key, so the callout shows only once.
    if (PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.battleLoadoutUnitEquipTutorialKey, 0) != 0)
    {
      ButtonContext context = new ButtonContext()
      {
        message = "TUT_BATTLE_THREE_UNIT_SELECT",
      };

      // Points at the first slot of UnitGrid, which SetupLoadoutGrid has already filled.
      context.button = UnitGrid.GetChild(0).gameObject.GetComponent<UIButton>();
      context.maskShape = CalloutMaskShape.Circle;
      context.alignment = UIWidget.Pivot.Top;
      context.overDrawRatio = 1.25f;
      TutorialCallout.Show(context, false);

      PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.battleLoadoutUnitEquipTutorialKey, 0);
      PlayerPrefs.SetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.battleLoadoutUnitEquipTutorialCompletedKey, 1);
      return;
    }

    if (PlayerPrefs.GetInt(SingletonMonobehavior<WorldMapTutorialProcessor>.Instance.showChallengeLevels, 0) != 0)
    {
      var loadoutChallengeTutorialPrefab_Path = UnityEngine.Object.Instantiate(Resources.Load(challengeLevelsTutorialPrefabPath));
      _bTutorialStarted = true;
      return;
    }
  }

  /// <summary>
  /// Builds the card's data from progress queries; the stage's stageId is what is passed as the
  /// stage argument to every LevelProgress call.
  /// </summary>
  protected override void SetupCard(StageCard card, int cardIndex, UIGrid grid = null)
  {
    var stageInfo = _availableStages[cardIndex];
    int levelId = _levelData.levelId;
    int levelNumber = _levelData.levelNumber;
    int challengeLevelsUnlockedAt = _levelData.challengeLevelsUnlockedAt;
    int firstChallengeLevel = _levelData.firstChallengeLevel;
    int stageOrder = stageInfo.stageId;
    bool isLocked = !SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.IsStageUnlocked(levelId, stageOrder);
    bool newlyUnlocked = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.StageNewlyUnlocked(levelId, stageOrder);
    int numStarsUnlocked = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetStarCountForStage(levelId, stageOrder);
    float bestTime = SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.GetStageClearTime(levelId, stageOrder);

    StageCardData data = new StageCardData()
    {
      isLocked = isLocked,
      stageData = stageInfo,
      levelName = stageInfo.sceneName,
      levelId = levelId,
      levelNumber = levelNumber,
      challengeLevelsUnlockedAt = challengeLevelsUnlockedAt,
      firstChallengeLevel = firstChallengeLevel,
      newlyUnlocked = newlyUnlocked,
      numStarsUnlocked = numStarsUnlocked,
      screenParent = this,
      bestTime = bestTime
    };

    card.AssignData(cardIndex, data);
    _cards.Add(card);
    // Every unlocked card overwrites _stageData, so the default selection is the last unlocked
    // stage in sorted order: with stages 1 and 2 unlocked and 3 locked, stage 2 is selected.
    card.SetLock(isLocked, true);

    if (!isLocked)
      _stageData = data;
  }

  /// <summary>
  /// Adds up to maxUnitSlots slots to UnitGrid: first one for each chosen unit, then locked
  /// placeholders for the rest.
  /// </summary>
  void SetupLoadoutGrid()
  {
    if (_slotInfo == null)
      return;

    EntityType[] units = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenUnits(true);
    int i = 0;
    // Runs to the smaller of units.Length and maxUnitSlots; a None entry still gets a slot, shown
    // with the default back art.
    for (; i < units.Length && i < _slotInfo.maxUnitSlots; ++i)
    {
      EntityType type = units[i];
      GameObject unit = NGUITools.AddChild(UnitGrid.gameObject, unitPrefab);
      if (unit != null)
      {
        MenuUnitSelect menuUnit = unit.GetComponent<MenuUnitSelect>();
        if (menuUnit != null)
        {
          if (type != EntityType.None)
          {
            UnitCardData cardData = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetPlayerUnit(type);
            menuUnit.WeaponSprite.spriteName = cardData.iconSpawnSpriteName;
            menuUnit.DamageTypeSprite.spriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetDamageTypeIcon(cardData.damageType);
          }
          else
          {
            //default art when the user hasn't filled in the slot
            UISprite back = menuUnit.gameObject.GetComponent<UISprite>();
            if (back != null)
            {
              back.spriteName = "character_icon_back01";
            }
            menuUnit.WeaponSprite.gameObject.SetActive(false);
            menuUnit.DamageTypeSprite.gameObject.SetActive(false);
          }

          UIButton button = menuUnit.GetComponent<UIButton>();
          // NGUI binds this delegate by method name and fills its parameters in order, so renaming
          // onUnitClick or changing its parameters breaks the click; the slot index and type are
          // stored at bind time.
          EventDelegate del = new EventDelegate(this, "onUnitClick");
          del.parameters[0].value = i;
          del.parameters[1].value = type;
          EventDelegate.Set(button.onClick, del);
        }
      }
    }

    // Continues from where filled slots stopped, so the grid always ends with maxUnitSlots
    // children, the unfilled ones showing the lock icon at 100 by 100.
    for (; i < _slotInfo.maxUnitSlots; ++i)
    {
      GameObject unit = NGUITools.AddChild(UnitGrid.gameObject, unitPrefab);
      MenuUnitSelect menuUnit = unit.GetComponent<MenuUnitSelect>();

      UISprite back = menuUnit.gameObject.GetComponent<UISprite>();
      if (back != null)
      {
        back.spriteName = "character_icon_back01";
      }

      UIButton button = menuUnit.GetComponent<UIButton>();

      menuUnit.DamageTypeSprite.gameObject.SetActive(false);

      menuUnit.WeaponSprite.atlas = lockSprite.atlas;
      menuUnit.WeaponSprite.spriteName = lockSprite.spriteName;
      menuUnit.WeaponSprite.width = 100;
      menuUnit.WeaponSprite.height = 100;

      // Slots at or past the owned UnitSlots get a handler: with maxUnitSlots 5, UnitSlots 4 and 4
      // units, slot 4 opens the purchase; with 3 units and 3 owned slots, slots 3 and 4 show the
      // not-bought message. Other slots get no handler here.
      if (i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.UnitSlots - 1 && units.Length == _slotInfo.maxUnitSlots - 1)
      {
        EventDelegate.Set(button.onClick, onBuyUnitClick);
      }
      else if(i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.UnitSlots - 1 && units.Length < _slotInfo.maxUnitSlots - 1)
      {
        EventDelegate.Set(button.onClick, onNotBoughtUnitClick);
      }
    }

    UnitGrid.Reposition();
  }

  /// <summary>
  /// Opens unit selection for the clicked slot and its current unit type.
  /// </summary>
  public void onUnitClick(int slot, EntityType type)
  {
    UnitSelectScreen.Show(slot, type);
  }

  /// <summary>
  /// Builds the free and premium savior grids with the same filled-then-locked pattern as the unit
  /// grid, each against its own slot limit and owned-slot count.
  /// </summary>
  void SetupSpecialAbilitiesGrid()
  {
    if (_slotInfo == null)
      return;

    //if there are unlocked slotTypes
    var newlyUnlockedSlotType = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetNewlyUnlockedSlotType();
    // Only the slot matching both this type and this index is drawn as a locked button with the
    // unlock effect.
    var newlyUnlockedSlot = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetNewlyUnlockedSlot();

    SaviorType[] freeSaviors = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenFreeSaviors(true);
    int i = 0;
    for (; i < freeSaviors.Length && i < _slotInfo.maxFreeSlots; ++i)
    {
      SaviorType type = freeSaviors[i];

      UIButton button = null;
      if (newlyUnlockedSlotType == SlotType.Free && i == newlyUnlockedSlot)
      {
        // This button still gets the onSaviorClick binding below with the slot's current type.
        button = CreateLockedSaviorButton(SlotType.Free, 100, true);
      }
      else
      {
        button = CreateSaviorButton(SlotType.Free, type, i); 
      }

      // A failed slot creation is skipped, but i still advances, so the index stays aligned with
      // freeSaviors.
      if (button == null)
        continue;

      EventDelegate del = new EventDelegate(this, "onSaviorClick");
      del.parameters[0].value = i;
      del.parameters[1].value = type;
      EventDelegate.Set(button.onClick, del);
    }

    // Remaining free slots show the lock icon; buy or not-bought handlers follow the same rule as
    // units, using SaviorSlots.
    for (; i < _slotInfo.maxFreeSlots; ++i)
    {
      UIButton button = CreateLockedSaviorButton(SlotType.Free, 100);
      if (button == null)
        continue;

      if (i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SaviorSlots - 1 && freeSaviors.Length == _slotInfo.maxFreeSlots - 1)
      {
        EventDelegate.Set(button.onClick, onBuySaviorClick);
      }
      else if(i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SaviorSlots - 1 && freeSaviors.Length < _slotInfo.maxFreeSlots - 1)
      {
        EventDelegate.Set(button.onClick, onNotBoughtSaviorClick);
      }
    }

    SaviorGrid.Reposition();

    SaviorType[] paidSaviors = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetChosenPremiumSaviors(true);
    // i restarts at 0 because premium slots index a separate grid and array.
    i = 0;
    for (; i < paidSaviors.Length && i < _slotInfo.maxPaidSlots; ++i)
    {
      SaviorType type = paidSaviors[i];

      UIButton button = null;
      if (newlyUnlockedSlotType == SlotType.Premium && i == newlyUnlockedSlot)
      {
        button = CreateLockedSaviorButton(SlotType.Premium, 100, true);
      }
      else
      {
        button = CreateSaviorButton(SlotType.Premium, type, i); 
      }

      if (button == null)
        continue;

      EventDelegate del = new EventDelegate(this, "onPremiumSaviorClick");
      del.parameters[0].value = i;
      del.parameters[1].value = type;
      EventDelegate.Set(button.onClick, del);
    }

    for (; i < _slotInfo.maxPaidSlots; ++i)
    {
      UIButton button = CreateLockedSaviorButton(SlotType.Premium, 100);
      if (button == null)
        continue;

      // Same buy or not-bought rule, using PremiumSaviotSlots and maxPaidSlots.
      if (i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.PremiumSaviotSlots - 1 && paidSaviors.Length == _slotInfo.maxPaidSlots - 1)
      {
        EventDelegate.Set(button.onClick, onBuyPremiumSaviorClick);
      }
      else if(i > SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.PremiumSaviotSlots - 1 && paidSaviors.Length < _slotInfo.maxPaidSlots - 1)
      {
        EventDelegate.Set(button.onClick, onNotBoughtPremiumSaviorClick);
      }
    }

    PremiumSaviorGrid.Reposition();
  }

  //This version requires you to pass in the image size
  UIButton CreateLockedSaviorButton(SlotType slot, int setImageSize, bool triggerNewlyUnlockedEffect = false)
  {
    // Adds a savior slot to the grid for its slot type and shows the lock sprite at setImageSize
    // square; returns null when the child could not be created.
    GameObject savior = null;

    if(slot == SlotType.Premium)
    {
      savior = NGUITools.AddChild(PremiumSaviorGrid.gameObject, premiumSaviorPrefab);
    }
    else
    {
      savior = NGUITools.AddChild(SaviorGrid.gameObject, saviorPrefab);
    }

    if (savior == null)
      return null;

    UIButton button = null;
    MenuSaviorSelect menuSavior = savior.GetComponent<MenuSaviorSelect>();
    if (menuSavior != null)
    {
      menuSavior.SaviorSprite.atlas = lockSprite.atlas;
      menuSavior.SaviorSprite.spriteName = lockSprite.spriteName;
      menuSavior.SaviorSprite.width = setImageSize;
      menuSavior.SaviorSprite.height = setImageSize;
      button = menuSavior.GetComponent<UIButton>();
    }
    // Starts the slot's alpha and scale tweens, swaps to the real savior sprite after the alpha
    // tween's duration, and resets the newly unlocked slot so the effect plays only once.
    if (triggerNewlyUnlockedEffect)
    {
      TweenAlpha twA = menuSavior.SaviorSprite.gameObject.GetComponent<TweenAlpha>();
      TweenScale twS = menuSavior.SaviorSprite.gameObject.GetComponent<TweenScale>();

      if (twA != null)
      {
        twA.enabled = true;
        this.InvokeAsCoroutine(menuSavior.SetSaviorSpriteAction, twA.duration);
      }

      if (twS != null)
      {
        twS.enabled = true;
      }

      SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.ResetNewlyUnlockedSlot();
    }

    return button;
  }

  //This version does not require you to pass in the image size (the size is predefined in the prefab)
  UIButton CreateSaviorButton(SlotType slot, SaviorType type, int slotIndex)
  {
    // Adds a savior slot showing the savior's own sprite at the prefab's size; returns null when
    // the child could not be created.
    GameObject savior = null;
    if(slot == SlotType.Premium)
    {
      savior = NGUITools.AddChild(PremiumSaviorGrid.gameObject, premiumSaviorPrefab);
    }
    else
    {
      savior = NGUITools.AddChild(SaviorGrid.gameObject, saviorPrefab);
    }

    if (savior == null)
      return null;

    UIButton button = null;
    MenuSaviorSelect menuSavior = savior.GetComponent<MenuSaviorSelect>();
    if (menuSavior != null)
    {
      menuSavior.SetSaviorSprite(type);
      button = menuSavior.GetComponent<UIButton>();
    }

    return button;
  }

  public void onSaviorClick(int slot, SaviorType type)
  {
    // Opens spell selection for a free slot.
    SpellSelectScreen.Show(slot, type, SlotType.Free);
  }

  public void onPremiumSaviorClick(int slot, SaviorType type)
  {
    // Opens spell selection for a premium slot.
    SpellSelectScreen.Show(slot, type, SlotType.Premium);
  }

  void onNotBoughtPremiumSaviorClick()
  {
    // UIButton.current is set by NGUI only while a click is dispatched, so this must run as a
    // click handler; the message shows the slot info's premium unlock value for 3 seconds next to
    // the clicked slot.
    UIMessage.Show(new UIMessage.Context('\uE193' + _slotInfo.playerUnlockFreePaidSlot.ToString(), UIButton.current.gameObject.GetComponent<UIWidget>(), 3f));
  }

  void onNotBoughtSaviorClick()
  {
    // Shows the Setup_SPELL_NOT_AVAIL message for 3 seconds next to the clicked slot.
    UIMessage.Show(new UIMessage.Context("Setup_SPELL_NOT_AVAIL", UIButton.current.gameObject.GetComponent<UIWidget>(), 3f));
  }

  void onNotBoughtUnitClick()
  {
    // Same message pattern as premium, using the unit unlock value.
    UIMessage.Show(new UIMessage.Context('\uE193' + _slotInfo.playerUnlockFreeUnitSlot.ToString(), UIButton.current.gameObject.GetComponent<UIWidget>(), 3f));
  }

  void onBuyUnitClick()
  {
    // Opens the purchase flow for a unit slot.
    BuySaviorScreen.Buy(SlotType.Unit);
  }

  void onBuySaviorClick()
  {
    // Opens the purchase flow for a free savior slot.
    BuySaviorScreen.Buy(SlotType.Free);
  }

  void onBuyPremiumSaviorClick()
  {
    // Opens the purchase flow for a premium savior slot.
    BuySaviorScreen.Buy(SlotType.Premium);
  }
}
