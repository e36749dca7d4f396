using UnityEngine;

internal class MiniMapClickerIcon : MonoBehaviour {

	// ------------ Object References ------------
	public GameObject iconObj;

	// ------------ Variables ------------
	public int clickerId = -1;

	// ------------ Misin SettINg ------------
	[System.NonSerialized]
	public Bounds miniMapBounds;

	// ------------ Misin SettINg ------------
	[System.NonSerialized]
	public Bounds worldMapBounds;

	// ------------ Misin SettINg ------------
	[System.NonSerialized]
	public float miniMapXOffset;

	public void SetIconDepth(int depth){
		UISprite unitIconSprite = iconObj.GetComponent<UISprite>();
		unitIconSprite.depth = depth;
	}

	private void Awake(){
		//Hide this by default.
		iconObj.SetActive(false);
	}

	internal void HideIcon(){
		iconObj.gameObject.SetActive(false);
		iconObj.transform.localPosition = Vector3.zero;
		clickerId = -1;
	}

	public void UpdateResourceClickers(int Id){
		ResourceClicker rClicker = SingletonMonobehavior<ResourceClickerManager>.Instance.GetClickerWithIdForTesting(Id);
		if(rClicker ==  null){
			return;
		}
		clickerId = Id;
		iconObj.transform.localPosition = TransformToUISpace(rClicker.position);
		iconObj.SetActive(true);
	}
	public Vector3 TransformToUISpace(Vector3 worldPos){
		//This transforms a given world position in battle to our minimap space.
		Vector3 scale;
		scale = new Vector3();
		scale.x = miniMapBounds.size.x / worldMapBounds.size.x;
		scale.y = 1;
		scale.z = miniMapBounds.size.y / worldMapBounds.size.z;
		worldPos.Scale(scale);

		//Now the correct mini map x and y is converted for us to use right away.
		worldPos.y = worldPos.z;
		worldPos.z = 0;

		return worldPos;
	}
}
