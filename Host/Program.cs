// The start: plays Unity's part for the game. It registers the scenes the game loads by name, building in code
// only the objects a scene must hold that the game cannot create itself (with their inspector values; views come
// from the prefab files under the Resources root), loads the first scene, steps frames and prints the game's log.
using System;
using System.Globalization;
using System.Linq;
using Triggers;
using UnityEngine;

public static class Program
{
	public const string FirstScene = "Startup";

	public static void RegisterScenes()
	{
		EngineHost.RegisterScene(FirstScene, Startup);
		EngineHost.RegisterScene("sqnbjet", Boot);
		EngineHost.RegisterScene("Global", Global);
		EngineHost.RegisterScene("WorldMap", WorldMap);
		EngineHost.RegisterScene("MainMenuScene", Loading);
		EngineHost.RegisterScene("Tutorial", Tutorial);
		EngineHost.RegisterScene("Level0", Battle);
		EngineHost.RegisterScene("Level1", Level1);
		EngineHost.RegisterScene("Restart", Restart);
	}

	static GameObject Make(string name, Transform parent)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	static TextAsset Data(string name)
	{
		return Resources.Load<TextAsset>("Data/" + name);
	}

	// The first scene: the splash screen, which loads the boot scene.
	static void Startup()
	{
		Add<SplashScreen>("SplashScreen", null);
	}

	// The boot scene: the global scene's loader and the boot sequence with its status text and loading gears.
	static void Boot()
	{
		Add<GlobalLoader>("GlobalLoader", null);
		var boot = Add<BootLoader>("BootLoader", null);
		boot.statusLabel = Add<UILabel>("Status", boot.transform);
		boot.loadingGears = Make("LoadingGears", boot.transform);
		boot.loadingGears.SetActive(false);
	}

	// The global scene: the singletons every scene uses, and the UI's state machines with their states.
	static void Global()
	{
		Transform global = Make("Global", null).transform;
		global.gameObject.AddComponent<DontDestroyOnLoad>();
		Add<CommandController>("CommandController", global);
		Add<PlayFab.PlayFabData>("PlayFabData", global);
		var persistent = Add<PersistentDataManager>("PersistentDataManager", global);
		persistent.textAssets = new PersistantTextAssets
		{
			globalDataJson = Data("GlobalData"),
			genericBattleDataJson = Data("GenericBattleData"),
			levelDataText = Data("Levels"),
			unitDataText = Data("Units"),
			saviorDataText = Data("Saviors"),
			aiDataText = Data("AI"),
			wavesDataText = Data("Waves"),
			buffFieldEffectsText = Data("BuffFieldEffects"),
			aggroPriortyText = Data("AggroPriority"),
			damageTypeWeaknessText = Data("DamageTypeWeakness"),
			equipSlotText = Data("EquipSlots")
		};
		Add<PlayerData>("PlayerData", global);
		Add<PlayerDataManager>("PlayerDataManager", global);
		var data = Add<DataProvider>("DataProvider", global);
		data.UpgradeData = new UpgradeDataProvider { asset = Data("UpgradeData") };
		data.LevelData = new LevelDataProvider { asset = Data("LevelData") };
		data.AbilityData = new AbilityDataProvider { asset = Data("AbilityData") };
		Add<LevelManager>("LevelManager", global);
		Add<MessageQueueController>("MessageQueueController", global);
		Add<AchievementManager>("AchievementManager", global);
		Add<ClientTimeout>("ClientTimeout", global);
		Add<NotificationDirector>("NotificationDirector", global);
		Add<VolumeControl>("VolumeControl", global);
		Add<ObjectPool>("ObjectPool", global);
		Add<IT_Gesture>("IT_Gesture", global);
		Add<WorldMapTutorialProcessor>("WorldMapTutorialProcessor", global);

		var manager = Add<StateMachineManager>("StateMachineManager", null);
		Transform root = Add<UIRoot>("UI Root", manager.transform).transform;
		root.gameObject.layer = 10;
		root.gameObject.AddComponent<UIPanel>();
		var camera = Add<Camera>("Camera", root);
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.nearClipPlane = -10f;
		camera.farClipPlane = 10f;
		camera.cullingMask = 1 << 10;
		camera.gameObject.layer = 10;
		camera.gameObject.AddComponent<UICamera>();
		Toast toast = Add<Toast>("Toast", root);
		toast.prefab = Resources.Load<GameObject>("Prefabs/GUI/Toast");
		UIMessage message = Add<UIMessage>("UIMessage", root);
		message.prefab = Resources.Load<GameObject>("Prefabs/GUI/UIMessage");
		StateMachine(root, "Popups", "Popup_Dialog", "Popup_EULA", "CreditsScreen", "ComingSoon");
		StateMachine(root, "MainScreen", "Titlescreen_Main", "MainScreen_WorldMap", "MainScreen_StageSelect", "DailyBonus", "News", "ReadMessage");
		StateMachine(root, "Loadout", "UnitSelectScreen", "Spell Select Dialog", "BuySavior");
		// SaviorMetamorphiser finds the fight's screen under "TrackObjectUI", the battle messages under "OverlayUI", the world
		// objects' tutorial callouts under "BattleScreen"
		Transform battle = Make("BattleScreen", Make("TrackObjectUI", Make("OverlayUI", root).transform).transform).transform;
		StateMachine(battle, StateMachineId.BattleControl, "ReadySetGoState", "FightState", "Popup_Pause", "UnitUnlockState", "VictoryOutroState", "DefeatOutroState",
			"LossDialogState", "Mainscreen_NewPlayerUnitCallout", "Mainscreen_NewSaviorCallout");
		Add<State>(StateMachineId.BattleControl, battle.Find(StateMachineId.BattleControl));
		StateMachine(root, "VictoryScreen", "VictoryDialogState"); // LevelWinTutorial finds the win screen under "VictoryScreen"
		StateMachine(root, "Tutorial", "MainScreen_TutorialCallout", "TutorialGuideScreen");
		root.Find("Tutorial/MainScreen_TutorialCallout").GetComponent<State>().Overlay = true;
		root.Find("Tutorial/TutorialGuideScreen").GetComponent<State>().Overlay = true; // over the fight's screen, whose buttons it points at
		StateMachine(root, "Store", "GoldScreen", "GraviteScreen", "SaviorStoreScreen", "Popup_BuyMoreGems", "MainScreen_LimitedTimeOffer");
		StateMachine(root, "Upgrade_Menu", "Workshop", "UnitUpgradeState", "Upgrade", "Popup_TimedUpgrade");
		StateMachine(root, "Currency", "Popup_Currency");
		StateMachine(root, "Settings", "SettingsScreen", "ReviewScreen", "ShareScreen", "QuitConfirmationDialog");
	}

	// A state machine with its states, each named as the game enters it and spawning its screen's prefab file.
	static void StateMachine(Transform root, string name, params string[] states)
	{
		Transform machine = Add<StateMachine>(name, root).transform;
		foreach (string state in states)
			Add<State>(state, machine).prefabToSpawn = "Prefabs/GUI/Screens/" + state;
	}

	// The world map scene: the globe with its orbiting camera (added first: it takes the controller's camera moves), and
	// the controller with the level buttons' positions, their prefab and the links between levels.
	static void WorldMap()
	{
		Add<GlobalLoader>("GlobalLoader", null);
		Make(Const.TAG_WORLDMAP, null);
		var orbit = Add<CameraOrbit>("Main Camera", null);
		orbit.gameObject.AddComponent<Camera>();
		orbit.radius = 25f;
		orbit.zoomRadAdjust = 5f;
		orbit.dragMoveSpeed = new Vector2(20f, 20f);
		orbit.poleConeRadius = 5f;
		orbit.transform.position = new Vector3(0f, 0f, -25f);
		var map = Add<WorldMapController>("WorldMapController", null);
		map.worldMapButtonsLocation = Resources.Load<TextAsset>("WorldMap/WorldMapButtons");
		map.levelButtonPrefab = Resources.Load<GameObject>("WorldMap/LevelButton");
		map.levelButtonsParent = Make("LevelButtons", null).transform;
		map.worldMapConnections = Make("WorldMapConnections", null).transform;
		Make("Link_0_15", map.worldMapConnections);
		map.upgradeTutorialPrefabPath = "Content/Cutscenes/UpgradeTutorial";
	}

	// The loading scene between the world map and a stage: its loading screen and the scene loader.
	static void Loading()
	{
		var loading = Add<LoadingScreen>("LoadingScreen", null);
		loading.progressBar = Add<UISprite>("ProgressBar", loading.transform);
		loading.splashScreen = Add<UITexture>("Splash", loading.transform);
		Add<SceneLoader>("SceneLoader", null);
	}

	// The scene NetworkManager.RestartClient loads: the client starts over from its first scene, as a new process does.
	static void Restart()
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			UnityEngine.Object.Destroy(go);
		Application.LoadLevel(FirstScene);
	}

	// A stage scene: the battle camera (which leaves the UI's layer to the UI camera), the battle's managers with their
	// inspector values (the waves' override holds the AI's waves for the HUD), the resource clickers' manager, the
	// collision grid over the battlefield, and each player's spawner and castle spawner (player 1 on the left);
	// BattleManager loads the stage prefab that LevelManager names.
	static void Battle()
	{
		Add<GlobalLoader>("GlobalLoader", null);
		var camera = Add<CameraRailMovement>("BatMgr_ManualSetupReqd", null);
		camera.cameraData = camera.gameObject.AddComponent<CameraRailMovementData>();
		camera.camTrans = Add<Camera>("Camera", camera.transform).transform;
		camera.camTrans.gameObject.tag = "MainCamera";
		camera.camTrans.GetComponent<Camera>().cullingMask = ~(1 << 10);
		camera.wayPoints = new[] { new Vector3(-4f, 6f, -7f), new Vector3(4f, 6f, -7f) };
		camera.lookPoints = new[] { Quaternion.Euler(40f, 0f, 0f), Quaternion.Euler(40f, 0f, 0f) };
		camera.zoomPoints = new[] { Vector3.zero, new Vector3(0f, -3f, 3f) };
		var battle = Add<BattleManager>("BattleManager", null);
		battle.stagePrefab = "Battle/Stages/Tutorial_Stage0";
		battle.battleTuningAsset = Data("BattleTuning");
		battle.changeIncomeRate = 30f;
		battle.changeIncomeAmount = 1;
		battle.battlePrefabs = new BattlePrefabs
		{
			aiBrainPrefab = Resources.Load<GameObject>("Battle/AiBrain"),
			saviorTargetReticle = Resources.Load<GameObject>("Battle/SaviorTargetReticle")
		};
		battle.battleResources = new BattleResources { humanCastleLeft = "Battle/Castles/HumanCastleLeft", elfCastleRight = "Battle/Castles/ElfCastleRight" };
		Add<WavesControllerOverride>("WavesControllerOverride", null);
		Add<InputManager>("InputManager", null);
		var buffs = Add<BuffManager>("BuffManager", null);
		buffs.buffRailPrefab = Resources.Load<GameObject>("Battle/Buffs/BuffRail");
		buffs.buffAreaPrefab = Resources.Load<GameObject>("Battle/Buffs/BuffArea");
		buffs.buffSinglePrefab = Resources.Load<GameObject>("Battle/Buffs/BuffSingle");
		var clickers = Add<ResourceClickerManager>("Clickers", null);
		clickers.minPathOffset = -0.3f;
		clickers.maxPathOffset = 0.3f;
		clickers.maxLevel = 3;
		clickers.stateResources = new[]
		{
			new ResourceClickerInfo { minGoldPerClick = 5, maxGoldPerClick = 15, clicksPerState = 1 },
			new ResourceClickerInfo { minGoldPerClick = 10, maxGoldPerClick = 20, clicksPerState = 2 },
			new ResourceClickerInfo { minGoldPerClick = 15, maxGoldPerClick = 25, clicksPerState = 2 },
			new ResourceClickerInfo { minGoldPerClick = 20, maxGoldPerClick = 30, clicksPerState = 3 }
		};
		var grid = Add<CollisionManager>("CollisionManager", null);
		grid.numTilesX = 16;
		grid.numTilesZ = 4;
		grid.btmLeft = new Vector2(-8f * CollisionManager.TileSize, -2f * CollisionManager.TileSize);
		grid.tiles = new CollisionTile[grid.numTilesX * grid.numTilesZ];
		for (int i = 0; i < grid.tiles.Length; i++)
			grid.tiles[i] = new CollisionTile { circleCollisions = new CircleCollision[grid.maxCircleCollisionsInTile] };
		for (int player = 1; player <= 2; player++)
		{
			GameObject spawner = Make("Player" + player + "_Spawner", null);
			spawner.layer = (int)(player == 1 ? Layer.TeamZeroUnits : Layer.TeamOneUnits);
			spawner.AddComponent<SpawnController>();
			Transform side = Make("Player" + player, null).transform;
			side.position = new Vector3(player == 1 ? -5f : 5f, 0f, 0f);
			side.rotation = Quaternion.Euler(0f, player == 1 ? 0f : 180f, 0f);
			Add<CastleSpawner>("CastleSpawner", side).isRight = player == 2;
		}
	}

	// The first battle's scene: a stage scene with the tutorial's controller and its states (added after BattleManager, so
	// that it starts on the battle's start after the fight's screen is up).
	static void Tutorial()
	{
		Battle();
		Add<TutorialController>("TutorialController", null).stateControl = new TutorialStateControl
		{
			tutorialStatePrefabs = new[] { Resources.Load<GameObject>("Battle/Tutorial/FirstBattle") }
		};
	}

	// The scene of the level after the first: a stage scene whose TriggerController holds a battle tutorial's triggers, built
	// from CustomTriggerFunctions as ElementFactory builds them: the battle's start spawns a dialogue; its Continue
	// highlights the minimap; a unit's spawn shows a battle message if the unit is an elf archer.
	static void Level1()
	{
		Battle();
		ElementFactory.RegisterDefaults();
		Trigger start = NewTrigger("Welcome", CommandId.BattleStart, typeof(CommandBattleStart));
		Call<InvokerAction>(start, start.actions, "SpawnTextDialogue", "Here the elves come down two rails: watch both.", 1);
		Trigger minimap = NewTrigger("MiniMap", CommandId.DisableTutorialDialog, typeof(CommandTutorialDialogDisabled));
		Call<InvokerAction>(minimap, minimap.actions, "HighlightMiniMap", "The minimap shows every rail and the units on it.");
		Trigger archer = NewTrigger("ElfArcher", CommandId.SpawnUnit, typeof(CommandSpawnUnit));
		Entry spawned = Call<InvokerCondition>(archer, archer.conditions.conditions, "EntityTypeEquals", null, EntityType.ElfRanged).descriptor.entries[0];
		spawned.type = EntryType.Variable;
		spawned.variableName = "_unitToSpawn";
		Call<InvokerAction>(archer, archer.actions, "SpawnTransparentBattleMessage", "Elf archers shoot from afar: meet them with pikemen.", 1);
		Add<TriggerController>("TriggerController", null).triggers.AddRange(new[] { start, minimap, archer });
	}

	// A trigger on a command (the command's fields are its variables), with an And of conditions and a list of actions.
	static Trigger NewTrigger(string name, CommandId id, Type command)
	{
		var trigger = ScriptableObject.CreateInstance<Trigger>();
		trigger.name = name;
		trigger.Initialize();
		trigger.events = ScriptableObject.CreateInstance<Events>();
		trigger.events.Initialize(trigger);
		var on = (CommandEvent)ElementFactory.Create(new ElementCreator<CommandEvent>("Command", id.ToString(), "On " + id), trigger, trigger.events);
		on.eventId = id;
		on.dataType = command;
		on.DefineTriggerVariables();
		trigger.events.Add(on);
		trigger.conditions = (AndCondition)ElementFactory.CreateCondition(trigger, "Logic", "And");
		trigger.conditions.conditions = ScriptableObject.CreateInstance<Conditions>();
		trigger.conditions.conditions.Initialize(trigger, trigger.conditions);
		trigger.actions = ScriptableObject.CreateInstance<Actions>();
		trigger.actions.Initialize(trigger);
		return trigger;
	}

	// One of CustomTriggerFunctions' conditions or actions added to a trigger's list, with the values of its first entries.
	static T Call<T>(Trigger trigger, Element list, string function, params object[] values) where T : Element, IInvokerElement
	{
		var element = (T)ElementFactory.Create(new InvokerCreator<T>(typeof(CustomTriggerFunctions).GetMethod(function)), trigger, list);
		for (int i = 0; i < values.Length; i++)
			element.descriptor.entries[i].value = values[i];
		if (list is Actions)
			((Actions)list).Add(element as Triggers.Action);
		else
			((Conditions)list).Add(element as Condition);
		return element;
	}

	// Steps that much game time, printing the scene changes, the boot's status texts and how the fight stands.
	static string scene = "", status = "", fight = "";

	static void Wait(float seconds)
	{
		for (int frame = 0; frame < Mathf.CeilToInt(seconds * 50) && !EngineHost.Quit; frame++)
		{
			EngineHost.Step(1);
			if (Application.loadedLevelName != scene)
			{
				scene = Application.loadedLevelName;
				Console.WriteLine("[Host] frame " + Time.frameCount + ": scene " + scene);
			}
			BootLoader boot = UnityEngine.Object.FindObjectOfType<BootLoader>();
			if (boot != null && boot.statusLabel.text != status)
			{
				status = boot.statusLabel.text;
				Console.WriteLine("[Host] frame " + Time.frameCount + ": boot status \"" + status.Replace("\n", " ") + "\"");
			}
			string now = Fight();
			if (now != fight)
			{
				fight = now;
				Console.WriteLine("[Host] frame " + Time.frameCount + ": battle " + (fight == "" ? "over" : fight));
			}
		}
	}

	// The fight as each team stands (player 1's team first): its units and towers on the field, its gold and its castle's
	// health.
	static string Fight()
	{
		if (!BattleManager.battleGoing || !BattleManager.Exists)
			return "";
		BattleManager battle = BattleManager.Instance;
		string text = "";
		for (int team = 0; team < 2; team++)
			text += (team == 0 ? "" : " | ") + "[" + string.Join(" ", battle.GetTeamUnits(team).Select(unit => unit.name).Concat(battle.GetTeamTowers(team).Select(tower => tower.name))) + "] gold "
				+ battle.GetTeamData(team).gold + " castle " + battle.GetCastleCurrentHealth(team);
		return text;
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// The active object of that name, or the one whose path ends with it ("A/B" where names repeat); "NAME#2" is the
	// second of them.
	static GameObject Named(string name)
	{
		string[] parts = name.Split('#');
		int skip = parts.Length < 2 ? 0 : int.TryParse(parts[1], out int n) ? n - 1 : -1; // a mistyped number finds nothing
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (("/" + Path(t)).EndsWith("/" + parts[0]) && skip-- == 0)
				return t.gameObject;
		return null;
	}

	// A click as the player gives it: NGUI's for a UI object, the engine's mouse messages for a world collider.
	static void Click(string name)
	{
		GameObject go = Named(name);
		if (go == null)
			Console.WriteLine("[Host] no active object " + name);
		else if (go.GetComponent<Collider>() != null && !InUI(go.transform))
		{
			go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
		}
		else
			UICamera.Notify(go, "OnClick", null);
	}

	static bool InUI(Transform t)
	{
		return t != null && (t.GetComponent<UIRoot>() != null || InUI(t.parent));
	}

	// Where an object is on the screen, in pixels from the bottom left (for tap and drag): seen by the UI's camera, or by
	// the camera that draws its layer.
	static string At(Transform t)
	{
		Camera cam = InUI(t) ? t.gameObject.GetComponentsInParent<UIRoot>()[0].GetComponentInChildren<Camera>() : NGUITools.FindCameraForLayer(t.gameObject.layer);
		if (cam == null)
			return "";
		Vector3 p = cam.WorldToViewportPoint(t.position);
		return " " + Mathf.RoundToInt(p.x * UnityEngine.Screen.width) + "," + Mathf.RoundToInt(p.y * UnityEngine.Screen.height);
	}

	// The player's finger: pressed at a point and lifted in the next frame, or dragged from one point to another over
	// 15 frames ("X Y" or "X1 Y1 X2 Y2", screen pixels from the bottom left).
	static void Touch(string arg, int points)
	{
		float[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
		if (p.Length != points || p.Any(float.IsNaN))
		{
			Console.WriteLine("[Host] give " + (points == 2 ? "tap X Y" : "drag X1 Y1 X2 Y2"));
			return;
		}
		Vector2 from = new Vector2(p[0], p[1]), to = points == 2 ? from : new Vector2(p[2], p[3]);
		EngineHost.Mouse(from, true);
		Wait(0.02f);
		for (int i = 1; points == 4 && i <= 15; i++)
		{
			EngineHost.Mouse(Vector2.Lerp(from, to, i / 15f), true);
			Wait(0.02f);
		}
		EngineHost.Mouse(to, false);
	}

	// What the player sees: the scene, each state machine's shown states, the active labels, buttons and colliders.
	static void Screen()
	{
		Console.WriteLine("[Screen] scene " + Application.loadedLevelName);
		foreach (StateMachine machine in UnityEngine.Object.FindObjectsOfType<StateMachine>())
			foreach (State state in machine.GetComponentsInChildren<State>(true))
				if (state.SpawnInstance != null && state.SpawnInstance.activeInHierarchy)
					Console.WriteLine("[Screen] " + machine.name + ": " + state.StateName);
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null)
				Show(t);
	}

	static void Show(Transform t)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
			Console.WriteLine("[Screen]   \"" + label.text.Replace("\n", " ") + "\"");
		if (t.GetComponent<UIButton>() != null || (t.GetComponent<Collider>() != null && t.GetComponent<Collider>().enabled))
			Console.WriteLine("[Screen]   [" + t.name + At(t) + "]");
		if (t.GetComponent<SpriteRenderer>() != null)
			Console.WriteLine("[Screen]   (" + t.name + ")");
		if (t.GetComponent<UISlider>() != null)
			Console.WriteLine("[Screen]   [" + t.name + " " + t.GetComponent<UISlider>().value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i));
	}

	// The boot asks the player (a dialog is up).
	static bool Asks()
	{
		return StateMachineManager.Exists && StateMachineManager.Instance.getStateDepth() > 0;
	}

	// The player drags the slider of that name to a value from 0 to 1 ("NAME VALUE").
	static void Slide(string arg)
	{
		int space = arg.LastIndexOf(' ');
		GameObject go = space < 0 ? null : Named(arg.Substring(0, space));
		float value;
		if (go == null || go.GetComponent<UISlider>() == null || !float.TryParse(arg.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			Console.WriteLine("[Host] no active slider " + arg);
		else
			go.GetComponent<UISlider>().value = value;
	}

	// Boots to the world map (or to a question of the boot's), then takes the player's commands from standard input, one a line.
	public static int Main(string[] args)
	{
		RegisterScenes();
		Application.LoadLevel(FirstScene);
		for (int second = 0; second < 60 && !EngineHost.Quit && scene != "WorldMap" && !Asks(); second++)
			Wait(1f);
		string line;
		while (!EngineHost.Quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			Console.WriteLine("> " + line.Trim());
			string arg = words.Length > 1 ? words[1].Trim() : "";
			float seconds = 1f;
			KeyCode key;
			if (words[0] == "click")
				Click(arg);
			else if (words[0] == "tap" || words[0] == "drag")
				Touch(arg, words[0] == "tap" ? 2 : 4);
			else if (words[0] == "key" && Enum.TryParse(arg, true, out key))
				EngineHost.PressKey(key);
			else if (words[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { }
			else if (words[0] == "slide")
				Slide(arg);
			else if (words[0] == "leave" || words[0] == "return")
				EngineHost.ApplicationPause(words[0] == "leave");
			else if (words[0] == "screen")
				seconds = 0f;
			else
				Console.WriteLine("[Host] commands: click NAME, tap X Y, drag X1 Y1 X2 Y2, slide NAME VALUE, key NAME, wait SECONDS, screen, leave, return");
			if (words[0] == "screen")
				Screen();
			Wait(seconds);
		}
		Application.Quit(); // the input's end closes the game, as the player does
		Console.WriteLine("[Host] stopped after " + Time.frameCount + " frames in scene " + Application.loadedLevelName);
		return 0;
	}
}
