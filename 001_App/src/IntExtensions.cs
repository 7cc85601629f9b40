/// <summary>
/// Extensions on ints used as state or slot counters.
/// </summary>
public static class IntExtensions
{
    /// <summary>
    /// The next value in _nMin up to (not including) _nEnd, wrapping from _nEnd - 1 back to _nMin.
    /// Example: states 0..3 with _nEnd 4 go 2, 3, 0. (MathUtils.LoopingIncrement takes an included
    /// last value instead.)
    /// </summary>
    public static int LoopingIncrement(this int _nValue, int _nMin, int _nEnd)
    {
        int nNext = _nValue + 1;
        return (nNext >= _nEnd) ? _nMin : nNext;
    }
}
