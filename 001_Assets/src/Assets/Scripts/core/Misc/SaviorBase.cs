/*
 * Holds the shared lifecycle of a deployable savior effect and the serializable per-type data it
 * reads. DeploySavior sets the type and owner, loads that type's SaviorBaseData from
 * BattleManager, picks a flat or distance-falloff area callback, plays an optional sound and
 * builds the friend or enemy target mask. Every area callback routes through HitTarget, which
 * fills one reused HitEntityData and counts affected units. RecycleSavior processes kills,
 * broadcasts that the savior finished, resets the count and returns the object to the pool.
 */
using UnityEngine;

#region Shared Data Types

/// <summary>
/// Per-type tuning loaded through GetSaviorBaseData. effectType picks friend or enemy masking, and
/// saviorEffectFalloff picks the area callback.
/// </summary>
[System.Serializable]
public class SaviorBaseData
{	
	public DamageType damageType;
	public SaviorEffectType effectType;
	public SlotType costType;

	public bool effectNormalUnits;
	public bool effectTowers;
	public bool effectNonCollisions;
	
	public float saviorPower;
	
	public float saviorRadius;
	public bool saviorEffectFalloff;
	public float saviorLifetime;
	
	public float effectRate;
	
	public float saviorSpeed;
	
	public float subEntityCount;
	
	public string saviorCatalogName;
}

[System.Serializable]
public class SaviorSubEntityData
{
	public float subEntityHealth;
	public float subEntityArmor;
}

#endregion
public abstract class SaviorBase : MonoBehaviour 
{
	#region Private Members
	
	private TeamData _ownerTeamData;
    private int _playerId;

    private SaviorBaseData _baseData;

	#endregion

	#region Public Members

	public SaviorType type;
    public string saviorEffectSound;
    public float saviorSoundDelay = 0;

	/// <summary>
	/// SetupTargetMask leaves this unchanged for effect types other than Buff, Debuff and Damage.
	/// </summary>
	protected int targetMask;
	
	protected SaviorBaseData baseData;
	protected CircleCollision[] overlapCircleCollision;
	protected Utils.AoeOnEntitiesCallback aoeEffectCallback;
	
	protected HitEntityData hitData;
	protected int unitsAffected = 0;
	
	#endregion

	#region Properties

	public TeamData OwnerTeamData
	{
		get { return this._ownerTeamData; }
		protected set { this._ownerTeamData = value; }
	}
	
	public int PlayerId
	{
		get{ return this._playerId; }
		 protected set { this._playerId = value; }
	}

	public SaviorBaseData BaseData
	{
		get{ return this.baseData; }
		protected set { this.baseData = value; }
	}

	#endregion

	#region Protected Functions

	
	/// <summary>
	/// One HitEntityData is created here and refilled by every HitTarget call, so its miss settings
	/// are fixed once.
	/// </summary>
	protected virtual void Awake()
	{
		this.overlapCircleCollision = BattleManager.GetOverlapCircleArray();
		
		this.hitData = new HitEntityData();
		this.hitData.canMiss = false;
		this.hitData.chanceToHit = 1.0f;
	}

	/// <summary>
	/// type must be set before GetData, which looks data up by it. baseData must be loaded before
	/// the falloff choice and SetupTargetMask read it.
	/// </summary>
	public virtual void DeploySavior(SaviorType saviorType, int playerTeamId)
	{
		this.type = saviorType;
		
		this.PlayerId = playerTeamId;
		this.OwnerTeamData = BattleManager.Instance.GetPlayerTeamData(this.PlayerId);
		
		this.GetData();

		if (this.baseData.saviorEffectFalloff)
		{
			this.aoeEffectCallback = this.AoeEffectFalloffCallback;
		}
		else
		{
			this.aoeEffectCallback = this.AoeEffectCallback;
		}

        // Play any sound
        if(saviorEffectSound != null) {

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget(saviorEffectSound, transform, true, 1.0f, 1.0f, saviorSoundDelay);
        }

		this.SetupTargetMask(this.PlayerId);
	}

	protected virtual void GetData()
	{
		SaviorBase.GetSaviorBaseData(this.type, out this.baseData);
	}
	
	protected virtual void RecycleSavior()
	{
		this.ProcessSaviorKills();

		// The finished command carries the player id and type recorded at deploy.
		CommandSaviorFinished command = new CommandSaviorFinished(PlayerId, type);
		CommandController.Instance.BroadcastCommand(command);

		this.unitsAffected = 0;
		ObjectPool.Recycle(this.gameObject);
	}
	
	protected virtual void ProcessSaviorKills()
	{
	}

	protected void SetupTargetMask(int owningPlayerId)
	{
		switch(this.baseData.effectType)
		{
			case SaviorEffectType.Buff:
				this.targetMask = Utils.GetPlayerFriendMask(owningPlayerId,
				                                            this.baseData.effectNormalUnits,
				                                            this.baseData.effectNonCollisions,
				                                            this.baseData.effectTowers);
				break;
			case SaviorEffectType.Debuff:
			case SaviorEffectType.Damage:
				this.targetMask = Utils.GetPlayerEnemyMask(owningPlayerId,
				                                           this.baseData.effectNormalUnits,
				                                           this.baseData.effectNonCollisions,
				                                           this.baseData.effectTowers);
				break;
		}
		
	}

	/// <summary>
	/// Because hitData is shared, each call overwrites the damage type, damage and crit flag before
	/// handing it to the target.
	/// </summary>
	protected virtual void HitTarget(EntityBase currTarget, float damage, bool isCrit)
	{
		this.unitsAffected += 1;

		this.hitData.damagingType = this.baseData.damageType;
		this.hitData.damage = damage;
		
		this.hitData.isCrit = isCrit;
		
		currTarget.Hit(this.hitData);
	}
	
	protected void AoeEffectCallback(EntityBase currTarget, Vector3 center, float radius, int targetLayer)
	{
		this.HitTarget(currTarget, this.baseData.saviorPower, false);
	}
	
	/// <summary>
	/// Damage scales linearly down from full power at the center. For example, radius 4 and
	/// distance 1 give a falloff of 0.75, so power 100 deals 75. A target beyond the radius gets a
	/// negative factor.
	/// </summary>
	protected void AoeEffectFalloffCallback(EntityBase currTarget, Vector3 center, float radius, int targetLayer)
	{
		var distance = Vector3.Distance(currTarget.transform.position, center);
		var falloff = 1.0f - (distance / radius);
		
		this.HitTarget(currTarget, this.baseData.saviorPower * falloff, false);
	}
	
	protected void AoeRailEffectCallback(EntityBase currTarget, float originPercent, float halfWidth, int targetLayer)
	{
		this.HitTarget(currTarget, this.baseData.saviorPower, false);
	}

	#endregion

	#region Public Functions

	public static void GetSaviorBaseData(SaviorType type, out SaviorBaseData baseData)
	{
		BattleManager.Instance.GetSaviorSharedData<SaviorBaseData>(type, out baseData);
	}

	/// <summary>
	/// When the player holds none of this type, the use is recorded as a purchase and its catalog
	/// coin cost is spent before the count is consumed. The cost-deducted command is broadcast with
	/// 0 whenever a CommandController exists.
	/// </summary>
	protected void UseConsumeableSavior() {
		if ( PlayerData.Exists ) {
			int count = PlayerData.Instance.GetSaviorCount( type );

			if ( count <= 0 ) {
				PlayerData.Instance.RecordPurchase( baseData.saviorCatalogName , "UNKNOWN" );

				int coinCost = BattleManager.SaviorCostFromCatalog( baseData.saviorCatalogName );
				if ( coinCost > 0 ) {
					Currency.SpendCoins( (uint)coinCost );
				} else {
					Debug.LogError( this.baseData.saviorCatalogName + " in Shop Data does not have a valid cost in coins!" );
				}
			}

			PlayerData.Instance.ConsumeSavior( type );
		}
		
		if ( CommandController.Exists ) {
			CommandController.Instance.BroadcastCommand( new CommandSaviorCostDeducted( 0 , type ) );
		}
	}

	#endregion


}
