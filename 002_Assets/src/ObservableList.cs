/*
 * Wraps a serialized List<T> so that changes made through Add, Remove, Insert and the index setter
 * raise a matching event after the list has changed. Reads such as Count, Contains, IndexOf,
 * First, Last and enumeration pass straight through to the inner list. Subscriptions go through
 * lock-free accessors. Only the wrapped list is marked for Unity serialization, so handlers are
 * not saved with the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ObservableList<T> : IEnumerable<T>
{
    /// <summary>
    /// Signature for the add and remove notifications; it receives the item itself but not its
    /// position.
    /// </summary>
    public delegate void ItemFunc(T item);

    /// <summary>
    /// Insertion notifications carry the index that was passed to Insert, together with the item.
    /// </summary>
    public delegate void ItemInsertedFunc(int index, T item);

    /// <summary>
    /// Change notifications carry only the index, so handlers read the new value back through the
    /// indexer.
    /// </summary>
    public delegate void ItemChangedFunc(int index);

    /// <summary>
    /// Both constructors give this a fresh list, and no member in this class replaces it
    /// afterwards.
    /// </summary>
    [SerializeField]
    protected List<T> items;

    /// <summary>
    /// Backing delegates for the four events. Null means there is no subscriber, which is why each
    /// raise site checks for null first.
    /// </summary>
    private ItemFunc itemAdded;
    private ItemFunc itemRemoved;
    private ItemInsertedFunc itemInserted;
    private ItemChangedFunc itemChanged;

    public event ItemFunc ItemAdded
    {
        add
        {
            // Lock-free subscribe: take the current delegate, build a new combined delegate, and
            // publish it only if the field still holds that snapshot. If another thread changed
            // the field in the meantime, CompareExchange returns the newer value and the loop
            // retries with it, so concurrent subscriptions are not lost. The remove accessors and
            // the other three events use the same loop, with subtraction or a different field.
            ItemFunc v;
            ItemFunc w = this.itemAdded;
            ItemFunc u;
            do
            {
                u = w;
                v = u + value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemAdded, v, u);
            } while (w != u);
        }
        remove
        {
            ItemFunc v;
            ItemFunc w = this.itemAdded;
            ItemFunc u;
            do
            {
                u = w;
                v = u - value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemAdded, v, u);
            } while (w != u);
        }
    }

    public event ItemFunc ItemRemoved
    {
        add
        {
            ItemFunc v;
            ItemFunc w = this.itemRemoved;
            ItemFunc u;
            do
            {
                u = w;
                v = u + value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemRemoved, v, u);
            } while (w != u);
        }
        remove
        {
            ItemFunc v;
            ItemFunc w = this.itemRemoved;
            ItemFunc u;
            do
            {
                u = w;
                v = u - value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemRemoved, v, u);
            } while (w != u);
        }
    }

    public event ItemInsertedFunc ItemInserted
    {
        add
        {
            ItemInsertedFunc v;
            ItemInsertedFunc w = this.itemInserted;
            ItemInsertedFunc u;
            do
            {
                u = w;
                v = u + value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemInserted, v, u);
            } while (w != u);
        }
        remove
        {
            ItemInsertedFunc v;
            ItemInsertedFunc w = this.itemInserted;
            ItemInsertedFunc u;
            do
            {
                u = w;
                v = u - value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemInserted, v, u);
            } while (w != u);
        }
    }

    public event ItemChangedFunc ItemChanged
    {
        add
        {
            ItemChangedFunc v;
            ItemChangedFunc w = this.itemChanged;
            ItemChangedFunc u;
            do
            {
                u = w;
                v = u + value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemChanged, v, u);
            } while (w != u);
        }
        remove
        {
            ItemChangedFunc v;
            ItemChangedFunc w = this.itemChanged;
            ItemChangedFunc u;
            do
            {
                u = w;
                v = u - value;
                w = System.Threading.Interlocked.CompareExchange(ref this.itemChanged, v, u);
            } while (w != u);
        }
    }

    public ObservableList()
    {
        this.items = new List<T>();
    }

    public ObservableList(IEnumerable<T> range)
    {
        this.items = new List<T>(range);
    }

    public T this[int index]
    {
        get
        {
            return this.items[index];
        }
        set
        {
            // Assigning a value equal to the current one under the default comparer does nothing.
            // For example, writing 5 over 5 raises no ItemChanged. An out-of-range index throws
            // from the inner list before any event is raised.
            if (!EqualityComparer<T>.Default.Equals(this.items[index], value))
            {
                this.items[index] = value;
                if (itemChanged != null) this.itemChanged(index);
            }
        }
    }

    public void Add(T item)
    {
        this.items.Add(item);
        if(this.itemAdded != null) this.itemAdded(item);
    }

    public void Remove(T item)
    {
        // Only the first equal occurrence is removed. The result of List.Remove is not examined,
        // so the event is raised even when the item was absent.
        this.items.Remove(item);
        if (itemRemoved != null) this.itemRemoved(item);
    }

    public void Insert(int index, T item)
    {
        this.items.Insert(index, item);
        if (itemInserted != null) this.itemInserted(index, item);
    }

    public int IndexOf(T item)
    {
        return this.items.IndexOf(item);
    }

    public int Count
    {
        get { return this.items.Count; }
    }

    public bool Contains(T item)
    {
        return this.items.Contains(item);
    }

    public T First
    {
        // Throws InvalidOperationException on an empty list, and so does Last.
        get { return this.items.First(); }
    }

    public T Last
    {
        get { return this.items.Last(); }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
