/*
 * Drives a battle entity along rails every frame. OnTeamSelected loads shared and local movement
 * data, builds the RailCollisionMoveData with a combined friend and enemy collision mask, and
 * requests movement. SetMove starts or stops a coroutine that calls Move and then Animate each
 * frame while shouldMove is set. Move advances the entity through RailManager and sets isRunning,
 * which Animate reads to choose a looping animation. Entity events hooked in OnEnable refresh
 * speed on buff changes, forward rail switches and broadcast kill and death commands.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

[Serializable]
public class EntityMovementSharedData
{
    /// <summary>
    /// Degrees per second: Move scales it by Time.deltaTime, so at a 0.02 s frame the default
    /// allows 0.8 degrees of turn.
    /// </summary>
    public float moveMaxTurnDegrees = 40;
}
[Serializable]
public class EntityMovementLocalData
{
    /// <summary>
    /// Caps currMoveSpeed, seeds the initial look-ahead distance and sets the scale of the running
    /// threshold in Move.
    /// </summary>
    public float moveSpeed = .5f;
    /// <summary>
    /// Added to currMoveSpeed as acceleration times deltaTime each frame, so from rest the default
    /// 2.25 reaches the 0.5 cap in about 0.22 s.
    /// </summary>
    public float moveAcceleration = 2.25f;
}
[DisallowMultipleComponent, RequireComponent(typeof(EntityBase),typeof(CircleCollision))]
public class EntityMovement : MonoBehaviour
{
    #region Constants
    const float TimeBetweenTargetDirectionChecks = .2f;
    const float TimeBetweenGridlockChecks = 0.2f;
    /// <summary>
    /// Fraction of a full-speed frame's distance an entity must cover to count as running: at speed
    /// 0.5 and a 0.02 s frame the threshold is 0.5 * 0.02 * 0.2 = 0.002.
    /// </summary>
    const float moveDeltaForRun = .2f;
    #endregion

    #region Properties (public)
    /// <summary>
    /// Filled by OnTeamSelected and stays null until then, while Move reads it every frame.
    /// </summary>
    protected EntityMovementSharedData sharedData;
    /// <summary>
    /// Read by OnKill for goldOnDeath; assigned at the end of OnTeamSelected.
    /// </summary>
    protected EntitySpawnableData data;

    [HideInNormalInspector]
    public EntityBase myEntity;
    public EntityType myEntityType;
    public string deathSound;
    [Range(0,3)]
    public float deathSoundDelay;

    RailCollisionMoveData moveData;
    public RailCollisionMoveData MoveData
    {
        get { return moveData; }
        set { moveData = value; }
    }
    [HideInNormalInspector]
    public float currMoveSpeed;

    [HideInNormalInspector]
    public bool shouldMove;
    #endregion

    #region Properties (private)
    /// <summary>
    /// Filled in place by GetEntityLocalData, and filled again whenever buff effects change.
    /// </summary>
    protected EntityMovementLocalData localData = new EntityMovementLocalData();
    CircleCollision myCircleCollider;
    bool isRunning;
    int collisionMask;
    #endregion

    public int towerAreaSpaceUsage = 1;
    void Awake()
    {
        myEntity = GetComponent<EntityBase>();
        myCircleCollider = GetComponent<CircleCollision>();
    }
    void OnEnable()
    {
        // OnDisable removes this same set of handlers, so repeated enable cycles do not stack
        // subscriptions.
        myEntity.onCanMoveAction += SetMove;
        myEntity.onBuffEffectsChanged += OnBuffEffectChanged;
        myEntity.onDeathAction += OnDeath;
        myEntity.onKillAction += OnKill;
        myEntity.onChangedRails += OnChangedRails;
    }
    void OnDisable()
    {
        myEntity.onCanMoveAction -= SetMove;
        myEntity.onBuffEffectsChanged -= OnBuffEffectChanged;
        myEntity.onDeathAction -= OnDeath;
        myEntity.onKillAction -= OnKill;
        myEntity.onChangedRails -= OnChangedRails;
    }

    #region Enter (old mechanic)
    void ResetExplosiveAttack()
    {
        EntityAttack att = GetComponent<EntityAttack>();
        if(att != null)
        {
            att.additionalAttackPower = 0;
        }
    }
    #endregion

    public void OnTeamSelected()
    {
        BattleManager.Instance.GetEntitySharedData<EntityMovementSharedData>(myEntity, out sharedData);
        BattleManager.Instance.GetEntityLocalData<EntityMovementLocalData>(myEntity, localData);

        myEntityType = myEntity.type;

        int myPlayerId = myEntity.playerId;
        int enemyCollisionMask = Utils.GetPlayerEnemyMask(myPlayerId, true, true, true);
        int friendCollisionMask = Utils.GetPlayerFriendMask(myPlayerId, true, false, true);
        // The enemy and friend masks are ORed so rail movement collides with both sides.
        collisionMask = enemyCollisionMask| friendCollisionMask;
        // The look-ahead distance is taken from moveSpeed only here; later buff refreshes of
        // localData do not change it.
        moveData = new RailCollisionMoveData()
        {
            directionId = myEntity.PathDirectionId,
            moveLookAheadDist = localData.moveSpeed,
            collision = myCircleCollider,
            collisionMask = collisionMask,
            overrideRailId = myEntity.travelToRailId
        };

        // Movement starts only if a battle is going, because SetMove ANDs the request with
        // BattleManager.battleGoing.
        SetMove(true);

        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandUnitCreated(myEntity.playerId, this));
        SingletonMonobehavior<BattleManager>.Instance.GetEntitySharedData<EntitySpawnableData>(myEntity, out data);

        
    }

    public int GetEntityCurrentRail() {
        return moveData.railId;
    }

    #region Methods (Callbacks and Delegates)
    public void OnTouchDown(Vector2 touch)
    {
        if (myEntity.playerId != 0) return;
    }

    public void OnTouchUp(Vector2 touch)
    {
    }

    public void OnDraggingStart(DragInfo dragInfo)
    {
    }

    public void OnDragging(DragInfo dragInfo)
    {
    }

    public void OnDraggingEnd(DragInfo dragInfo)
    {
    }

    /// <summary>
    /// Sets the override rail to the first of the current rail's rightEntities when newRailID is 0,
    /// otherwise to the last; if there is one switcher or none, nothing changes.
    /// </summary>
    void ChangeRails(int newRailID) {
        var myRail = SingletonMonobehavior<RailManager>.Instance.GetRailFromId(moveData.railId);
        var myCurrentRailSwitchers = myRail.rightEntities;

        if(myCurrentRailSwitchers!=null && myCurrentRailSwitchers.Length>1) {
            if (newRailID == 0) {
                moveData.overrideRailId = myCurrentRailSwitchers[0].RailId;
            } else {
                moveData.overrideRailId = myCurrentRailSwitchers[myCurrentRailSwitchers.Length - 1].RailId;
            }
        }
    }

    void OnChangedRails(int newRailID) {
        SingletonMonobehavior<RailManager>.Instance.SwitchRails(myEntity, newRailID);
    }

    void OnBuffEffectChanged()
    {
        BattleManager.Instance.GetEntityLocalData<EntityMovementLocalData>(myEntity, localData);
    }

    public void SetMove(bool entityShouldMove)
    {
        // The comparison uses the raw request, before it is combined with battleGoing.
        if (shouldMove == entityShouldMove) return;
        entityShouldMove = entityShouldMove && BattleManager.battleGoing;
        shouldMove = entityShouldMove;
        if (shouldMove)
        {
            StartMovementCoroutines();
        }
        else
        {
            StopAllCoroutines();
        }
        currMoveSpeed = shouldMove ? currMoveSpeed : 0;
    }

    public void gotoRail(int RailId)
    {
        moveData.overrideRailId = RailId;
    }
    public int getPathToRailId() {
        return moveData.overrideRailId;
    }

    #endregion

    #region Move and Animate
    /// <summary>
    /// While a HitBack animation is playing the entity holds still. Speed ramps toward the cap, and
    /// moveData.moveSpeed receives a per-frame distance: at currMoveSpeed 0.5 and a 0.02 s frame
    /// that is 0.01.
    /// </summary>
    public void Move()
    {
        string currAnim = myEntity.CurrentAnimationString();
        if (currAnim == "HitBack" && myEntity.IsAnimationPlaying) return;

        float deltaMoveSpeed = localData.moveAcceleration * Time.deltaTime;
        currMoveSpeed = Mathf.Clamp(currMoveSpeed + deltaMoveSpeed, 0, localData.moveSpeed);
        moveData.moveSpeed = currMoveSpeed * Time.deltaTime;
        moveData.moveMaxTurnDegrees = sharedData.moveMaxTurnDegrees * Time.deltaTime;

        Vector3 prevPos = transform.position;

        Vector3 myNormal = SingletonMonobehavior<RailManager>.Instance.MoveEntityAlongRail(myEntity, moveData);
        // RailManager may have moved moveData onto another rail, so the entity is told before its
        // rail position is copied from moveData.
        if (myEntity.railPosition.railId != moveData.railId) {
            myEntity.ChangeRails(moveData.railId);
        }

        myEntity.railPosition.Assign(moveData);

        float deltaPosDist = Vector3.Distance(prevPos, transform.position);
        float moveDeltaRun = Time.deltaTime * localData.moveSpeed * moveDeltaForRun;
        // Below the threshold the entity is treated as blocked, and Animate then plays Idle.
        isRunning = deltaPosDist > moveDeltaRun;

        myEntity.Turn(myNormal);
        myEntity.TransformUpdated();
    }


    public void Animate()
    {
        // Animation is only driven while moving, and a HitBack that is still playing is not
        // interrupted.
        if (!shouldMove)
            return;

        string currAnim = myEntity.CurrentAnimationString();

        //check if HitBack playing
        if (currAnim == "HitBack" && myEntity.IsAnimationPlaying)
            return;

        if (isRunning)
        {
            //use attack anim to run for a bit
            myEntity.PlayAnimation("Attack", WrapMode.Loop);
        }
        else
        {
            //return idle, entity is gridlocked
            myEntity.PlayAnimation("Idle", WrapMode.Loop);
        }
    }
    #endregion

    #region Movement Coroutines
    public void StartMovementCoroutines()
    {
        // Stopping first keeps a single movement loop running, though it also ends any other
        // coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(AlwaysMoveCoroutine());
    }

    IEnumerator AlwaysMoveCoroutine()
    {
        while (true)
        {
            // shouldMove is checked each frame, so a cleared flag skips the work even before the
            // coroutine is stopped.
            if (shouldMove)
            {
                Move();
                Animate();
            }
            yield return null;
           }
    }
    #endregion
    #region OtherCallbacks
    /// <summary>
    /// The death sound plays only when a name is set. The gold callout is shown only for entities
    /// outside the UI team. The gold reward goes to the team returned by GetPlayerEnemyTeamData for
    /// this entity's player.
    /// </summary>
    private void OnKill() {
        string sound = deathSound;
        if (sound != null) {
            MasterAudio.PlaySound3DAndForget(deathSound, gameObject.transform, pitch: 1f, delaySoundTime: deathSoundDelay);
        }

        if(myEntity.teamData.teamId != BattleManager.uiTeamId) {
            var health = GetComponent<EntityHealth>();
            if(health != null) {
                TextCallout.ShowText(data.goldOnDeath, Color.magenta, transform.position + health.healthBarOffset, TextCallout.TextStyle.EnergyText);
            }
        }

        TeamData td = BattleManager.Instance.GetPlayerEnemyTeamData(myEntity.playerId);
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandChangeTeamGold(myEntity.playerId, td.teamId, data.goldOnDeath));
    }
    void OnDeath()
    {
        SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandUnitDestroyed(myEntity.playerId, this));
    }
    #endregion

}
