using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// Easing curves: Ease maps a progress s (0 to 1) through the curve of an EaseType and
    /// interpolates between a start and an end value. Clamp01 and PingPong01 turn an elapsed time
    /// into such a progress.
    /// </summary>
    public static class Tweening
    {
        public enum EaseType
        {
            Linear,
            EaseInOutQuad,
            EaseOutExpo,
            /// <summary>
            /// Not a curve: a velocity that decays by drag (see ConstantVelocity.Force); as a curve
            /// it is linear.
            /// </summary>
            Inertia,
        }

        /// <summary>
        /// The eased progress of s (clamped to 0..1): 0 gives 0 and 1 gives 1 for every type.
        /// Example: EaseInOutQuad at 0.25 gives 0.125.
        /// </summary>
        private static float EaseProgress(EaseType ease, float s)
        {
            s = Mathf.Clamp01(s);
            switch (ease)
            {
                case EaseType.EaseInOutQuad:
                    return (s < 0.5f) ? (2f * s * s) : (1f - 2f * (1f - s) * (1f - s));
                case EaseType.EaseOutExpo:
                    return (s >= 1f) ? 1f : (1f - (float)System.Math.Pow(2.0, -10.0 * s));
                case EaseType.Linear:
                case EaseType.Inertia:
                default:
                    return s;
            }
        }

        public static float Ease(EaseType ease, float s, float startPosition, float endPosition)
        {
            return startPosition + (endPosition - startPosition) * EaseProgress(ease, s);
        }

        public static Vector3 Ease(EaseType ease, float s, Vector3 startPosition, Vector3 endPosition)
        {
            return startPosition + (endPosition - startPosition) * EaseProgress(ease, s);
        }

        /// <summary>
        /// time over duration, clamped to 0..1; a duration of 0 or less gives 1 (already done).
        /// </summary>
        public static float Clamp01(float time, float duration)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            return Mathf.Clamp01(time / duration);
        }

        /// <summary>
        /// Goes 0 to 1 over duration, then back to 0 over the next duration, and so on. Example:
        /// duration 2 at time 3 gives 0.5.
        /// </summary>
        public static float PingPong01(float time, float duration)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            float t = (time / duration) % 2f;
            if (t < 0f)
            {
                t += 2f;
            }
            return (t <= 1f) ? t : (2f - t);
        }
    }
}
