using UnityEngine;

[System.Serializable]
public class TutorialStateMultiPartList
{
	public TutorialState[] states;
}

//holds many tutorial states, placed on the prefab of this state
public class TutorialStateHolder : MonoBehaviour
{
	public TutorialStateMultiPartList states;
}
