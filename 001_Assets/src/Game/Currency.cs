/*
 * Keeps one unsigned balance for a single CurrencyType, logs every change as a numbered
 * Transaction and notifies registered listeners after each change. The many public instance
 * methods are aliases that funnel into Increment, Decrement, SetAmount and HaveEnough, which do
 * the real work. The static methods report spending and earning to Google Play Games events, and
 * only when the player is signed in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Analytics;
using System.Runtime.CompilerServices;
using Soomla.Levelup;

/// <summary>
/// With opt-in serialization only _amount is written, so the type, the transaction log and the
/// listeners are left at their defaults when an instance is deserialized.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Currency {
    /// <summary>
    /// One log entry: Amount is signed, positive for increments and negative for decrements.
    /// </summary>
    private class Transaction {
        public string TransactionId;
        public int Amount;
        public ulong TimeStamp;
        public string Description;

        public Transaction(string id, int amt, string desc) {
            TransactionId = id;
            Amount = amt;
            Description = desc;
            // Whole seconds since the Unix epoch in UTC; the cast drops the fraction.
            TimeStamp = (ulong)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }
    }

    [JsonProperty]
    public uint _amount;
    private CurrencyType type;
    /// <summary>
    /// Grows by one entry per change; its Count drives the numbering of transaction ids.
    /// </summary>
    private List<Transaction> transactions = new List<Transaction>();

    /// <summary>
    /// Backing delegate for the event below. AddListener adds to this field directly and does not
    /// go through the synchronized accessors.
    /// </summary>
    private Action onAmountChanged;
    private event Action OnAmountChanged {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            onAmountChanged += value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            onAmountChanged -= value;
        }
    }

    [JsonIgnore]
    static string GoldEventKey = @"gold_earned";
    [JsonIgnore]
    static string GemEventKey = @"gems_earned";

    public Currency() {
    }

    public Currency(CurrencyType code) {
        type = code;
    }

    public uint amount {
        get {
            return _amount;
        }
    }

    /// <summary>
    /// Raises the balance first, then logs the change; for example 100 plus 25 gives 125 and a +25
    /// entry.
    /// </summary>
    internal string Increment(uint amt, string description) {
        _amount += amt;
        return AddNewTransaction((int)amt, description);
    }

    /// <summary>
    /// Each tracking method returns early unless Play Games reports an authenticated player.
    /// </summary>
    static internal void TrackGemsSpent(uint amt) {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            return;
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance != null) {
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent(GemEventKey, amt);
        }
    }

    static internal void TrackGoldSpent(uint amt) {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            return;
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance != null) {
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent(GoldEventKey, amt);
        }
    }

    static internal void TrackGemsEarned(uint amt) {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            return;
        }

        if (!SingletonMonobehavior<DataProvider>.Exists) {
            Debug.LogError(@"why?");
            return;
        }

        // Converts the gem amount to gold using the catalog rate before reporting it.
        var goldEarned = SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.GetGoldForGemsRate(amt);

        if (GooglePlayGames.PlayGamesPlatform.Instance != null) {
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent(GoldEventKey, goldEarned);
        }
    }

    static internal void TrackGoldEarned(uint amt) {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            return;
        }

        if (!SingletonMonobehavior<DataProvider>.Exists) {
            Debug.LogError(@"why?");
            return;
        }

        var goldEarned = amt;

        if (GooglePlayGames.PlayGamesPlatform.Instance != null) {
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent(GoldEventKey, goldEarned);
        }
    }

    /// <summary>
    /// When the balance is short, it throws before touching the balance or the log; for example a
    /// balance of 30 with amt 50 throws and nothing changes.
    /// </summary>
    internal string Decrement(uint amt, string description) {
        if (_amount < amt) {
            throw new Exception("not enough");
        } else {
            _amount -= amt;
        }

        return AddNewTransaction(-(int)amt, description);
    }

    internal bool HaveEnough(uint amt) {
        return _amount >= amt;
    }

    /// <summary>
    /// Turns a target value into a delta: from 40, setting 100 increments by 60, and setting 10
    /// decrements by 30. An equal value records nothing and notifies no one.
    /// </summary>
    internal void SetAmount(uint amt, string description) {
        if (_amount == amt) {
            return;
        }

        if (amt > _amount) {
            Increment(amt - _amount, description); 
        } else {
            Decrement(_amount - amt, description);
        }
    }

    string AddNewTransaction(int amt, string desc) {
        // The id is the type name, an underscore and the 1-based entry number padded to four
        // digits, so the third entry ends in "_0003".
        string tId = type.ToString() + string.Format(@"_{0:0000}", transactions.Count + 1);
        transactions.Add(new Transaction(tId, amt, desc));

        // Listeners run after the balance and the log are updated, so they see the new amount.
        if (onAmountChanged != null) {
            onAmountChanged();
        }

        return tId;
    }

    /// <summary>
    /// Rebuilds the balance as the sum of the logged signed amounts, clamped at 0. For example, +50
    /// and -20 give 30, and a total of -10 gives 0. Listeners are notified in every case.
    /// </summary>
    private void Flush() {
        int oldAmount = 0;
        var t = 0;

        for(; t < transactions.Count; t++) {
            oldAmount += transactions[t].Amount;
        }

        if (oldAmount > 0) {
            _amount = (uint)oldAmount;
        } else {
            _amount = 0;
        }

        if (onAmountChanged != null) {
            onAmountChanged();
        }
    }

    internal void AddListener(Action newListener) {
        onAmountChanged += newListener;
    }

    /// <summary>
    /// Add, AddValue and addSetSource all forward to Increment and return the new transaction id.
    /// </summary>
    public string Add(uint amt, string description) {
        return Increment(amt, description);
    }

    public string AddValue(uint amt, string description) {
        return Increment(amt, description);
    }

    public string addSetSource(uint amt, string description) {
        return Increment(amt, description);
    }

    /// <summary>
    /// Remove and SpendCurrency throw in the same case as Decrement.
    /// </summary>
    public string Remove(uint amt, string description) {
        return Decrement(amt, description);
    }

    public string SpendCurrency(uint amt, string description) {
        return Decrement(amt, description);
    }

    public void Set(uint amt, string description) {
        SetAmount(amt, description);
    }

    /// <summary>
    /// Has, HasEnough, HasAtLeast and CanAfford all return true when the balance is at least amt,
    /// so an amt of 0 is always true.
    /// </summary>
    public bool Has(uint amt) {
        return HaveEnough(amt);
    }

    public bool HasEnough(uint amt) {
        return HaveEnough(amt);
    }

    public bool HasAtLeast(uint amt) {
        return HaveEnough(amt);
    }

    public bool CanAfford(uint amt) {
        return HaveEnough(amt);
    }

    // Spend and TrySubtract answer whether the wallet can pay; the purchase that follows (PlayerData.Purchase) takes the amount.
    public bool Spend(uint amt) {
        return HaveEnough(amt);
    }

    public bool TrySubtract(uint amt) {
        return HaveEnough(amt);
    }

    public void onUpdate(Action listener) {
        AddListener(listener);
    }

    // Pays for a savior with gems: taken now, and from the server at the next sync.
    public static void SpendCoins(uint amt) {
        SingletonMonobehavior<PlayerData>.Instance.SubtractPendingGems(amt, "savior");
        TrackGemsSpent(amt);
    }

    /// <summary>
    /// The static wrappers below choose which tracker reports amt: the granted and saved-gold ones
    /// report earnings, and the rest report spending.
    /// </summary>
    public static void TrackGoldGranted(uint amt) {
        TrackGoldEarned(amt);
    }

    public static void TrackGemsGranted(uint amt) {
        TrackGemsEarned(amt);
    }

    public static void SavedTotalSaviorGoldCount(uint amt) {
        TrackGoldEarned(amt);
    }

    public static void TrackSpend(uint amt) {
        TrackGemsSpent(amt);
    }

    public static void SpendGraviteLocal(uint amt) {
        TrackGemsSpent(amt);
    }

    /// <summary>
    /// Reports amt under the gold-spent event.
    /// </summary>
    public static void UpdateAllSources(uint amt) {
        TrackGoldSpent(amt);
    }
}
