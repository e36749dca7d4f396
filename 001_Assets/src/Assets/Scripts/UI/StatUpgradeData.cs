using UnityEngine;

public class StatUpgradeData : MonoBehaviour
{
	public UIGrid gridParent;
	public GameObject storeDotPrefab;

	public int currentValue = 0;
	public int upgradeValue = 0;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
