/*
 * Lists the prefabs that ObjectPool preallocates when a level loads.
 */
using UnityEngine;

public class Pool : MonoBehaviour
{
	[SerializeField]
	public GameObject[] prewarmedPrefabs;
}
