// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, TweenCallback, Ease and UpdateType. A tween plays as soon as it
// is made: each frame (after Update for UpdateType.Normal, after LateUpdate for Late) it advances by the stand-in's Time.deltaTime
// (unscaledDeltaTime when independent of the time scale) times its own timeScale, first waiting out its delay; when it starts it reads its start value
// and raises onPlay, then sets its eased value each frame; at its end it raises onComplete and stops being active (killed).
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, Flash }

    public enum UpdateType { Normal, Late }

    public abstract class Tween
    {
        public TweenCallback onPlay;
        public TweenCallback onComplete;
        public float easePeriod;
        public float timeScale = 1f;
        public bool active { get; internal set; } = true;

        internal Ease m_Ease = Ease.Linear;
        internal UpdateType m_UpdateType = UpdateType.Normal;
        internal bool m_Independent;
        internal float m_Delay, m_Duration;
        internal Sequence m_Sequence;        // the sequence that plays this tween, if any
        float m_DelayElapsed, m_Elapsed;
        bool m_Started, m_Ended;

        internal Tween(float duration) { m_Duration = Math.Max(0f, duration); TweenManager.Add(this); }

        // Reads the start value (a Tweener's getter).
        internal abstract void Startup();
        // Sets the value for an eased position from 0 (start) to 1 (end).
        internal abstract void Apply(float eased);

        internal void Update(float deltaTime)
        {
            if (!active) return;
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += deltaTime;
                if (m_DelayElapsed < m_Delay) return;
                deltaTime = m_DelayElapsed - m_Delay;
            }
            Start();
            m_Elapsed = Math.Min(m_Elapsed + deltaTime, m_Duration);
            Goto(m_Elapsed);
            if (active && m_Elapsed >= m_Duration) End();
        }

        // To its end at once: the end value, onComplete, killed.
        internal void Complete()
        {
            if (!active) return;
            Start();
            m_Elapsed = m_Duration;
            Goto(m_Elapsed);
            if (active) End();
        }

        internal void Kill()
        {
            active = false;
            m_Sequence?.m_Children.Remove(this);
        }

        // Within a sequence: the tween at the sequence's time (its delay counted from the sequence's start).
        internal void GotoInSequence(float sequenceTime)
        {
            float local = sequenceTime - m_Delay;
            if (local < 0f && !m_Started) return;
            Start();
            local = Math.Min(Math.Max(local, 0f), m_Duration);
            Goto(local);
            if (local >= m_Duration && !m_Ended) { m_Ended = true; onComplete?.Invoke(); }
        }

        void Start()
        {
            if (m_Started) return;
            m_Started = true;
            Startup();
            onPlay?.Invoke();
        }

        void Goto(float time) => Apply(Eases.Evaluate(m_Ease, m_Duration > 0f ? time / m_Duration : 1f));

        void End()
        {
            m_Ended = true;
            active = false;
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    // A tween of a value of T from its getter's value at start to the end value, handed to the setter.
    sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> m_Getter;
        readonly Action<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        readonly T m_End;
        T m_Start;
        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) : base(duration)
        {
            m_Getter = getter; m_Setter = setter; m_End = endValue; m_Lerp = lerp;
        }
        internal override void Startup() => m_Start = m_Getter();
        internal override void Apply(float eased) => m_Setter(m_Lerp(m_Start, m_End, eased));
    }

    // Tweens played together under one ease; its duration is the end of its last tween.
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> m_Children = new List<Tween>();
        internal Sequence() : base(0f) { }

        // Joins a tween to play from the sequence's start, with the others.
        public Sequence Join(Tween t)
        {
            if (t == null || t.m_Sequence != null || !t.active) return this;
            t.m_Sequence = this;
            m_Children.Add(t);
            m_Duration = Math.Max(m_Duration, t.m_Delay + t.m_Duration);
            return this;
        }

        internal override void Startup() { }
        internal override void Apply(float eased)
        {
            float time = eased * m_Duration;
            foreach (var t in m_Children.ToArray()) t.GotoInSequence(time);
            if (eased >= 1f) foreach (var t in m_Children) t.active = false;
        }
    }

    static class Eases
    {
        // Flash (a blinking pattern) runs linearly here.
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2.0);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2.0);
                default: return t;
            }
        }
    }

    // The active tweens, stepped each frame by their update type; a tween made during a step starts at the next one.
    static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static TweenManager()
        {
            Engine.CategoryFinished += category =>
            {
                if (category == typeof(UnityEngine.PlayerLoop.Update)) Run(UpdateType.Normal);
                else if (category == typeof(UnityEngine.PlayerLoop.PreLateUpdate)) Run(UpdateType.Late);
            };
            Engine.Resetting += s_Tweens.Clear;
        }

        internal static void Add(Tween t) => s_Tweens.Add(t);

        static void Run(UpdateType type)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || t.m_Sequence != null || t.m_UpdateType != type) continue;
                // As the library's safe mode: a tween whose target fails (a destroyed object) is logged and killed.
                try { t.Update((t.m_Independent ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            s_Tweens.RemoveAll(t => !t.active || t.m_Sequence != null);
        }
    }
}
