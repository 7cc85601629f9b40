/*
 * Models circles on a 2D plane and pushes apart pairs that overlap, plus helpers for circle
 * geometry, sector tests on the XZ plane and line/plane intersection. ResolveCircleIntersection
 * first calls TestCircleIntersection, which asks each Circle for its centre distance and its
 * clearance distance. It then picks how much of the push each circle takes from the chosen
 * eCollisionResolution, the masses, tie-break values and ignore flags. Moved circles get pos_dirty
 * and hit_dirty set to true; nothing in this file clears them after construction, so callers must
 * read and reset them.
 */
using UnityEngine;

public static class CollisionUtils
{
    public enum eCollisionResolution
    {
        Equal,
        SplitMass,
        LargerMassDominates,
        LargerMassDominatesTieBreak
    };

    public class Circle
    {
        public Circle(float _fX, float _fY, float _fRadius)
        {
            pos = new Vector2(_fX, _fY);
            r = _fRadius;
            pos_dirty = false;
            hit_dirty = false;
        }
        public float x
        {
            get => pos.x;
            set => pos.x = value;
        }

        public float y
        {
            get => pos.y;
            set => pos.y = value;
        }

        public Vector2  pos = Vector2.zero;
        /// <summary>
        /// The constructor sets only position and radius, so mass and moment_of_inertia stay at 1
        /// until the caller changes them.
        /// </summary>
        public float    r = 1.0f;
        public float    mass = 1.0f;
        public float    moment_of_inertia = 1.0f;
        public float    collision_tiebreak_value = 0.0f;
        public bool     pos_dirty = false;
        public bool     hit_dirty = false;
        public bool     ignore_collisions = false;

        public float CalcDistance(Circle _other)
        {
            return Vector2.Distance(pos, _other.pos);
        }

        /// <summary>
        /// Includes c_fCollisionMargin, so circles that only touch still count as intersecting.
        /// </summary>
        public float CalcAvoidCollisionDistance(Circle _other)
        {
            return (r + _other.r + c_fCollisionMargin);
        }

        /// <summary>
        /// Solid disc formula 0.5·m·r². Nothing calls it automatically, so call it again after
        /// changing mass or r.
        /// </summary>
        public void RecalcMomentOfIntertia()
        {
            moment_of_inertia = 0.5f * mass * r * r;
        }
    }

    private const float c_fCollisionMargin = 0.01f;

    public static float AreaOfCircle(float _fRadius)
    {
        return Mathf.PI * Mathf.Pow(_fRadius, 2);
    }

    public static float RadiusToCircumference(float _fRadius)
    {
        return 2.0f * Mathf.PI * _fRadius;
    }

    /// <summary>
    /// The angle is a fraction of a full turn, not radians: 0.25 with circumference 8 gives 2.
    /// </summary>
    public static float ArcAngleToLength(float _fCircumference, float _fArcAngle)
    {
        return _fArcAngle * _fCircumference;
    }

    public static float ArcLengthToAngle(float _fCircumference, float _fArcLength)
    {
        return (_fArcLength / _fCircumference);
    }

    public static float MassOfUniformDisc(float _fArea, float _fDensity)
    {
        return _fArea * _fDensity;
    }

    /// <summary>
    /// Ignores y and takes a squared radius, so the test needs no square root.
    /// </summary>
    public static bool IsWithinRadius(Vector3 _v, float _fRadiusSquared)
    {
        return _v.x * _v.x + _v.z * _v.z <= _fRadiusSquared;
    }

    static public bool CircleIntersection(Circle _c1, Circle _c2, out float _x1, out float _y1, out float _x2, out float _y2)
    {
        var dist = Mathf.Sqrt((_c1.x - _c2.x) * (_c1.x - _c2.x) + (_c1.y - _c2.y) * (_c1.y - _c2.y));

        // The circles meet only when the centre distance lies between the difference and the sum
        // of the radii; otherwise all outputs are zero and it returns false.
        if (_c1.r + _c2.r >= dist && dist >= Mathf.Abs(_c1.r - _c2.r))
        {
            var c = dist + _c1.r + _c2.r;
            var d = dist + _c1.r - _c2.r;
            var e = dist - _c1.r + _c2.r;
            var f = -dist + _c1.r + _c2.r;
            // Heron-style product, giving the area of the triangle formed by the two centres and
            // one crossing point, which sets how far each point lies off the centre line.
            var g = Mathf.Sqrt(c * d * e * f) / 4.0f;

            float k, m;
            k = (_c1.x + _c2.x) / 2.0f + (_c2.x - _c1.x) * (_c1.r * _c1.r - _c2.r * _c2.r) / (2.0f * dist * dist);
            m = 2.0f * (_c1.y - _c2.y) * g / (dist * dist);

            _x1 = k + m;
            _x2 = k - m;

            k = (_c1.y + _c2.y) / 2.0f + (_c2.y - _c1.y) * (_c1.r * _c1.r - _c2.r * _c2.r) / (2.0f * dist * dist);
            m = 2.0f * (_c1.x - _c2.x) * g / (dist * dist);

            _y1 = k - m;
            _y2 = k + m;

            // If point 1 does not lie on circle 1 within tolerance, the y values were paired the
            // wrong way round, so they are swapped.
            if (Mathf.Abs((_x1 - _c1.x) * (_x1 - _c1.x) + (_y1 - _c1.y) * (_y1 - _c1.y) - _c1.r * _c1.r) > 0.0000001f)
            {
                var t = _y1;
                _y1 = _y2;
                _y2 = t;
            }

            return true;
        }

        _x1 = _y1 = _x2 = _y2 = 0.0f;
        return false;
    }

    public static bool TestCircleIntersection(Circle _cA, Circle _cB, out float _fInitialDist, out float _fAvoidCollisionDist)
    {
        _fAvoidCollisionDist = _cA.CalcAvoidCollisionDistance(_cB);
       _fInitialDist = _cA.CalcDistance(_cB);
        return (_fInitialDist < _fAvoidCollisionDist);
    }

    public static void ResolveCircleIntersection(Circle _cA, Circle _cB, eCollisionResolution _eResolutionMethod)
    {
        float fInitialDist;
        float fAvoidCollisionDist;
        if (!TestCircleIntersection(_cA, _cB, out fInitialDist, out fAvoidCollisionDist))
        {
            return;
        }
        float fRatioAtoMove;
        switch (_eResolutionMethod)
        {
            case eCollisionResolution.SplitMass:
                // Circle A's share of the push follows the other circle's mass, e.g. masses 1 and 3
                // make A move 0.75 and B move 0.25.
                fRatioAtoMove = (_cB.mass / (_cA.mass + _cB.mass));
                break;
            case eCollisionResolution.LargerMassDominates:
                // When the masses are equal, A takes the whole push.
                fRatioAtoMove = (_cA.mass > _cB.mass) ? 0.0f : 1.0f;
                break;
            case eCollisionResolution.LargerMassDominatesTieBreak:
                if (_cA.mass > _cB.mass)
                {
                    fRatioAtoMove = 0.0f;
                }
                else
                {
                    fRatioAtoMove = (_cA.collision_tiebreak_value > _cB.collision_tiebreak_value) ? 0.0f : 1.0f;
                }
                break;
            default:
            case eCollisionResolution.Equal:
                fRatioAtoMove = 0.5f;
                break;
        }
        // If exactly one circle ignores collisions, the other takes the whole push. If both ignore
        // them, the checks below move neither.
        if (_cA.ignore_collisions && !_cB.ignore_collisions)
        {
            fRatioAtoMove = 0.0f;
        }
        else if (!_cA.ignore_collisions && _cB.ignore_collisions)
        {
            fRatioAtoMove = 1.0f;
        }
        // The margin is added again on top of the gap. For example, radii 1 and 1 at distance 1.5
        // give a clearance of 2.01 and a total of 0.52, so with Equal each circle moves 0.26 and
        // they end 2.02 apart.
        float totalMove = (fAvoidCollisionDist - fInitialDist + c_fCollisionMargin);
        float moveA = fRatioAtoMove * totalMove;
        float moveB = (1.0f - fRatioAtoMove) * totalMove;
        // Points from B to A, so A moves along it and B moves against it.
        Vector2 dir = (_cA.pos - _cB.pos);
        dir.Normalize();
        if (0.0f != moveA && !_cA.ignore_collisions)
        {
            _cA.pos += (moveA * dir);
            _cA.pos_dirty = true;
            _cA.hit_dirty = true;
        }
        if (0.0f != moveB && !_cB.ignore_collisions)
        {
            _cB.pos -= (moveB * dir);
            _cB.pos_dirty = true;
            _cB.hit_dirty = true;
        }
    }

    public static bool IsInsideSectorSub(Vector3 _vPoint, Vector3 _vCentre, float _fAngleCentre, float _fSweepAngle, float _fRadiusSquared)
    {
        // Atan2 takes x before z, so angle 0 points along +z. The point's offset from the facing
        // angle is then compared against half the sweep.
        float fAngleOffCentre = MathUtils.DeltaAngleRadAbs(Mathf.Atan2(_vPoint.x - _vCentre.x, _vPoint.z - _vCentre.z), _fAngleCentre);
        bool inRadius = IsWithinRadius(new Vector3(_vPoint.x - _vCentre.x, 0, _vPoint.z - _vCentre.z), _fRadiusSquared);
        bool insideSweep = fAngleOffCentre < 0.5f * _fSweepAngle;
        return inRadius && insideSweep;
    }

    public static bool IsPointInCircleSectorFacing(Vector3 _vPoint, Vector3 _vCircleCentre, float _fRadius, float _fSweepDegrees, float _fFacingAngle)
    {
        // Only the sweep is converted from degrees; the facing angle must already be in radians.
        return IsInsideSectorSub(_vPoint, _vCircleCentre, _fFacingAngle, _fSweepDegrees * Mathf.Deg2Rad, _fRadius * _fRadius);
    }

    public static bool IsPointInCircleSectorFacingRad(Vector3 _vPoint, Vector3 _vCircleCentre, float _fRadius, float _fSweepAngle, float _fFacingAngle)
    {
        return IsInsideSectorSub(_vPoint, _vCircleCentre, _fFacingAngle, _fSweepAngle, _fRadius * _fRadius);
    }

    public static Vector3 SetVectorLength(Vector3 _v3Vector, float _fSize)
    {
        return Vector3.Normalize(_v3Vector) * _fSize;
    }

    /// <summary>
    /// The line is infinite, so the hit can lie behind the line point. A line parallel to the plane
    /// returns false and gives Vector3.zero.
    /// </summary>
    public static bool LinePlaneIntersection(out Vector3 _v3Intersection, Vector3 _v3LinePoint, Vector3 _v3LineVec, Vector3 _v3PlaneNormal, Vector3 _v3PlanePoint)
    {

        _v3Intersection = Vector3.zero;
        float fLength;
        float fDot = Vector3.Dot(_v3PlanePoint - _v3LinePoint, _v3PlaneNormal);
        float fNdotU = Vector3.Dot(_v3LineVec, _v3PlaneNormal);

        if (0.0f != fNdotU)
        {
            fLength = fDot / fNdotU;
            Vector3 vec = _v3LineVec * fLength;
            _v3Intersection = _v3LinePoint + vec;
            return true;
        }
        return false;
    }
}
