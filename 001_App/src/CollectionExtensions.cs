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
        return _list[Random.Range(0, _list.Count)];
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
