// Stand-in for NGUI's BetterList<T> (a growable array with a public buffer and size).
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps items in buffer[0..size), which grows to 32 slots and then doubles; Clear keeps the array,
/// Release drops it, and Sort is a stable insertion sort.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size = 0;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    void AllocateMore()
    {
        T[] newList = new T[buffer == null ? 32 : Math.Max(buffer.Length << 1, 32)];
        if (buffer != null && size > 0)
        {
            Array.Copy(buffer, newList, size);
        }
        buffer = newList;
    }

    public void Clear()
    {
        size = 0;
    }

    public void Release()
    {
        size = 0;
        buffer = null;
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            AllocateMore();
        }
        buffer[size++] = item;
    }

    public void Insert(int index, T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            AllocateMore();
        }
        if (index > -1 && index < size)
        {
            Array.Copy(buffer, index, buffer, index + 1, size - index);
            buffer[index] = item;
            ++size;
        }
        else
        {
            Add(item);
        }
    }

    public bool Contains(T item)
    {
        return IndexOf(item) != -1;
    }

    public int IndexOf(T item)
    {
        return buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size);
    }

    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index == -1)
        {
            return false;
        }
        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        if (index > -1 && index < size)
        {
            --size;
            Array.Copy(buffer, index + 1, buffer, index, size - index);
            buffer[size] = default(T);
        }
    }

    public T[] ToArray()
    {
        T[] ret = new T[size];
        if (size > 0)
        {
            Array.Copy(buffer, ret, size);
        }
        return ret;
    }

    public void Sort(Comparison<T> comparer)
    {
        for (int i = 1; i < size; ++i)
        {
            T item = buffer[i];
            int j = i - 1;
            for (; j >= 0 && comparer(buffer[j], item) > 0; --j)
            {
                buffer[j + 1] = buffer[j];
            }
            buffer[j + 1] = item;
        }
    }
}
