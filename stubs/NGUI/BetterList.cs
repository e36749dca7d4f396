// Stand-in for NGUI's BetterList<T>: a growable list kept in an array buffer.
using System;

public class BetterList<T>
{
	T[] buffer = new T[0];
	int size;

	public void Add(T item)
	{
		if (size == buffer.Length)
			Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		buffer[size++] = item;
	}
}
