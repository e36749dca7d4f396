/*
 * Builds a team-by-rail grid of threat records, recomputes each record's threat from the health of
 * that team's entities on that rail, and returns one team's records on request. SetupThreatGraph
 * must run before CalculateThreat or GetTeamThreatRails, since both walk the grid it allocates,
 * and rails that come back null leave empty cells that both skip.
 */
using System.Collections.Generic;
using UnityEngine;

public class RailTeamThreat {
	public EntityRail rail;
	public TeamData teamData;

	public float totalUnitThreat = 0.0f;		//Raw total threat
	public float totalTowerThreat = 0.0f;

	/// <summary>
	/// Indexed by each entity's damageType cast to int; each slot sums the health of that team's
	/// entities of that type on this rail.
	/// </summary>
	public float[] damageTypeThreat = new float[5];

	public float TotalTeamThreat {get {return totalUnitThreat + totalTowerThreat;}}


	/// <summary>
	/// Values are reset first because the sums accumulate; without it each call would add onto the
	/// last result. totalTowerThreat is only zeroed here.
	/// </summary>
	public void CalculateThreatOnRail() {
		ResetValues();

		CalculateUnitThreat();
	}

	private void ResetValues() {
		for (int i = 0; i < damageTypeThreat.Length; ++i) {
			damageTypeThreat[i] = 0.0f;
		}
		totalUnitThreat = 0.0f;
		totalTowerThreat = 0.0f;
	}

	private void CalculateUnitThreat() {
		TeamRailData teamRailData = rail.GetTeamRailData(teamData.teamId);

		for (int i = 0; i < teamRailData.entities.Count; ++i) {
			EntityBase entity = teamRailData.entities[i];
			float health = entity.GetCurrentHealth();
			// Threat is the entity's current health, so two entities at 40 and 60 give
			// totalUnitThreat 100.
			float threat = health;

			damageTypeThreat[(int)entity.damageType] += threat;
			
			totalUnitThreat += threat;
		}
    }
}

public class RailThreatGraph {
	RailTeamThreat[,] threatGraph;
	List<RailTeamThreat> teamThreats;

	public void SetupThreatGraph(RailManager railManager) {
		int amtOfRails = railManager.GetNumberOfRails();
		int amtOfTeams = BattleManager.Instance.GetTeamCount();

		threatGraph = new RailTeamThreat[amtOfTeams, amtOfRails];
		teamThreats = new List<RailTeamThreat>(amtOfRails);
		//First index is team, second index is rail
		BattleManager battleManager = BattleManager.Instance;

		for(int i = 0; i < threatGraph.GetLength(0); ++i) {
			for(int j = 0; j < threatGraph.GetLength(1); ++j) {
				TeamData teamData = battleManager.GetTeamData(i);
				EntityRail rail = railManager.GetRailFromId(j);
				if(rail == null) { continue; }

				RailTeamThreat threat = new RailTeamThreat();
				threat.rail = rail;
				threat.teamData = teamData;
				threatGraph[i, j] = threat;
			}
		}
	}

	public void CalculateThreat() {
		for (int i = 0; i < threatGraph.GetLength(0); ++i) {
			for (int j = 0; j < threatGraph.GetLength(1); ++j) {
				RailTeamThreat threat = threatGraph[i, j];
				if(threat == null) {continue;}

				threat.CalculateThreatOnRail();
			}
		}
	}

	public List<RailTeamThreat> GetTeamThreatRails(int teamId) {
		// The same list is cleared and refilled on each call, so a list returned earlier changes
		// when this is called again.
		teamThreats.Clear();

		for (int i = 0; i < threatGraph.GetLength(0); ++i) {
			for (int j = 0; j < threatGraph.GetLength(1); ++j) {
				RailTeamThreat threat = threatGraph[i, j];
				if(threat == null) {continue;}

				// The whole grid is scanned and cells are matched on teamData.teamId rather than
				// read from row teamId directly.
				if(threat.teamData.teamId == teamId) {
					teamThreats.Add(threat);
				}
			}
		}

		return teamThreats;
	}
}
