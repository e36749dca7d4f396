using System.Collections;
using UnityEngine;

/// <summary>
/// This is the main damageable target. When it's destroyed,
/// it reports back to its parent blockade
/// </summary>
public class SaviorBlockadeChunk : MonoBehaviour {
	public EntityBase attackableEntity;
	
	public CircleCollision collision;
	public int railId;
	
	public float heightOffset;
	
	protected SaviorBlockade parent;
	
	private Transform cachedTransform;
	private EntityIntializeInfo entityInitInfo = new EntityIntializeInfo();
	private float rateOfAscendDescend; // this value is assigned from Parent
	
	void Awake() {
		cachedTransform = transform;
	}
	
	public void AssignSaviorData(SaviorBlockade saviorParent) {
		// Set data
		parent = saviorParent;
		railId = parent.RailId;
		
		rateOfAscendDescend = parent.BaseData.saviorSpeed;
	}
	
	private void InitializeEntity() {
		// Location is set by Parent and the Chunk
		var saviorData = parent.BaseData;
		var teamData = parent.OwnerTeamData;
		
		attackableEntity.onDeathAction += OnChunkDestroyed;
		
		entityInitInfo.type = EntityType.SaviorEntity;
		entityInitInfo.damageType = saviorData.damageType;
		entityInitInfo.layer = (int)teamData.unitLayer;
		entityInitInfo.playerId = parent.PlayerId;
		entityInitInfo.railId = railId;
		
		attackableEntity.Initialize(entityInitInfo);
		
		var healthComponent = attackableEntity.GetComponent<EntitySaviorHealth>();
		var chunkData = parent.ChunkEntityData;
		healthComponent.AssignData(chunkData.subEntityHealth, chunkData.subEntityArmor);
		
		// Root in once the entity is set up
		ActivateCollisionWithRail();
	}
	
	void OnChunkDestroyed() {
		// Stop anything
		StopAllCoroutines();
		
		// Report back to parent
		parent.ChunkDestroyed(this);
	}
	
	// Parent Class call
	
	/// <summary>
	/// Kills the chunk's entity if it is still alive.
	/// </summary>
	protected void CallParentDestroyed() {
		var isAlive = attackableEntity.IsAlive();
		
		// An already-dead entity has fired its death action, so OnDeath must not run twice.
		if (!isAlive) return;
		
		// Unsubscribe before forcing death, so a timed-out chunk doesn't report ChunkDestroyed to
		// the parent as if it were killed.
		attackableEntity.onDeathAction -= OnChunkDestroyed;
		
		// if the entity hasn't been destroyed
		// this means that the Wall is being destroyed from timer
		attackableEntity.OnDeath();
	}
	
	public void StartIntroIn(float seconds) {
		// Disable collision
		collision.enabled = false; 
		
		// The chunk is offset first. The intro then lerps y back to 0, so it always ends at y = 0
		// whatever its starting height.
		cachedTransform.position += Vector3.up * heightOffset;
		
		this.InvokeAsCoroutine(ParentEnumMoveUp, seconds);
	}
	
	public void StartOutroIn(float seconds) {
		this.InvokeAsCoroutine(ParentEnumMoveDown, seconds);
	}
	
	public float GetIntroLength() {
		// Intro and outro take the same time, |heightOffset| / saviorSpeed: an offset of -2 at
		// speed 4 gives 0.5 s. The rate is set in AssignSaviorData, so call that before
		// StartIntroIn.
		return Mathf.Abs(heightOffset) / rateOfAscendDescend;
	}
	public float GetOutroLength() {
		return Mathf.Abs(heightOffset) / rateOfAscendDescend;
	}
	
	void ActivateCollisionWithRail() {
		collision.enabled = true;
		
		// Update rail for collision
		SingletonMonobehavior<RailManager>.Instance.UpdateCollision(collision, railId);
	}
							
	// Parent's Enum Calls
	void ParentEnumMoveUp() {
		var introLength = GetIntroLength();
		
		var currTrans = cachedTransform.position;
		var raisedPosition = currTrans;
		raisedPosition.y = 0;
		
		// Once it's done, activate stuff inside it.
		this.InvokeAsCoroutine(InitializeEntity, introLength);
		
		// Work with Lerp option
		StartCoroutine(EnumMoveVertically(introLength, 
			cachedTransform.position, 
			raisedPosition));
	}	
	void ParentEnumMoveDown() {
		var outroLength = GetOutroLength();
		
		// Stop detecting collision
		collision.enabled = false;
		
		// get lowered height		
		var loweredHeight = cachedTransform.position + Vector3.up * heightOffset;
		
		// Once it's done, destroy the entity
		this.InvokeAsCoroutine(CallParentDestroyed, outroLength);
		
		// Work with Lerp option
		StartCoroutine(EnumMoveVertically(outroLength, 
			cachedTransform.position, 
			loweredHeight));
	}
	
	// New movement type (better looking)
	IEnumerator EnumRaiseUpCurve(float raiseDuration, AnimationCurve upCurve) {
		var i = 0f;
		var rateOfChange = 0f;
		
		while (i < raiseDuration) {
			i += Time.deltaTime;
			rateOfChange = i / raiseDuration;
			
			var height = upCurve.Evaluate(rateOfChange);
			transform.position = new Vector3(
				cachedTransform.position.x,
				height,
				cachedTransform.position.z);
			
			yield return null;
		}
	}
	
	IEnumerator EnumMoveVertically(float raiseDuration, Vector3 currPosition, Vector3 raisedPosition) {
		cachedTransform.position = currPosition;
		
		var currentTime = 0f;
		while (currentTime < raiseDuration) {
			currentTime += Time.deltaTime;
			var ratio = currentTime / raiseDuration;
			
			cachedTransform.position = Vector3.Lerp(
				currPosition,
				raisedPosition,
				ratio);
			
			yield return null;
		}

		// Snap to the exact target. If raiseDuration is zero or less, the loop never runs.
		cachedTransform.position = raisedPosition;
	}
}
