using UnityEngine;

/// <summary>
/// Owns the player's saved progress: levels and stages (LevelProgress) and units, saviors and upgrades
/// (UpgradeProgress). It starts them, which loads them, and saves them; it also counts the player's lifetime
/// battle totals.
/// </summary>
public class PlayerDataManager : SingletonMonobehavior<PlayerDataManager>
{
    private const string TotalUnitsKilledKey = "TotalUnitsKilled";
    private const string TotalUnitsDeployedKey = "TotalUnitsDeployed";
    private const string TotalSaviorsDeployedKey = "TotalSaviorsDeployed";

    private LevelProgress levelProgress;
    private UpgradeProgress upgradeProgress;

    // Loaded as it is created: DataProvider sets the levels of the data files into it, over the saved progress, as it wakes.
    public LevelProgress LevelProgress
    {
        get
        {
            if (levelProgress == null)
            {
                levelProgress = new LevelProgress();
                levelProgress.Load();
            }
            return levelProgress;
        }
    }

    public UpgradeProgress UpgradeProgress
    {
        get { return upgradeProgress ?? (upgradeProgress = new UpgradeProgress()); }
    }

    private void Start()
    {
        LevelProgress.Start();
        UpgradeProgress.Start();
    }

    protected override void OnDestroy()
    {
        if (levelProgress != null && CommandController.Exists)
            levelProgress.OnDestroy();
        if (upgradeProgress != null)
            upgradeProgress.OnDestroy();
        base.OnDestroy();
    }

    public void SaveData()
    {
        LevelProgress.Save();
        UpgradeProgress.Save();
    }

    public static void AddToTotalUnitsKilled(int count)
    {
        AddToTotal(TotalUnitsKilledKey, count);
    }

    public static void AddToTotalUnitsDeployed(int count)
    {
        AddToTotal(TotalUnitsDeployedKey, count);
    }

    public static void AddToTotalSaviorsDeployed(int count)
    {
        AddToTotal(TotalSaviorsDeployedKey, count);
    }

    private static void AddToTotal(string key, int count)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + count);
    }
}
