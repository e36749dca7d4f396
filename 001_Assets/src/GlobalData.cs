/*
 * Plain data holders for game-wide settings: faction colors and unit icon sprite names, battle
 * tuning values, and references to text assets that hold game data. Most classes are marked
 * Serializable so Unity can store them as nested fields, and PersistantTextAssets nests
 * UpgradeTreeAssets so the upgrade tree texts sit beside the other data files. None of these
 * classes holds logic.
 */
using System;
using UnityEngine;

/// <summary>
/// Unlike the classes below, this one and LocalDataParams lack the Serializable attribute, so Unity
/// will not serialize them when they are used as fields.
/// </summary>
public class DifficultyDataClamp {
	public Vector2 easyClamp;
	public Vector2 mediumClamp;
	public Vector2 hardClamp;

}
public class LocalDataParams {
	public EntityBuffHolder currBuffs;
	public DifficultyType difficulty;
}
[Serializable]
public class GlobalData
{
	public Color32 neutralColor;
	public Color32 elfColor;
	public Color32 elfColorAlt;
	public Color32 humanColor;
	public Color32 humanColorAlt;
	public Color32 rockColor;
	public Color32 rockColorAlt;

	public string meleeIconSpriteName;
	public string rangedIconSpriteName;
	public string magicIconSpriteName;
	
	public string elfBearIconSpriteName;
	public string elfMeleeIconSpriteName;
	public string elfMageIconSpriteName;
	public string elfRangedIconSpriteName;
	public string elfTreeManIconSpriteName;

	public string rockMeleeIconSpriteName;
	public string rockKamikazeIconSpriteName;
	public string rockRangedIconSpriteName;
	public string rockGeomancerIconSpriteName;
	public string rockTankIconSpriteName;

}

[Serializable]
public class GenericBattleData
{
	public string afterCleanupSceneName;
	public float sideSaviorUseTime;
	public float unitDeathFadeTime;
	public float unitDeathFadeSpeed;
	/// <summary>
	/// Only these two fields have initializers; the others default to zero or null unless assigned.
	/// </summary>
	public float maxAggroOutOfRangeTime = 3f;
	public float spawnPointUnaggroableTime = 0.5f;
	public int clumpDetectUnitCount;
	public float clumpDetectPathWidth;
	public float skirmishDetectClumpMaxDistance;

	public int maxBuffsOnAnEntity;
}
[Serializable]
public class UpgradeTreeAssets {
	/// <summary>
	/// This is an array, unlike the single-asset fields after it, so it can hold any number of
	/// layout texts.
	/// </summary>
	public TextAsset[] treeLayoutTexts;
	public TextAsset typeToLayoutText;
	public TextAsset meleeUpgradeText;
	public TextAsset rangedUpgradeText;
	public TextAsset magicUpgradeText;
	public TextAsset towerUpgradeText;
	public TextAsset castleUpgradeText;
	public TextAsset saviorUpgradeText;
}

[Serializable]
public class PersistantTextAssets {
	public TextAsset globalDataJson;
	public TextAsset genericBattleDataJson;
	public TextAsset levelDataText;
	public TextAsset unitDataText;
	public TextAsset saviorDataText;
	public TextAsset aiDataText;
	public TextAsset wavesDataText;

	public TextAsset buffFieldEffectsText;
	public TextAsset aggroPriortyText;
	public TextAsset damageTypeWeaknessText;

	public TextAsset equipSlotText;
	public UpgradeTreeAssets upgradeTreeAssets;
}
