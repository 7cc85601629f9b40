using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extensions on arrays, lists, queues and stacks.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>
    /// The index of the first element that is _value (the same object), or -1.
    /// </summary>
    public static int CalcValueFirstIndexClass<T>(this T[] _array, T _value) where T : class
    {
        if (null == _array)
        {
            return -1;
        }
        for (int n = 0; n < _array.Length; n++)
        {
            if (ReferenceEquals(_array[n], _value))
            {
                return n;
            }
        }
        return -1;
    }

    /// <summary>
    /// Calls _action on each element in order.
    /// </summary>
    public static void ForEach<T>(this T[] _array, Action<T> _action)
    {
        Array.ForEach(_array, _action);
    }

    /// <summary>
    /// A new array of _nLength elements copied from _nStartIndex.
    /// </summary>
    public static T[] SubArray<T>(this T[] _array, int _nStartIndex, int _nLength)
    {
        T[] subArray = new T[_nLength];
        Array.Copy(_array, _nStartIndex, subArray, 0, _nLength);
        return subArray;
    }

    /// <summary>
    /// A new array without the elements equal to _value; the array itself is left as it is.
    /// </summary>
    public static T[] Remove<T>(this T[] _array, T _value)
    {
        if (null == _array)
        {
            return null;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        List<T> keptList = new List<T>(_array.Length);
        foreach (T element in _array)
        {
            if (!comparer.Equals(element, _value))
            {
                keptList.Add(element);
            }
        }
        return keptList.ToArray();
    }

    /// <summary>
    /// Sets every element of the array to _value.
    /// </summary>
    public static void SetAllValues<T>(this T[] _array, T _value)
    {
        for (int n = 0; n < _array.Length; n++)
        {
            _array[n] = _value;
        }
    }

    public static bool IsEmpty<T>(this IReadOnlyCollection<T> _collection)
    {
        return 0 == _collection.Count;
    }

    /// <summary>
    /// One element at random; the list must not be empty.
    /// </summary>
    public static T PickRandom<T>(this List<T> _list)
    {
        return _list[UnityEngine.Random.Range(0, _list.Count)];
    }

    /// <summary>
    /// Collapses each run of equal neighbouring entries into one, so a value queued several times
    /// in a row is handled once. Example: 1, 1, 2, 2, 2, 1 becomes 1, 2, 1.
    /// </summary>
    public static void FastForwardRedundancy<T>(this Queue<T> _queue)
    {
        if (_queue.Count < 2)
        {
            return;
        }

        T[] entries = _queue.ToArray();
        _queue.Clear();
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int n = 0; n < entries.Length; n++)
        {
            if (0 < n && comparer.Equals(entries[n - 1], entries[n]))
            {
                continue;
            }
            _queue.Enqueue(entries[n]);
        }
    }
}
