/*
 * Spawns the race-specific castle prefab for one player under this object and initializes its
 * CastleController. Awake derives the player id from the parent's name, and Initialize later uses
 * that id to look up the race and the prefab.
 */
using UnityEngine;

[SelectionBase]
public class CastleSpawner : InitializationBehavior {
	public bool isRight = false;
	public GameObject castle = null;

	protected int playerId = 0;
	protected Transform trans = null;

	protected void Awake() {
		trans = gameObject.transform;
		// The parent's lowercased name, with a fixed string removed, must leave a number. A
		// remainder of 2 gives player id 1, and a failed parse leaves 0, which becomes -1.
		var transName = trans.parent.name.ToLower();
		transName = transName.Replace(MEC.CastleStrings.Get(43301), string.Empty);

		if(!int.TryParse(transName, out playerId)) {
			Debug.LogError(MEC.CastleStrings.Get(43325));
		}
		playerId -= 1; //make 0 indexed
	}

	public override void Initialize() {
		SpawnCastle();
	}
	/// <summary>
	/// Spawns the castle.
	/// </summary>
	void SpawnCastle() {
		RaceType race = SingletonMonobehavior<BattleManager>.Instance.GetPlayerRace(playerId);
		GameObject raceCastlePrefab = SingletonMonobehavior<BattleManager>.Instance.GetRaceCastlePrefab(race, isRight);

		// Any castle spawned earlier is destroyed first, so calling Initialize again replaces it.
		if(castle != null)
			Destroy(castle);

		if(raceCastlePrefab == null)
		{
			string isRightStr = isRight ? MEC.CastleStrings.Get(43665) : MEC.CastleStrings.Get(43688);
			Debug.LogError(MEC.CastleStrings.Get(43682) + isRightStr + race + MEC.CastleStrings.Get(43724) + playerId);
			return;
		}

		var spawnedObj = (GameObject)Instantiate(raceCastlePrefab);
		if (spawnedObj == null)
		{
			string isRightStr = isRight ? MEC.CastleStrings.Get(43665) : MEC.CastleStrings.Get(43688);
			Debug.LogError(MEC.CastleStrings.Get(43740) + isRightStr + race + MEC.CastleStrings.Get(43724) + playerId);
			return;
		}

		var castleController = spawnedObj.GetComponent<CastleController>();
		if(castleController == null) {
			Debug.LogError(raceCastlePrefab.name + MEC.CastleStrings.Get(43775));
		} else {
			var castleTrans = spawnedObj.transform;
			// Places the castle at this spawner's origin with no local rotation before Initialize,
			// which uses the castle's transform to place the entity.
			castleTrans.parent = trans;
			castleTrans.localPosition = Vector3.zero;
			castleTrans.localRotation = Quaternion.identity;

			castle = spawnedObj;
			castleController.Initialize(playerId);
		}
	}
}
