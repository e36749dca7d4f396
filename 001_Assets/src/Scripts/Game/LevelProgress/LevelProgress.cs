/*
 * Keeps the player's saved per-level and per-stage progress (unlock flags, newly-unlocked flags,
 * best times, star counts, play and beat counts) and merges it with the level definitions from
 * DataProvider. On Start it loads the saved state, rebuilds it against the definitions sorted by
 * levelOrder, recomputes each level's unlock flag from highestLevelOrderCompleted and saves, then
 * listens for stage-complete commands. A completed stage raises the previous stage's beaten count
 * and either flags the next stage as newly unlocked or unlocks the next level, which also grants
 * entities and saviors through PlayerDataManager. Lookups go by id or by order through linear
 * scans of data, and most mutators save at once.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(XmlMonoBehavior))]
public class LevelProgress : PlayerDataControllerBase
{
    /// <summary>
    /// Loading runs before the command registration, so the progress data is already built when a
    /// StageComplete command reaches this component.
    /// </summary>
    public void Start()
    {
        this.LoadLevelProgression();
        SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.StageComplete, new Action<Command>(this.OnStageComplete));
    }

    public void LoadLevelProgression()
    {
        // The merge with the level definitions runs only when a DataProvider singleton exists;
        // otherwise data stays as loaded and this class never assigns levelOrders.
        this.Load();
        if (SingletonMonobehavior<DataProvider>.Exists)
        {
            this.SetProgressData();
        }
    }

    /// <summary>
    /// Rebuilds data as a new array in definition order. For each definition it reuses the saved
    /// entry with the same levelId, updated in place, or creates a fresh one, so saved entries
    /// whose id is no longer defined are dropped.
    /// </summary>
    public void SetProgressData()
    {
        LevelInformationContainer[] allLevelData = SingletonMonobehavior<DataProvider>.Instance.LevelData.GetAllLevelData();
        // Sorting makes both levelOrders and the rebuilt data ascending; e.g. orders {5, 1, 3}
        // become {1, 3, 5}, which is why levelOrders[i + 1] is the next level in
        // GetNextLevelInOrder.
        Array.Sort(allLevelData, (LevelInformationContainer a, LevelInformationContainer b) => a.levelOrder.CompareTo(b.levelOrder));
        this.levelOrders = new int[allLevelData.Length];
        LevelProgressionInformation[] array = new LevelProgressionInformation[allLevelData.Length];
        for (int i = 0; i < allLevelData.Length; i++)
        {
            this.levelOrders[i] = allLevelData[i].levelOrder;
        }
        for (int i = 0; i < allLevelData.Length; i++)
        {
            LevelProgressionInformation levelProgressionInformation = this.GetLevelById(allLevelData[i].levelId);
            // flag marks an entry created on this pass; only such entries can be flagged newly
            // unlocked below.
            bool flag = false;
            if (levelProgressionInformation == null)
            {
                flag = true;
                levelProgressionInformation = new LevelProgressionInformation();
                this.CreateLevelProgression(ref levelProgressionInformation, allLevelData[i]);
            }
            else
            {
                this.UpdateLevelProgression(ref levelProgressionInformation, allLevelData[i]);
            }
            // The newly-unlocked flag is cleared on every rebuild, so a flag saved earlier does
            // not survive a reload.
            levelProgressionInformation.levelNewlyUnlocked = false;
            // A level is unlocked exactly when its order is at most highestLevelOrderCompleted,
            // overriding the saved flag; e.g. with 3, orders 1 to 3 unlock and 4 stays locked, and
            // a brand-new level of order 2 is also flagged newly unlocked.
            if (allLevelData[i].levelOrder > this.highestLevelOrderCompleted)
            {
                levelProgressionInformation.unlocked = false;
            }
            else
            {
                levelProgressionInformation.unlocked = true;
                if (flag)
                {
                    levelProgressionInformation.levelNewlyUnlocked = true;
                }
            }
            array[i] = levelProgressionInformation;
        }
        // data is replaced only after the loop, so GetLevelById inside the loop still searches the
        // previously saved entries.
        this.data = array;
        this.Save();
    }

    /// <summary>
    /// Refreshes the definition-driven fields of a saved level while keeping its levelId; its stage
    /// entries are realigned by UpdateStageProgressions.
    /// </summary>
    private void UpdateLevelProgression(ref LevelProgressionInformation progression, LevelInformationContainer info)
    {
        progression.levelOrder = info.levelOrder;
        progression.levelName = info.levelName;
        progression.challengeLevelsUnlockedAt = info.challengeLevelsUnlockedAt;
        progression.firstChallengeLevel = info.firstChallengeLevel;
        // Passing the field by ref lets ExtendStageProgressions swap a longer array into the
        // stored level.
        this.UpdateStageProgressions(ref progression.stageProgressions, info.stageInfos);
    }

    /// <summary>
    /// Aligns saved stages with definitions by index, not by stageId: entry i takes the id, order
    /// and name of definition i. The array only grows; a longer saved array keeps its extra entries
    /// untouched. This Save runs once per existing level, before the final Save in SetProgressData.
    /// </summary>
    private void UpdateStageProgressions(ref StageProgressionInformation[] progressions, StageInformationContainer[] infos)
    {
        if (progressions.Length < infos.Length)
        {
            this.ExtendStageProgressions(ref progressions, infos);
        }
        for (int i = 0; i < infos.Length; i++)
        {
            progressions[i].stageId = infos[i].stageId;
            progressions[i].stageOrder = infos[i].stageOrder;
            progressions[i].displayName = infos[i].displayName;
        }
        this.Save();
    }

    /// <summary>
    /// Builds an array sized to the definitions: the first progressions.Length slots copy saved
    /// results with refreshed identity, the rest get only stageId and stageOrder. E.g. 3 saved
    /// stages and 5 definitions: indexes 0 to 2 keep beaten, times and stars, and 3 to 4 start
    /// fresh.
    /// </summary>
    private void ExtendStageProgressions(ref StageProgressionInformation[] progressions, StageInformationContainer[] infos)
    {
        StageProgressionInformation[] array = new StageProgressionInformation[infos.Length];
        for (int i = 0; i < progressions.Length; i++)
        {
            StageProgressionInformation stageProgressionInformation = new StageProgressionInformation();
            this.CopyStageProgression(ref stageProgressionInformation, progressions[i], infos[i]);
            array[i] = stageProgressionInformation;
        }
        for (int i = progressions.Length; i < infos.Length; i++)
        {
            StageProgressionInformation stageProgressionInformation = new StageProgressionInformation();
            this.SetStageIdentity(ref stageProgressionInformation, infos[i]);
            array[i] = stageProgressionInformation;
        }
        progressions = array;
    }

    /// <summary>
    /// Takes player results from source and identity plus display name from info, writing them into
    /// a new target object rather than reusing the old one.
    /// </summary>
    private void CopyStageProgression(ref StageProgressionInformation target, StageProgressionInformation source, StageInformationContainer info)
    {
        target.stageId = info.stageId;
        target.stageOrder = info.stageOrder;
        target.displayName = info.displayName;
        target.beaten = source.beaten;
        target.bestTime = source.bestTime;
        target.highestStarCount = source.highestStarCount;
        target.stageNewlyUnlocked = source.stageNewlyUnlocked;
        target.timesPlayed = source.timesPlayed;
        target.unlocked = source.unlocked;
    }

    /// <summary>
    /// Starts a level never saved before with zero time, stars, beats and plays in each stage. Only
    /// a stage whose stageOrder is 0 starts unlocked, so if no stage has order 0 none does.
    /// </summary>
    private void CreateLevelProgression(ref LevelProgressionInformation progression, LevelInformationContainer info)
    {
        progression.levelId = info.levelId;
        progression.levelOrder = info.levelOrder;
        progression.levelName = info.levelName;
        progression.stageProgressions = new StageProgressionInformation[info.stageInfos.Length];
        for (int i = 0; i < info.stageInfos.Length; i++)
        {
            StageProgressionInformation stageProgressionInformation = new StageProgressionInformation();
            this.SetStageIdentity(ref stageProgressionInformation, info.stageInfos[i]);
            // A bestTime of 0 means no time is recorded; StageCompletedToNewBestTime always
            // replaces a stored 0.
            stageProgressionInformation.bestTime = 0f;
            stageProgressionInformation.highestStarCount = 0;
            stageProgressionInformation.beaten = 0;
            stageProgressionInformation.timesPlayed = 0;
            if (stageProgressionInformation.stageOrder == 0)
            {
                stageProgressionInformation.unlocked = true;
            }
            else
            {
                stageProgressionInformation.unlocked = false;
            }
            progression.stageProgressions[i] = stageProgressionInformation;
        }
    }

    /// <summary>
    /// Sets only the two matching keys used by GetStage and GetStageByOrder; display name and
    /// results are left to the caller.
    /// </summary>
    private void SetStageIdentity(ref StageProgressionInformation progression, StageInformationContainer info)
    {
        progression.stageId = info.stageId;
        progression.stageOrder = info.stageOrder;
    }

    public void OnDestroy()
    {
        // A delegate built from the same target and method compares equal to the one registered in
        // Start.
        SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.StageComplete, new Action<Command>(this.OnStageComplete));
    }

    /// <summary>
    /// Finds the level by order but the stage by id; returns 0 when either is missing, the same as
    /// a stage with no stars.
    /// </summary>
    internal int GetHighestStarCountByDisplayOrder(int levelOrder, int stageId)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelByOrder(levelOrder), stageId);
        if (stage != null)
        {
            return stage.highestStarCount;
        }
        return 0;
    }

    internal int GetHighestStarCountById(int levelId, int stageId)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelById(levelId), stageId);
        if (stage != null)
        {
            return stage.highestStarCount;
        }
        return 0;
    }

    /// <summary>
    /// Returns the lowest highestStarCount among beaten stages of the level found by order,
    /// starting from 20. Any result above 3 becomes 0, which covers a missing level or no beaten
    /// stage; e.g. beaten stages with 3, 1 and 2 stars yield 1.
    /// </summary>
    internal float RemainingStars(int levelOrder)
    {
        float num = 20f;
        LevelProgressionInformation levelProgressionInformation = this.GetLevelByOrder(levelOrder);
        if (levelProgressionInformation != null)
        {
            StageProgressionInformation[] array = levelProgressionInformation.stageProgressions;
            for (int i = 0; i < array.Length; i++)
            {
                StageProgressionInformation stageProgressionInformation = array[i];
                if (stageProgressionInformation.beaten > 0 && stageProgressionInformation.highestStarCount < num)
                {
                    num = stageProgressionInformation.highestStarCount;
                }
            }
        }
        if (num > 3f)
        {
            num = 0f;
        }
        return num;
    }

    /// <summary>
    /// level is matched as a level id but stage as a stage order. The count is only raised, never
    /// lowered, and Save runs even when nothing changed or the stage is missing.
    /// </summary>
    internal void StageCompletedToNewHighScore(int starCount, int level, int stage)
    {
        StageProgressionInformation stageProgressionInformation = this.GetStageByOrder(this.GetLevelById(level), stage);
        if (stageProgressionInformation != null && starCount > stageProgressionInformation.highestStarCount)
        {
            stageProgressionInformation.highestStarCount = starCount;
        }
        this.Save();
    }

    /// <summary>
    /// Passes through with the same id and order argument mix as StageCompletedToNewHighScore.
    /// </summary>
    public void AddStagePlayerStars(int stars, int level, int stage)
    {
        this.StageCompletedToNewHighScore(stars, level, stage);
    }

    /// <summary>
    /// Passes through to StageCompletedToNewBestTime: level is an id, stage an order.
    /// </summary>
    public void CheckAndSetStageCompleteTime(float time, int level, int stage)
    {
        this.StageCompletedToNewBestTime(time, level, stage);
    }

    /// <summary>
    /// Unlike the setters, both arguments here are ids.
    /// </summary>
    public int GetStarCountForStage(int levelId, int stageId)
    {
        return this.GetHighestStarCountById(levelId, stageId);
    }

    public float GetStageClearTime(int levelId, int stageId)
    {
        return this.GetStageBestTimeById(levelId, stageId);
    }

    /// <summary>
    /// Returns the stored levelOrder, not a position in data; -1 for an unknown id.
    /// </summary>
    public int GetLevelIndex(int levelId)
    {
        LevelProgressionInformation level = this.GetLevelById(levelId);
        if (level != null)
        {
            return level.levelOrder;
        }
        return -1;
    }

    /// <summary>
    /// Both lookups go by order; 0 means the stage is missing or has no recorded time.
    /// </summary>
    internal float GetStageBestTime(int levelNumberByOrder, int stageNumberByOrder)
    {
        StageProgressionInformation stageByOrder = this.GetStageByOrder(this.GetLevelByOrder(levelNumberByOrder), stageNumberByOrder);
        if (stageByOrder != null)
        {
            return stageByOrder.bestTime;
        }
        return 0f;
    }

    internal float GetStageBestTimeById(int levelId, int stageId)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelById(levelId), stageId);
        if (stage != null)
        {
            return stage.bestTime;
        }
        return 0f;
    }

    /// <summary>
    /// A lower time is better and a stored 0 counts as unset; e.g. with 0 stored, 42.5 is kept, a
    /// later 50 leaves it, and 40 replaces it.
    /// </summary>
    internal void StageCompletedToNewBestTime(float actualTime, int level, int stage)
    {
        StageProgressionInformation stageProgressionInformation = this.GetStageByOrder(this.GetLevelById(level), stage);
        if (stageProgressionInformation != null && (stageProgressionInformation.bestTime == 0f || actualTime < stageProgressionInformation.bestTime))
        {
            stageProgressionInformation.bestTime = actualTime;
        }
        this.Save();
    }

    /// <summary>
    /// Receives the order of the stage after the one just completed (OnStageComplete adds 1) and
    /// looks the level up by order. It raises the beaten count of the stage before stageNumber,
    /// then either unlocks the next level or flags stageNumber newly unlocked; unlocked itself is
    /// set later by RemoveNewlyUnlockedStageStatus.
    /// </summary>
    public void UnlockStage(int levelNumber, int stageNumber)
    {
        LevelProgressionInformation levelByNumber = this.GetLevelByOrder(levelNumber);
        if (levelByNumber == null)
        {
            Debug.Log("Attempted to unlock stage in invalid level: " + levelNumber);
            return;
        }
        // The bound admits stageNumber equal to the stage count, the case after the last stage
        // when orders run 0 to n-1; no stage matches that order, so the next level is unlocked
        // below.
        if (stageNumber > levelByNumber.stageProgressions.Length || stageNumber < 0)
        {
            Debug.Log("Attempted to unlock stage: " + stageNumber);
            return;
        }
        StageProgressionInformation stageByOrder = this.GetStageByOrder(levelByNumber, stageNumber);
        StageProgressionInformation stageByOrder2 = this.GetStageByOrder(levelByNumber, stageNumber - 1);
        stageByOrder2.beaten++;
        // E.g. with firstChallengeLevel 6, finishing order 4 passes stageNumber 5, which equals 6
        // - 1, so the next level unlocks instead of flagging the stage. This return skips the Save
        // below; UnlockLevel saves when it runs.
        if (stageByOrder == null || stageByOrder.stageOrder == levelByNumber.firstChallengeLevel - 1)
        {
            int nextLevelInOrder = this.GetNextLevelInOrder(levelByNumber.levelOrder);
            if (nextLevelInOrder >= 0)
            {
                this.UnlockLevel(nextLevelInOrder);
            }
            return;
        }
        if (!stageByOrder.unlocked)
        {
            stageByOrder.stageNewlyUnlocked = true;
        }
        this.Save();
    }

    /// <summary>
    /// Finds levelOrder in the sorted levelOrders and returns the id of the following level, the
    /// form UnlockLevel expects; -1 if the order is absent or last. E.g. orders {1, 3, 5} and 3
    /// give the id of the level with order 5.
    /// </summary>
    public int GetNextLevelInOrder(int levelOrder)
    {
        for (int i = 0; i < this.levelOrders.Length; i++)
        {
            if (this.levelOrders[i] == levelOrder && i + 1 < this.levelOrders.Length)
            {
                return this.GetLevelIdFromOrder(this.levelOrders[i + 1]);
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the 1-based position among the sorted orders; e.g. orders {10, 20, 30} map 20 to 2,
    /// and an unknown order gives -1.
    /// </summary>
    public int GetUserReadableLevelOrder(int levelOrder)
    {
        for (int i = 0; i < this.levelOrders.Length; i++)
        {
            if (this.levelOrders[i] == levelOrder)
            {
                return i + 1;
            }
        }
        return -1;
    }

    public int GetChallengesUnlockedById(int levelId)
    {
        LevelProgressionInformation levelProgressionInformation = this.GetLevelById(levelId);
        if (levelProgressionInformation != null)
        {
            return levelProgressionInformation.challengeLevelsUnlockedAt;
        }
        return -1;
    }

    public int GetFirstChallengeLevel(int levelId)
    {
        LevelProgressionInformation levelProgressionInformation = this.GetLevelById(levelId);
        if (levelProgressionInformation != null)
        {
            return levelProgressionInformation.firstChallengeLevel;
        }
        return -1;
    }

    /// <summary>
    /// Scans data for the first level with that order; -1 if none.
    /// </summary>
    public int GetLevelIdFromOrder(int levelOrder)
    {
        foreach (LevelProgressionInformation levelProgressionInformation in this.data)
        {
            if (levelProgressionInformation.levelOrder == levelOrder)
            {
                return levelProgressionInformation.levelId;
            }
        }
        return -1;
    }

    /// <summary>
    /// Unlocks the two challenge stages once the player's level reaches challengeLevelsUnlockedAt
    /// and the stage at array index firstChallengeLevel - 2 is beaten. E.g. firstChallengeLevel 6
    /// checks index 4 and unlocks indexes 5 and 6. Nothing happens without a PlayerData singleton,
    /// for an unknown id, or when firstChallengeLevel is negative.
    /// </summary>
    public void ProcessChallengeStage(int levelId)
    {
        if (!SingletonMonobehavior<PlayerData>.Exists)
        {
            return;
        }
        uint level = SingletonMonobehavior<PlayerData>.Instance.level;
        LevelProgressionInformation levelProgressionInformation = this.GetLevelById(levelId);
        if (levelProgressionInformation != null)
        {
            if (levelProgressionInformation.firstChallengeLevel >= 0 && levelProgressionInformation.stageProgressions.Length - 2 >= 0)
            {
                bool flag = false;
                if (levelProgressionInformation.stageProgressions != null && levelProgressionInformation.stageProgressions.Length >= levelProgressionInformation.firstChallengeLevel - 2)
                {
                    flag = (levelProgressionInformation.stageProgressions[levelProgressionInformation.firstChallengeLevel - 2].beaten > 0);
                }
                // level is uint, so C# compares it with the int threshold after converting both to
                // long.
                if (level >= levelProgressionInformation.challengeLevelsUnlockedAt && flag)
                {
                    this.UnlockChallengeStages(levelProgressionInformation.stageProgressions, levelProgressionInformation.firstChallengeLevel);
                }
            }
        }
    }

    private void UnlockChallengeStages(int levelId)
    {
        LevelProgressionInformation levelProgressionInformation = this.GetLevelById(levelId);
        this.UnlockChallengeStages(levelProgressionInformation.stageProgressions, levelProgressionInformation.firstChallengeLevel);
    }

    /// <summary>
    /// Unlocks and flags the stages at indexes firstChallengeLevel - 1 and firstChallengeLevel; the
    /// length check requires both to exist. Stages already unlocked keep their flags, and Save runs
    /// even when nothing changed.
    /// </summary>
    private void UnlockChallengeStages(StageProgressionInformation[] stages, int firstChallengeLevel)
    {
        int index = firstChallengeLevel - 1;
        if (stages != null && stages.Length >= firstChallengeLevel + 1)
        {
            if (!stages[index].unlocked)
            {
                stages[index].unlocked = true;
                stages[index].stageNewlyUnlocked = true;
            }
            index++;
            if (!stages[index].unlocked)
            {
                stages[index].unlocked = true;
                stages[index].stageNewlyUnlocked = true;
            }
        }
        this.Save();
    }

    /// <summary>
    /// levelNumber is a level id. For any positive id the level's entities and saviors are passed
    /// to PlayerDataManager first, whether or not the level exists or is already unlocked, so
    /// repeated calls pass them again.
    /// </summary>
    public void UnlockLevel(int levelNumber)
    {
        LevelProgressionInformation levelByNumber = this.GetLevelById(levelNumber);
        if (levelNumber > 0)
        {
            EntityType[] entitiesUnlockedAtLevel = SingletonMonobehavior<PersistentDataManager>.Instance.GetEntitiesUnlockedAtLevel(levelNumber);
            SaviorType[] saviorsUnlockedAtLevel = SingletonMonobehavior<PersistentDataManager>.Instance.GetSaviorsUnlockedAtLevel(levelNumber);
            if (entitiesUnlockedAtLevel.Length > 0)
            {
                SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.AddNewEntities(entitiesUnlockedAtLevel);
            }
            if (saviorsUnlockedAtLevel.Length > 0)
            {
                for (int j = 0; j < saviorsUnlockedAtLevel.Length; j++)
                {
                    SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.AddSavior(saviorsUnlockedAtLevel[j]);
                }
            }
        }
        // A missing level and an already unlocked one both only log here.
        if (levelByNumber == null || levelByNumber.unlocked)
        {
            Debug.Log("Attempted to unlock invalid level: " + levelNumber);
        }
        else
        {
            levelByNumber.unlocked = true;
            levelByNumber.levelNewlyUnlocked = true;
            // Recording this level's order as the highest completed makes the next SetProgressData
            // keep every level up to that order unlocked.
            this.SetHighestLevelCompleted(levelByNumber.levelOrder, levelByNumber.levelId);
        }
        this.Save();
    }

    /// <summary>
    /// Requires a known id; GetLevelById returns null otherwise.
    /// </summary>
    public bool LevelUnlocked(int levelNum)
    {
        return this.GetLevelById(levelNum).unlocked;
    }

    public bool LevelNewlyUnlocked(int levelNum)
    {
        return this.GetLevelById(levelNum).levelNewlyUnlocked;
    }

    /// <summary>
    /// stageNum is matched as a stage id; false when the level or stage is missing.
    /// </summary>
    public bool StageNewlyUnlocked(int levelNum, int stageNum)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelById(levelNum), stageNum);
        if (stage != null)
        {
            return stage.stageNewlyUnlocked;
        }
        return false;
    }

    public void RemoveNewlyUnlockedStatus(int levelNum)
    {
        this.GetLevelById(levelNum).levelNewlyUnlocked = false;
        this.Save();
    }

    /// <summary>
    /// Clearing the flag also sets unlocked, completing the unlock that UnlockStage only flagged.
    /// Needs a known level id and stage id.
    /// </summary>
    public void RemoveNewlyUnlockedStageStatus(int levelNum, int stageNum)
    {
        StageProgressionInformation stageProgressionInformation = this.GetStage(this.GetLevelById(levelNum), stageNum);
        stageProgressionInformation.stageNewlyUnlocked = false;
        stageProgressionInformation.unlocked = true;
        this.Save();
    }

    /// <summary>
    /// Returns the first entry with that order, or null when data is unset or nothing matches;
    /// GetLevelById below does the same by levelId.
    /// </summary>
    private LevelProgressionInformation GetLevelByOrder(int levelOrder)
    {
        if (this.data == null)
        {
            return null;
        }
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].levelOrder == levelOrder)
            {
                return this.data[i];
            }
        }
        return null;
    }

    private LevelProgressionInformation GetLevelById(int levelId)
    {
        if (this.data == null)
        {
            return null;
        }
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].levelId == levelId)
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches stageOrder and returns null for a null level or no match; GetStage below matches
    /// stageId, and each caller picks one per argument.
    /// </summary>
    public StageProgressionInformation GetStageByOrder(LevelProgressionInformation level, int stageNumber)
    {
        if (level == null)
        {
            return null;
        }
        for (int i = 0; i < level.stageProgressions.Length; i++)
        {
            if (level.stageProgressions[i].stageOrder == stageNumber)
            {
                return level.stageProgressions[i];
            }
        }
        return null;
    }

    public StageProgressionInformation GetStage(LevelProgressionInformation level, int stageId)
    {
        if (level == null)
        {
            return null;
        }
        for (int i = 0; i < level.stageProgressions.Length; i++)
        {
            if (level.stageProgressions[i].stageId == stageId)
            {
                return level.stageProgressions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// -1 separates a missing stage from one played 0 times.
    /// </summary>
    public int GetTimesPlayed(int levelNum, int stageNum)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelById(levelNum), stageNum);
        if (stage != null)
        {
            return stage.timesPlayed;
        }
        return -1;
    }

    /// <summary>
    /// stageNumber is matched as a stage id, although the warning text calls it an order.
    /// </summary>
    public bool IsStageUnlocked(int levelNumber, int stageNumber)
    {
        LevelProgressionInformation levelById = this.GetLevelById(levelNumber);
        StageProgressionInformation stage = this.GetStage(levelById, stageNumber);
        if (stage != null)
        {
            return stage.unlocked;
        }
        Debug.LogWarning("Level #" + levelNumber + " stage order #" + stageNumber);
        return false;
    }

    /// <summary>
    /// Here stageNumber is matched as an order; -1 with a warning when the stage is missing.
    /// </summary>
    public int GetTimesStageBeaten(int levelNumber, int stageNumber)
    {
        StageProgressionInformation stageByOrder = this.GetStageByOrder(this.GetLevelById(levelNumber), stageNumber);
        if (stageByOrder != null)
        {
            return stageByOrder.beaten;
        }
        Debug.LogWarning("Level #" + levelNumber + " stage order #" + stageNumber);
        return -1;
    }

    /// <summary>
    /// Raises the count in memory only; it is written out by the next call that saves.
    /// </summary>
    public void StagePlayed(int levelNumber, int stageNumber)
    {
        StageProgressionInformation stage = this.GetStage(this.GetLevelById(levelNumber), stageNumber);
        if (stage != null)
        {
            stage.timesPlayed++;
        }
    }

    /// <summary>
    /// Queues one UnlockIncentive when the feature flag is on and levelNumber is 1000, checking the
    /// queue first so it is not added twice. It then passes stageNumber + 1, so UnlockStage treats
    /// stageNumber as the stage just beaten.
    /// </summary>
    public void OnStageComplete(Command cmd)
    {
        CommandStageComplete commandStageComplete = cmd as CommandStageComplete;
        if (FeatureFlags.UnlockIncentiveEnabled() && commandStageComplete.levelNumber == 1000 && !SingletonMonobehavior<MessageQueueController>.Instance.Contains(typeof(UnlockIncentive)))
        {
            SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new UnlockIncentive());
        }
        this.UnlockStage(commandStageComplete.levelNumber, commandStageComplete.stageNumber + 1);
    }

    /// <summary>
    /// Stores both the order and the id of the level, then saves.
    /// </summary>
    internal void SetLastLevelPlayed(int levelOrder, int levelId)
    {
        this.lastLevelOrderPlayed = levelOrder;
        this.lastLevelIdPlayed = levelId;
        this.Save();
    }

    /// <summary>
    /// Overwrites without comparing, so a lower order can replace a higher one.
    /// </summary>
    internal void SetHighestLevelCompleted(int levelOrder, int levelId)
    {
        this.highestLevelOrderCompleted = levelOrder;
        this.highestLevelIdCompleted = levelId;
        this.Save();
    }

    /// <summary>
    /// Returns the first flagged level in data order, ascending levelOrder after SetProgressData,
    /// or -1.
    /// </summary>
    internal int GetNewlyUnlockedLevelId()
    {
        foreach (LevelProgressionInformation levelProgressionInformation in this.data)
        {
            if (levelProgressionInformation.levelNewlyUnlocked)
            {
                return levelProgressionInformation.levelId;
            }
        }
        return -1;
    }

    internal int GetLastLevelOrderPlayed()
    {
        return this.lastLevelOrderPlayed;
    }

    internal int GetLastLevelIdPlayed()
    {
        return this.lastLevelIdPlayed;
    }

    internal int GetHighestLevelOrderCompleted()
    {
        return this.highestLevelOrderCompleted;
    }

    internal int GetHighestLevelIdCompleted()
    {
        return this.highestLevelIdCompleted;
    }

    internal int GetLevelOrderFromId(int levelId)
    {
        LevelProgressionInformation levelProgressionInformation = this.GetLevelById(levelId);
        if (levelProgressionInformation != null)
        {
            return levelProgressionInformation.levelOrder;
        }
        return -1;
    }

    /// <summary>
    /// After SetProgressData this holds one entry per defined level, sorted by levelOrder.
    /// </summary>
    [Xml("LevelProgressData")]
    public LevelProgressionInformation[] data;

    [NonSerialized]
    public PersistentLevelData currentLevelData;

    [Xml("LastLevelOrderPlayed")]
    public int lastLevelOrderPlayed;

    [Xml("LastLevelIdPlayed")]
    public int lastLevelIdPlayed;

    /// <summary>
    /// The threshold SetProgressData uses to decide which levels are unlocked.
    /// </summary>
    [Xml("HighestLevelOrderCompleted")]
    public int highestLevelOrderCompleted;

    [Xml("HighestLevelIdCompleted")]
    public int highestLevelIdCompleted;

    /// <summary>
    /// Ascending level orders from the last SetProgressData; it carries no Xml attribute and is
    /// rebuilt on each rebuild.
    /// </summary>
    private int[] levelOrders;
}
