using UnityEngine;

public class MiniMapRailSelectIcon : MonoBehaviour {

	// ------------ Object References ------------
	public GameObject iconObj;

	// ------------ Private Members ------------
	private int activeRailId = -5;

	public void SetRail(int newRailId){
		this.activeRailId = newRailId;
	}

	/// <summary>
	/// Use the update loop to determine when this rail should be active.
	/// </summary>
	public void Update(){
		this.UpdateFocusState();
	}

	private void UpdateFocusState(){
		bool isSelectedRail;
		if (!RailManager.Exists) {
			return;
		}
		isSelectedRail = (RailManager.Instance.LastSpawnRailId == this.activeRailId);

		//Change the state of the focus icon.
		this.iconObj.SetActive(isSelectedRail);
	}
}
