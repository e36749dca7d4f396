/*
 * Growable list of ints backed by an array that starts at 16 slots and doubles when full; Add
 * returns the new item's index.
 */
using UnityEngine;

internal class IntList
{
    private int[] items;
    private int count;
    public int Count { get { return count; } }

    /// <summary>
    /// The index is checked only against the backing array's length, not against Count.
    /// </summary>
    public int this[int index] { get { return items[index]; } }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            var grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
