/*
 * EntityHealth tracks an entity's current health against the maximum held in localData, which
 * BattleManager fills when a team is selected and again whenever the entity's buffs change.
 * DataAssigned resets health to that maximum and spawns a pooled health bar, and SetHealth pushes
 * the health ratio to the bar and calls the entity's OnDeath at zero or below. Hit settles a
 * single attack: it rolls miss and dodge, scales by the type weakness, applies armor or healing,
 * clamps, then calls SetHealth. OnEnable must run before OnTeamSelected, since it caches myEntity
 * and subscribes the death and buff callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// Carries one attack into Hit; damage is multiplied in place by the weakness factor, and hitMissed
/// and hitDodged are written back as results.
/// </summary>
public class HitEntityData
{
    public EntityBase attacker;
    public float damage;
    public DamageType damagingType;
    public bool isCrit;

    public float chanceToHit;
    public bool canMiss;
    public bool hitMissed;
    public bool hitDodged;
}

[Serializable]
public class EntityHealthLocalData
{
    /// <summary>
    /// Default used until BattleManager copies its data into this object.
    /// </summary>
    public float maxHealth = 100;
    /// <summary>
    /// Fraction of incoming damage removed: 0.25 lets 75% of a hit through.
    /// </summary>
    public float maxArmor;
    /// <summary>
    /// Rolled only when the defending team's canDodge is set.
    /// </summary>
    public float chanceToDodge;
}
[DisallowMultipleComponent, RequireComponent(typeof(EntityBase))]
public class EntityHealth : MonoBehaviour
{
    #region Parameters (private)
    public GameObject playerHealthBarPrefab;
    public GameObject enemyHealthBarPrefab;
    /// <summary>
    /// Picked in OnTeamSelected; if it stays null, DataAssigned spawns no bar.
    /// </summary>
    GameObject healthBarPrefab;
    
    public Vector3 healthBarOffset;
    public GameObject spawnOnHit;
    #endregion

    #region Properties (public)
    /// <summary>
    /// Not serialized, so it holds only runtime data copied in from BattleManager.
    /// </summary>
    [NonSerialized]
    public EntityHealthLocalData localData = new EntityHealthLocalData();
    public float MaxHealth
    {
        get { return localData.maxHealth; }
    }
    [HideInNormalInspector]
    public float currHealth;
    #endregion

    #region Properties (protected)
    protected EntityBase myEntity;
    protected HealthBar healthBar;
    #endregion

    #region Methods (Delegates and callbacks)
    void OnDestroy()
    {
        myEntity = null;
        healthBar = null;
    }

    protected virtual void OnEnable()
    {
        myEntity = GetComponent<EntityBase>();
        // Both subscriptions depend on myEntity, which is cached on the line above.
        myEntity.onDeathAction += onDeathAction;
        myEntity.onBuffEffectsChanged += OnBuffEffectChanged;
    }

    protected void OnBuffEffectChanged()
    {
        // Recopies the values after a buff changes them; currHealth is left as is, so the bar
        // ratio can shift on the next SetHealth.
        BattleManager.Instance.GetEntityLocalData<EntityHealthLocalData>(myEntity, localData);
    }
    #endregion

    #region Methods (public)
    public virtual void OnTeamSelected()
    {
        BattleManager.Instance.GetEntityLocalData<EntityHealthLocalData>(myEntity, localData);
        // Player id 0 gets the player bar and every other id gets the enemy bar.
        healthBarPrefab = myEntity.playerId == 0 ? playerHealthBarPrefab : enemyHealthBarPrefab;
        DataAssigned();
    }

    protected virtual void DataAssigned()
    {
        // Each call refills health to the current maximum.
        currHealth = localData.maxHealth;
        if (healthBarPrefab != null)
        {
            GameObject healthBarGO = ObjectPool.Spawn(healthBarPrefab);
            healthBar = healthBarGO.GetComponent<HealthBar>();
            healthBar.SetupHealthBar(myEntity.transform, healthBarOffset);
            SetHealth(currHealth,false);
        }
    }

    public void SetHealth(float newHealth, bool flash)
    {
        currHealth = newHealth;
        // For example, 40 of 100 health sends 0.4.
        if(healthBar)
            healthBar.UpdateHealth(currHealth / MaxHealth);
        // OnDeath is called on every SetHealth made at or below zero, not only the first.
        if (currHealth <= 0)
        {
            myEntity.OnDeath();
        }
    }

    /// <summary>
    /// Sets both values without updating the bar or checking for death.
    /// </summary>
    public void SetMaxHealth(int HealthPoints, int HealthMax)
    {
        currHealth = HealthPoints;
        localData.maxHealth = HealthMax;
    }

    public bool Hit(HitEntityData hitData)
    {
        // The body always returns on its first pass, so this acts as a guard: an entity with no
        // health returns false without any rolls.
        while(currHealth>0)
        {
            TeamData td = myEntity.teamData;
            // The miss roll uses the complement of chanceToHit, so 0.8 gives 0.2.
            bool hitMissed = Utils.RandomChance(1f-hitData.chanceToHit);
            bool hitDodged = td.canDodge && Utils.RandomChance(localData.chanceToDodge);
            //dodge and miss
            bool avoidHit = false;
            // A miss or dodge avoids the hit only when both the team and the attack allow misses.
            if (td.canMiss && hitData.canMiss)
            {
                avoidHit = hitMissed || hitDodged;
            }
            //check if actually taking damage
            if (!avoidHit)
            {
                //get weakness
                DamageType myType = myEntity.damageType;
                float weaknessValue = SingletonMonobehavior<PersistentDataManager>.Instance.GetWeaknessValue(myType, hitData.damagingType);
                // A matching type never counts as a weakness, even when the factor is above 1.
                bool hitIsWeakness = myType != hitData.damagingType && weaknessValue > 1;
                // This changes the caller's object, so the caller sees the scaled damage
                // afterward.
                hitData.damage *= weaknessValue;

                bool isHeal = hitData.damagingType == DamageType.Heal;
                if (isHeal)
                {
                    currHealth += hitData.damage;
                }
                else
                {
                    // For example, 10 damage with a 1.5 weakness and 0.2 armor costs 15 × 0.8 = 12
                    // health.
                    currHealth -= hitData.damage*(1-localData.maxArmor);
                    if (spawnOnHit != null)
                    {
                        GameObject go = ObjectPool.Spawn(spawnOnHit, myEntity.transform);
                        go.transform.parent = this.myEntity.transform;
                    }
                }
                // Keeps healing from going past the maximum and damage from going below zero.
                currHealth = Mathf.Clamp(currHealth,0,localData.maxHealth);
                SetHealth(currHealth, hitIsWeakness);
                if (hitData.isCrit)
                {
                    Utils.DisplayCritMessage(myEntity.transform.position + healthBarOffset);
                }
            }
            else
            {
                if(hitDodged)
                {
                    Utils.DisplayDodgeMessage(myEntity.transform.position + healthBarOffset);
                }
                else
                {
                    Utils.DisplayMissMessage(myEntity.transform.position + healthBarOffset);
                }
            }
            // Written back whether the hit lands or not.
            hitData.hitMissed = hitMissed;
            hitData.hitDodged = hitDodged;
            // True when damage or healing was applied.
            return !avoidHit;            
        }
        return false;
    }
    #endregion
    /// <summary>
    /// Runs from the entity's death event: it zeroes health and returns the bar to the pool.
    /// </summary>
    void onDeathAction()
    {
        currHealth = 0;
        if (healthBar)
        {
            ObjectPool.Recycle(healthBar.gameObject);
        }
    }

    /// <summary>
    /// Draws only once OnTeamSelected has chosen a prefab, which happens during play.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (healthBarPrefab)
        {
            Gizmos.color = new Color(1, 0, 0, .5f);
            Gizmos.DrawCube(transform.position+healthBarOffset, new Vector3(.3f, .1f, .01f));
        }
    }
}
