using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one wave callout manager per spawn rail
/// </summary>
class WaveInfoContainer : MonoBehaviour
{
	private bool _needsWaveChange;

	private Transform _transform;

	private UIGrid _grid;

	public GameObject waveControllerPrefab;

	public float waveCalloutScale = 0.5f;

	private List<WaveCalloutManager> _waveContainers = new List<WaveCalloutManager>();

	public MiniMap map;

	/// <summary>
	/// each wave has to be started at the correct rail
	/// </summary>
	private int[] _railList;

	private float _lastOpenedTime;

	/// <summary>
	/// A crazy amount of time is required before we process these waves, because
	/// extremely high ping may cause the client to get all his wave data too late
	/// </summary>
	public float waveDisplayDelay = 2.0f;

	public void Awake()
	{
		_transform = transform;

		var widgetGrid = gameObject.GetComponent<UIGrid>();
		if (widgetGrid != null)
		{
			_grid = widgetGrid;
		}
		_railList = SingletonMonobehavior<RailManager>.Exists ? SingletonMonobehavior<RailManager>.Instance.GetAllSpawnPoints(1) : null;
		
		CreateNewCalloutManagerPerRail();

		// Register for when waves change, so the callout can be changed
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.WaveChanged, Refresh);
	}

	public void OnDestroy()
	{
		// Must pass the same method that Awake registered, or the handler stays registered after
		// this object is gone.
		SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.WaveChanged, Refresh);
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="command"></param>
	private void Refresh(Command command)
	{
		_needsWaveChange = true;
		// Stamped with the same clock that ActivateWave and OnEnable read, so their differences
		// measure the time since this change.
		_lastOpenedTime = Time.fixedTime;
		// The map is open when we change the wave, so we need to start the
		// WaveController in the middle of the refresh process so it is grabbing early
		// enough to do something about the callouts
		UnityExtensions.InvokeAsCoroutine(this, ActivateWave, waveDisplayDelay);
	}

	private void ActivateWave()
	{
		if (!SingletonMonobehavior<BattleManager>.Exists) {
			return;
		}
		
		var uiController = SingletonMonobehavior<BattleManager>.Instance.GetWaveControllerFromOverride();
		var nextWave = uiController.CurrentWave;
		var waveArray = nextWave.units.ToArray();

		var cooldown = nextWave.waveDelay;

		// what happens if the next wave has no units for some reason?
		if (waveArray == null)
		{
			return;
		}

		for (var i = 0; i < _waveContainers.Count; i++)
		{
			// We need to wipe not just the pooled gameobjects, but reinitialize the positioning.
			_waveContainers[i].ClearOldCallouts();
			// we need to let all of them know what unit is coming up, which is going to be a time consuming 
			// task with a really bad algorithm, not sure how to do this any better right now.
			_waveContainers[i].SummonCallouts(waveArray, cooldown - (Time.fixedTime - _lastOpenedTime));
		}

		// Cleared only after callouts are summoned, so an early return above leaves the change
		// pending for OnEnable.
		_needsWaveChange = false;
	}

	private void UpdateSingleCalloutManager()
	{
		// any time we change a wave, I have to reset all the objects that has been pulled off.
		if (!SingletonMonobehavior<BattleManager>.Exists) {
			return;
		}
		
		var uiController = SingletonMonobehavior<BattleManager>.Instance.GetWaveControllerFromOverride();
		var nextWave = uiController.CurrentWave;
		var waveArray = nextWave.units.ToArray();
		int index;

		// what happens if the next wave has no units for some reason?
		if (waveArray == null)
		{
			return;
		}

		for (index = 0; index < _waveContainers.Count; index++)
		{
			// Zero remaining delay and no clearing, since the managers were just created and hold
			// no callouts yet.
			_waveContainers[index].SummonCallouts(waveArray, 0.0f);
		}
	}

	/// <summary>
	/// If the user closes and opens map, then a pending wave change is activated
	/// </summary>
	public void OnEnable()
	{
		// If there was no wave change while we were closed then we don't need
		// to restart the wave
		if (!_needsWaveChange)
		{
			return;
		}

		// Once the display delay has passed, the wave shows at once; otherwise only the rest is
		// waited. For example, a delay of 2 with 0.5 s elapsed waits 1.5 s.
		if (Time.fixedTime - _lastOpenedTime > waveDisplayDelay)
		{
			ActivateWave();
		}
		else
		{
			UnityExtensions.InvokeAsCoroutine(this, ActivateWave, waveDisplayDelay - (Time.fixedTime - _lastOpenedTime));
		}
	}

	private void CreateNewCalloutManagerPerRail()
	{
		// when we are in a loaded level
		var wave = SingletonMonobehavior<BattleManager>.Exists ? SingletonMonobehavior<BattleManager>.Instance.GetWaveControllerFromOverride().CurrentWaveUnits() : null;
		if (wave == null)
		{
			return;
		}

		// now we need for every rail spawn point we have to make a new wave callout manager area for the player
		for (var i = 0; i < _railList.Length; i++)
		{
			var obj = ObjectPool.Spawn(waveControllerPrefab, Vector3.zero, Quaternion.identity);
			if (obj == null)
			{
				Debug.LogError("No wave callout prefab found.");
				continue;
			}
			// To tell that Callout that it's a callout for the minimap
			var calloutScript = obj.GetComponent<WaveCalloutManager>();
			if (calloutScript != null)
			{
				// Each manager shows the rail at the same index in _railList.
				calloutScript.railBeingDisplayed = _railList[i];
			}

			var calloutTransform = obj.transform;
			// reset all the information to allow the callout to be used in this scenario
			calloutTransform.parent = _transform;
			calloutTransform.localPosition = Vector3.zero;
			calloutTransform.localScale = new Vector3(waveCalloutScale, waveCalloutScale, waveCalloutScale);

			// we save the callout to use later on 
			_waveContainers.Add(calloutScript);
			// Lays the grid out again after each child is parented under it.
			_grid.Reposition();
		}
		UpdateSingleCalloutManager();
	}
}
