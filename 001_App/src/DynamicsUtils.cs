using UnityEngine;

using App;

public static class DynamicsUtils
{
    /// <summary>
    /// Will overshoot if the _fDelta is too high!
    /// </summary>
    /// <param name="_fCurrent"></param>
    /// <param name="_fTarget"></param>
    /// <param name="_fDelta">From 0 to 1. The lower it is, the smoother the movement is. If it is too low, it won't be able to catch up with the target.</param>
    public static float SmoothMoveTowards(float _fCurrent, float _fTarget, float _fDelta)
    {
        // Calc diff to prevent super slow approximation
        float fDiff = MathUtils.Diff(_fCurrent, _fTarget);
        if (0f == fDiff)
        {
            return _fCurrent;
        }

        return Mathf.MoveTowards(_fCurrent, _fTarget, _fDelta * fDiff);
    }

    /// <summary>
    /// Returns true only on an exact float match. Because each step is proportional to the
    /// remaining distance, arrival depends on float rounding or on a delta of 1.
    /// </summary>
    public static bool SmoothMoveTowards(ref float _fCurrent, float _fTarget, float _fDelta)
    {
        // Calc diff to prevent super slow approximation
        float fDiff = MathUtils.Diff(_fCurrent, _fTarget);
        if (0f == fDiff)
        {
            return true;
        }

        _fCurrent = Mathf.MoveTowards(_fCurrent, _fTarget, _fDelta * fDiff);
        return false;
    }

    /// <summary>
    /// Will overshoot if the <paramref name="_fDelta"/> is too high!
    /// </summary>
    /// <param name="_vCurrent"></param>
    /// <param name="_vTarget"></param>
    /// <param name="_fDelta">From 0 to 1. The lower it is, the smoother the movement is. If it is too low, it won't be able to catch up with the target.</param>
    /// <returns>True if has reached destination (subject to precision).</returns>
    public static bool SmoothMoveTowards(ref Vector2 _vCurrent, Vector2 _vTarget, float _fDelta)
    {
        // Calc diff to prevent super slow approximation
        float fDiff = Vector2.Distance(_vCurrent, _vTarget);
        if (0f == fDiff)
        {
            return true;
        }

        _vCurrent = MathUtils.MoveTowards(_vCurrent, _vTarget, _fDelta * fDiff);
        return false;
    }

    /// <summary>
    /// Will overshoot if the <paramref name="_fDelta"/> is too high!
    /// </summary>
    /// <param name="_vCurrent"></param>
    /// <param name="_vTarget"></param>
    /// <param name="_fDelta">From 0 to 1. The lower it is, the smoother the movement is. If it is too low, it won't be able to catch up with the target.</param>
    /// <returns>True if has reached destination (subject to precision).</returns>
    public static bool SmoothMoveTowards(ref Vector3 _vCurrent, Vector3 _vTarget, float _fDelta)
    {
        // Calc diff to prevent super slow approximation
        float fDiff = Vector3.Distance(_vCurrent, _vTarget);
        if (0f == fDiff)
        {
            return true;
        }

        _vCurrent = MathUtils.MoveTowards(_vCurrent, _vTarget, _fDelta * fDiff);
        return false;
    }

    /// <summary>
    /// Smooth move towards the <paramref name="_vTarget"/>, with overshoot.
    /// </summary>
    /// <param name="_vCurrent"></param>
    /// <param name="_vTarget"></param>
    /// <param name="_fDelta">From 0 to 1. The lower it is, the smoother the movement is. If it is too low, it won't be able to catch up with the target.</param>
    /// <returns>True if has reached destination (subject to precision).</returns>
    public static bool SmoothMoveTowardsOvershoot(ref Vector3 _vCurrent, Vector3 _vTarget, float _fDelta)
    {
        // Calc diff to prevent super slow approximation
        float fDiff = Vector3.Distance(_vCurrent, _vTarget);
        if (0f == fDiff)
        {
            return true;
        }

        _vCurrent = MathUtils.MoveTowardsOvershoot(_vCurrent, _vTarget, _fDelta * fDiff);
        return false;
    }
}
