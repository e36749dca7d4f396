/*
 * Each frame, once a foundation is assigned and it has no tower, fills the tower icon fully and
 * tints it with BattleManager's color for player -1. While the foundation is being captured, it
 * also shows capture progress in the foundation's color.
 */
using UnityEngine;
using System;

public class TowerProgressBarIcon : MonoBehaviour {

	// ------------ Object References ------------
	public UISprite spriteTowerIconEmpty;
	public UISprite spriteTowerIconFull;
	public UISprite spriteTowerCaptureFill;
	private TowerFoundation foundation;

	public void AssignFoundation(TowerFoundation newFoundation) {
		this.foundation = newFoundation;
	}

	public void Update(){
		if(this.foundation == null){
			return;
		}
		
		bool hasTower;
		hasTower = this.foundation.HasTower();
		if(!hasTower){
			this.spriteTowerIconFull.fillAmount = 1.0f;

			if(this.foundation.IsBeingCaptured()){
				this.spriteTowerCaptureFill.fillAmount = this.foundation.GetTowerFoundationCaptureProgress();
				this.spriteTowerCaptureFill.color = this.foundation.GetFoundationColor();
			}
			this.spriteTowerIconFull.color = BattleManager.Instance.GetPlayerColor(-1);
		}
	}
}
