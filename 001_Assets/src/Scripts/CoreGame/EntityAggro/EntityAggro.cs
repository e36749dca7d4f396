/*
 * Picks and keeps an aggro target for the entity on the same GameObject. OnTeamSelected loads the
 * data and collision mask and turns aggro on. OnEnable subscribes to the death, being-targeted and
 * buff events and starts a repeating check. Without a target, the check fills the shared collider
 * array through GetPotentialCollisionsInRange and picks the nearest valid candidate outside the
 * minimum range. With a target, it drops the target once it is invalid, or once the out-of-range
 * timer runs down. Subclasses narrow what counts as valid by overriding TargetNotValid.
 */
using UnityEngine;
using System;

[DisallowMultipleComponent]
[RequireComponent(typeof (EntityBase))]
public class EntityAggro : MonoBehaviour
{
    /// <summary>
    /// Interval of the repeating targeting check in seconds, and the amount taken off
    /// outOfRangeTimer on each out-of-range tick.
    /// </summary>
    private const float TimeBetweenTargeting = 0.1f;

    //Data
    private EntityAggroableSharedData sharedData;
    protected EntityBase myEntity;
    /// <summary>
    /// Refreshed from BattleManager on team selection and on buff changes. aggroRange.x acts as the
    /// minimum aggro distance and aggroRange.y as the maximum.
    /// </summary>
    EntityAggroLocalData localData = new EntityAggroLocalData();

    //gameplay
    CircleCollision[] enemyColliders;
    /// <summary>
    /// Starts false, so the repeating check and OnTargetedBy do nothing until OnTeamSelected turns
    /// aggro on.
    /// </summary>
    [HideInNormalInspector] bool canAggro = false;

    int collisionMask;

    /// <summary>
    /// Seconds of grace left before a target outside the range band is dropped. It is refilled only
    /// when the search branch finds a new target.
    /// </summary>
    private float outOfRangeTimer = 0.0f;

    public AggroType aggroType;

    bool canAggroNonRailEntities = false;

    //references
    public EntityBase AggroTarget { get { return myEntity.aggroTarget; } }

    public EntityBase MyEntity { get { return myEntity; } }

    public bool CanAggro
    {
        get
        {
            return canAggro;
        }
        set
        {
            canAggro = value;

            // Turning aggro off also clears the current target. OnTeamSelected and OnDisable write
            // the field directly and skip this.
            if (!canAggro)
            {
                myEntity.SetAggroTarget(null);
            }
        }
    }

    public bool CanAggroNonRailEntities
    {
        get
        {
            return canAggroNonRailEntities;
        }
        set
        {
            canAggroNonRailEntities = value;
        }
    }

    #region SCRIPT LIFECYCLE
    private void Awake()
    {
        myEntity = GetComponent<EntityBase>();
    }

    void OnDestroy()
    {
        myEntity = null;
        enemyColliders = null;
    }

    /// <summary>
    /// Fills sharedData, localData and collisionMask, which the check and OnTargetedBy read. It
    /// also resets non-rail aggro to off.
    /// </summary>
    public virtual void OnTeamSelected()
    {
        //shared and local data
        BattleManager battleManager = BattleManager.Instance;
        battleManager.GetEntitySharedData(myEntity, out sharedData);
        battleManager.GetEntityLocalData(myEntity, localData);
        canAggro = true;
        canAggroNonRailEntities = false;

        //gameplay
        collisionMask = Utils.GetAggroableCollisionMask(myEntity.playerId, sharedData);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        if (localData == null)
            return;

        Utils.GizmosDrawCircleXz(transform.position, localData.aggroRange.x, true);

        Utils.GizmosDrawCircleXz(transform.position, localData.aggroRange.y, true);
    }
    #endregion

    void OnEnable()
    {
        //Stops aggro when the entity dies
        myEntity.onDeathAction = (Action)Delegate.Combine(myEntity.onDeathAction, new Action(OnDisable));

        myEntity.onTargetedByAction = (Action<bool, EntityBase>)Delegate.Combine(myEntity.onTargetedByAction,
                                                                       new Action<bool, EntityBase>(OnTargetedBy)
            );
        myEntity.onBuffEffectsChanged += OnBuffEffectsChanged;

        //Best practice
        enemyColliders = BattleManager.GetOverlapCircleArray();


        // Runs at once, then every TimeBetweenTargeting seconds until StopAllCoroutines in
        // OnDisable.
        this.InvokeRepeatingAsCoroutine(() =>
        {
            //360 undetectable sensing
            if (!canAggro)
                return;

            bool hasNoTarget = myEntity.aggroTarget == null;

            //aggro while we don't have a target
            if (hasNoTarget)
            {
                float closestPercDist = float.MinValue;

                EntityBase target = null;

                int potentialCollisions = GetPotentialCollisionsInRange();
                for (int collisionIndex = 0; collisionIndex < potentialCollisions; ++collisionIndex)
                {
                    CircleCollision col = enemyColliders[collisionIndex];
                    EntityBase potentialTarget = col.myEntity;

                    if (potentialTarget == null || TargetNotValid(potentialTarget))
                        continue;

                    Vector3 dif = potentialTarget.transform.position - transform.position;
                    dif.y = 0.0f;
                    float distance = dif.magnitude;

                    // The target's radius shrinks the minimum. With range x of 2 and a radius of
                    // 0.5, anything nearer than 1.5 is skipped.
                    bool inMinAggroRange = distance < localData.aggroRange.x - potentialTarget.Radius;

                    //This entity makes sure its in the correct preferred distance
                    if (inMinAggroRange)
                        continue;

                    // A higher score means nearer. With range y of 10, a candidate at 4 scores 0.6
                    // and one at 8 scores 0.2, so the one at 4 wins. Starting at float.MinValue
                    // lets the first valid candidate always win.
                    float percDist = 1.0f - (distance / localData.aggroRange.y);
                    
                    if (percDist > closestPercDist)
                    {
                        closestPercDist = percDist;
                        target = potentialTarget;
                    }
                }

                //reset the out of range timer
                if (target)
                {
                    GenericBattleData battleData = BattleManager.Instance.GetBattleData();
                    // Gives the new target the full grace period before it can be dropped for
                    // leaving the range band.
                    outOfRangeTimer = battleData.maxAggroOutOfRangeTime;
                }

                myEntity.SetAggroTarget(target);
            }
            //lose target if we have one and it becomes invalid or too far away
            else
            {
                if (TargetNotValid(myEntity.aggroTarget))
                {
                    myEntity.SetAggroTarget(null);
                    return;
                }

                Vector3 dif = myEntity.aggroTarget.transform.position - transform.position;
                dif.y = 0.0f;
                float distance = dif.magnitude;

                //We are out of aggro range
                bool outOfMaxAggroRange = distance > localData.aggroRange.y + myEntity.aggroTarget.Radius;

                //We are in aggro range, but leaving our min aggro range
                bool inMinAggroRange = distance < localData.aggroRange.x - myEntity.aggroTarget.Radius;

                // With a grace period of 0.5, a target that stays out of the band is dropped after
                // five ticks. Returning to the band pauses the countdown without refilling it.
                if (outOfMaxAggroRange || inMinAggroRange)
                {
                    //Decrease timer
                    outOfRangeTimer -= TimeBetweenTargeting;
                    if (outOfRangeTimer > 0.0f)
                        return;

                    myEntity.SetAggroTarget(null);
                }
            }

        }, 0.0f, TimeBetweenTargeting);
    }

    /// <summary>
    /// Does not clear the current target; only the CanAggro setter does that.
    /// </summary>
    private void OnDisable()
    {
        enemyColliders = null;
        StopAllCoroutines();
        canAggro = false;
    }

    void OnBuffEffectsChanged()
    {
        // Buffs can change the ranges, so localData is reloaded in place.
        BattleManager.Instance.GetEntityLocalData(myEntity, localData);
    }

    /// <summary>
    /// Retaliates against an entity that starts targeting this one, but only while no target is
    /// held and if that entity's layer is in the aggro mask and it passes TargetNotValid.
    /// </summary>
    void OnTargetedBy(bool targeted, EntityBase targetedBy)
    {
        if (!canAggro)
            return;

        if (!targeted)
            return;

        bool myEntityHasTarget = myEntity.aggroTarget != null;

        //We already have a target - ignoring
        if (myEntityHasTarget)
            return;

        //If null or we dont allow aggroing
        bool targetedByNull = targetedBy == null || Utils.LayerNotInMask(targetedBy.gameObject, collisionMask);
        bool targetValid = targetedByNull || TargetNotValid(targetedBy);

        //We don't allow targeting by that entity
        if (targetValid)
            return;
        
        myEntity.SetAggroTarget(targetedBy);
    }

    protected virtual bool TargetNotValid(EntityBase targetEntity)
    {
        RailManager railManager = RailManager.Instance;
        bool targetIsDead = !targetEntity.IsAlive();
        // True when an AttackBarrier collider lies between the two entities, which makes the
        // target invalid.
        bool doesAllowShootThroughTargeting = Physics.Linecast(myEntity.transform.position, targetEntity.transform.position, Layer.AttackBarrier.GetBit());
        bool hasTargetAndHaveRail = railManager.EntityOnAPath(targetEntity);  //Whether the target is on a rail
        // A target on a rail must be on this entity's path. A target off rails is allowed only
        // when CanAggroNonRailEntities is set.
        bool canAggroOn = hasTargetAndHaveRail ? railManager.EntityOnMyPath(myEntity, targetEntity) : canAggroNonRailEntities;

        //Target has no collision
        bool onAggroableCollider = targetEntity.collision == null;

        //Target has opted for not aggroing armies
        bool targetNonAggroable = !targetEntity.IsAggroable;

        bool invalidConditions = targetIsDead 
            || doesAllowShootThroughTargeting
            || !canAggroOn 
            || onAggroableCollider 
            || targetNonAggroable;

        return invalidConditions;
    }

    /// <summary>
    /// Fills enemyColliders from the front and returns how many entries are valid; the check reads
    /// only that many. The range used is always aggroRange.y.
    /// </summary>
    protected int GetPotentialCollisionsInRange()
    {
        //number of potential aggroed entities
        int potentialAggroedEntities;
        switch (aggroType)
        {
            case AggroType.SameRail:
                potentialAggroedEntities = Utils.EntitiesInRangeSameRail(myEntity, localData.aggroRange.y, enemyColliders, collisionMask);
                if(CanAggroNonRailEntities)
                    potentialAggroedEntities = Utils.EntitiesNotOnRails(myEntity, localData.aggroRange.y, enemyColliders, collisionMask, potentialAggroedEntities);
                break;
            case AggroType.AcrossRailsSquare:
                potentialAggroedEntities = Utils.EntitiesInRangeMultiRail(myEntity, localData.aggroRange.y, enemyColliders,collisionMask);
                break;
            case AggroType.Radius:
                potentialAggroedEntities = Utils.EntitiesInRangeCircle(myEntity, localData.aggroRange.y, enemyColliders, collisionMask);
                break;
            default:
                // Any AggroType without a case here throws.
                throw new ArgumentOutOfRangeException();
        }

        return potentialAggroedEntities;
    }
}
