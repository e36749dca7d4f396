/*
 * Maps each key to an integer index; the array constructors store each element's array position as
 * its value, and lookups of absent keys give -1.
 */
using System.Collections.Generic;

public class IndexDictionary<TKey> : Dictionary<TKey, int> {
    public IndexDictionary(TKey[] keyArray) : base(keyArray.Length) {
        for (int i = 0; i < keyArray.Length; ++i) {
            // Add throws on a repeated key, so the array must hold distinct keys; for example {a,
            // b, c} gives a→0, b→1, c→2.
            Add(keyArray[i], i);
        }
    }

    public IndexDictionary(TKey[] keyArray, IEqualityComparer<TKey> comparer)
        : base(keyArray.Length, comparer) {
        for (int i = 0; i < keyArray.Length; ++i) {
            Add(keyArray[i], i);
        }
    }

    public IndexDictionary() {
    }

    public IndexDictionary(IDictionary<TKey, int> dictionary)
        : base(dictionary) {
    }

    public IndexDictionary(IEqualityComparer<TKey> comparer)
        : base(comparer) {
    }

    public IndexDictionary(int capacity)
        : base(capacity) {
    }

    public IndexDictionary(IDictionary<TKey, int> dictionary, IEqualityComparer<TKey> comparer)
        : base(dictionary, comparer) {
    }

    public IndexDictionary(int capacity, IEqualityComparer<TKey> comparer)
        : base(capacity, comparer) {
    }

    /// <summary>
    /// TryGetValue lets a missing key return -1 instead of throwing.
    /// </summary>
    public int GetIndex(TKey key) {
        int index;
        if (TryGetValue(key, out index)) {
            return index;
        } else {
            return -1;
        }
    }
}
