using System.Collections.Generic;
using UnityEngine;

public class RailTeamThreat {
	public EntityRail rail;
	public TeamData teamData;

	public float totalUnitTreat = 0.0f;		//Raw total treat
	public float totalTowerTreat = 0.0f;

	public float[] damageTypeTreat = new float[5];

	public float TotalTeamTreat {get {return totalUnitTreat + totalTowerTreat;}}


	public void CalculateTreatOnRail() {
		ResetValues();

		CalculateUnitTreat();
	}

	private void ResetValues() {
		for (int i = 0; i < damageTypeTreat.Length; ++i) {
			damageTypeTreat[i] = 0.0f;
		}
		totalUnitTreat = 0.0f;
		totalTowerTreat = 0.0f;
	}

	private void CalculateUnitTreat() {
		TeamRailData teamRailData = rail.GetTeamRailData(teamData.teamId);

		for (int i = 0; i < teamRailData.entities.Count; ++i) {
			EntityBase entity = teamRailData.entities[i];
			float health = entity.GetCurrentHealth();
			float treat = health;

			damageTypeTreat[(int)entity.damageType] += treat;
			
			totalUnitTreat += treat;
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

	public void CalculateTreat() {
		for (int i = 0; i < threatGraph.GetLength(0); ++i) {
			for (int j = 0; j < threatGraph.GetLength(1); ++j) {
				RailTeamThreat threat = threatGraph[i, j];
				if(threat == null) {continue;}

				threat.CalculateTreatOnRail();
			}
		}
	}

	public List<RailTeamThreat> GetTeamTreatRails(int teamId) {
		teamThreats.Clear();

		for (int i = 0; i < threatGraph.GetLength(0); ++i) {
			for (int j = 0; j < threatGraph.GetLength(1); ++j) {
				RailTeamThreat threat = threatGraph[i, j];
				if(threat == null) {continue;}

				if(threat.teamData.teamId == teamId) {
					teamThreats.Add(threat);
				}
			}
		}

		return teamThreats;
	}
}
