/*
 * Draws one segment between two minimap points that covers the visual-percent range from
 * startPercent to endPercent of a rail. SetSection stores the endpoints, stretches the four
 * sprites along the line and builds a fixed pool of unit icons. Each frame, Update places pooled
 * icons for units whose visual percent falls in the range. It also sets each team's fill sprite to
 * how far that team has pushed through the segment. SetSection must run before the first Update,
 * since both update passes read the rail and the pool it creates.
 */
using UnityEngine;

public class MiniMapRailSection : MonoBehaviour {
	
	// ------------ Object References ------------
	public UISprite sectionBackground;
	public UISprite team1Progress;
	public UISprite team2Progress;
	public UISprite highlightBackground;
	public GameObject unitIconPrefab;

	// ------------ Object References ------------
	[HideInInspector]
	public Transform trans;

	// ------------ Editor Settings ------------
	public float minimapUnitIconScale = 1.5f;
	public int unitIconDepth;

	// ------------ Script References ------------
	private EntityRail rail;

	// ------------ Private Members ------------
	private float startPercent;
	private float endPercent;
	private Vector3 startPos;
	private Vector3 endPos;
	/// <summary>
	/// Pool of icons, sized once in CreateUnitIcons; slot i shows the unit at index i of the rail's
	/// progress data.
	/// </summary>
	private MiniMapUnitIcon[] miniMapIconTrans;

	protected void Awake(){
		trans = this.transform;
	}
	protected void Update(){
		this.UpdateUnitPositions();
		this.UpdateRailProgress();
	}

	public void SetSection(Vector3 pos1, Vector3 pos2, float perc1, float perc2, EntityRail newRail){
		this.startPos = pos1;
		this.endPos = pos2;
		this.startPercent = perc1;
		this.endPercent = perc2;
		this.rail = newRail;

		this.ConfigSectionSprite(this.sectionBackground, pos1, pos2);
		this.ConfigSectionSprite(this.team1Progress, pos1, pos2);
		this.ConfigSectionSprite(this.team2Progress, pos1, pos2);
		this.ConfigSectionSprite(this.highlightBackground, pos1, pos2);

		this.CreateUnitIcons();
	}
	/// <summary>
	/// After stretching the sprite between the points, lengthens it by a quarter of its height, so
	/// a 100 by 8 sprite becomes 102 by 8.
	/// </summary>
	private void ConfigSectionSprite(UISprite sprite, Vector3 pos1, Vector3 pos2){
		int newWidth;
		Utils.SpriteOverLine(sprite, pos1, pos2);
		newWidth = sprite.width + (sprite.height / 4);
		sprite.SetDimensions(newWidth, sprite.height);
	}
	private void UpdateUnitPositions(){
		EntityRail.UnitProgressInfo[] progressData;
		int i;
		int numUnits;
		EntityRail.UnitProgressInfo p;
		float visPercent;
		float lerpPercent;
		float percentWithinSection;
		Vector3 newPos;

		progressData = this.rail.UnitProgress;
		if (progressData == null) {
			return;
		}
		numUnits = this.rail.NumberOfUnitsOnRail;
		for (i = 0; i < numUnits; i++) {
			if (i < this.miniMapIconTrans.Length) {
				p = progressData[i];
				visPercent = this.rail.ConvertToVisualPercent(p.percent);
				// The range is open at the start and closed at the end, so a unit exactly on a
				// boundary shared by two sections is drawn only in the section that ends there.
				if ( (visPercent <= this.startPercent) ||
				     (visPercent > this.endPercent) ) {
					this.miniMapIconTrans[i].gameObject.SetActive(false);
				} else {
					percentWithinSection = visPercent - this.startPercent;
					// With a range of 0.2 to 0.4, a visual percent of 0.3 gives 0.5, placing the
					// icon midway between the endpoints.
					lerpPercent = percentWithinSection / (this.endPercent-this.startPercent);
					this.miniMapIconTrans[i].gameObject.SetActive(true);
					newPos = Vector3.Lerp(this.startPos, this.endPos, lerpPercent);
					this.miniMapIconTrans[i].trans.localPosition = newPos;
					this.miniMapIconTrans[i].trans.localScale = new Vector3(minimapUnitIconScale, minimapUnitIconScale, 0.0f);
					this.miniMapIconTrans[i].SetIconType(p.type, p.teamId);
				}
			} else {
				break;
			}
		}
		// Units beyond the pool size are not drawn, and this loop hides every pool slot past the
		// last unit handled.
		for (; i < this.miniMapIconTrans.Length; i++) {
			this.miniMapIconTrans[i].gameObject.SetActive(false);
		}
	}
	private void UpdateRailProgress() {
		this.UpdateRailTeamProgress(0, this.team1Progress);
		this.UpdateRailTeamProgress(1, this.team2Progress);
	}
	private void UpdateRailTeamProgress(int teamId, UISprite progressSprite) {
		TeamRailData teamData;
		float percent;
		if (!BattleManager.Exists) {
			return;
		}
		teamData = this.rail.GetTeamRailData(teamId);
		percent = teamData.progressOnVisualRail;
		TeamData battleData = BattleManager.Instance.GetTeamData(teamId);
		if (battleData.pathBackwards) {
			// A team moving backwards measures progress from the rail's far end, where this
			// section spans 1 - endPercent to 1 - startPercent; with 0.2 to 0.4, progress 0.7
			// gives (0.7 - 0.6) / 0.2 = 0.5.
			float percentBeyondStart = percent - (1.0f - this.endPercent);
			percent = percentBeyondStart / (this.endPercent - this.startPercent);
		} else {
			float percentBeyondStart = percent - this.startPercent;
			percent = percentBeyondStart / (this.endPercent - this.startPercent);
		}
		// Clamping leaves the fill empty before the team reaches the section and full once it has
		// passed it.
		percent = Mathf.Clamp01(percent);

		progressSprite.fillAmount = percent;
	}
	private void CreateUnitIcons() {
		float startOnRail;
		float endOnRail;
		float idealUnitsInRange;
		int unitsInRange;
		Transform iconTrans;
		startOnRail = this.rail.DistanceAtPercentage(this.startPercent);
		endOnRail = this.rail.DistanceAtPercentage(this.endPercent);

		idealUnitsInRange = (endOnRail-startOnRail);
		// A distance of 1.25 between the ends gives ceil(12.5) + 4 = 17 icons.
		unitsInRange = Mathf.CeilToInt(idealUnitsInRange / 0.1f) + 4; //4 is a buffer for inaccurate unit measurements.

		
		this.miniMapIconTrans = new MiniMapUnitIcon[unitsInRange];

		//Create a new gameObject to hold all the icons.
		GameObject unitIconsHolder = new GameObject("MiniMap Rail Section Unit Holder");
		iconTrans = unitIconsHolder.transform;
		iconTrans.parent = this.trans;
		iconTrans.localPosition = Vector3.zero;
		iconTrans.localRotation = Quaternion.identity;
		iconTrans.localScale = this.trans.parent.localScale; //Correct scale for the icon is the outter most widget.


		for (int i = 0; i < unitsInRange; i++) {
			GameObject unitIconInstance = UnityEngine.Object.Instantiate<GameObject>(this.unitIconPrefab);
			if (unitIconInstance == null) {
				Debug.LogError("Failed to create unitIcon on the minimap.");
				continue;
			}

			//Parent the unitIcon.
			Transform unitIconTrans = unitIconInstance.transform;
			unitIconTrans.parent = iconTrans;
			unitIconTrans.localPosition = Vector3.zero;
			unitIconTrans.localScale = this.trans.parent.localScale; //Correct scale for the icon is the outter most widget.

			MiniMapUnitIcon miniMapScript = unitIconInstance.GetComponent<MiniMapUnitIcon>();
			miniMapScript.SetIconDepth(this.unitIconDepth);
			this.miniMapIconTrans[i] = miniMapScript;

			//Setup the icon to default with no type.
			unitIconInstance.SetActive(false);
		}
	}
}
