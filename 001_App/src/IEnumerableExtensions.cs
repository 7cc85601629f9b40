using System.Collections.Generic;

/// <summary>
/// Extensions on sequences (arrays included).
/// </summary>
public static class IEnumerableExtensions
{
    /// <summary>
    /// The index of the first element equal to _value, or -1.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> _enumerable, T _value)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        int nIndex = 0;
        foreach (T element in _enumerable)
        {
            if (comparer.Equals(element, _value))
            {
                return nIndex;
            }
            ++nIndex;
        }
        return -1;
    }
}
