/*
 * Queues entities at a rail point and releases them one at a time, but only while no unit of the
 * owning team overlaps the spawn circle. Initialize fills the shared spawn info, registers the
 * point with the rail, preallocates a fixed-size queue and starts a repeating think that retries
 * spawning every 0.1 s. QueueEntity also tries to spawn at once. The spawn position is resolved
 * lazily on the first Spawn, by snapping to the nearest spawn transform of the owning castle.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Triggers;

public class RailSpawnPoint : RailPoint {
	public int RailId {get {return spawnInfo.railId;}}

	/// <summary>
	/// Selects the castle and team data that decide the spawn position, the layers and the overlap
	/// filter.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public int startingPlayerId;

	public bool spawnVisualPoint = false;
	public bool attackable = false;

	/// <summary>
	/// Used as both the initial delay and the repeat interval of RailsThink.
	/// </summary>
	const float TimeBetweenSpawnFromQueue = 0.1f;
	/// <summary>
	/// Sets the extent of the overlap query on the rail and the radius of the exact intersection
	/// test around spawnPosition.
	/// </summary>
	const float SpawnAreaRadius = 0.5f;

	private EntityIntializeInfo spawnInfo = new EntityIntializeInfo();

	/// <summary>
	/// Ring of preallocated slots. currQueueCount is the number of filled slots and
	/// currSpawnInQueue is the next slot to release; both drop back to 0 once the read index
	/// catches up.
	/// </summary>
	private QueuedEntityInfo[] queuedEntities;
	private int currQueueCount = 0;
	private int currSpawnInQueue = 0;

	private OverlapRailParams spawnAreaOverlapParams = new OverlapRailParams();
	/// <summary>
	/// Set only by SetSpawnPoint when a castle exists. While it stays false, every Spawn calls
	/// SetSpawnPoint again.
	/// </summary>
	private bool IsPositionSet = false;
	private Vector3 spawnPosition;


	private void OnDestroy() {
		CleanUp();
		queuedEntities = null;
	}

	/// <summary>
	/// Picks the castle spawn transform nearest to this point, skipping null entries, and falls
	/// back to this point's own position. It then re-projects onto the rail and moves the overlap
	/// area to the new percentage, so the clearance check follows the actual spawn spot.
	/// </summary>
	private void SetSpawnPoint() {
		CastleController castle = BattleManager.Instance.GetPlayerCastle(startingPlayerId);
		if(castle != null) {
			Transform closestPoint = null;
			float closestDist = float.MaxValue;

			for(int i = 0; i < castle.SpawnPositions.Length; ++i) {
				Transform spawnPoint = castle.SpawnPositions[i];
				if( spawnPoint == null) { continue; }

				float dist = Vector3.Distance(transform.position, spawnPoint.position);
				if(dist < closestDist) {
					closestPoint = spawnPoint;
					closestDist = dist;
				}
			}

			if(closestPoint != null) {
				spawnPosition = closestPoint.position;
				IsPositionSet = true;
			}
			else {
				spawnPosition = transform.position;
				IsPositionSet = true;
			}

			rail.PositionOnRail(spawnPosition, railPosition);

			if (spawnAreaOverlapParams != null) {
				TeamData teamData = BattleManager.Instance.GetPlayerTeamData(startingPlayerId);
				spawnAreaOverlapParams.SetArea(railPosition.percentageOnRail, SpawnAreaRadius);
				spawnAreaOverlapParams.SetResultInfo(BattleManager.GetOverlapCircleArray(), teamData.unitLayer.GetBit());
			}
		}
		else {
			spawnPosition = transform.position;
		}
	}


    /// <summary>
    /// The base call must come first, because SetupSpawnInformation reads railPosition. The queue
    /// must also exist before the repeating think starts reading it.
    /// </summary>
    public override void Initialize(int pointIdentifier, int railIdentifier, EntityRail parentRail) {
		base.Initialize(pointIdentifier, railIdentifier, parentRail);

		SetupSpawnInformation(startingPlayerId);
		SetupZoomPoint();
		SetupQueuedEntities();

		this.InvokeRepeatingAsCoroutine(RailsThink, TimeBetweenSpawnFromQueue, TimeBetweenSpawnFromQueue);
    }


	private void  SetupSpawnInformation(int startingPlayerId) {
		//Entity that attacks from this point should belong on the enemy team
		TeamData ownerTeam = BattleManager.Instance.GetPlayerTeamData(startingPlayerId);

		spawnInfo.railId = railId;
		spawnInfo.playerId = startingPlayerId;
		spawnInfo.enableCollision = attackable;

		spawnInfo.travelToRailId = -1;
		spawnInfo.damageType = DamageType.Melee;
		spawnInfo.layer = (int)ownerTeam.castleLayer;
		spawnInfo.enableCollision = true;
		
		// Registers this point with the rail under the owning player.
		rail.AddSpawnPoint(this, startingPlayerId);
		
		//Setup Spawn Detection Overlap Circle
		spawnAreaOverlapParams = new OverlapRailParams();
		// Restricts overlap results to the owning team's unit layer, so only friendly units block
		// a spawn.
		spawnAreaOverlapParams.SetArea(railPosition.percentageOnRail, SpawnAreaRadius);
		spawnAreaOverlapParams.SetResultInfo(BattleManager.GetOverlapCircleArray(), ownerTeam.unitLayer.GetBit());
	}
	
	/// <summary>
	/// Slots are created once, so QueueEntity copies data into them with Assign instead of
	/// allocating on every queue call.
	/// </summary>
	private void  SetupQueuedEntities() {
		int queuedEntityArraySize = rail.MaxUnitsPerSide;
		queuedEntities = new QueuedEntityInfo[queuedEntityArraySize];

		for(int i = 0; i < queuedEntityArraySize; ++i) {
			queuedEntities[i] = new QueuedEntityInfo();
		}
	}
	
	private void  SetupZoomPoint() {
		if(!spawnVisualPoint) { return; }
	}

	private void SpawnSpawnEffect(Vector3 position) {
		GameObject spawnEffect = BattleManager.Instance.battlePrefabs.unitSpawnEffect;
		ObjectPool.Spawn(spawnEffect, position);
	}

	/// <summary>
	/// Silently drops the entity when all MaxUnitsPerSide slots are filled and not yet drained.
	/// </summary>
	public void QueueEntity(QueuedEntityInfo info) {
		if(currQueueCount >= queuedEntities.Length) {return;}

		QueuedEntityInfo queuedEntity = queuedEntities[currQueueCount];
		queuedEntity.Assign(info);
		currQueueCount++;

		if(SpawnAreaClear()) {
			SpawnFromQueue();
		}
	}

	private void RailsThink() {
		int queueCount = currQueueCount;
		if (queueCount > 0 && SpawnAreaClear()) {
			SpawnFromQueue();
		}
	}

	/// <summary>
	/// Runs a broad overlap query on the rail, then tests each result exactly against
	/// spawnPosition. A single intersection blocks the spawn.
	/// </summary>
	private bool SpawnAreaClear() {
		int numberOfCollisions = rail.OverlapRail(spawnAreaOverlapParams);

		for (int i = 0; i < numberOfCollisions; ++i) {
			CircleCollision collisionInfo = spawnAreaOverlapParams.results[i];
			bool intersects = collisionInfo.IsColliding(spawnPosition, SpawnAreaRadius);
			if(intersects) { return false; }
		}

		return true;
	}

	/// <summary>
	/// Releases entities in queue order. For example, with three queued, the calls take slots 0, 1
	/// and 2; after the third, both counters return to 0 and the slots are reused from the start.
	/// </summary>
	private void SpawnFromQueue() {
		if(currQueueCount <= 0) { return; }

		QueuedEntityInfo queuedEntity = queuedEntities[currSpawnInQueue];

		currSpawnInQueue++;
		if(currSpawnInQueue >= currQueueCount) {
			currQueueCount = currSpawnInQueue = 0;
		}
		
		Spawn(queuedEntity);
	}


	/// <summary>
	/// Turns the entity to face along the path in the spawning team's direction. If the pooled
	/// prefab has no EntityBase, it returns before any setup.
	/// </summary>
	private void Spawn (QueuedEntityInfo queuedEntity) {
		TeamData spawningTeamData = BattleManager.Instance.GetPlayerTeamData(queuedEntity.playerId);

		Vector3 pathdirection = PathDirectionAtPoint(spawningTeamData.pathBackwards);
		Quaternion lookRotation = Quaternion.LookRotation(pathdirection);
		GameObject go = ObjectPool.Spawn(queuedEntity.prefab);
		EntityBase entityScript = go.GetComponent<EntityBase>();

		if(!entityScript) {
			return;
		}

		Transform entityTransform = entityScript.transform;

		if(!IsPositionSet) {
			// Position was never set by OnAwake in RailManager, so we will set it manually here
			SetSpawnPoint();
		}

		Vector3 position = spawnPosition;

		//Sound & effect spawn effect
		MasterAudio.PlaySound3DAndForget(AudioConstants.spawn, entityTransform);
		SpawnSpawnEffect(position);
		
		//Setup Entity
		entityTransform.parent = queuedEntity.spawnParent;
		entityTransform.position = position;
		entityTransform.rotation = lookRotation;
		// The scale is copied from the prefab because reparenting can change the effective scale.
		entityTransform.localScale = queuedEntity.prefab.transform.localScale;
		
		// spawnInfo is one shared object that is overwritten on each spawn. playerId and
		// enableCollision keep the values set in SetupSpawnInformation.
		spawnInfo.type = queuedEntity.type;
		spawnInfo.damageType = queuedEntity.damageType;
		spawnInfo.layer = queuedEntity.teamLayer;

		spawnInfo.railId = railId;
		spawnInfo.travelToRailId = queuedEntity.travelToRail;

		entityScript.Initialize(spawnInfo);

		
		// Resets the child transforms of each animation part on the spawned entity.
		AnimationRenderingInfo[] entityRenderingInfo = entityScript.animationBaker.unitAnimationParts;
		for (int i = 0; i < entityRenderingInfo.Length; ++i) {
			var part = entityRenderingInfo[i];
			Utils.ResetChildrenTransforms(part.animPrefab, true);
		}
	}

	private void CleanUp() {
		if(queuedEntities != null) {
			for (int i = 0; i < queuedEntities.Length; ++i) {
				queuedEntities[i] = null;
			}
		}
	}
}
