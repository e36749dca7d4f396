/*
 * Turns enemies inside the savior's radius into gold. On deploy it spawns the metamorph effect and
 * clears its coin list and gold total. It then runs the area effect at once and schedules a scorch
 * effect for later. Each hit enemy is killed with a fade-away action that scatters coins where it
 * stood. Five seconds after the area effect, recycling flies the dropped coins to the gold label,
 * credits the capped gold total, may spawn a resource clicker and returns the spawned objects to
 * the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class SaviorMetamorphiser : SaviorBase
{
	private GameObject metamorphGO;

	private GameObject scorchGO;

	public GameObject metamorphPrefab;

	public GameObject dropPrefab;

	public GameObject scorchPrefab;

	/// <summary>
	/// Gold each coin is worth while the running total is still at or below maxGold.
	/// </summary>
	public uint goldPerCoin = 1u;

	public uint maxGold = 50u;

	/// <summary>
	/// Running gold sum for one deployment, reset in DeploySavior and built up coin by coin in
	/// RecycleSavior.
	/// </summary>
	private uint totalGoldGained;

	public int coinsPerEnemy;

	public float maxOffset;

	public float yOffset;

	public float scaleFactor;

	/// <summary>
	/// Coins spawned by DropCoin, recreated on each deploy and walked in RecycleSavior.
	/// </summary>
	private List<GameObject> droppedCoins;

	public float timeTillScorch;

	public float scorchScale;

	public SaviorMetamorphiser()
	{
	}

	public override void DeploySavior(SaviorType saviorType, int playerTeamId)
	{
		this.metamorphGO = ObjectPool.Spawn(this.metamorphPrefab);
		this.metamorphGO.transform.position = base.transform.position;
		this.metamorphGO.SetActive(true);
		base.DeploySavior(saviorType, playerTeamId);
		// Reset on every deploy so a reused pooled instance starts with no coins and no gold.
		this.droppedCoins = new List<GameObject>();
		this.totalGoldGained = 0u;
		UnityExtensions.InvokeAsCoroutine(this, new Action(this.DropCoins), 0f);
		// The scorch is timed separately from the recycle, which DropCoins schedules five seconds
		// after the area effect.
		UnityExtensions.InvokeAsCoroutine(this, new Action(this.DropWater), this.timeTillScorch);
	}

	private void DropWater()
	{
		this.scorchGO = ObjectPool.Spawn(this.scorchPrefab, base.transform);
		// Only the X and Z axes take scorchScale, and the height stays at 1.
		this.scorchGO.transform.localScale = new Vector3(this.scorchScale, 1f, this.scorchScale);
	}

	protected override void HitTarget(EntityBase currTarget, float damage, bool isCrit)
	{
		// The position is copied now because the coin drop runs later, inside the fade-away
		// action.
		UnityEngine.Vector3 vector3 = currTarget.transform.position;
		this.unitsAffected++;
		currTarget.onFadeAwayAction = () => this.DropCoin(vector3);
		currTarget.OnDeath();
	}

	private void DropCoin(UnityEngine.Vector3 spawnLocation)
	{
		// Unity's integer Range excludes its upper bound, so with coinsPerEnemy 4 each enemy drops
		// 1 to 3 coins.
		int num = UnityEngine.Random.Range(1, this.coinsPerEnemy);
		for (int i = 0; i < num; i++)
		{
			// Each coin is shifted only in positive x and z, by up to maxOffset, and sits at
			// height yOffset rather than at the enemy's height.
			float single = UnityEngine.Random.Range(0f, this.maxOffset);
			float single1 = UnityEngine.Random.Range(0f, this.maxOffset);
			GameObject gameObject = ObjectPool.Spawn(this.dropPrefab, new UnityEngine.Vector3(spawnLocation.x + single, this.yOffset, spawnLocation.z + single1));
			gameObject.transform.localScale = new UnityEngine.Vector3(this.scaleFactor, this.scaleFactor, this.scaleFactor);
			this.droppedCoins.Add(gameObject);
		}
	}

	protected override void ProcessSaviorKills()
	{
		// The consumable is only used up when at least one enemy was hit.
		if (this.unitsAffected > 0)
		{
			base.UseConsumeableSavior();
		}
	}

	protected override void RecycleSavior()
	{
		this.ProcessSaviorKills();
		GameObject gameObject = GameObject.Find("TrackObjectUI");
		BattleScreen component = null;
		if (gameObject != null)
		{
			component = gameObject.gameObject.GetComponentInChildren<BattleScreen>();
		}
		if (component == null)
		{
			return;
		}
		GameObject gameObject1 = GameObject.Find("BattleScreenUI");
		TeamUiEconomy[] componentsInChildren = gameObject.GetComponentsInChildren<TeamUiEconomy>(true);
		GameObject goldCurrencyLabel = componentsInChildren[0].GoldCurrencyLabel.gameObject;
		// A zero vector here means the label position is unknown, which the check below rejects.
		UnityEngine.Vector3 vector3 = UnityEngine.Vector3.zero;
		if (gameObject1 != null && goldCurrencyLabel != null)
		{
			// The coin target is the screen root's local position plus the gold label's local
			// position.
			vector3 = gameObject1.transform.localPosition + goldCurrencyLabel.transform.localPosition;
		}
		GameObject gameObject2 = component.centerAnchor;
		Rect battleScreenExtents = BattleScreen.GetBattleScreenExtents(component);
		Camera componentInChildren = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera().GetComponentInChildren<Camera>();
		if (componentInChildren != null && gameObject2 != null && vector3 != new UnityEngine.Vector3())
		{
			foreach (GameObject gameObject3 in this.droppedCoins)
			{
				WorldCoinDroppable component1 = gameObject3.GetComponent<WorldCoinDroppable>();
				uint goldPerCoin;
				// The cap is checked before adding, so the total can pass maxGold by one coin's
				// worth. With goldPerCoin 1 and maxGold 50, the first 51 coins pay (the totals 0
				// to 50 all pass) and later coins pay 0.
				if (this.totalGoldGained <= this.maxGold)
				{
					goldPerCoin = this.goldPerCoin;
				}
				else
				{
					goldPerCoin = 0;
				}
				uint num = goldPerCoin;
				// Gold is counted even for a coin that has no WorldCoinDroppable to animate.
				this.totalGoldGained = this.totalGoldGained + num;
				if (component1 != null)
				{
					component1.MoveToUIPosition(vector3, num, componentInChildren, gameObject2, battleScreenExtents);
				}
			}
		}
		else
		{
			// On this path nothing is added, so the total credited below stays 0 from deploy.
			Debug.LogError("Attempting to drop gold with faulty ui anchors and camera");
		}
		if (SingletonMonobehavior<PlayerData>.Exists)
		{
			// The same total is broadcast, added to the player's gold and saved, and only when
			// PlayerData exists.
			SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandCurrencyChange(CurrencyType.GO, (int)this.totalGoldGained));
			SingletonMonobehavior<PlayerData>.Instance.Gold.AddValue(this.totalGoldGained, "savior saviorType gold");
			Currency.SavedTotalSaviorGoldCount(this.totalGoldGained);
		}
		if (SingletonMonobehavior<ResourceClickerManager>.Exists && this.unitsAffected > 0)
		{
			// The clicker level is 1 to maxLevel-1, since the integer Range excludes its upper
			// bound.
			int num1 = UnityEngine.Random.Range(1, SingletonMonobehavior<ResourceClickerManager>.Instance.maxLevel);
			SingletonMonobehavior<ResourceClickerManager>.Instance.SpawnClicker(base.transform.position, num1, true);
		}
		// The hit count is cleared so the next use of this pooled object counts from zero.
		this.unitsAffected = 0;
		CommandSaviorFinished commandSaviorFinished = new CommandSaviorFinished(this.PlayerId, this.type);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(commandSaviorFinished);
		ObjectPool.Recycle(this.metamorphGO);
		ObjectPool.Recycle(this.scorchGO);
		ObjectPool.Recycle(base.gameObject);
	}

	private void DropCoins()
	{
		// Applies the area effect within saviorRadius, filtered by targetMask, and schedules the
		// recycle five seconds later.
		Utils.AoeOnEntities(base.transform.position, this.baseData.saviorRadius, this.targetMask, this.overlapCircleCollision, this.aoeEffectCallback);
		UnityExtensions.InvokeAsCoroutine(this, new Action(this.RecycleSavior), 5f);
	}
}
