/*
 * Builds one rail's minimap drawing from a shared array of minimap-space points, of which this
 * rail owns the slice from pointBounds.left up to but not including pointBounds.right. SetRail
 * places spawn-point icons, then one section object per consecutive pair of points, then the
 * selection marker. It relies on Awake having cached the transform that the new objects are
 * parented under. Each frame the marker is shown only while the rail manager's last-spawn rail id
 * equals this rail's id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapRail : MonoBehaviour {

	// ------------ Object References ------------
	public GameObject spawnCrystalIconPrefab;
	public GameObject miniMapRailSectionPrefab;
	public Transform selectedRailIconTrans;

	// ------------ Misin SettINgs ------------
	[HideInInspector]
	public Transform trans;

	// ------------ Misin SettINgs ------------
	private EntityRail rail;

	protected void Awake() {
		trans = base.transform;
	}

	public void SetRail(EntityRail newRail, Vector3[] railPoints, Pair<int, int> pointBounds) {
		this.rail = newRail;
		this.CreateRailSectionIcons(railPoints, pointBounds);
		this.CreateRailSections(railPoints, pointBounds);
		this.SetSelectedRail(railPoints);
	}

	private void CreateRailSectionIcons(Vector3[] visualPoints, Pair<int, int> pointBounds) {
		int playerCount;
		int team;
		List<RailSpawnPoint> spawnPoints;
		int s;
		RailSpawnPoint rPoint;
		playerCount = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCount();
		for (team = 0; team < playerCount; team++) {
			spawnPoints = this.rail.GetSpawnPointList(team);
			for (s = 0; s < spawnPoints.Count; s++) {
				rPoint = spawnPoints[s];
				if (rPoint) {
					GameObject iconObject = UnityEngine.Object.Instantiate<GameObject>(this.spawnCrystalIconPrefab);
					if (iconObject == null) {
						Debug.LogError("ERROR - Failed to instantiate the rail spawnpoint icon");
					}else{
						// The spawn point's world position becomes a rail percent and then a
						// visual percent, which picks the nearest point at or after it in this
						// rail's slice.
						float conversionValue = this.rail.PercentOnRail(rPoint.transform.position);

						Transform iconTrans = iconObject.transform;
						iconTrans.parent = this.trans;

						float iconPercent = this.rail.ConvertToVisualPercent(conversionValue);
						int numPoints = (pointBounds.right-pointBounds.left) - 1;
						// With left 10 and right 20, numPoints is 9, so a visual percent of 0.5
						// gives 10 + ceil(4.5) = 15; percents from 0 to 1 stay within indices 10
						// to 19.
						int iconIndex = pointBounds.left + Mathf.CeilToInt(iconPercent * numPoints);
						Vector3 iconPos = visualPoints[iconIndex];

						iconTrans.localPosition = iconPos;
						iconTrans.localScale = Vector3.one;
					}
				}
			}
		}
	}
	private void CreateRailSections(Vector3[] visualPoints, Pair<int, int> pointBounds) {
		int i;
		Vector3 lastPos;
		Vector3 nextPos;
		RailPoint lastPoint;
		RailPoint nextPoint;
		float lastPercent;
		float nextPercent;
		GameObject sectionInstance;
		MiniMapRailSection sectionScript;
		Transform sectionTrans;

		// Each section joins points i-1 and i, so a slice of n points yields n-1 sections; left 10
		// and right 14 gives sections 10-11, 11-12 and 12-13.
		for (i = pointBounds.left + 1; i < pointBounds.right; i++) {
			lastPos = visualPoints[i-1];
			nextPos = visualPoints[i];

			// Visual points on the rail are indexed from the rail's own start, so the absolute
			// index into the shared array is shifted back by left.
			lastPoint = this.rail.GetVisualPoint( (i-1)-pointBounds.left );
			lastPercent = this.rail.ConvertToVisualPercent(lastPoint.railPosition.percentageOnRail);
			nextPoint = this.rail.GetVisualPoint( i-pointBounds.left );
			nextPercent = this.rail.ConvertToVisualPercent(nextPoint.railPosition.percentageOnRail);

			sectionInstance = UnityEngine.Object.Instantiate<GameObject>(this.miniMapRailSectionPrefab);
			if (sectionInstance) {
				sectionScript = sectionInstance.GetComponent<MiniMapRailSection>();

				sectionTrans = sectionScript.trans;
				sectionTrans.parent = this.trans;
				sectionTrans.localPosition = Vector3.zero;
				sectionTrans.localScale = Vector3.one;

				sectionScript.SetSection(lastPos, nextPos, lastPercent, nextPercent, this.rail);
			}
		}
	}
	private void SetSelectedRail(Vector3[] fullPoints) {
		Vector3 firstPoint = fullPoints[0];
		this.selectedRailIconTrans.localPosition = firstPoint;
	}

	public void Update(){
		this.UpdateFocusState();
	}
	private void UpdateFocusState(){
		bool isSelectedRail;
		if (!RailManager.Exists) {
			return;
		}
		isSelectedRail = (RailManager.Instance.LastSpawnRailId == this.rail.RailId);

		//Change the state of the focus icon.
		this.selectedRailIconTrans.gameObject.SetActive(isSelectedRail);
	}
}
