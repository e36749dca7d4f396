/*
 * Singleton that loads upgrade, level, ability and catalog data in Awake, after the base singleton
 * setup. It then refreshes the player's level progress when a PlayerDataManager exists.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class DataProvider : SingletonMonobehavior<DataProvider> 
{
    public UpgradeDataProvider UpgradeData;
    public LevelDataProvider LevelData;
    public AbilityDataProvider AbilityData;
    public PlayfabCatalog playfabCatalog = new PlayfabCatalog();

    private void Load()
    {
        UpgradeData.Load();
        LevelData.Load();
        AbilityData.Load();
        playfabCatalog.Load();

        if (SingletonMonobehavior<PlayerDataManager>.Exists)
        {
            SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.SetProgressData();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Load();
    }
}
