/// <summary>
/// Serializable flags for which targets may draw aggro.
/// </summary>
[System.Serializable]
public class EntityAggroableSharedData
{
	public bool aggroMyTeam = false;
	public bool aggroCastles = true;
	public bool aggroTowers = true;
}
