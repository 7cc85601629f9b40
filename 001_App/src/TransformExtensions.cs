using UnityEngine;

/// <summary>
/// Extensions on Transform that change one axis of the local position or rotation and keep the
/// other two.
/// </summary>
public static class TransformExtensions
{
    public static void SetLocalPositionX(this Transform _transform, float _fX)
    {
        Vector3 vLocalPosition = _transform.localPosition;
        vLocalPosition.x = _fX;
        _transform.localPosition = vLocalPosition;
    }

    public static void SetLocalPositionY(this Transform _transform, float _fY)
    {
        Vector3 vLocalPosition = _transform.localPosition;
        vLocalPosition.y = _fY;
        _transform.localPosition = vLocalPosition;
    }

    public static void SetLocalPositionZ(this Transform _transform, float _fZ)
    {
        Vector3 vLocalPosition = _transform.localPosition;
        vLocalPosition.z = _fZ;
        _transform.localPosition = vLocalPosition;
    }

    /// <summary>
    /// Moves the local position along x by _fDeltaX.
    /// </summary>
    public static void DeltaLocalPositionX(this Transform _transform, float _fDeltaX)
    {
        _transform.SetLocalPositionX(_transform.localPosition.x + _fDeltaX);
    }

    /// <summary>
    /// Moves the local position along y by _fDeltaY.
    /// </summary>
    public static void DeltaLocalPositionY(this Transform _transform, float _fDeltaY)
    {
        _transform.SetLocalPositionY(_transform.localPosition.y + _fDeltaY);
    }

    /// <summary>
    /// Turns the local rotation about y by _fDeltaAngle degrees.
    /// </summary>
    public static void DeltaLocalEulerAnglesY(this Transform _transform, float _fDeltaAngle)
    {
        _transform.SetLocalEulerAnglesY(_transform.localEulerAngles.y + _fDeltaAngle);
    }

    public static void SetLocalEulerAnglesX(this Transform _transform, float _fAngle)
    {
        Vector3 vLocalEulerAngles = _transform.localEulerAngles;
        vLocalEulerAngles.x = _fAngle;
        _transform.localEulerAngles = vLocalEulerAngles;
    }

    public static void SetLocalEulerAnglesY(this Transform _transform, float _fAngle)
    {
        Vector3 vLocalEulerAngles = _transform.localEulerAngles;
        vLocalEulerAngles.y = _fAngle;
        _transform.localEulerAngles = vLocalEulerAngles;
    }

    public static void SetLocalEulerAnglesZ(this Transform _transform, float _fAngle)
    {
        Vector3 vLocalEulerAngles = _transform.localEulerAngles;
        vLocalEulerAngles.z = _fAngle;
        _transform.localEulerAngles = vLocalEulerAngles;
    }
}
