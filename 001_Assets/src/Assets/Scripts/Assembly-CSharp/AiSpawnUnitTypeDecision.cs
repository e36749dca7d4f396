/*
 * Chooses which unit type an AI player spawns, after an earlier stage passed to the base
 * constructor has picked a rail. Initialize collects the player's movable unit prefabs and sizes
 * the ranking tables to match them. It then registers three heuristics, each weighted by a
 * personality value. StartDeciding reads the rail chosen so far and counts the enemy entities on
 * it by damage type. GetFinalDecisionFromRankings makes a weighted random pick over the combined
 * rankings.
 */
using UnityEngine;
using System.Collections.Generic;

public class AiSpawnUnitTypeDecision : AiDecisionBase<SpawnUnitDecision> {

	/// <summary>
	/// Resolved once in Initialize; its teamId selects the enemy side of each chosen rail.
	/// </summary>
	protected TeamData enemyTeamData;


	/// <summary>
	/// Enemy entities on the selected rail, counted per DamageType and indexed by the enum's
	/// integer value.
	/// </summary>
	protected int[] attackTypeCounts;

	/// <summary>
	/// One entry per spawnable unit; index i here matches slot i of every heuristic table and of
	/// decisionRankings.
	/// </summary>
	protected List<UnitSpawnInfo> unitInfos = new List<UnitSpawnInfo>();
	protected EntityRail selectedRail;

	protected bool noDecision;

	public AiSpawnUnitTypeDecision() : base( new AiSpawnUnitRailDecision() ){}


	public override void Initialize( AiBrain controllingBrain, System.Action<SpawnUnitDecision> decisionReturnCallback ) {
		base.Initialize( controllingBrain, decisionReturnCallback );

		enemyTeamData = BattleManager.Instance.GetPlayerTeamData( BattleManager.Instance.GetPlayerEnemyTeamId( brain.playerId ) );


		attackTypeCounts = new int[5];

		GetUnitSpawnInfo();

		// Sized only after GetUnitSpawnInfo, so every ranking slot maps to exactly one unitInfos
		// entry.
		decisionRankings = new float[unitInfos.Count];
		tempDecisionRankings = new float[unitInfos.Count];

		AssignHeuristics();

	}

	protected override void StartDeciding () {
		base.StartDeciding ();

		noDecision = false;

		SpawnUnitDecision decision = GetDecisionSoFar();

		// A rail id of -1 means the rail stage picked nothing, so this stage leaves the decision
		// untouched.
		if( decision.railId == -1 ) {
			noDecision = true;
			return;
		}

		selectedRail = RailManager.Instance.GetRailFromId( decision.railId );
		
		GetRailAttackTypeDistribution();
	}

	protected override void ModifyByDifficulty(float[] rankings) {
	}


	protected override void GetFinalDecisionFromRankings(ref SpawnUnitDecision decision) {
		if( noDecision ) {
			return;
		}

		// A result of -1 sets the type to EntityType.NumTypes instead of a real unit type.
		int chosenUnit = UtilsMath.RandomFrequencyTable(decisionRankings);

		if( chosenUnit != -1 ) {
			UnitSpawnInfo info = unitInfos[chosenUnit];
			decision.type = info.type;
		} else {
			decision.type = EntityType.NumTypes;
		}

	}


	protected void AssignHeuristics() {

		AddHeuristic( Personality.bigSpender, this.GetCosts, true );
		AddHeuristic( Personality.masterTactician, this.DoesUnitExpliotEnemyWeakness, true );

		AddHeuristic( Personality.canAffordWeight, this.CanAfford, true );
	}

	protected void GetUnitSpawnInfo() {
		List<EntityPrefabData> possibleUnits = BattleManager.Instance.GetPlayerEntityPrefabs(brain.playerId);

		for( int i = 0; i < possibleUnits.Count; i++ ) {
			GameObject prefab = possibleUnits[i].prefab;
			// Only prefabs carrying an EntityMovement component count as spawnable units.
			EntityMovement movement = prefab.GetComponent<EntityMovement>();

			if( movement != null ) {
				UnitSpawnInfo info = new UnitSpawnInfo{
					type = possibleUnits[i].type
					,damageType = possibleUnits[i].damageType
				};
			
				unitInfos.Add(info);
			}
		}

	}

	void GetRailAttackTypeDistribution () {
		TeamRailData data = selectedRail.GetTeamRailData( enemyTeamData.teamId );

        List<EntityBase> towers = data.entities;
        // Cleared first, otherwise counts from the previous decision would add up.
        System.Array.Clear(attackTypeCounts, 0, attackTypeCounts.Length);

        for (int i = 0; i < towers.Count; i++) {
            DamageType t = towers[i].damageType;
			attackTypeCounts[(int)t] += 1; 
		}

	}



	/// <summary>
	/// For each unit, adds the weakness multiplier against every enemy damage type present, times
	/// that type's count. For example, two enemies of type 1 with multiplier 1.5 add 3. Returns the
	/// largest slot value reached, or float.MinValue when no enemies are counted.
	/// </summary>
	float DoesUnitExpliotEnemyWeakness(float[] table) {
		float max = float.MinValue;

        for (int i = 0; i < unitInfos.Count; i++){
            UnitSpawnInfo option = unitInfos[i];
            DamageType optionType = option.damageType;

            for (int j = 0; j < attackTypeCounts.Length; j++ ) {
                if( attackTypeCounts[j] == 0 ) {
                    continue;
                }

                DamageType enemyUnit = (DamageType)j;
                float multiplier = PersistentDataManager.Instance.GetWeaknessValue(enemyUnit, optionType);

                table[i] += multiplier * attackTypeCounts[j];
                max = Mathf.Max(table[i], max);
            }//End enemy unit type loop
		}//End Option loop

		return max;
	}


	/// <summary>
	/// Fills each slot with the unit's cost and returns the highest cost, or float.MinValue when
	/// there are no units.
	/// </summary>
	float GetCosts(float[] table) {
		float maxCost = float.MinValue;
		
		for (int i = 0; i < unitInfos.Count; i++) {
			table[i] = unitInfos[i].data.cost;
			maxCost = Mathf.Max( table[i], maxCost );
		}

		return maxCost;
	}


	/// <summary>
	/// Writes 1 for units the player can afford now and 0 otherwise; the returned maximum is always
	/// 1.
	/// </summary>
	float CanAfford(float[] table) {

		for (int i = 0; i < unitInfos.Count; i++) {
			bool canAfford = BattleManager.Instance.CanPlayerAfford( brain.playerId, unitInfos[i].data.cost );
			table[i] = canAfford? 1f : 0f;
		}

		return 1f;
	}
}
