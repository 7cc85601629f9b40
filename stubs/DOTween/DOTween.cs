// Stand-in for DOTween (DG.Tweening): DOTween.To and Sequence, DOVirtual.EasedValue, the Transform shortcut, and the
// settings and control extensions (SetEase, SetUpdate, SetDelay, OnComplete, Kill, Complete, Duration).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new ValueTweener<float>(() => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new ValueTweener<Vector2>(() => getter(), v => setter(v), endValue, duration, (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t));
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(() => getter(), v => setter(v), endValue, duration, (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new ValueTweener<Color>(() => getter(), v => setter(v), endValue, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));

        public static Sequence Sequence() => new Sequence();
    }

    public static class DOVirtual
    {
        // The value between from and to at a point (0 to 1) of an eased run.
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
            => from + (to - from) * Eases.Evaluate(easeType, lifetimePercentage);
    }

    public static class ShortcutExtensions
    {
        // Moves the transform's local x.
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition.x, x =>
            {
                var p = target.localPosition;
                p.x = snapping ? Mathf.Round(x) : x;
                target.localPosition = p;
            }, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        /// <summary>
        /// Only the time-scale flag changes here and the update type is left as set; DOTween's
        /// one-argument SetUpdate also puts the update type back to its default.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Independent = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.m_UpdateType = updateType; t.m_Independent = isIndependentUpdate; return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Stops the tween; with complete, it first goes to its end (onComplete raised).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Complete();
            t.Kill();
            if (t is Sequence s) foreach (var c in s.m_Children.ToArray()) c.Kill();
        }
        public static void Complete(this Tween t) => t?.Complete();
        public static float Duration(this Tween t, bool includeLoops = true) => t.m_Duration;
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
