/*
 * Draws one rail as a horizontal bar: two team bars sized from each team's progress, a crystal
 * icon for each player's spawn point, and a pool of unit icons that slide along the bar every
 * frame. Awake works out the usable bar width and its left edge from the background sprite.
 * SetRail must then be called to build the icons, and Update does nothing until a rail is set.
 * Every position comes from GetRailPositionFromPercent, which maps a 0 to 1 fraction onto the bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailProgressBar : MonoBehaviour {

	//------------ Editor Settings ------------
	public float unitIconHeightVar = 5.0f;
	public int constantSideProgress;
	public int unitSpriteDepth;

	//------------ Script References ------------
	public UISprite player1ProgressBar;
	public UISprite player2ProgressBar;
	public UISprite progressBarBackground;
	public GameObject unitIconPrefab;
	public GameObject spawnCrystalIconPrefab;

	//------------ Private Members ------------
	private int barWidth;
	private EntityRail rail;
	private Transform[] unitIcons;
	private Transform center;
	private Vector3 left;

	private void Awake(){
		this.center = this.transform;
		// The usable width leaves out constantSideProgress on both ends; for example, a 200 wide
		// background with a side value of 10 gives 180.
		this.barWidth = this.progressBarBackground.width - (this.constantSideProgress * 2);
		// Fraction 0 maps to this point and fraction 1 maps to left plus barWidth, so the bar is
		// centred on the background.
		this.left = this.progressBarBackground.localCenter + (Vector3.left * this.barWidth * 0.5f); //This is where we will be comparing the center position of the units.
	}

	public void SetRail(EntityRail newRail){
		this.rail = newRail;
		this.CreateUnitIcons();
		this.CreateSpawnIcons();
	}
	private void CreateSpawnIcons() {
		GameObject iconHolder;
		Transform holderTrans;
		int team;
		TeamData team_Data;
		List<int> playerList;
		int p;
		int playerIndex;
		List<RailSpawnPoint> spawnPoints;
		int s;
		RailPoint spawnPoint;
		float spawnPointConversionValue;

		iconHolder = new GameObject("Player Spawn Icon Holder");
		holderTrans = iconHolder.transform;
		holderTrans.parent = this.center;
		holderTrans.localPosition = Vector3.zero;
		holderTrans.localRotation = Quaternion.identity;
		holderTrans.localScale = this.center.parent.localScale;
		for(team = 0; team < BattleManager.Instance.GetTeamCount(); team++){
			team_Data = BattleManager.Instance.GetTeamData(team);
			playerList = team_Data.playerIds;
			for(p = 0; p < playerList.Count; p++){
				playerIndex = playerList[p];
				spawnPoints = this.rail.GetSpawnPointList(playerIndex);

				for(s = 0; s < spawnPoints.Count; s++){
					spawnPoint = spawnPoints[s];

					// The spawn point's world position becomes a fraction along the rail, and that
					// fraction is then placed on the bar like a unit's progress.
					spawnPointConversionValue = this.rail.PercentOnRail(spawnPoint.transform.position);
					GameObject iconObject = Instantiate(this.spawnCrystalIconPrefab) as GameObject;
					if(iconObject == null){
						Debug.LogError("ERROR - Failed to instantiate the rail spawnpoint icon");
						continue;
					}
					Transform iconTrans = iconObject.transform;
					iconTrans.parent = holderTrans;

					Vector3 iconPos = this.GetRailPositionFromPercent(spawnPointConversionValue);
					iconTrans.localPosition = iconPos;
					iconTrans.localScale = this.center.parent.localScale;
				}
			}
		}
	}
	private void CreateUnitIcons() {
		int unitsOnRail;

		// The pool covers the most units both sides can have. UpdateUnitIconPositions indexes this
		// array by NumberOfUnitsOnRail, so that count must stay within this size.
		unitsOnRail = this.rail.MaxUnitsPerSide * 2;

		this.unitIcons = new Transform[unitsOnRail];

		//Create a new holder object to contain all the icons.
		GameObject unitIconHolder = new GameObject("Unit Icon Holder");
		Transform holderTrans = unitIconHolder.transform;
		holderTrans.parent = this.center;
		holderTrans.localPosition = Vector3.zero;
		holderTrans.localRotation = Quaternion.identity;
		holderTrans.localScale = this.center.parent.localScale;//Correct scale for the icon is the outter most widget.

		//Create the actual icons and parent them properly.
		for(int i = 0; i < unitsOnRail; i++){
			GameObject unitIconInstance = Instantiate(this.unitIconPrefab) as GameObject;
			if(unitIconInstance == null){
				Debug.LogError("Failed to create unitIcon on the minimap.");
				continue;
			}

			Transform unitIconTrans = unitIconInstance.transform;
			this.unitIcons[i] = unitIconTrans;

			//Parent the unitIcon.
			unitIconTrans.parent = holderTrans;
			Vector3 pos = this.GetRailPositionFromPercent(0.0f);

			//Use a sin wave to animate the icon along its Y value.
			float percent = (float)i / (float)unitsOnRail;
			float sineVal = Mathf.Sin(percent * Mathf.PI * 4.0f);
			pos.y += sineVal * this.unitIconHeightVar;

			unitIconTrans.localPosition = pos;
			unitIconTrans.localScale = this.center.parent.localScale; //Correct scale for the icon is the outter most widget.

			UISprite iconSprite = unitIconInstance.GetComponent<UISprite>();
			iconSprite.depth = this.unitSpriteDepth;

			//Setup the icon to default with no type.
			unitIconInstance.SetActive(false);
		}
	}

	private void Update(){
		if(this.rail){
			this.UpdateBarData();
			this.UpdateUnitIconPositions();
		}
	}

	/// <summary>
	/// Handles updating how long each bar is, how quick it's capping and animations for the loss of a tower foundation.
	/// </summary>
	private void UpdateBarData() {
		float team1Percent;
		float team2Percent;

		// Team 0 drives the player 1 bar and team 1 drives the player 2 bar.
		team1Percent = this.rail.GetTeamRailData(0).progressOnRail;
		team2Percent = this.rail.GetTeamRailData(1).progressOnRail;
		this.SetPlayer1BarProgress(team1Percent);
		this.SetPlayer2BarProgress(team2Percent);
	}
	private void SetPlayer1BarProgress(float progressPercent){
		int visualPoints;
		// Width is round(barWidth * percent) plus the side part. With barWidth 180 and 0.5
		// progress the width is 90 + 10 = 100, so even at 0 progress the side part stays visible.
		visualPoints = Mathf.RoundToInt(this.barWidth * progressPercent);
		this.player1ProgressBar.width = visualPoints + this.constantSideProgress;
	}
	private void SetPlayer2BarProgress(float progressPercent){
		int visualPoints;
		visualPoints = Mathf.RoundToInt(this.barWidth * progressPercent);
		this.player2ProgressBar.width = visualPoints + this.constantSideProgress;
	}
	private void UpdateUnitIconPositions() {
		int i;
		int unitsOnRail;

		EntityRail.UnitProgressInfo[] progData;

		unitsOnRail = this.rail.NumberOfUnitsOnRail;
		progData = this.rail.UnitProgress;
		for (i = 0; i < unitsOnRail; i++) {
			Transform iconTrans = this.unitIcons[i];
			GameObject iconGo = iconTrans.gameObject;
			Vector3 pos = this.GetRailPositionFromPercent(progData[i].percent);
			// Only x follows progress; y keeps the wave offset given when the icon was created.
			pos.y = iconTrans.localPosition.y;
			iconTrans.localPosition = pos;

			iconGo.SetActive(true);
		}
		// Icons past the live unit count are hidden in order, and the loop stops at the first one
		// already inactive. It relies on active icons always being a run that starts at index 0.
		for (; i < this.unitIcons.Length && this.unitIcons[i].gameObject.activeInHierarchy; i++) {
			this.unitIcons[i].gameObject.SetActive(false);
		}
	}
	private Vector3 GetRailPositionFromPercent(float percent) {
		Vector3 pos;
		float oLen;

		// For example, a fraction of 0.25 on a 180 wide bar lands 45 units to the right of left.
		oLen = percent * this.barWidth;
		pos = this.left + (Vector3.right * oLen);

		return pos;
	}
}
