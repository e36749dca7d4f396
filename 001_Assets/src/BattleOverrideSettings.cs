/*
 * Component holding two flag-and-asset pairs, each pairing a bool with persistent or per-level
 * data.
 */
using UnityEngine;

public class BattleOverrideSettings : MonoBehaviour {
	
	public bool overridePersLevelDataLoad = false;
    public PersistentLevelData overridePersLevelData;

    public bool overrideLevelDataLoad = false;
    public LevelData overrideLevelData;
}
