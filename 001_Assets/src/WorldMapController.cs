/*
 * Builds the world map's level buttons from JSON placement data, shows path connections up to the
 * player's progress, and handles the title-screen, level-data and level-load commands. Initialize
 * creates the buttons and links and registers three command handlers, which OnDestroy removes
 * again. It then either enters the title state or moves the camera to the current or next level.
 * Camera moves are broadcast as commands that carry a callback: SnapCameraToLevel,
 * OnLaunchTutorial or OnDisplayBattleButton clears cameraMoving and continues the flow. Buttons
 * are found by level id in the levelButtons array that SetWorldMapButtons fills.
 */
using UnityEngine;

public class WorldMapController : InitializationSingleton<WorldMapController>
{

	public int levelStartOffset;
	int currentLevelId;
	public TextAsset worldMapButtonsLocation;
	public WorldMapButton[] worldMapButtons;
	public GameObject levelButtonPrefab;
	public Vector3 worldCenterOffset;
	bool cameraMoving;
	public Transform levelButtonsParent;
	public Transform worldMapConnections;
	public int levelUnlockLimit = 3;
	/// <summary>
	/// Parallel to worldMapButtons: slot i holds the button made for worldMapButtons[i], and stays
	/// null when that level has no level info.
	/// </summary>
	LevelButton[] levelButtons;
	/// <summary>
	/// Child transforms of worldMapConnections, in child order; connection i is shown only while i
	/// is below the highest level order completed.
	/// </summary>
	Transform[] worldMapLevelConnections;
	public string upgradeTutorialPrefabPath;
	bool titleScreenDisplayed = true;
	bool dailyBonus;

	public override void Initialize()
	{
		StateMachineManager sm = StateMachineManager.Instance;
		sm.ResetAllStateMachines();
		SetWorldMapButtons();
		InitWorldMapLinks();
		CommandController.Instance.RegisterAction(CommandId.TitleScreenStart, OnTitleStartPressed);
		CommandController.Instance.RegisterAction(CommandId.RequestLevelData, OnLevelDataRequest);
		CommandController.Instance.RegisterAction(CommandId.LoadLevel, OnLevelLoad);
		// The title screen shows only while the stored flag is 0, which is also the default when
		// the key is absent; OnTitleStartPressed writes 1.
		titleScreenDisplayed = PlayerPrefs.GetInt(WorldMapStrings.Get(35915), 0) == 0;
		// Kept for DisplayAvailableUpgradeTutorial, which offers the daily bonus tutorial only
		// when this call returned false.
		dailyBonus = ConsecutiveDayData.ProcessDailyReward();
		if (titleScreenDisplayed)
		{
			if (GoogleAnalyticsV3.instance != null)
			{
				GoogleAnalyticsV3.instance.LogScreen(WorldMapStrings.Get(35928));
			}
			DarkTonic.MasterAudio.MasterAudio.StartPlaylist(WorldMapStrings.Get(35947));
			DarkTonic.MasterAudio.MasterAudio.QueuePlaylistClip(WorldMapStrings.Get(35942));
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1.0f, 0.1f);
			StateMachineManager.Instance.EnterState(WorldMapStrings.Get(35953));
		}
		else
		{
			DarkTonic.MasterAudio.MasterAudio.StartPlaylist(WorldMapStrings.Get(36230));
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1.0f, 0.1f);
			// The target is the newly unlocked level, otherwise the highest completed one.
			// SnapCameraToLevel runs once the camera arrives.
			LevelButton levelButton = GetCurrentOrNextLevelButton();
			if (levelButton != null)
			{
				levelButton.highLightFX.SetActive(true);
				MoveCameraToLevel(levelButton.trans, SnapCameraToLevel);
			}
			else
			{
				Debug.Log(WorldMapStrings.Get(36252));
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Handlers are removed only if the command controller still exists at teardown.
		if (CommandController.Exists)
		{
			CommandController.Instance.UnregisterAction(CommandId.TitleScreenStart, OnTitleStartPressed);
			CommandController.Instance.UnregisterAction(CommandId.RequestLevelData, OnLevelDataRequest);
			CommandController.Instance.UnregisterAction(CommandId.LoadLevel, OnLevelLoad);
		}
	}
	/// <summary>
	/// Stores the seen flag as 1 and saves it at once, so the next Initialize skips the title. The
	/// camera then moves to the current or next level, and OnLaunchTutorial runs on arrival.
	/// </summary>
	public void OnTitleStartPressed(Command cmd)
	{
		string titleScreenKey = WorldMapStrings.Get(35915);
		int titleScreenSeen = 1;
		PlayerPrefs.SetInt(titleScreenKey, titleScreenSeen);
		PlayerPrefs.Save();
		StateMachineManager.Instance.ResetAllStateMachines();
		LevelButton levelButton = GetCurrentOrNextLevelButton();
		MoveCameraToLevel(levelButton.trans, OnLaunchTutorial);
	}
	public void OnLaunchTutorial()
	{
		cameraMoving = false;
		// LevelManager is told directly, and the same load is then broadcast; OnLevelLoad handles
		// the broadcast by saving player data and requesting the scene.
		LevelManager.Instance.OnLevelLoadRequest(WorldMapStrings.Get(44080), 0, 0);
		CommandController.Instance.BroadcastCommand(new CommandLoadLevel(WorldMapStrings.Get(44080), 0, 0));
	}
	public void DebugUnlockNextLevel()
	{
		// The level to unlock is chosen by level order, as the next one after the highest
		// completed order, not by level id.
		int unlockLevelId = PlayerDataManager.Instance.LevelProgress.GetNextLevelInOrder(PlayerDataManager.Instance.LevelProgress.GetHighestLevelOrderCompleted());
		PlayerDataManager.Instance.LevelProgress.UnlockLevel(unlockLevelId);
		LevelButton currentOrNextLevelButton = GetCurrentOrNextLevelButton();
		currentOrNextLevelButton.SetLock(true);
		UpdateWorldMapLinkLocks();
		MoveCameraToLevel(currentOrNextLevelButton.trans, SnapCameraToLevel);
	}
	public void MoveToBattle()
	{
		LevelButton currentLevelButton = GetCurrentLevelButton();
		MoveCameraToLevel(currentLevelButton.trans, OnDisplayBattleButton);
	}
	/// <summary>
	/// Only broadcasts the target position with the callback; the command's handler moves the
	/// camera and is handed the callback. The method itself just marks cameraMoving.
	/// </summary>
	public void MoveCameraToLevel(Transform trans, System.Action onCameraFinised = null)
	{
		Vector3 movetoLevel = trans.position;
		CommandController.Instance.BroadcastCommand(new CommandWorldMapMoveCameraTo(movetoLevel, onCameraFinised));
		cameraMoving = true;
	}
	void SnapCameraToLevel()
	{
		cameraMoving = false;
		LevelButton currentOrNextLevelButton = GetCurrentOrNextLevelButton();
		// A newly unlocked level's button was created locked in SetWorldMapButtons. On arrival it
		// gets SetLock(true), and its newly-unlocked status is cleared so this happens only once
		// per unlock.
		if (PlayerDataManager.Instance.LevelProgress.LevelNewlyUnlocked(currentOrNextLevelButton.levelId))
		{
			currentOrNextLevelButton.SetLock(true);
			PlayerDataManager.Instance.LevelProgress.RemoveNewlyUnlockedStatus(currentOrNextLevelButton.levelId);
		}
		StateMachineManager.Instance.EnterState(WorldMapStrings.Get(36275));
		CommandController.Instance.BroadcastCommand(new CommandLockCameraControls(false, false));
		// The tutorial checks run half a second after the camera settles.
		this.InvokeAsCoroutine(DisplayAvailableUpgradeTutorial, 0.5f);
	}
	/// <summary>
	/// Each check reads its own PlayerPrefs flag and is independent of the others, so several can
	/// fire in one call.
	/// </summary>
	void DisplayAvailableUpgradeTutorial()
	{
		int upgradeTutorial = PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.upgradeTutorialKey, 0);
		if (upgradeTutorial != 0)
		{
			Instantiate(Resources.Load(upgradeTutorialPrefabPath));
		}
		int loadoutTutorialOne = PlayerPrefs.GetInt(WorldMapStrings.Get(36295), 0);
		if (loadoutTutorialOne == 0)
		{
			DisplayLoadoutTutorialOne();
		}
		if (PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.gameCompletedKey, 0) != 0)
		{
			Debug.Log(WorldMapStrings.Get(36309));
		}
		if (PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.showChallengeLevels, 0) != 0)
		{
			LevelButton currentOrNextLevelButton = GetCurrentOrNextLevelButton();
			currentOrNextLevelButton.LevelSelected();
		}
		// For example, if no daily reward was processed at startup and level 15 is unlocked, the
		// bonus is shown. It is also shown whenever the first-time flag is nonzero.
		bool showDailyBonusTutorial = !dailyBonus && PlayerDataManager.Instance.LevelProgress.LevelUnlocked(15);
		if (showDailyBonusTutorial || PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.showDailyBonusFirstTimeKey, 0) != 0)
		{
			ConsecutiveDayData.ShowDailyBonus();
		}
	}
	void DisplayLoadoutTutorialOne()
	{
		// Returns quietly if the button object or its UIButton is missing. The seen flag is
		// written only when the callout is actually shown, so a later visit tries again.
		GameObject gameObject = GameObject.Find(WorldMapStrings.Get(36339));
		if (gameObject == null)
		{
			return;
		}
		UIButton component = gameObject.GetComponent<UIButton>();
		if (component == null)
		{
			return;
		}
		PlayerPrefs.SetInt(WorldMapStrings.Get(36295), 1);
		ButtonContext buttonContext = new ButtonContext();
		buttonContext.message = Localization.Get(WorldMapStrings.Get(36108));
		buttonContext.alignment = UIWidget.Pivot.Left;
		buttonContext.button = component;
		TutorialCallout.Show(buttonContext);
	}
	void OnDisplayBattleButton()
	{
		cameraMoving = false;
		CommandController.Instance.BroadcastCommand(new CommandLockCameraControls(false, false));
		LevelButton currentLevelButton = GetCurrentLevelButton();
		currentLevelButton.LevelSelected();
	}
	void InitWorldMapLinks()
	{
		worldMapLevelConnections = Utils.GetAllChildTrans(worldMapConnections);
		for (int i = 0; i < worldMapLevelConnections.Length; i++)
		{
			bool activeState = ShouldShowConnectionAt(i);
			worldMapLevelConnections[i].gameObject.SetActive(activeState);
		}
	}
	void UpdateWorldMapLinkLocks()
	{
		for (int i = 0; i < worldMapLevelConnections.Length; i++)
		{
			bool activeState = ShouldShowConnectionAt(i);
			worldMapLevelConnections[i].gameObject.SetActive(activeState);
		}
	}
	LevelButton GetCurrentOrNextLevelButton()
	{
		// A negative id means no level is newly unlocked. The challenge flag, when exactly 1,
		// overrides both results with level 14.
		int levelId = PlayerDataManager.Instance.LevelProgress.GetNewlyUnlockedLevelId();
		if (levelId < 0)
		{
			levelId = PlayerDataManager.Instance.LevelProgress.GetHighestLevelIdCompleted();
		}
		if (WorldMapTutorialProcessor.Exists && PlayerPrefs.GetInt(WorldMapTutorialProcessor.Instance.showChallengeLevels, 0) == 1)
		{
			levelId = 14;
		}
		return GetLevelButtonById(levelId);
	}
	LevelButton GetCurrentLevelButton()
	{
		int levelContainer = PlayerDataManager.Instance.LevelProgress.GetLastLevelIdPlayed();
		return GetLevelButtonById(levelContainer);
	}
	LevelButton GetLevelButtonById(int id)
	{
		// Linear search that skips null slots; returns null when no button has the id.
		LevelButton[] array = levelButtons;
		for (int i = 0; i < array.Length; i++)
		{
			LevelButton levelButton = array[i];
			if (levelButton != null && levelButton.levelId == id)
			{
				return levelButton;
			}
		}
		return null;
	}
	bool ShouldShowConnectionAt(int i)
	{
		// For example, with a highest completed order of 3, connections 0, 1 and 2 are shown and
		// the rest are hidden.
		return i < PlayerDataManager.Instance.LevelProgress.GetHighestLevelOrderCompleted();
	}
	void SetWorldMapButtons()
	{
		// The placement JSON is parsed on every Initialize and replaces any inspector-assigned
		// array.
		worldMapButtons = JsonHelper.FromJson<WorldMapButton[]>(worldMapButtonsLocation.text);
		levelButtons = new LevelButton[worldMapButtons.Length];
		for (int i = 0; i < worldMapButtons.Length; i++)
		{
			int levelId = worldMapButtons[i].levelId;
			LevelInformationContainer levelInfo = DataProvider.Instance.LevelData.GetLevelInfo(levelId);
			if (levelInfo == null)
			{
				Debug.Log(WorldMapStrings.Get(36138) + levelId);
				continue;
			}
			string sceneName = levelInfo.sceneName;
			Vec3 wmPos = (Vec3)worldMapButtons[i].pos;
			LevelButton levelButton = InstantiateLevelButton(new Vector3(wmPos.x, wmPos.y, wmPos.z), levelButtonPrefab);
			levelButtons[i] = levelButton;
			// A newly unlocked level is assigned as locked here, so that SnapCameraToLevel can
			// switch it once the camera reaches it.
			bool unlocked = PlayerDataManager.Instance.LevelProgress.LevelUnlocked(levelId) && !PlayerDataManager.Instance.LevelProgress.LevelNewlyUnlocked(levelId);
			levelButton.AssignLevel(sceneName, unlocked, levelId, levelInfo.levelOrder, levelInfo.levelName);
		}
	}
	LevelButton InstantiateLevelButton(Vector3 pos, GameObject prefab)
	{
		// Orients the button to stand on a surface around worldCenterOffset. Up points from the
		// centre to pos. Right is up crossed with world up, and forward is up crossed with right.
		// LookRotation then aligns the button's up with that normal.
		Vector3 up = (pos - worldCenterOffset).normalized;
		Vector3 right = Vector3.Cross(up, Vector3.up);
		Vector3 forward = Vector3.Cross(up, right);
		Quaternion rot = Quaternion.LookRotation(forward, up);
		// Gives null when the instantiated object is not a GameObject; GetComponent also gives
		// null if the prefab lacks a LevelButton.
		GameObject gameObject = Instantiate(prefab, pos, rot) as GameObject;
		if (gameObject == null)
		{
			return null;
		}
		return gameObject.GetComponent<LevelButton>();
	}
	public void OnLevelDataRequest(Command cmd)
	{
		// Commands of any other type are ignored.
		CommandRequestLevelData e = cmd as CommandRequestLevelData;
		if (e == null)
		{
			return;
		}
		// LevelNumber is stored and passed on separately from LevelId; the challenge lookups below
		// use LevelId.
		currentLevelId = e.LevelNumber;
		if (LevelManager.Exists)
		{
			LevelManager.Instance.OnRequestLevelData(cmd);
		}
		int challengesUnlockedById = PlayerDataManager.Instance.LevelProgress.GetChallengesUnlockedById(e.LevelId);
		int firstChallengeLevel = PlayerDataManager.Instance.LevelProgress.GetFirstChallengeLevel(e.LevelId);
		StageSelectContextData context = new StageSelectContextData(e.LevelName, currentLevelId, e.LevelId, e.LevelTitle, challengesUnlockedById, firstChallengeLevel);
		StateMachineManager.Instance.EnterState(WorldMapStrings.Get(36164), context);
	}
	public void OnLevelLoad(Command cmd)
	{
		CommandLoadLevel e = cmd as CommandLoadLevel;
		if (e == null)
		{
			return;
		}
		// Player data is saved before the scene load is requested.
		PlayerData.Instance.Save();
		LevelManager.Instance.RequestLoadLevel(e.LevelName);
	}
}
