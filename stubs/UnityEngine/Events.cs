// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with the calls stored in the event (wired in a prefab) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
    }

    // A public method of the target, by name, given the event's arguments or (by mode) the stored one; none on a destroyed target.
    [Serializable]
    class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
        static readonly Type[] s_argTypes = { typeof(Object), typeof(int), typeof(float), typeof(string), typeof(bool) };

        internal void Invoke(Type[] types, object[] args)
        {
            if (m_Target == null) return;
            if (m_Mode == PersistentListenerMode.Void) { types = Type.EmptyTypes; args = new object[0]; }
            else if (m_Mode != PersistentListenerMode.EventDefined)
            {
                var a = m_Arguments; int k = m_Mode - PersistentListenerMode.Object;
                args = new[] { new object[] { a.m_ObjectArgument, a.m_IntArgument, a.m_FloatArgument, a.m_StringArgument, a.m_BoolArgument }[k] };
                types = new[] { k == 0 && args[0] != null ? args[0].GetType() : s_argTypes[k] };
            }
            var m = m_Target.GetType().GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, types, null);
            if (m == null) { Debug.LogError("UnityEvent: no method " + m_MethodName + " on " + m_Target.GetType().Name); return; }
            try { m.Invoke(m_Target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    // The stored calls run first, then the runtime listeners.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        [NonSerialized] List<Delegate> m_calls;
        internal List<Delegate> Calls => m_calls ?? (m_calls = new List<Delegate>());
        internal void InvokePersistent(Type[] types, params object[] args) { foreach (var c in m_PersistentCalls.m_Calls.ToArray()) c.Invoke(types, args); }
        // Removes the runtime listeners; the stored calls stay.
        public void RemoveAllListeners() => Calls.Clear();
    }
    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);
        /// <summary>
        /// List.Remove drops only the first equal delegate, so a listener added twice still runs
        /// once after one removal; Unity removes every runtime listener with the same target and
        /// method.
        /// </summary>
        public void RemoveListener(UnityAction call) => Calls.Remove(call);
        public void Invoke() { InvokePersistent(Type.EmptyTypes); foreach (UnityAction d in Calls.ToArray()) d(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(new[] { typeof(T0) }, arg0); foreach (UnityAction<T0> d in Calls.ToArray()) d(arg0); }
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Calls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(new[] { typeof(T0), typeof(T1) }, arg0, arg1); foreach (UnityAction<T0, T1> d in Calls.ToArray()) d(arg0, arg1); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Calls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(new[] { typeof(T0), typeof(T1), typeof(T2) }, arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> d in Calls.ToArray()) d(arg0, arg1, arg2); }
    }
}
