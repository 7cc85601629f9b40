using UnityEngine;

/// <summary>
/// Small numeric helpers. "T space" is the 0 to 1 range of a normalized value (a progress, a
/// ratio, a slider position).
/// </summary>
public static class MathUtils
{
    #region T Space
    /// <summary>
    /// Clamps into 0..1.
    /// </summary>
    public static float ClampToTSpace(this float _fT)
    {
        return Mathf.Clamp01(_fT);
    }

    public static void ClampToTSpaceDirect(ref float _fT)
    {
        _fT = Mathf.Clamp01(_fT);
    }

    /// <summary>
    /// 1 - t: 0.25 gives 0.75.
    /// </summary>
    public static float InvertInTSpace(float _fT)
    {
        return 1f - _fT;
    }

    /// <summary>
    /// Where _fValue lies between _fMin and _fMax, clamped into 0..1. An empty range gives 0.
    /// Example: 150 between 100 and 200 gives 0.5.
    /// </summary>
    public static float Normalize(float _fValue, float _fMin, float _fMax)
    {
        return Mathf.Clamp01(NormalizeAllowOverflow(_fValue, _fMin, _fMax));
    }

    /// <summary>
    /// As Normalize, without the clamp: 300 between 100 and 200 gives 2.
    /// </summary>
    public static float NormalizeAllowOverflow(float _fValue, float _fMin, float _fMax)
    {
        return DivideByZeroSafe(_fValue - _fMin, _fMax - _fMin);
    }

    /// <summary>
    /// The value at _fT between _fMin and _fMax (unclamped): 0.5 between 100 and 200 gives 150.
    /// </summary>
    public static float InverseNormalize(float _fT, float _fMin, float _fMax)
    {
        return _fMin + (_fMax - _fMin) * _fT;
    }

    /// <summary>
    /// Eases 0..1 so that it starts and ends with zero speed and zero acceleration
    /// (6t^5 - 15t^4 + 10t^3); the input is clamped into 0..1.
    /// </summary>
    public static float SmootherStep(float _fT)
    {
        _fT = Mathf.Clamp01(_fT);
        return _fT * _fT * _fT * (_fT * (_fT * 6f - 15f) + 10f);
    }
    #endregion

    #region Division And Percentages
    /// <summary>
    /// _fDividend / _fDivisor, or 0 when the divisor is 0.
    /// </summary>
    public static float DivideByZeroSafe(this float _fDividend, float _fDivisor)
    {
        if (0f == _fDivisor)
        {
            return 0f;
        }
        return _fDividend / _fDivisor;
    }

    /// <summary>
    /// A divisor that is safe to divide by: the value itself, or 1 when it is 0.
    /// </summary>
    public static float DivideByZeroSafe(float _fDivisor)
    {
        if (0f == _fDivisor)
        {
            return 1f;
        }
        return _fDivisor;
    }

    /// <summary>
    /// 50 (percent) gives 0.5.
    /// </summary>
    public static float PercentageToCoefficient(float _fPercentage)
    {
        return _fPercentage * 0.01f;
    }

    /// <summary>
    /// A 0..1 ratio as a whole percentage, rounded down: 0.999 gives 99.
    /// </summary>
    public static int RatioToIntPercentage(float _fRatio)
    {
        return Mathf.FloorToInt(_fRatio * 100f);
    }
    #endregion

    #region Comparison
    /// <summary>
    /// |a - b|, never negative.
    /// </summary>
    public static float Diff(float _fA, float _fB)
    {
        return Mathf.Abs(_fA - _fB);
    }

    public static bool ApproximatelyThreshold(float _fA, float _fB, float _fThreshold)
    {
        return Diff(_fA, _fB) <= _fThreshold;
    }

    /// <summary>
    /// Channel by channel, alpha included.
    /// </summary>
    public static bool Approximately(Color _a, Color _b)
    {
        return Mathf.Approximately(_a.r, _b.r)
            && Mathf.Approximately(_a.g, _b.g)
            && Mathf.Approximately(_a.b, _b.b)
            && Mathf.Approximately(_a.a, _b.a);
    }

    /// <summary>
    /// The smallest angle between two angles in radians, 0..PI.
    /// </summary>
    public static float DeltaAngleRadAbs(float _fRadA, float _fRadB)
    {
        float fDelta = Mathf.Repeat(_fRadA - _fRadB, Mathf.PI * 2f);
        if (fDelta > Mathf.PI)
        {
            fDelta = Mathf.PI * 2f - fDelta;
        }
        return fDelta;
    }
    #endregion

    #region Wrapping
    /// <summary>
    /// The next index in _nMin.._nMax (both included), wrapping from _nMax to _nMin.
    /// </summary>
    public static int LoopingIncrement(int _nValue, int _nMin, int _nMax)
    {
        return (_nValue >= _nMax) ? _nMin : (_nValue + 1);
    }

    /// <summary>
    /// The previous index in _nMin.._nMax (both included), wrapping from _nMin to _nMax.
    /// </summary>
    public static int LoopingDecrement(int _nValue, int _nMin, int _nMax)
    {
        return (_nValue <= _nMin) ? _nMax : (_nValue - 1);
    }

    /// <summary>
    /// The next index of _nCount items: with 3 items, 2 gives 0.
    /// </summary>
    public static int LoopingIncrement(int _nValue, int _nCount)
    {
        return LoopingIncrement(_nValue, 0, _nCount - 1);
    }

    /// <summary>
    /// The previous index of _nCount items: with 3 items, 0 gives 2.
    /// </summary>
    public static int LoopingDecrement(int _nValue, int _nCount)
    {
        return LoopingDecrement(_nValue, 0, _nCount - 1);
    }

    /// <summary>
    /// Wraps into 0.._nLength - 1, negative values included: -1 of 3 gives 2.
    /// </summary>
    public static int Repeat(int _nValue, int _nLength)
    {
        int nResult = _nValue % _nLength;
        return (nResult < 0) ? (nResult + _nLength) : nResult;
    }

    /// <summary>
    /// Wraps each component into 0.._fLength.
    /// </summary>
    public static void Repeat(ref Vector2 _v2Value, float _fLength)
    {
        _v2Value.x = Mathf.Repeat(_v2Value.x, _fLength);
        _v2Value.y = Mathf.Repeat(_v2Value.y, _fLength);
    }
    #endregion

    #region Digits
    /// <summary>
    /// The decimal digits of the value, the sign not counted: 0 gives 1, long.MaxValue gives 19.
    /// </summary>
    public static int CalcDigitCount(long _nValue)
    {
        int nDigitCount = 1;
        while (_nValue >= 10 || _nValue <= -10)
        {
            _nValue /= 10;
            ++nDigitCount;
        }
        return nDigitCount;
    }

    /// <summary>
    /// The largest value _nDigitCount decimal digits can show (3 gives 999), at most
    /// long.MaxValue.
    /// </summary>
    public static long MaxValueRepresentableForDigitCount(int _nDigitCount)
    {
        if (_nDigitCount >= CalcDigitCount(long.MaxValue))
        {
            return long.MaxValue;
        }
        long nMax = 0;
        for (int n = 0; n < _nDigitCount; n++)
        {
            nMax = nMax * 10 + 9;
        }
        return nMax;
    }
    #endregion

    #region Vectors
    /// <summary>
    /// Moves _fMaxDistanceDelta toward the target without passing it.
    /// </summary>
    public static Vector2 MoveTowards(Vector2 _v2Current, Vector2 _v2Target, float _fMaxDistanceDelta)
    {
        Vector2 v2Delta = _v2Target - _v2Current;
        float fDistance = v2Delta.magnitude;
        if (fDistance <= _fMaxDistanceDelta || 0f == fDistance)
        {
            return _v2Target;
        }
        return _v2Current + v2Delta / fDistance * _fMaxDistanceDelta;
    }

    /// <summary>
    /// Moves _fMaxDistanceDelta toward the target without passing it.
    /// </summary>
    public static Vector3 MoveTowards(Vector3 _vCurrent, Vector3 _vTarget, float _fMaxDistanceDelta)
    {
        Vector3 vDelta = _vTarget - _vCurrent;
        float fDistance = vDelta.magnitude;
        if (fDistance <= _fMaxDistanceDelta || 0f == fDistance)
        {
            return _vTarget;
        }
        return _vCurrent + vDelta / fDistance * _fMaxDistanceDelta;
    }

    /// <summary>
    /// Moves _fDistanceDelta toward the target, passing it when the delta is longer than the
    /// distance left.
    /// </summary>
    public static Vector3 MoveTowardsOvershoot(Vector3 _vCurrent, Vector3 _vTarget, float _fDistanceDelta)
    {
        Vector3 vDelta = _vTarget - _vCurrent;
        float fDistance = vDelta.magnitude;
        if (0f == fDistance)
        {
            return _vTarget;
        }
        return _vCurrent + vDelta / fDistance * _fDistanceDelta;
    }

    /// <summary>
    /// A point at _fRadius and _fAngleRad (from +x toward +y).
    /// </summary>
    public static void PolarToCartesian(float _fRadius, float _fAngleRad, out Vector2 _v2Result)
    {
        _v2Result = new Vector2(_fRadius * Mathf.Cos(_fAngleRad), _fRadius * Mathf.Sin(_fAngleRad));
    }
    #endregion
}
