using DarkTonic.MasterAudio;
using UnityEngine;
using System;
using System.Collections;

[DisallowMultipleComponent]
[RequireComponent(typeof(EntityBase))]
public class EntityAttack : MonoBehaviour
{
    /// <summary>
    /// Tracking runs 10 times per second, while aiming runs every frame.
    /// </summary>
    protected const float TimeBetweenTargetTracking = 0.1f;

    //Tolerance when checking if we are aimed at the target
    private static float fractionTolerance = 0.05f;

    //Data
    protected EntityAttackSharedData sharedData;
    protected EntityAttackLocalData localData = new EntityAttackLocalData();

    protected EntityBase myEntity;

    protected KeyFrameEvent attackKeyFrameEvent;
    [Range(0.0f,1.0f)] public float chanceToPlayVariant = 0.5f;
    //attack gameplay	        
    private bool inRange;
    private float targetRadius;

    float timeLastAttack = 0.0f; //cooldown
    float timeAttackStarted = 0.0f;

    public float additionalAttackPower;

    public GameObject BulletPrefab; //Particle bullet AKA proyectile

    public Transform bulletSpawnTrans; //bullet spawn position, it is not necessary but if so it is by default the same position as its parent.

    //sound
    public string attackSound; // Name of the sound clip to be cued.
    [Range(0, 3)] public float attackSoundDelay;
    public string attackSoundAlternate; // Name of the sound clip to be cued. (alternate)
    [Range(0, 3)] public float attackSoundDelayAlternate;
    //for bullets
    public string damageSound; // Name of the sound clip to be cued.

    bool lockedOnTarget = false;
    protected bool moveableEntity = false;

    public bool InRange
    {
        get
        {
            return inRange;
        }

        protected set
        {
            inRange = value;
        }
    }

    public Action preFireAbility;
    public Action postFireAbility;
    public Action postAttackAbility;
    public Action alternateFireAbility;

    #region Script lifecycle

    protected virtual void Awake()
    {
        if (bulletSpawnTrans == null)
        {
            bulletSpawnTrans = gameObject.transform;
        }

        myEntity = GetComponent<EntityBase>();

        // Entities without EntityMovement aim every frame instead of only while in range.
        moveableEntity = GetComponent<EntityMovement>() != null;
    }

    void OnDestroy()
    {
        myEntity = null;
        bulletSpawnTrans = null;
    }

    public void OnTeamSelected()
    {
        BattleManager.Instance.GetEntityLocalData(myEntity, localData);

        BattleManager battleManager = BattleManager.Instance;
        // sharedData is null until this runs. The tracking and aiming code depends on it.
        battleManager.GetEntitySharedData(myEntity, out sharedData);
        // When aiming is not required, the aim coroutines never start, so this stays true.
        lockedOnTarget = !sharedData.mustAimAtTarget;

        EventDelegate eventDelegate = new EventDelegate(OnAttack);
        attackKeyFrameEvent = new KeyFrameEvent(eventDelegate, sharedData.onContactPerc, sharedData.onContactPercVariant);
    }

    protected void OnBuffEffectChanged()
    {
        // Reloaded so buffs change range and cooldown.
        BattleManager.Instance.GetEntityLocalData(myEntity, localData);
    }

    protected virtual void OnEnable()
    {
        if (myEntity != null)
        {
            myEntity.onTargetSelectedAction += OnSelectTarget;

            myEntity.onBuffEffectsChanged += OnBuffEffectChanged;
        }
    }

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        if (localData == null)
            return;

        Utils.GizmosDrawCircleXz(transform.position, localData.attackRange.x, true);

        Utils.GizmosDrawCircleXz(transform.position, localData.attackRange.y, true);
    }

    private void OnDisable()
    {
        // Tracking resumes only when a target is selected again.
        StopAllCoroutines();
    }
    #endregion

    //gets called when a new target has been selected
    protected virtual void OnSelectTarget(EntityBase targetEntity)
    {
        if (targetEntity)
        {
            targetRadius = targetEntity.Radius;

            float a = Time.time - timeLastAttack;

            // Remaining cooldown. For example, a 2 s interval with the last attack 0.5 s ago gives
            // 1.5, and it never goes below 0.
            float timeForNextAttack = localData.timeBetweenAttacks - a;
            timeForNextAttack = Mathf.Max(0f, timeForNextAttack);

            TrackCurrentTargetAttack(timeForNextAttack);
        }
        else
        {
            // Losing the target ends tracking and aiming.
            StopAllCoroutines();
        }
    }

    protected Vector3 GetTargetDirection2D(EntityBase target)
    {
        Vector3 targetDir2D = target.transform.position - myEntity.transform.position;
        targetDir2D.y = 0.0f;

        return targetDir2D;
    }

    //Repeating - handles the tracking of target
    public void TrackTarget()
    {
        EntityBase curTarget = myEntity.aggroTarget;
        if (!curTarget)
            return;

        Vector3 targetDir2D = GetTargetDirection2D(curTarget);
        // This is the plain XZ distance, not squared, compared directly with the range bounds.
        float distToOtherSq = targetDir2D.magnitude;
        

        //Indirect Token move/attack accepted
        {
            // In range when x - radius < distance < y + radius. For example, range (0,1) with
            // radius 0.5 accepts any distance under 1.5.
            bool overMinDist = distToOtherSq < localData.attackRange.y + targetRadius;
            bool underMaxDist = distToOtherSq > localData.attackRange.x - targetRadius;
            bool inRange = underMaxDist && overMinDist;

            // Only the transition out is reported, so TargetInRange(false) is not sent on every
            // tick.
            if (!inRange && this.inRange)
            {
                this.inRange = false;
                myEntity.TargetInRange(false);
            }

            if (!inRange)
               return; 
        }

        //shortest uninterrupted path to the target does not have gameplay obstacles - can activate attack from further away
        this.inRange = !Physics.Linecast(myEntity.transform.position, curTarget.transform.position, Layer.AttackBarrier.GetBit());
        // Any AttackBarrier collider between the two positions blocks the attack. This is reported
        // on every tick while within distance.
        myEntity.TargetInRange(this.inRange);

        if (curTarget.isTower())
        {
            // Against towers, movement stops while in range and resumes otherwise.
            myEntity.CanMove(!this.inRange);
        }

        // Because timeAttackStarted starts at 0, no attack can begin before Time.time exceeds
        // timeBetweenAttacks.
        bool alreadyStartedAttack = Time.time - timeAttackStarted > localData.timeBetweenAttacks;
        // lockedOnTarget stays true when aiming is not required. Otherwise the aim coroutines set
        // it.
        if (!this.inRange || !lockedOnTarget || !alreadyStartedAttack)
            return;
        
        //--- Will do the actual attack because all conditions are correct
        StopAllCoroutines();

        //Rotate to face & event
        AttackTarget();


        timeAttackStarted = Time.time;
    }

    private void AimAtTarget()
    {
        if (myEntity.aggroTarget == null)
            return;

        Vector3 targetedDir2D = GetTargetDirection2D(myEntity.aggroTarget);

        lockedOnTarget = IsAimedAtTarget(targetedDir2D);
    }

    protected virtual bool IsAimedAtTarget(Vector3 targetDir2D)
    {
        bool aimed = RotateToFaceTarget(targetDir2D);
        return aimed;
    }

    protected virtual bool RotateToFaceTarget(Vector3 targetDir)
    {
        Vector3 entityForward = myEntity.transform.forward;

        bool lockedAttack;

        targetDir.Normalize();

        //Just clamp how much you can turn towards the target - don't worry about if it is fully locked on
        float maximumTurnAmount = sharedData.attackMaxTurnDegrees * Time.deltaTime;
        Vector3 nextAim = UtilsMath.Vector3RotateTo(entityForward, targetDir, maximumTurnAmount);
        myEntity.Turn(nextAim);

        //Check if we are loosely locked on
        float dotResult = Vector3.Dot(entityForward, targetDir);

        // Compares the facing from before this frame's turn. 0.95 on unit vectors is about 18
        // degrees off target. A zero direction gives a dot of 0, so the entity is not locked.
        lockedAttack = dotResult >= 1.0f - fractionTolerance + float.Epsilon;

        return lockedAttack;
    }

    //Bullet spawn position
    protected virtual Vector3 GetBulletSpawnPosition()
    {
        return bulletSpawnTrans.position;
    }

    //Override this if to call FireAtTarget()
    protected virtual void AttackTarget()
    {
        myEntity.CanMove(false);

        if (!myEntity.IsAlive())
            return;

        bool variant = false;
        string sound = attackSound;
        float delay = attackSoundDelay;

        if (!string.IsNullOrEmpty(attackSoundAlternate) && UnityEngine.Random.Range(0f, 1f) < chanceToPlayVariant)
        {
            variant = true;
            sound = attackSoundAlternate;
            delay = attackSoundDelayAlternate;
        }

        //Play attack effect
        if (!string.IsNullOrEmpty(sound))
            MasterAudio.PlaySound3DAndForget(sound, bulletSpawnTrans, false, 1f, 1f, delay);

        float repeatRateSec = 0f;

        if (myEntity.hasAnimations)
        {
            repeatRateSec = myEntity.PlayAnimation(AnimationNames.ATTACK, WrapMode.Once,
                    attackKeyFrameEvent, variant);
        }
        else
        {
            //If no animations - simply fire on script instead
            OnAttack();
        }

        //stop animation after finish attack - even if coroutine was interrupted
        StopAllCoroutines();

        // The StopAllCoroutines above also ended tracking and aiming. OnFinishAttack restarts them
        // after the animation length, or after 0 without animations.
        this.InvokeAsCoroutine(OnFinishAttack, repeatRateSec);
    }


    protected virtual void OnAttack()
    {
        // Runs from the keyframe event during the attack animation, or directly when there are no
        // animations. postFireAbility runs after either kind of fire.
        if (preFireAbility != null)
            preFireAbility();

        if (alternateFireAbility != null)
        {
            alternateFireAbility();

            if (postFireAbility != null)
                postFireAbility();
        }
        else
        {
            Fire();

            if (postFireAbility != null)
                postFireAbility();
        }
    }

    public void FireAtTarget(EntityBase attacker, EntityBase target)
    {
        if (BulletPrefab == null) { return; }

        if (target == null) { return; }

        //Spawn an instance
        GameObject bullet = ObjectPool.Spawn(BulletPrefab, GetBulletSpawnPosition(), Quaternion.identity);

        //if set dynamic scale, affects bullet behavior
        Transform bulletComponent = bullet.transform;
        // Restores the prefab's scale so a scale left on the spawned instance does not carry over.
        bulletComponent.localScale = BulletPrefab.transform.localScale;

        Utils.LookAtWithOffset(bulletComponent, BulletPrefab.transform.localRotation, target.transform.position);

        // Set the object layer to the same as the particle
        bullet.layer = gameObject.layer;

        // Get the particle attributes
        BulletBase bulletAttr = bullet.GetComponent<BulletBase>();
        if (bulletAttr == null)
        {
            Debug.Log("Bullet Prefab to EntityAttack is null");
            return;
        }
        bulletAttr.setDamageSound(damageSound);
        bulletAttr.enabled = true;
        bulletAttr.GetUpgradeData(myEntity);
        bulletAttr.additionalBulletPower = additionalAttackPower;
        bulletAttr.AddAdditionalBulletPower();
        bulletAttr.Fired(attacker, target);
   
    }
    public void Fire()
    {
        FireAtTarget(myEntity, myEntity.aggroTarget);
    }

    public void ResetLastAttackTime()
    {
        // With 0, a later target selection finds no cooldown left once Time.time reaches the
        // interval.
        timeLastAttack = 0f;
    }

    protected virtual void OnFinishAttack()
    {
        //Start cooldown
        timeLastAttack = Time.time;

        // A completed attack always waits the full interval.
        float timeForNextAttack = localData.timeBetweenAttacks;

        TrackCurrentTargetAttack(timeForNextAttack);

        // Pairs with CanMove(false) in AttackTarget.
        myEntity.CanMove(true);

        if (postAttackAbility != null)
            postAttackAbility();
    }

    #region private functions

    void TrackCurrentTargetAttack(float timeForNextAttack)
    {
        // Coroutines cannot be started on an inactive object.
        if (!gameObject.activeInHierarchy)
            return;

        // Keeps a single tracking loop running.
        StopAllCoroutines();

        //Keep tracking the target - also will start an attack once target is in range and rotation has been completed
        Coroutine coroutine = this.InvokeRepeatingAsCoroutine(TrackTarget, 0.0f, TimeBetweenTargetTracking);

        // Reset without notifying the entity; the next tracking tick reports the real state.
        inRange = false;

        //We don't need to aim at target if the bullet is perfectly tracked on to the target
        if (sharedData.mustAimAtTarget)
        {
            // Every new tracking cycle must aim again before it can attack.
            lockedOnTarget = false;

            //Only moving towers need to aim - faster cpu wise
            if (moveableEntity)
                StartCoroutine(AimWhileInRange());
            else
                StartCoroutine(TargetStillAttacking());
        }
    }

    //Aims at the target only while it is in range
    IEnumerator AimWhileInRange()
    {
        // Ends as soon as the target is cleared or destroyed.
        while (myEntity.aggroTarget)
        {
            if (inRange)
                AimAtTarget();

            yield return null;
        }
    }

    //Keeps aiming at the target while there is one
    IEnumerator TargetStillAttacking()
    {
        while (myEntity.aggroTarget)
        {
            AimAtTarget();

            yield return null;
        }
    }
    #endregion

}
