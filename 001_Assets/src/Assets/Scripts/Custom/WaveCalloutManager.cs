using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A manager of WaveCallout objects. There will be one of these per Rail that 
/// exists for the player to spawn units on.
/// </summary>
class WaveCalloutManager : MonoBehaviour
{
	#region members and accessors

	private Transform _transform;

	/// <summary>
	/// List of buttons
	/// </summary>
	private UIGrid _grid;

	public int numberOfUnitsDisplayed = 3;

	public UnityEngine.GameObject waveCalloutPrefab;

	public float delayBeforeReposition = 1.0f;

	public float calloutScale = 5.0f;

	/// <summary>
	/// list of all callouts of the current wave
	/// </summary>
	private List<GameObject> _calloutList;

	/// <summary>
	/// Local position given to the next displayed callout
	/// </summary>
	private Vector3 _calloutPosition;

	/// <summary>
	/// This index will show you which unit in the wave starts the callouts
	/// </summary>
	private int _startCalloutIndex;

	/// <summary>
	/// tracking the kind of race you are
	/// </summary>
	private RaceType _myRace;

	/// <summary>
	/// This manager's rail ID
	/// </summary>
	internal int railBeingDisplayed;

	private Vector3 _calloutDestination;

	#endregion

	public void Awake()
	{
		_transform = transform;

		var widgetGrid = gameObject.GetComponent<UIGrid>();
		if (widgetGrid != null)
		{
			_grid = widgetGrid;
		}
		
		_calloutList = new List<GameObject>();

		_calloutPosition = Vector3.zero;

		// Get what race we are in once, so we have it later when we need to
		_myRace = SingletonMonobehavior<BattleManager>.Instance.GetPlayerRace(1);

		// tell youre launched so correct statements can be handled
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.UnitLaunchedFromWave, OnUnitLaunchedFromCallout);
	}

	public void OnEnable()
	{
		Refresh();

		// I need to lookup if there is a specific number I need to sync the fill of!
		foreach (var launchable in _calloutList)
		{
			var call = launchable.GetComponent<WaveCallout>();
			if (call != null)
			{
                call.StartFillBar(call.spawnTime, call.currentTime);
			}
		}
	}

	public void OnDestroy()
	{
		// don't forget to unregister the ui change
		SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.UnitLaunchedFromWave, OnUnitLaunchedFromCallout);
	}

	/// <summary>
	/// Where should the callouts show up.
	/// </summary>
	/// <param name="dest"></param>
	public void SetCalloutDestination(Vector3 dest)
	{
		_calloutDestination = dest;
	}

	/// <summary>
	/// When a unit gets launched from a rail it needs to check and see what rail the unit was spawned on to know
	/// whether to grab the first callout or not.
	/// </summary>
	/// <param name="command"></param>
	private void OnUnitLaunchedFromCallout(Command command)
	{
		var unitCommand = command as CommandUnitLaunchedFromWave;

		if (unitCommand._spawnRail != railBeingDisplayed)
		{
			return;
		}

		ReorganizeCallouts();
	}

	private void ReorganizeCallouts()
	{
		// give me the first callout and destroy it
		if (_calloutList == null || _calloutList.Count == 0)
		{
			return;
		}
		if (_startCalloutIndex >= _calloutList.Count)
		{
			// We've gone past the end of the list. Stop messing with sizing because we're now empties!
			return;
		}

		var firstCallout = _calloutList[_startCalloutIndex++].gameObject.GetComponent<WaveCallout>();

		firstCallout.FlyToLocation(_calloutDestination);

		// remove the one with index 0 in the grid child list can't remove a transform in the list we returned because I 
		// asked for a copy of it
		var listOfItems = _grid.GetChildList();
		if (listOfItems.Count > 0)
		{
			listOfItems.RemoveAt(0);
		}

		// since we are no longer the first callout, show the next waiting callouts if we 
		// can, then reorganize the grid
		for (var i = _startCalloutIndex; i < _startCalloutIndex + numberOfUnitsDisplayed && i < _calloutList.Count; i++)
		{
			var nextCallout = _calloutList[i];
			var tempCallout = nextCallout.GetComponent<WaveCallout>();
			// check to see if the listed callout is already visible
			if (tempCallout.active)
			{
				continue;
			}
			listOfItems.Add(nextCallout.transform);
			ScaleCallout(nextCallout, tempCallout.scaleFactor);
			tempCallout.MaxCalloutReached();

			UnityExtensions.InvokeAsCoroutine(this, Refresh, delayBeforeReposition);
		}
	}

	private void Refresh()
	{
		_grid.Reposition();
	}

	/// <summary>
	/// If a wave spawns units in, or this manager just went live again, we need to clean out 
	/// any old calloutobjects
	/// </summary>
	internal void ClearOldCallouts()
	{
		if (this == null)
		{
			return;
		}
		var componentsInChildren = gameObject.GetComponentsInChildren<WaveCallout>(true);
		for (var i = componentsInChildren.Length - 1; i >= 0; i--)
		{
			ObjectPool.Recycle(componentsInChildren[i].gameObject);
		}
		_calloutList.Clear();
	}

	/// <summary>
	/// adds all the callouts as part of that waves ending logic
	/// </summary>
	internal void SummonCallouts(SpawnUnitCommand[] spawnUnits, float resetCooldown)
	{
		_startCalloutIndex = 0;
		_calloutPosition = Vector3.zero;
		var currentCooldown = resetCooldown;
		var numberActivated = 0;

		// For each unit in that wave spawn a callout.
		for (var i = 0; i < spawnUnits.Length; i++)
		{
			var unitCooldown = currentCooldown;
			currentCooldown += spawnUnits[i].waitUntilSpawn;

			if (spawnUnits[i].spawnRail != railBeingDisplayed)
			{
				// don't show up in this manager if it's not what we want
				continue;
			}

			var spawnedCallout = ObjectPool.Spawn(waveCalloutPrefab);
			// Because we are precaching the unit callouts, we don't have to spawn one every time.
			if (spawnedCallout == null)
			{
				Debug.LogError("No wave callout prefab found.");
				continue;
			}

			// Get the callout script, adjust the settings, assign, and start the fill bar
			var spawnedCalloutScript = spawnedCallout.GetComponent<WaveCallout>();

			if (spawnedCalloutScript != null)
			{
				// since we are instantiating these as we need them, just assign them the 
				// callout prefab picture
				var spriteName =
					SingletonMonobehavior<PersistentDataManager>.Instance.
					GetDamageTypeIconFromEntityType(spawnUnits[i].type);
				spawnedCalloutScript.unitTypeSprite.spriteName = spriteName;
				spawnedCalloutScript.unitTypeSprite.color =
					SingletonMonobehavior<PersistentDataManager>.Instance.GetRaceColor(_myRace, false);

				spawnedCalloutScript.RespawnCallout();

				spawnedCalloutScript.spawnTime = unitCooldown - 1f;
				spawnedCalloutScript.StartFillBar(unitCooldown);

			    spawnedCalloutScript.scaleFactor = GetUnitTypeScale(spawnUnits[i].type);
			}

			// only load the most we need, you get billions of objects when you don't do this using spawn
			if (numberActivated < numberOfUnitsDisplayed)
			{
				ScaleCallout(spawnedCallout, spawnedCalloutScript.scaleFactor);
				spawnedCalloutScript.MaxCalloutReached();
				_calloutPosition.x += _grid.cellWidth;
			}

			// add callout to list of all callouts
			_calloutList.Add(spawnedCallout);
			numberActivated++;
		}
	    _grid.Reposition();
	}

    private void ScaleCallout(GameObject callout, float scale)
    {
        var calloutTransform = callout.transform;
        calloutTransform.parent = _transform;
        calloutTransform.localPosition = _calloutPosition;
        calloutTransform.localScale = new Vector3(calloutScale * scale, calloutScale * scale, calloutScale * scale);
    }

    private float GetUnitTypeScale(EntityType unitType)
    {
        switch (unitType)
        {
            #region Elves
            case EntityType.ElfMelee:
            case EntityType.ElfRanged:
            case EntityType.ElfMage:
                return 0.75f;
            case EntityType.ElfBear:
                return 1f;
            #endregion Elves
            #region Rocks
            case EntityType.RockMelee:
                return 1f;
            case EntityType.RockRanged:
            case EntityType.RockKamikaze:
            case EntityType.RockGeomancer:
                return 0.75f;
            #endregion Rocks
            default:
                return 1.25f;
        }
    }
}
