/*
 * Shared core component for battle entities such as units and towers. It holds the entity's
 * identity (type, player, team, rail), finds its optional health, collision and animation
 * components in Awake, and tracks who it targets and who targets it. Initialize must run after
 * spawning: it takes a buff holder from BuffManager, places the entity on its rail, looks up team
 * data and adds any unlocked ability. Other components subscribe to the Action fields, which
 * OnDisable clears so a pooled object starts each life with no listeners. On death the flow is
 * OnDeath, Despawn, the death animation, then a downward fade before the object goes back to
 * ObjectPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Only one of these is allowed per GameObject, and clicking a child in the scene view selects this
/// object.
/// </summary>
[DisallowMultipleComponent]
[SelectionBase]
public class EntityBase : MonoBehaviour
{
    /// <summary>
    /// Set true by Initialize and by MakeAggroable, and false for the window that MakeUnaggroable
    /// opens.
    /// </summary>
    public bool IsAggroable
    {
        get;
        private set;
    }

    //required vars
    [NonSerialized] public EntityType type;
    [NonSerialized] public DamageType damageType;
    [NonSerialized] public int travelToRailId;
    /// <summary>
    /// Initialize uses this to fetch teamData from BattleManager.
    /// </summary>
    [NonSerialized] public int playerId;
    /// <summary>
    /// Null before Initialize and after OnDisable, and PathDirectionId then reports -1.
    /// </summary>
    [NonSerialized] public TeamData teamData;

    //rail position data. required because every entity uses rails for un-captured paths
    [NotEditable]
    public RailPositionData railPosition = new RailPositionData();

    //optional components
    [HideInNormalInspector]
    public AnimationBaker animationBaker;
    /// <summary>
    /// Found in Awake and null when the object has no EntityHealth. In that case IsAlive always
    /// returns true and Hit always returns false.
    /// </summary>
    [HideInNormalInspector]
    public EntityHealth health;
    [HideInNormalInspector]
    public CircleCollision collision;

    //can target?
    public bool attacksTowers = true;
    //play animations?
    public bool hasAnimations = true;

    //aggro
    [NotEditable]
    public EntityBase aggroTarget;
    /// <summary>
    /// These actions are invoked only by this class's methods. OnDisable nulls each one, so
    /// listeners from an earlier pooled life never fire again.
    /// </summary>
    public Action<EntityBase> onTargetSelectedAction;

    //death
    public Action onDeathAction;
    //kill
    public Action onKillAction;        
    public Action onFadeAwayAction;
    //entity events action
    public Action<bool> onTargetInRangeAction;
    //entity actions/chaining
    public Action<bool> onCanMoveAction;
    //when moving
    public Action onTransformUpdated;
    //visual updates
    public Action onBuffEffectsChanged;
    //targeted by other unit
    public Action<bool, EntityBase> onTargetedByAction;
    //hithit
    public Action<HitEntityData> onHitAction;
    /// <summary>
    /// Invoked before railPosition.railId changes, so listeners can still read the old rail.
    /// </summary>
    public Action<int> onChangedRails;
    //change death anim event to just despawn on player's state
    public bool overrideDeathFade = false;
    /// <summary>
    /// Spawned at death, offset by the prefab's own position.
    /// </summary>
    public GameObject spawnOnDeathPrefab = null;
    /// <summary>
    /// Defaults to this entity's own transform in Awake when left empty.
    /// </summary>
    public Transform impactSpawnPosition;
    public Transform[] attackSpawnPositions;
    /// <summary>
    /// When true, neither death path returns the object to ObjectPool.
    /// </summary>
    public bool dontRecycleOnDeath = false;

    /// <summary>
    /// Set while RemoveAttackers walks the attackers set. Each attacker's SetAggroTarget(null)
    /// calls back into OnTargetedBy(false, this), and removing from the HashSet mid-foreach would
    /// throw.
    /// </summary>
    private bool ignoreTargetedBy = false;
    /// <summary>
    /// Holds the entities whose aggroTarget is this one. A HashSet, so repeated TargetedBy(true)
    /// calls for the same attacker add it once.
    /// </summary>
    private readonly HashSet<EntityBase> attackers = new HashSet<EntityBase>();
    /// <summary>
    /// Taken from BuffManager in Initialize and handed back in Despawn. It is null outside that
    /// span, so AddBuff, RemoveBuff, HasBuff and HasBuffEffectType need a live entity.
    /// </summary>
    private EntityBuffHolder currBuffs;
    private bool isTowerType = false;
    //hit!
    private GameObject notification;

    //keyframe events

    private KeyFrameEvent animEventToExecute;
    /// <summary>
    /// currState, animEventToExecute and keyFrameCoroutine are used only by the legacy Animation
    /// path in PlayAnimation.
    /// </summary>
    private AnimationState currState;
    private Coroutine keyFrameCoroutine;

    public EntityBuffHolder CurrentBuffs
    {
        get { return currBuffs; }
    }

    public int PathDirectionId
    {
        get
        {
            // For example, teamData with teamId 1 gives 1, and no teamData gives -1.
            return teamData == null ? -1 : teamData.teamId;
        }
    }

    public float Radius
    {
        get
        {
            float radius = collision ? collision.radius : 0f;

            return radius;
        }
    }

    public bool isTower()
    {
        return isTowerType;
    }

    /// <summary>
    /// Components are looked up once here, so Initialize and later calls rely on these cached
    /// references.
    /// </summary>
    void Awake()
    {
        if (impactSpawnPosition == null)
        {
            impactSpawnPosition = transform;
        }

        collision = GetComponent<CircleCollision>();
        health = GetComponent<EntityHealth>();
        animationBaker = GetComponent<AnimationBaker>();

        isTowerType = GetComponent<EntityTower>() != null;
    }

    /// <summary>
    /// Clears subscribers and per-life references when the object is disabled. Initialize sets
    /// teamData and currBuffs again on the next use.
    /// </summary>
    void OnDisable()
    {
        onTargetSelectedAction = null;
        onDeathAction = null;
        onKillAction = null;
        onFadeAwayAction = null;
        onTargetInRangeAction = null;
        onCanMoveAction = null;
        onTargetedByAction = null;
        onHitAction = null;

        onTransformUpdated = null;
        onBuffEffectsChanged = null;
        onChangedRails = null;

        aggroTarget = null;
        teamData = null;
        currBuffs = null;
    }

    void OnDestroy()
    {
        //no unity references
        health = null;
        collision = null;
    }

    public bool IsAlive()
    {
        // Health of exactly 0 counts as dead.
        return health == null || health.currHealth > 0f;
    }

    public float GetCurrentHealth()
    {
        return health != null ? health.currHealth : 0f;
    }

    public float GetTotalHealth()
    {
        // Returning 1 without health means a current/total ratio comes out as 0 instead of a
        // division by zero.
        return health != null ? health.MaxHealth : 1f;
    }

    /// <summary>
    /// Call after moving so the collision grid tile stays current before listeners react to the new
    /// position.
    /// </summary>
    public void TransformUpdated()
    {
        //move collision grid!
        if (collision != null && collision.enabled)
        {
            collision.UpdateCollisionTile();
        }

        //do the on transform updated func?
        if (onTransformUpdated != null)
        {
            onTransformUpdated.Invoke();
        }
    }

    public void Turn(Vector3 forward)
    {
        // For example, forward (1,1,0) gives yaw 90 with a downward pitch. Keeping only Y leaves
        // the flat rotation (0,90,0).
        Quaternion lookRotation = Quaternion.LookRotation(forward);
        //force Y rotation, remove X or Z rotation
        lookRotation.eulerAngles = new Vector3(0, lookRotation.eulerAngles.y, 0);

        transform.rotation = lookRotation;
    }

    /// <summary>
    /// The collision is enabled or disabled first, as the request says, before any rail placement
    /// that updates the collision grid.
    /// </summary>
    public void Initialize(EntityIntializeInfo intializeInfo)
    {
        //don't target me yet!
        if (collision != null)
        {
            collision.enabled = intializeInfo.enableCollision;
        }

        MakeAggroable();
        currBuffs = SingletonMonobehavior<BuffManager>.Instance.GetBuffHolder();

        type = intializeInfo.type;
        damageType = intializeInfo.damageType;
        gameObject.layer = intializeInfo.layer;
        playerId = intializeInfo.playerId;
        travelToRailId = intializeInfo.travelToRailId;
        railPosition.railId = intializeInfo.railId;

        //if enemy, set railId
        if (railPosition.railId >= 0)
        {
            SingletonMonobehavior<RailManager>.Instance.PositionOnRail(intializeInfo.railId, transform.position, railPosition);

            //update my grid position
            if (collision != null && collision.enabled)
            {
                SingletonMonobehavior<RailManager>.Instance.UpdateCollision(collision, railPosition);
            }
        }

        // Set before SendMessage below, so OnTeamSelected receivers can read the team.
        teamData = SingletonMonobehavior<BattleManager>.Instance.GetPlayerTeamData(playerId);

        //check for entity ability
        if (SingletonMonobehavior<PlayerDataManager>.Exists)
        {
            System.Type unitAbility = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetUnitAbility(type);
            int abilityLevel = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetCurrentAbilityLevel(type);
            // The ability component is added only when its level is above 0. The data lookup below
            // still runs and configures whatever AbilityBase the object has, whether added here or
            // already on the prefab.
            if (unitAbility != null && abilityLevel > 0)
            {
                gameObject.AddComponent(unitAbility);
            }
            string unitAbilityName = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetUnitAbilityName(type);
            if (SingletonMonobehavior<DataProvider>.Exists && unitAbilityName != null)
            {
                AbilityData aData = SingletonMonobehavior<DataProvider>.Instance.AbilityData.GetAbilityData(
                    unitAbilityName, abilityLevel);
                AbilityBase aBase = gameObject.GetComponent<AbilityBase>();
                if (aBase != null)
                {
                    aBase.SetAbilityData(aData);
                }
            }
        }

        // Unity calls OnTeamSelected on every MonoBehaviour of this GameObject. With the default
        // options, it logs an error if none has that method.
        SendMessage("OnTeamSelected");

        //update current position
        TransformUpdated();
    }

    public void ChangeRails(int newRailId)
    {
        onChangedRails?.Invoke(newRailId);
        railPosition.railId = newRailId;
    }

    /// <summary>
    /// The attackers set is updated before listeners are notified, so they see the current set.
    /// </summary>
    public void TargetedBy(bool isTargeting, EntityBase attacker)
    {
        OnTargetedBy(isTargeting, attacker);

        onTargetedByAction?.Invoke(isTargeting, attacker);
    }

    public void TargetInRange(bool inRange)
    {
        //targets
        if (onTargetInRangeAction != null)
        {
            onTargetInRangeAction.Invoke(inRange);
        }
    }

    public void CanMove(bool canMove)
    {
        if (onCanMoveAction != null)
        {
            onCanMoveAction.Invoke(canMove);
        }
    }

    /// <summary>
    /// Returning early on the same target avoids duplicate targeted-by notifications. The old
    /// target is released before the new one is registered, and listeners also receive null when
    /// aggro is dropped.
    /// </summary>
    public void SetAggroTarget(EntityBase newTarget)
    {
        if (newTarget == aggroTarget)
        {
            return;
        }

        //notify old
        if (aggroTarget != null)
        {
            aggroTarget.TargetedBy(false, this);
        }

        //notify new
        aggroTarget = newTarget;

        onTargetSelectedAction?.Invoke(newTarget);

        if (aggroTarget != null)
        {
            aggroTarget.TargetedBy(true, this);
        }
        else
        {
            // With no target left, the entity is told it may move again.
            CanMove(true);
        }
    }

    /// <summary>
    /// Returns false when the entity is already dead or has no health. For example, damage 10 with
    /// a received-damage modifier of 1.5 reaches health.Hit as 15, and onHitAction fires only if
    /// that hit lands.
    /// </summary>
    public bool Hit(HitEntityData hitData)
    {
        //dead?
        if (!IsAlive())
        {
            return false;
        }

        float damageModifier = 1;
        damageModifier = SingletonMonobehavior<BattleManager>.Instance.GetVariableModer(Globals.VariableKey_DamageRecieved);

        hitData.damage = hitData.damage * damageModifier;

        bool hitTarget = false;
        if (health != null)
        {
            hitTarget = health.Hit(hitData);
        }

        if (hitTarget && onHitAction != null)
        {
            onHitAction.Invoke(hitData);
        }

        return hitTarget;
    }

    public void SetHealth(float newHealth, bool flash)
    {
        if (health != null)
        {
            health.SetHealth(newHealth, flash);
        }
    }

    /// <summary>
    /// Attackers are released first so no unit keeps aiming at this one. Buff effects are cleared
    /// while the holder still exists, and only then is the holder recycled. The
    /// SetAggroTarget(null) step calls CanMove(true), which the CanMove(false) right after
    /// overrides. Kill listeners fire before death listeners, and pass unitKilled false to remove
    /// the entity without a kill.
    /// </summary>
    public void Despawn(bool unitKilled = true)
    {
        //stop aggro
        RemoveAttackers();
        //remove buffs
        RemoveBuffEffects();
        //stop target
        SetAggroTarget(null);
        //turn off collision
        if (collision != null)
        {
            collision.enabled = false;
        }
        //turn off movement
        CanMove(false);
        if (currBuffs != null)
        {
            SingletonMonobehavior<BuffManager>.Instance.RecycleBuffHolder(currBuffs);
            currBuffs = null;
        }
        //broadcast death or kill
        if (unitKilled)
        {
            onKillAction?.Invoke();
        }
        onDeathAction?.Invoke();
    }

    public void OnDeath()
    {
        hideNotification();
        // Despawn runs before the spawn and the animation, so the entity is already detached from
        // targeting and buffs when the death visuals start.
        Despawn();

        //anti spawning  bug
        if (spawnOnDeathPrefab != null)
        {
            ObjectPool.Spawn(spawnOnDeathPrefab, transform.position + spawnOnDeathPrefab.transform.position, Quaternion.identity);
        }

        //play dying anim
        EventDelegate onDeath = new EventDelegate(RecycleObject);
        // The keyframe event calls RecycleObject partway through the death clip.
        float animTime = PlayAnimation(Globals.AnimationKey_Death, WrapMode.ClampForever, new KeyFrameEvent(onDeath));

        //was dead anim!
        if (animTime == 0f)
        {
            FadeAndRecycleObject();
        }
    }

    public void OnTargetedBy(bool targetting, EntityBase entity)
    {
        //check for ignore!
        if (ignoreTargetedBy)
        {
            return;
        }

        if (targetting)
        {
            attackers.Add(entity);
        }
        else
        {
            attackers.Remove(entity);
        }
    }

    /// <summary>
    /// Reentrant callbacks are blocked during the loop, and the set is emptied afterwards in one
    /// step.
    /// </summary>
    public void RemoveAttackers()
    {
        //disable future aggro
        ignoreTargetedBy = true;
        //loop me
        foreach (EntityBase a in attackers)
        {
            //remove any unit aggroed on me
            a.SetAggroTarget(null);
        }
        //delete units, handled by recycle
        attackers.Clear();
        //enable aggro
        ignoreTargetedBy = false;
    }

    /// <summary>
    /// Drops all current attackers, then schedules MakeAggroable after time via InvokeAsCoroutine
    /// on this component.
    /// </summary>
    public void MakeUnaggroable(float time)
    {
        RemoveAttackers();
        IsAggroable = false;

        this.InvokeAsCoroutine(MakeAggroable, time);
    }

    public void MakeAggroable()
    {
        IsAggroable = true;
    }

    public void AddBuff(EntityBuffData newBuff)
    {
        currBuffs.AddBuff(newBuff, this);

        UpdateBuffEffects();
    }

    public void RemoveBuff(EntityBuffData removeBuff)
    {
        currBuffs.RemoveBuff(removeBuff, this);

        UpdateBuffEffects();
    }

    public bool HasBuffHolder()
    {
        return currBuffs != null;
    }

    public bool HasBuff(EntityBuffData hasThisBuff)
    {
        return currBuffs.HasBuff(hasThisBuff, this);
    }

    /// <summary>
    /// Animation speed is the inverse of the speed buff field. For example, a field value of 2
    /// gives a playback speed of 0.5.
    /// </summary>
    void UpdateBuffEffects()
    {
        onBuffEffectsChanged?.Invoke();

        //do gameplay effects
        float animationMult = 1f / SingletonMonobehavior<PersistentDataManager>.Instance.GetBuffFieldEffect(currBuffs, Globals.BuffField_Speed);
        if (animationBaker)
        {
            animationBaker.PlaybackSpeed = animationMult;
        }
    }

    public bool HasBuffEffectType(BuffType effectType)
    {
        return currBuffs.HasBuffType(effectType);
    }

    public void RemoveBuffEffects()
    {
        // Returns early when no BuffManager exists, so there is no holder service to clear into.
        if (!SingletonMonobehavior<BuffManager>.Exists)
        {
            return;
        }

        if (currBuffs != null)
        {
            currBuffs.Clear(this);
        }
    }

    public void RecycleObject()
    {
        FadeAndRecycleObject();
    }

    /// <summary>
    /// Only acts while active in the hierarchy, since StartCoroutine cannot run on an inactive
    /// object. With overrideDeathFade set, the object is recycled at once instead of sinking.
    /// </summary>
    public void FadeAndRecycleObject()
    {
        onFadeAwayAction?.Invoke();

        //recycle time?
        if (gameObject.activeInHierarchy)
        {
            if (overrideDeathFade)
            {
                //whoa vFX?
                if (!dontRecycleOnDeath)
                {
                    ObjectPool.Recycle(gameObject);
                }
            }
            else
            {
                GenericBattleData battleInfo = SingletonMonobehavior<BattleManager>.Instance.GetBattleData();
                //coroutine fade
                StartCoroutine(fadeTIme(battleInfo.unitDeathFadeTime, battleInfo.unitDeathFadeSpeed));
            }
        }
    }

    /// <summary>
    /// Movement stops first. If an end clip exists, the start clip plays once and the end clip then
    /// loops after the start clip's length; otherwise the start clip loops.
    /// </summary>
    public void PlayVictory()
    {
        EntityMovement entityMovement = GetComponent<EntityMovement>();
        if (entityMovement)
        {
            entityMovement.SetMove(false);
        }

        if (HasAnimation(Globals.AnimationKey_VictoryEnd))
        {
            float animTime = PlayAnimation(Globals.AnimationKey_VictoryStart, WrapMode.Once);
            this.InvokeAsCoroutine(handleEndStates, animTime);
        }
        else
        {
            PlayAnimation(Globals.AnimationKey_VictoryStart, WrapMode.Loop);
        }
    }

    void handleEndStates()
    {
        PlayAnimation(Globals.AnimationKey_VictoryEnd, WrapMode.Loop);
    }

    /// <summary>
    /// Moves the entity down by fadeSpeed per second until fadeTime runs out. For example, 1 second
    /// at speed 2 sinks it about 2 units, then it is recycled.
    /// </summary>
    IEnumerator fadeTIme(float fadeTime, float fadeSpeed)
    {
        while (fadeTime > 0)
        {
            Transform me = transform;
            Vector3 newPosition = me.position - Vector3.up * fadeSpeed *
                                  Time.deltaTime;
            me.position = newPosition;
            fadeTime -= Time.deltaTime;
            yield return null;
        }

        if (!dontRecycleOnDeath)
        {
            ObjectPool.Recycle(gameObject);
        }
    }

    /// <summary>
    /// AnimationBaker takes priority over a legacy Animation component, here and in the methods
    /// below.
    /// </summary>
    public bool IsAnimationPlaying
    {
        get
        {
            if (animationBaker)
            {
                return animationBaker.isPlaying;
            }
            if (GetComponent<Animation>())
            {
                return GetComponent<Animation>().isPlaying;
            }

            return false;
        }
    }

    /// <summary>
    /// For example, state time 0.5 with length 2 gives 0.25. With no known animation it reports 1,
    /// as if finished.
    /// </summary>
    public float GetCurrentAnimationProgress()
    {
        if (animationBaker)
        {
            return animationBaker.GetCurrentAnimationProgress();
        }
        if (GetComponent<Animation>() && currState != null)
        {
            return currState.time / currState.length;
        }

        return 1f;
    }

    public string CurrentAnimationString()
    {
        if (animationBaker)
        {
            return animationBaker.CurrentAnimation;
        }
        if (GetComponent<Animation>() && currState != null)
        {
            return currState.name;
        }

        return string.Empty;
    }

    public bool IsVariantAnimation
    {
        get
        {
            if (animationBaker)
            {
                return animationBaker.IsVariant;
            }

            return false;
        }
    }

    public bool HasAnimation(string anim)
    {
        if (animationBaker)
        {
            return animationBaker.HasAnimation(anim);
        }
        if (GetComponent<Animation>())
        {
            return GetComponent<Animation>()[anim] != null;
        }

        return false;
    }

    /// <summary>
    /// Returns the clip length in seconds, or 0 when nothing could play. On the legacy path, any
    /// pending keyframe coroutine is stopped so an old event cannot fire during the new clip. The
    /// event fires at length times _percentToFireEvent, so a 2 second clip at 0.5 fires at 1
    /// second. wrapMode is set on the whole Animation component, and a missing clip leaves
    /// currState null.
    /// </summary>
    public float PlayAnimation(string anim, WrapMode mode = WrapMode.Loop, KeyFrameEvent keyFrameEvent = null, bool playVariant = false)
    {
        if (animationBaker)
        {
            return animationBaker.Play(anim, mode, keyFrameEvent, playVariant);
        }
        if (GetComponent<Animation>())
        {
            animEventToExecute = keyFrameEvent;
            if (keyFrameCoroutine != null) StopCoroutine(keyFrameCoroutine);
            GetComponent<Animation>().wrapMode = mode;
            AnimationState animationState = GetComponent<Animation>()[anim];

            float time = 0;
            if (animationState)
            {
                GetComponent<Animation>().Play(anim);
                time = animationState.length;

                if (animEventToExecute != null)
                {
                    float keyFrameTime = time * animEventToExecute._percentToFireEvent;
                    keyFrameCoroutine = this.InvokeAsCoroutine(CallKeyFrameEvent, keyFrameTime);
                }
            }
            currState = animationState;

            return time;
        }

        return 0f;
    }

    #region notifications
    /// <summary>
    /// Spawns the tower attack marker once, parented to this entity and raised by the health bar
    /// offset when health exists. Later calls do nothing while it is shown.
    /// </summary>
    public void showNotification()
    {
        if (notification == null)
        {
            notification = ObjectPool.Spawn(SingletonMonobehavior<BattleManager>.Instance.battlePrefabs.towerAttack, transform.position);
            notification.transform.parent = transform;
            if (health != null)
            {
                notification.transform.position += health.healthBarOffset;
            }
        }
    }

    /// <summary>
    /// Returns the marker to ObjectPool and forgets it, so showNotification can spawn a fresh one.
    /// </summary>
    public void hideNotification()
    {
        if (notification != null)
        {
            ObjectPool.Recycle(notification);
            notification = null;
        }
    }

    /// <summary>
    /// Runs the event stored by the last legacy PlayAnimation call. It is scheduled from there, and
    /// it is public so it can be called directly as well.
    /// </summary>
    public void CallKeyFrameEvent()
    {
        if (animEventToExecute != null)
        {
            animEventToExecute._onNotify.Execute();
        }
    }
    #endregion
}
