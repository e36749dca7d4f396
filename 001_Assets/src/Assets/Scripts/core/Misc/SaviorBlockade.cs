using UnityEngine;

public class SaviorBlockade : SaviorAlongRailBase {

	public GameObject sectionPrefab;
	public float sectionWidth;
	public Transform sectionParentTrans;

	protected SaviorSubEntityData chunkEntityData = new SaviorSubEntityData();

	public SaviorSubEntityData ChunkEntityData { get { return chunkEntityData; } }

	private void GenerateChunks() {
		var delay = this.baseData.effectRate;

		for (int i = 0; i < sectionParentTrans.childCount; i++) {
			float chunkDelay = i * delay;

			var chunkTransform = sectionParentTrans.GetChild(i);

			var chunk = chunkTransform.GetComponent<SaviorBlockadeChunk>();
			chunk.AssignSaviorData(this);
			chunk.StartIntroIn(chunkDelay);
		}
	}

	private void RetractChunks() {
		var delay = this.baseData.effectRate;
		

		for (int i = 0; i < sectionParentTrans.childCount; i++) {
			float chunkDelay = i * delay;

			var chunkTransform = sectionParentTrans.GetChild(i);

			var chunk = chunkTransform.GetComponent<SaviorBlockadeChunk>();
			chunk.StartOutroIn(chunkDelay);
		}


		if (sectionParentTrans.childCount > 0) {
			var lastChunkTransform = sectionParentTrans.GetChild(sectionParentTrans.childCount - 1);
			
			var lastChunk = lastChunkTransform.GetComponent<SaviorBlockadeChunk>();

			float endDelay = (delay * sectionParentTrans.childCount) + lastChunk.GetOutroLength();
			this.InvokeAsCoroutine(FinishedLifeSpan, endDelay);
		}
	}

	/// <summary>
	/// Indicate that a chunk has been destroyed.  This recycles the chunk and
	/// finishes the savior if there are no more active chunks.
	/// </summary>
	/// <param name="chunk">Chunk.</param>
	public void ChunkDestroyed(SaviorBlockadeChunk chunk) {
		var obj = chunk.gameObject;	
	
		ObjectPool.Recycle(obj);

		if (sectionParentTrans.childCount == 0) {
			FinishedLifeSpan();
		}
	}


	protected override void GetData()
	{
		base.GetData();
		
		BattleManager.Instance.GetSaviorSharedData<SaviorSubEntityData>(this.type, out this.chunkEntityData);
	}
	
	public override void DeploySavior(SaviorType saviorType, int playerTeamId, int deployRailId, Vector3 deployLocation)
	{
		base.DeploySavior(saviorType, playerTeamId, deployRailId, deployLocation);

		this.transform.position = deployLocation;

		// Place a section on the appropriate rail at the closest point to where it's deployed.
		this.PlaceSectionOnRail(deployLocation);

		GenerateChunks();

		this.InvokeAsCoroutine(RetractChunks, this.baseData.saviorLifetime);
	}

	private void FinishedLifeSpan() {
		Utils.RecycleChildren( sectionParentTrans );
		RecycleSavior();
	}

	/// <summary>
	/// Spawns a section on the closest point of the savior's rail, facing along the path.
	/// </summary>
	private void PlaceSectionOnRail(Vector3 startPosition) {
		var railManager = RailManager.Instance;

		// Get the closest point on the rail.
		var pathPoint = railManager.ClosestPointInfoOnRail(this.RailId, startPosition);
		
		// Did it just deploy on a backwards rail?
		if (OwnerTeamData.pathBackwards) {
			pathPoint.pathDirection = -pathPoint.pathDirection;
		}

		// Create a new savior blockade at that location.
		var obj = ObjectPool.Spawn(sectionPrefab);
		obj.SetActive(false);

		var saviorTransform = obj.transform;
		saviorTransform.parent = sectionParentTrans;
		saviorTransform.position = pathPoint.closestPointOnPath;
		// Look forward.  The little bit from closest point and projected forward to find vector.
		saviorTransform.LookAt(pathPoint.closestPointOnPath + pathPoint.pathDirection);

		obj.SetActive(true);

		//Acquire our little chunk and assign it our chunk information.
		var blockadeChunk = obj.GetComponent<SaviorBlockadeChunk>();

		blockadeChunk.railId = this.RailId;
	}

	public void SpawnAlongLine(Vector3 start, Vector3 end, Vector3 faceDir)
	{
		Utils.SpawnAlongLine(start, end, faceDir, this.sectionPrefab, this.sectionWidth, this.sectionParentTrans);
	}
}
