using UnityEngine;

public class MiniMapUnitIcon : MonoBehaviour {

	// ------------ Object References ------------
	public UISprite iconSprite;

	// ------------ Editor Settings ------------
	public byte colorShift = 100;

	// ------------ Object References ------------
	[System.NonSerialized]
	public Transform trans;

	protected void Awake(){
		this.trans = this.transform;
	}

	public void SetIconDepth(int depth){
		this.iconSprite.depth = depth;
	}

	public void SetIconType(global::DamageType type, int teamId){
		//Setup the correct color based on the team.
		if (BattleManager.Exists) {
			Color teamColor = BattleManager.Instance.GetTeamColor(teamId);
			Color lighterColor = Utils.WhiteShiftColor(teamColor, 50);//MiniMapIconColor == Lighter version of their team's color.

			//Now implement that color and update from the PersistentData to display the correct minimapicon color.
			this.SetMiniMapIconColor(lighterColor);
		}
		string iconSpriteName = SingletonMonobehavior<PersistentDataManager>.Instance.GetMiniMapDamageTypeIcon(type);
		this.SetMiniMapSprite(iconSpriteName);
	}

	private void SetMiniMapSprite(string spriteName){
		if(this.iconSprite){
			this.iconSprite.spriteName = spriteName;
		}
	}
	private void SetMiniMapIconColor(Color newColor){
		if(this.iconSprite) {
			this.iconSprite.color = newColor;
		}
	}
}
