/*
 * Marks a bone to record during baking; the baker fills BoneName and BoneTransform.
 */
using UnityEngine;

public class TrackBone : MonoBehaviour
{
    public GameObject boneToTrack;
    public GameObject objectToSpawn;
	
	public string BoneName { get; set; }
	public Transform BoneTransform { get; set; }
}
