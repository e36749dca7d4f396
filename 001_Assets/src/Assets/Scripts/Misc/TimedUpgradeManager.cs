/*
 * Keeps a lazily loaded, persisted list of timed upgrade items. The first access to the shared
 * instance reads saved JSON from the compressed cache. Each add or collection then writes the
 * whole object back. Callers reach that one instance only through the static methods.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TimedUpgradeManager {
    private static TimedUpgradeManager _instance = null;
    private static TimedUpgradeManager instance {
        get {
            if (_instance == null) {
                _instance = new TimedUpgradeManager();
                _instance.ReadDB();
            }

            return _instance;
        }
    }

    private List<TimedUpgradeItem> items = new List<TimedUpgradeItem>();

    public static List<TimedUpgradeItem> GetItems() {
        // Sorts in place by duration, shortest first, and returns the live list, so callers'
        // changes reach the stored state.
        instance.items.Sort((a, b) => {
            return a.GetDuration().CompareTo(b.GetDuration());
        });

        return instance.items;
    }

    public static void AddItem(TimedUpgradeItem item) {
        instance.items.Add(item);
        instance.WriteDB();
    }

    public static void CollectCompleted(TimedUpgradeItem item) {
        item.OnUpgrade();
        instance.items.Remove(item);
        instance.WriteDB();
    }

    private void WriteDB() {
        CompressedDataCache.SetData(this.GetType().Name, JsonHelper.ToJson(this));
    }

    private void ReadDB() {
        // With no saved domain, the list stays empty.
        if (!CompressedDataCache.HasDomain(this.GetType().Name)) return;
        JsonHelper.FromJsonOverwrite(CompressedDataCache.GetData(this.GetType().Name), this);
    }
}
