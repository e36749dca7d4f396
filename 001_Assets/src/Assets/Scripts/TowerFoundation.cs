/*
 * Runs one capturable tower slot on the battlefield. Each frame during battle, UpdateMarkedTower
 * measures how far attacker and defender units have advanced into the adjacent rail segments, then
 * hands the leading side to SetCapturingPlayerId. That method starts a repeating CaptureFoundation
 * tick, or first a RegressFoundation tick when another side owns the slot. Once captured, the
 * owner's tap opens a tower menu and PlaceTower drops a pooled tower in. An enemy's tap on a built
 * tower marks it for attack. The state field, captureProgressAmount and the controlling and
 * capturing ids are shared by all of these paths.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

[DisallowMultipleComponent]
public class TowerFoundation : MonoBehaviour, InputManager.Clickable
{
    public EntityTowerRail[] towerRails;
    [ReadOnly]
    public AdjacentRailInfo[] adjacentRailInfos;
    public TowerAdjacencyLine[] adjacencyLines;
    public Transform towerPlacement;
    public ParticleSystem buildableFX;
    public ParticleSystem attackFX;
    public GameObject attackSpritePrefab;
    public Transform attackSpritePosition;
    private GameObject attackSprite;
    public GameObject captureProgressPrefab;
    private TowerCaptureProgress captureProgress;
    public GameObject TowerMenuSelectorPrefab;
    private TowerUiLoader towerUiLoader;
    
	/// <summary>
	/// Owning player id; -1 means nobody owns the foundation.
	/// </summary>
	public int controllingPlayerId = -1;
    
	public EntityType InitalSpawnEntity = EntityType.None;
	public float captureTime = 0.5f;
	
	[HideInNormalInspector]
    public int foundationId;
	/// <summary>
	/// UpdateMarkedTower does nothing while this is ActiveTower and moves NoTower to BeingAquired;
	/// tap handling needs Aquired to open the menu.
	/// </summary>
	public State state;
    private EntityTower myTowerTop;
    private TowerBase myTowerBase;
	private int capturingPlayerId = -1;
	private int attackingTeamId = -1;
	/// <summary>
	/// Reused on every placement: SetUpTowerSpawning overwrites its fields before each Initialize
	/// call.
	/// </summary>
	private EntityIntializeInfo spawnInfo = new EntityIntializeInfo();

	/// <summary>
	/// With both values at 10, the drop from LerpTowerTop takes 10 / 10 = 1 second.
	/// </summary>
	private static float towerDropHeight = 10.0f;
	private static float towerDropSpeed = 10.0f;

	public Color FoundationColor
	{
		// Falls back to the capturer's color while nobody owns the foundation.
		get { return SingletonMonobehavior<BattleManager>.Instance.GetTeamColor(controllingPlayerId != -1? controllingPlayerId : capturingPlayerId); }
	}
	
	public float GetTowerFoundationCaptureProgress()
	{
		// Ratio of the capture bar, from 0 when empty to 1 when full.
		return captureProgressAmount / captureTime;
	}
	
	public Color GetFoundationColor()
	{
		return FoundationColor;
	}
	
	public bool IsBeingCaptured()
	{
		// True whenever the two ids differ, including an unowned foundation with an active
		// capturer.
		return controllingPlayerId != capturingPlayerId;
	}
	
	public int GetFoundationId()
	{
		return foundationId;
	}
	
	public void Initialize(int newFoundationId, TowerFoundationMap newParentMap)
	{
		foundationId = newFoundationId;
		
		// setup rails
		for (int i = 0; i < towerRails.Length; i++ )
		{
			EntityTowerRail towerRail = towerRails[i];
			towerRail.SetTowerFoundation(this);
		}
		
		// create the capture progress bar
		if (captureProgressPrefab != null)
		{
			var captureProgressObject = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, captureProgressPrefab);
			captureProgress = captureProgressObject.GetComponent<TowerCaptureProgress>();
			
			captureProgress.setTarget(this.transform);
			
			captureProgress.gameObject.SetActive(false);
		}
		
		// A foundation that starts owned and has a starting entity gets its tower at once; player
		// 0 receives the upgraded unit level in place of the listed one.
		if (controllingPlayerId != -1 && InitalSpawnEntity != EntityType.None)
		{
			EntityType type = InitalSpawnEntity;
			
			if (controllingPlayerId == 0)
			{
				type = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetCurrentUnitLevel(InitalSpawnEntity);
			}
			
			newParentMap.SpawnTower(controllingPlayerId, foundationId, type, true);
			
			ChangeState(State.ActiveTower);
		}
		else
		{
			// Owned but empty at start: show the buildable effect only to the UI team; any other
			// case waits to be captured.
			if (controllingPlayerId == BattleManager.uiTeamId)
			{
				SetCaptureVisual(true);
			}
			else
			{
				ChangeState(State.NoTower);
			}
		}
	}
	
	private void SetAttackSpriteActive(bool isActive)
	{
		// Creates the sprite under the UI root on first activation; any other call that finds a
		// sprite destroys it.
		if (isActive && attackSprite == null)
		{
			attackSprite = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, attackSpritePrefab);
			
			// allow the sprite to follow this game object
			UIFollowTarget followTarget = attackSprite.GetComponent<UIFollowTarget>();
			followTarget.setTransform(attackSpritePosition.transform);
		}
		else if (attackSprite != null)
		{
			Destroy(attackSprite);
			attackSprite = null;
		}
	}
	
	private void ChangeState(State newState)
	{
		state = newState;
	}
	
	public void OnTouchDown(Vector2 touch)
	{
	}
	
	public void OnTouchUp(Vector2 touch)
	{
		// Only one menu per foundation; OnOpenMenuClosed clears this reference so a later tap can
		// open it again.
		if (towerUiLoader != null)
		{
			// there is another menu already open to deal with this input
			return;
		}
		
		int playerId = BattleManager.uiPlayerId;
		
		if (!SingletonMonobehavior<BattleManager>.Exists || !BattleManager.battleGoing)
		{
			return;
		}
		
		// did the player try to spawn a tower
		if (CanSpawnTower(playerId) && state == State.Aquired)
		{
			// pop open UI thingy
			var towerMenuObject = NGUITools.AddChild(StateMachineManager.GetUIRoot().gameObject, TowerMenuSelectorPrefab);
			towerUiLoader = towerMenuObject.GetComponent<TowerUiLoader>();
			if (towerUiLoader != null)
			{
				ChangeState(State.Selected);
				towerUiLoader.LoadTowerButtons(foundationId);
				towerUiLoader.setTarget(this.transform);
				towerUiLoader.setOnClosedAction(OnOpenMenuClosed);
			}
		}
		// did the player try to select a tower to attack
		else if (CanMarkToAttack(playerId))
		{
			bool isAnyEntities = false;
			foreach (EntityTowerRail towerRail in towerRails)
			{
				// Stops at the first tower rail that has attacker units on it.
				isAnyEntities = towerRail.GetTeamRailData(RailManager.attackerId).entities.Count != 0 ;
				
				if (isAnyEntities)
				{
					break;
				}
			}
			
			if (isAnyEntities)
			{
				// can't target them because we have units on this sentry
				// send the units onward
				SendOurUnitsOnward();
			}
			else
			{
				// Toggles the attack effect, then marks the tower when no team has it marked and
				// unmarks it otherwise.
				SetAttackFxActive(!attackFX.gameObject.activeSelf);
				MarkTower(playerId, attackingTeamId == -1);
			}
		}
	}
	
	private void SendOurUnitsOnward()
	{
		// create a UI indicator
		if (attackSprite != null)
		{
			// just not to blatant tween
			UISprite mySprite = attackSprite.GetComponentInChildren<UISprite>();
			TweenColor tween = attackSprite.GetComponentInChildren<TweenColor>();
			
			if (tween != null)
			{
				tween.enabled = false;
			}
			
			if (mySprite != null)
			{
				mySprite.color = Color.red;
			}
			
			// enable the tween after a time
			UnityExtensions.InvokeAsCoroutine(this, RestartTween, 0.15f);
		}
	}
	
	public void RestartTween()
	{
		// create a UI indicator
		if (attackSprite != null)
		{
			// just not to blatant tween
			UISprite mySprite = attackSprite.GetComponentInChildren<UISprite>();
			TweenColor tween = attackSprite.GetComponentInChildren<TweenColor>();
			
			if (tween != null)
			{
				tween.enabled = true;
				tween.PlayForward();
			}
		}
	}
	
	private void OnOpenMenuClosed()
	{
		// A tower placed from the menu keeps ActiveTower; a menu closed without placing returns
		// Selected to Aquired.
		if (state == State.ActiveTower)
		{
			// do nothing, there is a tower
		}
		else
		{
			// revert our state to previous
			ChangeState(State.Aquired);
		}
		
		towerUiLoader = null;
	}
	
	void OnDrawGizmos()
    {
		// Colors each adjacency line by its index, from red toward yellow; with 4 lines the lerp
		// values are 0.25, 0.5, 0.75 and 1.
		for (int i = 0; i < adjacencyLines.Length; i++)
		{        
			TowerAdjacencyLine adjacencyLine = adjacencyLines[i];
			
			float lerp = (i + 1.0f) / adjacencyLines.Length; 
			Gizmos.color = Color.Lerp(Color.red, Color.yellow, lerp);
			adjacencyLine.GizmosDraw(transform);
		}
	
        if (towerPlacement)
        {
	        Gizmos.color = Color.yellow;
	        Gizmos.DrawWireCube(towerPlacement.position + Vector3.up * 0.25f, new Vector3(0.2f, 0.5f, 0.2f));
        }
    }

	public void Update() 
	{
		// Capture tracking stops while no battle is running.
		if (!BattleManager.battleGoing)
		{
			return;
		}
		
		UpdateMarkedTower();

	}
	
	private void UpdateMarkedTower()
	{
		if (state == State.ActiveTower)
		{
			return;
		}
		
		if (state == State.NoTower)
		{
			ChangeState(State.BeingAquired);
		}
		
		// get all connected rails that are
		// check each railInfo and see which team owns the most
		float percentAttacker = 0;
		float percentDefender = 0;
		for (int i = 0; i < adjacentRailInfos.Length; i++)
		{
			AdjacentRailInfo info = adjacentRailInfos[i];
			
			// are the attacker units in it
			EntityRail rail = SingletonMonobehavior<RailManager>.Instance.GetRailFromId(info.railId);
			
			TeamRailData team = rail.GetTeamRailData(RailManager.attackerId);
			// Attacker progress runs from the rail's start: with startPercent 0.2 and progress 0.5
			// the attacker is 0.3 into the segment.
			if (team.progressOnRail > info.startPercent)
			{
				// attacker is in there
				float railAttackPercent = team.progressOnRail - info.startPercent;
				if (railAttackPercent > percentAttacker)
				{
					percentAttacker = railAttackPercent;
				}
			}
			
			// are defender units in it
			TeamRailData otherTeam = rail.GetTeamRailData(RailManager.defenderId);
			// Defenders walk the rail from the other end, so their progress is inverted: progress
			// 0.3 becomes 0.7, and against endPercent 0.8 they are 0.1 in.
			if ((1 - otherTeam.progressOnRail) < info.endPercent)
			{
				// defender is in there
				// must ivnert the progress
				float revertedProgress = (1 - otherTeam.progressOnRail);
				float distInRail = info.endPercent - revertedProgress;
				if (distInRail > percentDefender)
				{
					percentDefender = distInRail;
				}
			}
		}
		
		// if theres one of us, then we own it
		if (percentAttacker >= percentDefender)
		{
			SetCapturingPlayerId(RailManager.attackerId); 
		}
		else if (percentDefender > 0)
		{
			// if theres units from the opposite team, deselect the foundation
			if (state == State.Selected)
			{
				if (towerUiLoader != null)
				{
					towerUiLoader.closeMenu();
					OnOpenMenuClosed();
				}
				
				ChangeState(State.BeingAquired);
			}
			
			SetCapturingPlayerId(RailManager.defenderId);
		}
	}
	
	public void SetCapturingPlayerId(int newCapturingPlayerId)
	{
		// Repeat calls with the same id return here, so a capture tick already running is not
		// restarted.
		if (newCapturingPlayerId == capturingPlayerId)
		{
			// we're cool already
			return;
		}
		
		capturingPlayerId = newCapturingPlayerId;
		
		if (towerUiLoader != null)
		{
			towerUiLoader.closeMenu();
		}
		
		ChangeState(State.BeingAquired);
		
		// we want to reset if we're taking over the foundation, or if we're at the default state
		bool shouldReset = newCapturingPlayerId == controllingPlayerId || 
							(controllingPlayerId == -1 && capturingPlayerId == -1);
		
		capturingPlayerId = newCapturingPlayerId;
		
		captureProgress.gameObject.SetActive(true);
		SetCaptureVisual(false);
		
		if (shouldReset)
		{
			captureProgressAmount = 0;
			
			// being taken over for the first time
			StopAllCoroutines();
			captureProgress.setColor(SingletonMonobehavior<BattleManager>.Instance.GetPlayerColor(capturingPlayerId));
			this.InvokeRepeatingAsCoroutine(CaptureFoundation, 0.1f, 0.1f);
			
			return;
		}
		else
		{
			// start tweening back down
			StopAllCoroutines();
			// Picks the other player's color for a draining bar: for capturer 0, ~0 & 1 gives 1,
			// and for capturer 1 it gives 0.
			int colorPlayerId = (~capturingPlayerId) & 1;
			captureProgress.setColor(SingletonMonobehavior<BattleManager>.Instance.GetPlayerColor(colorPlayerId));
			this.InvokeRepeatingAsCoroutine(RegressFoundation, 0.1f, 0.1f);
		}
	}
	
	/// <summary>
	/// Seconds of capture built up, in the same units as captureTime.
	/// </summary>
	private float captureProgressAmount = 0;
	private void CaptureFoundation()
	{
		// tweeny increase
		float target = captureTime;
		float Y = captureProgressAmount;
		// The loop body always returns, so each call adds one step of the capturing team's rate;
		// with captureTime 0.5 and a rate of 0.1, the bar fills over about five 0.1 s ticks, and
		// the call after that completes the capture.
		while (Y < target)
		{
			TeamData capturingTeam = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(capturingPlayerId);
			captureProgressAmount += capturingTeam.towerCaptureRate;
			
			captureProgress.setProgress(captureProgressAmount / captureTime);
			
			return;
		}
		
		captureProgress.gameObject.SetActive(false);
		// The capturer becomes the owner, and the progress is clamped to exactly captureTime so
		// the bar ratio is 1.
		controllingPlayerId = capturingPlayerId;
		captureProgressAmount = captureTime;
		
		UserCommand PlayerCapturedTower = new CommandTowerControlChanged(controllingPlayerId, foundationId);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(PlayerCapturedTower);
		
		// The buildable effect and the captured-tower broadcast are only for the UI team's own
		// capture.
		bool isAquiredByCapturingPlayer = BattleManager.uiTeamId == capturingPlayerId;
		
		SetCaptureVisual(isAquiredByCapturingPlayer);
		
		ChangeState(State.Aquired);
		
		if (isAquiredByCapturingPlayer && Mathf.Approximately(GetTowerFoundationCaptureProgress(), 1))
		{
			// we just capture the tower 
			if (SingletonMonobehavior<CommandController>.Exists)
			{
				SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandPlayerCapturedTower());
			}
		}
		
		StopAllCoroutines();
	}
	
	private void SetCaptureVisual(bool active)
	{
		// set up the fx
		buildableFX.gameObject.SetActive(active);
		buildableFX.startColor = FoundationColor;
	}
	
	private void SetAttackFxActive(bool active)
	{
		attackFX.gameObject.SetActive(active);
	}
	
	private void RegressFoundation()
	{
		// tweeny decrease
		float target = 0;
		float Y = captureProgressAmount;
		// Each tick drains one step of the capturing team's rate; when the bar empties, ownership
		// is cleared and the capturer starts filling it from zero.
		while (Y > target)
		{
			TeamData capturingTeam = SingletonMonobehavior<BattleManager>.Instance.GetTeamData(capturingPlayerId);
			captureProgressAmount -= capturingTeam.towerCaptureRate;
			
			captureProgress.setProgress(captureProgressAmount / captureTime);
			
			return;
		}
		
		controllingPlayerId = -1;
		captureProgressAmount = 0;
		StopAllCoroutines();
		
		captureProgress.setColor(SingletonMonobehavior<BattleManager>.Instance.GetPlayerColor(capturingPlayerId));
		captureProgress.setProgress(0);
		
		this.InvokeRepeatingAsCoroutine(CaptureFoundation, 0.1f, 0.1f);
	}
	
	public bool CanSpawnTower(int playerId)
	{
		// True only for the owner of an empty foundation.
		return !HasTower() && controllingPlayerId == playerId;
	}
	
	public bool CanMarkToAttack(int playerId)
	{
		TeamData attackingTeam = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerId);
		
		// The owner id is compared with the tapping player's team id.
		return controllingPlayerId != attackingTeam.teamId && HasTower();
	}
	
	public void MarkTower(int playerId, bool mark)
	{
		TeamData attackingTeam = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerId);
		if (mark)
		{
			// enemy is marking us
			MarkTowerToAttack(attackingTeam.teamId);
			
			SetAttackSpriteActive(true);
		}
		else if (attackingTeam.teamId == attackingTeamId)
		{
			// we are unmarking an already marked tower
			StopAttackingFoundation();
			
			SetAttackSpriteActive(false);
		}
	}
	
	private void MarkTowerToAttack(int newAttackingTeamId)
	{
		// fill up our set of rails with this teams units
		foreach (EntityTowerRail towerRail in towerRails)
		{
			foreach (EntityRail rail in towerRail.leftEntities)
			{
				if (rail.Selectable())
				{
					rail.switchToThisRail(true);
				}
			}
		}
		
		SingletonMonobehavior<RailManager>.Instance.ReDrawPath();
			
		attackingTeamId = newAttackingTeamId;
		
		// Enables the tower rails at once and again each second until StopAttackingFoundation
		// stops the coroutines.
		this.InvokeRepeatingAsCoroutine(EnableMarkedTowerRails, 0, 1.0f);
	}
	
	private void EnableMarkedTowerRails()
	{
		for (int i = 0; i < towerRails.Length; i++)
		{
			EntityTowerRail towerRail = towerRails[i];
			towerRail.EnableTowerRail();
		}
	}
	
	private void StopAttackingFoundation()
	{
		StopAllCoroutines();
		attackingTeamId = -1;
		for (int i = 0; i < towerRails.Length; i++)
		{
			EntityTowerRail towerRail = towerRails[i];
			towerRail.DisableTowerRail();
		}
	}
	
	public bool HasTower()
	{
		return myTowerTop != null;
	}
	
	public EntityTower GetTowerEntity()
	{
		return myTowerTop;
	}
	
	public bool PlaceTower(int playerId, SpawnTowerData spawnData)
	{
		if (!CanSpawnTower(playerId))
		{
			return false;
		}
		
		// The owner can drop a tower only when it owns this foundation, the same condition
		// CanSpawnTower checks.
		if (controllingPlayerId != playerId || controllingPlayerId == -1)
		{
			// we don't own this foundation?
			return false;
		}
		
		ChangeState(State.ActiveTower);
		
		// instantiate it up high
		GameObject towerHeadObject = ObjectPool.Spawn(spawnData.prefab, transform.position + new Vector3(0, towerDropHeight, 0));
		if (!towerHeadObject)
		{
			return false;
		}
		EntityTower towerTop = towerHeadObject.GetComponent<EntityTower>();
		if (towerTop == null)
		{
			Debug.LogError("wtf where's the entity tower on the prefab?");
			ObjectPool.Recycle(towerHeadObject);
			return false;
		}
		towerTop.setFoundation(this);
			
		GameObject towerBaseObject = ObjectPool.Spawn(towerTop.towerBasePrefab);
		if (!towerBaseObject)
		{
			return false;
		}
		TowerBase towerBase = towerBaseObject.GetComponent<TowerBase>();
		if (towerBase == null)
		{
			Debug.LogError("wtf where's the tower base on the prefab?");
			ObjectPool.Recycle(towerHeadObject);
			ObjectPool.Recycle(towerBaseObject);
			return false;
		}
		
		// store a ref
		myTowerTop = towerTop;
		
		myTowerBase = towerBase;
		
		SetUpTowerSpawning(spawnData, controllingPlayerId);
		
		return true;
	}

	private void SetUpTowerSpawning(SpawnTowerData spawnData, int playerId)
	{
		// make the capture progress invisible
		SetCaptureVisual(false);
		// spawn our tower on the foundation
		
		// lerp it into place
		TeamData data = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerId);
		
		// The tower joins its team's tower layer through the spawn info.
		int layerInt = (int)data.towerLayer;
		
		spawnInfo.type = spawnData.type;
		spawnInfo.damageType = spawnData.damageType;
		spawnInfo.layer = layerInt;
		spawnInfo.playerId = playerId;
		myTowerTop.myEntity.Initialize(spawnInfo);
		
		myTowerTop.setFoundation(this);
		
		towerUp = towerPlacement.up;
		
		// setup the tower now
		myTowerTop.myEntity.transform.parent = towerPlacement;
		Quaternion facesCorrectly = Quaternion.LookRotation(Vector3.forward);
		int rightAngle;
		// The UI player's towers turn 90 degrees about the vertical axis and every other player's
		// turn -90.
		if (playerId == BattleManager.uiPlayerId)
		{
			rightAngle = 90;
		}
		else
		{
			rightAngle = -90;
		}
		facesCorrectly.eulerAngles = new Vector3(0, rightAngle, 0);
		myTowerTop.myEntity.transform.rotation = facesCorrectly;
		
		myTowerBase.transform.parent = towerPlacement;
		myTowerBase.transform.rotation = towerPlacement.rotation;
		
		// make end positions now, plop
		towerBaseEndPos = towerPlacement.position;
		// The top's resting point is the base's top anchor offset from the placement position.
		towerTopEndPos = myTowerBase.towerTopPosition.localPosition + towerBaseEndPos;
		
		myTowerTop.ConstructionStarted();
		
		// The base appears at its resting place at once, while the top waits at drop height for
		// the build time.
		LerpTowerBase(0);
		
		SetAttackFxActive(false);
		
		myTowerBase.ConstructionStarted(myTowerTop.GetBuildTime());
		
		this.InvokeAsCoroutine(LerpTowersIntoPosition, myTowerTop.GetBuildTime());
	}
	
	private void LerpTowersIntoPosition()
	{
		// Does nothing when the base was cleared during construction, for example by
		// OnTowerHasDied.
		if (myTowerBase)
		{
			myTowerBase.ConstructionFinished();
			LerpTowerTop();
			
			if (controllingPlayerId != 0)
			{
				SetAttackFxActive(true);
			}
		}
	}
	
	private void LerpTowerTop()
	{
		// Drop duration is height over speed: 10 / 10 gives 1 second.
		float time = towerDropHeight / towerDropSpeed;
		
		StartCoroutine(LerpTowerTopOverTime(time));
	}
	
	IEnumerator LerpTowerTopOverTime(float time)
	{
		// lerp the towerTop
		LerpTowerTop(1);
		
		float target = time;
		// Y counts down from the full time, so percent falls from 1 (high) to 0 (landed);
		// FallFinished fires once on the first frame below 0.3.
		float Y = target;
		bool soundplayed = false;
		do
		{
			float percent = Y / time;
			LerpTowerTop (percent);
			
			if (!soundplayed && percent < 0.3f)
			{
				myTowerTop.FallFinished();
				soundplayed = true;
			}
			
			yield return null;
		}
		while (myTowerTop != null && (Y -= Time.deltaTime) > 0);
		
		if (myTowerTop)
		{
			LerpTowerTop(0);
			myTowerTop.ConstructionFinished();
		}
	}
	
	private Vector3 towerTopEndPos;
	private Vector3 towerBaseEndPos;
	
	private Vector3 towerUp;
	
	private void LerpTowerTop(float percent)
	{
		// Percent 1 puts the top towerDropHeight units along the placement's up axis above its
		// rest point; 0 lands it.
		Vector3 pos = towerTopEndPos + (towerUp * (towerDropHeight * percent));
		myTowerTop.myEntity.transform.position = pos;
	}
	
	private void LerpTowerBase(float percent)
	{
		Vector3 pos = towerBaseEndPos + (towerUp * (towerDropHeight * percent));
		myTowerBase.transform.position = pos;
	}
	
	public void OnTowerHasDied()
	{
		// Clears any attack mark and its sprite first, then drops the references; only the base is
		// returned to the pool here.
		StopAttackingFoundation();
		
		bool attackViz = false;
		SetAttackSpriteActive(attackViz);
		myTowerTop = null;
		
		ObjectPool.Recycle(myTowerBase.gameObject);
		
		myTowerBase = null;
		
		// NoTower lets UpdateMarkedTower resume capture checks on the next frame.
		ChangeState(State.NoTower);
	}
    
	[System.Serializable]
    public class AdjacentRailInfo
    {
        public int railId;
        public float startPercent;
        public float endPercent;
    }
    public enum State
	{
		NoTower,
		BeingAquired, // doing the beginning of the build up of the tower
		Aquired, // fully acquired foundation
		Selected, // activavted owned foundation
		ActiveTower, // tower placed on top of fundation
	}
}
