/*
 * Holds per-level tuning data for resource clickers and spawns them on a frame-counted timer while
 * active. Each frame, Update adds the time scale to a counter. Once the counter passes a random
 * delay of seconds times framesPerSecond, it spawns one clicker at a random rail resource point if
 * under the cap, then rerolls the delay. Initialize loads a fallback prefab, sets the first delay
 * and registers a battle-end handler that deactivates spawning and removes all clickers. Clickers
 * remove themselves from the list through RemoveClicker.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One entry per clicker level, indexed directly by that level.
/// </summary>
[System.Serializable]
public class ResourceClickerInfo
{
    public int    minGoldPerClick = 1;
    public int    maxGoldPerClick = 50;
    [Range(1, 10)]
    public int clicksPerState = 3;
}

[System.Serializable]
public class ResourceClickerManager : SingletonMonobehavior<ResourceClickerManager>
{
    /// <summary>
    /// Random offsets in this range are added separately to x and z of the spawn point.
    /// </summary>
    public float    minPathOffset;
    public float    maxPathOffset;
    public int      minSecsBetweenSpawns = 5;
    public int      maxSecsBetweenSpawns = 10;
    [Range(1,5)]
    public int      maxLevel;
    public int      maxNumberOfClickers = 1;

    public ResourceClickerInfo[] stateResources;
    public GameObject clickerPrefab;

    public int framesPerSecond = 30;

    private List<ResourceClicker> clickers =  new List<ResourceClicker>();
    private bool IsActive = false;

    /// <summary>
    /// Counts frames weighted by the time scale truncated to an int. A scale of 0.5 adds 0, and a
    /// scale of 2 adds 2.
    /// </summary>
    private int timer = 0;
    private int randomSpawnTime = 0;

    /// <summary>
    /// The pre-increment at spawn means the first id handed out is 1.
    /// </summary>
    private int uniqueClickerId = 0;

    protected override void OnDestroy() {
        if (SingletonMonobehavior<CommandController>.Exists) {
            SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.BattleEnd, OnBattleEnd);
        }
    }

    public bool CanSpawnClickers()
    {
        return IsActive && clickers.Count < maxNumberOfClickers;
    }

    public void AddClicker(ResourceClicker clicker)
    {
        if (clicker == null) { 
            Debug.Log("Trying to add null clicker");
            return; 
        }

        clickers.Add(clicker);
    }

    public void RemoveClicker(ResourceClicker clicker)
    {
        clickers.Remove(clicker);
    }

    /// <summary>
    /// Initialize runs before the id and position are assigned, and the spawned command is
    /// broadcast only after the clicker is in the list.
    /// </summary>
    public void SpawnClicker(Vector3 point, int level, bool useOffset = true) {
        if(useOffset)
        {
            float xOffset = Random.Range(minPathOffset, maxPathOffset);
            float zOffset = Random.Range(minPathOffset, maxPathOffset);

            point.x += xOffset;
            point.z += zOffset;
        }

        var pointToSpawnOn = ObjectPool.Spawn(clickerPrefab, point);

        var resourceClicker = pointToSpawnOn.GetComponent<ResourceClicker>();
        if (resourceClicker == null) {
            return;
        }

        resourceClicker.Initialize(level);

        resourceClicker.clickerId = ++uniqueClickerId;
        resourceClicker.position = point;

        AddClicker(resourceClicker);
        if (SingletonMonobehavior<CommandController>.Exists) {
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandResourceClickerSpawned(resourceClicker.clickerId));
        }
    }

    public void SpawnClickerNoPos()
    {
        var pointToSpawnOn = SingletonMonobehavior<RailManager>.Instance.RandomResourceSpawnPoint();

        // The level is drawn from 0 to 3, so stateResources needs at least four entries.
        var level = Random.Range(0, 4);
        SpawnClicker(pointToSpawnOn, level);        
    }

    public void DeActivate()
    {
        IsActive = false;
    }

    public void Activate()
    {
        IsActive = true;
    }

    private void SetRandomSpawnTime() { 
        // With the defaults, this gives 5 to 9 seconds times 30, which is 150 to 270 counted
        // frames.
        randomSpawnTime = Random.Range(minSecsBetweenSpawns, maxSecsBetweenSpawns) * framesPerSecond;
    }

    public void Update()
    {
        if (IsActive)
        {
            timer += (int)Time.timeScale;
            if (timer > randomSpawnTime)
            {
                if (CanSpawnClickers())
                {
                    SpawnClickerNoPos();
                }
                // The delay is rerolled even when the cap blocked a spawn, so the next attempt
                // waits a full new interval.
                SetRandomSpawnTime();
                timer = 0;
            }
        }
    }

    public void Initialize() {
        if (clickerPrefab == null) {
            clickerPrefab = (GameObject)Resources.Load("gfx/Rails/ResourceClicker_R");
        }
        SetRandomSpawnTime();
        if (SingletonMonobehavior<CommandController>.Exists) {
            SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.BattleEnd, OnBattleEnd);
        }
    }

    internal List<ResourceClicker> GetClickersForTesting() {
        return clickers;
    }

    internal ResourceClicker GetClickerWithIdForTesting(int clickerId) {
        foreach (ResourceClicker clicker in clickers) {
            if (clicker.clickerId == clickerId) {
                return clicker;
            }
        }
        return null;
    }

    public void OnBattleEnd(Command cmd) {
        DeActivate();
        RemoveClickers();
    }

    private void RemoveClickers() {
        // Walks backwards because each Remove calls RemoveClicker, which shrinks the list.
        for (int i = clickers.Count; i > 0; --i) {
            ResourceClicker clicker = clickers[i - 1];
            clicker.Remove();
        }
    }
}
