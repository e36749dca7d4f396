using UnityEngine;

/// <summary>
/// On Start, replaces this object with a swapFor instance under the same parent, at the same local
/// position and rotation. Without swapFor it only logs and keeps this object.
/// </summary>
public class CastleSwap : MonoBehaviour {
	public GameObject swapFor = null;
	// Use this for initialization
	void Start() {
		if(swapFor == null) {
			Debug.LogError(MEC.CastleStrings.Get(43543));
			return;
		} else {
			var obj = (GameObject)Instantiate(swapFor, Vector3.zero, transform.rotation);
			obj.transform.parent = gameObject.transform.parent;
			obj.transform.localPosition = gameObject.transform.localPosition;
		}
		Destroy(this.gameObject); ;
	}

	// Update is called once per frame
	void Update() {
	}
}
