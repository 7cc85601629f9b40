// Stand-in for UnityEngine's Animator and its family (RuntimeAnimatorController, AnimatorControllerParameter, AnimatorStateInfo,
// StateMachineBehaviour) and AnimationCurve. No clip plays: an Animator holds its parameters and the state that Play
// (or a transition of its controller) names, and a state reads as finished from the frame after it was entered. Once a frame,
// before LateUpdate, each enabled Animator takes the state asked for by Play or else the first transition whose conditions hold
// (a transition with exit time waits for its state to finish), calling its layer's behaviours' OnStateExit and OnStateEnter,
// then sends OnAnimatorMove (no root motion) to the scripts beside it.
using System;
using System.Collections.Generic;
using System.Text;
using StandIn;

namespace UnityEngine
{
    internal enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        [SerializeField] internal string m_Name = "";
        [SerializeField] internal AnimatorControllerParameterType m_Type = AnimatorControllerParameterType.Float;
        [SerializeField] internal float m_DefaultFloat;
        [SerializeField] internal int m_DefaultInt;
        [SerializeField] internal bool m_DefaultBool;
        public string name => m_Name;
        public int nameHash => Animator.StringToHash(m_Name);
    }

    // The controller asset: its parameters and layers, each layer a default state, its states and the behaviours of its state machine.
    public class RuntimeAnimatorController : Object
    {
        internal enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }
        [Serializable] internal class Condition { [SerializeField] internal string m_Parameter = ""; [SerializeField] internal ConditionMode m_Mode = ConditionMode.If; [SerializeField] internal float m_Threshold; }
        [Serializable] internal class Transition { [SerializeField] internal string m_Destination = ""; [SerializeField] internal bool m_HasExitTime; [SerializeField] internal Condition[] m_Conditions = new Condition[0]; }
        [Serializable] internal class State { [SerializeField] internal string m_Name = ""; [SerializeField] internal string m_Tag = ""; [SerializeField] internal Transition[] m_Transitions = new Transition[0]; }
        [Serializable]
        internal class Layer
        {
            [SerializeField] internal string m_Name = "Base Layer";
            [SerializeField] internal string m_DefaultState = "";
            [SerializeField] internal float m_DefaultWeight;
            [SerializeField] internal State[] m_States = new State[0];
            [SerializeField] internal Transition[] m_AnyStateTransitions = new Transition[0];
            [SerializeField] internal StateMachineBehaviour[] m_Behaviours = new StateMachineBehaviour[0];
        }
        [SerializeField] internal AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];
        [SerializeField] internal Layer[] m_Layers = new Layer[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Tag;
        internal float m_NormalizedTime;
        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it is the length in seconds of the current
        /// state's clip.
        /// </summary>
        public float length => 0f;
        public bool IsName(string name) { var h = Animator.StringToHash(name); return h == m_FullPath || h == m_Name; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] bool m_KeepAnimatorStateOnDisable;
        /// <summary>
        /// Stored but never read by Step here, so it changes nothing, unlike Unity, where it scales
        /// the animator's playback speed.
        /// </summary>
        public float speed { get; set; } = 1f;
        public bool keepAnimatorControllerStateOnDisable { get => m_KeepAnimatorStateOnDisable; set => m_KeepAnimatorStateOnDisable = value; }

        sealed class LayerState
        {
            public string name; public float weight;
            public RuntimeAnimatorController.State state; public int fullPath, shortName, tag;
            public int enteredFrame; public bool entered;
            public int? pending; public StateMachineBehaviour[] behaviours;
        }
        readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        List<LayerState> m_layers;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; m_layers = null; m_floats.Clear(); m_ints.Clear(); m_bools.Clear(); }
        }
        public AnimatorControllerParameter[] parameters => m_Controller != null ? (AnimatorControllerParameter[])m_Controller.m_Parameters.Clone() : new AnimatorControllerParameter[0];
        public int layerCount => Layers.Count;
        /// <summary>
        /// Always zero in this stub, unlike Unity, which gives the avatar's velocity from the last
        /// evaluated frame.
        /// </summary>
        public Vector3 velocity => Vector3.zero;
        // Its animation is not played here, so it has the default graph, which does nothing.
        public Playables.PlayableGraph playableGraph => default;
        /// <summary>
        /// Always the identity here, unlike Unity, which gives the avatar's change of rotation over
        /// the last evaluated frame.
        /// </summary>
        public Quaternion deltaRotation => Quaternion.identity;

        // The engine's hash of a name (CRC-32 of its UTF-8 bytes); a state's full path is "<layer>.<state>".
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // ---- parameters ----
        // The layers (with their own copies of the behaviours) once; then the parameters' defaults and each layer's default state.
        void Defaults()
        {
            if (m_layers != null) return;
            m_layers = new List<LayerState>();
            if (m_Controller != null)
                foreach (var l in m_Controller.m_Layers)
                    m_layers.Add(new LayerState { name = l.m_Name, behaviours = Array.ConvertAll(l.m_Behaviours, b => b != null ? Instantiate(b) : null) });
            if (m_layers.Count == 0) m_layers.Add(new LayerState { name = "Base Layer" });
            ResetState();
        }
        void ResetState()
        {
            m_floats.Clear(); m_ints.Clear(); m_bools.Clear();
            if (m_Controller != null)
                foreach (var p in m_Controller.m_Parameters)
                {
                    var h = StringToHash(p.m_Name);
                    if (p.m_Type == AnimatorControllerParameterType.Float) m_floats[h] = p.m_DefaultFloat;
                    else if (p.m_Type == AnimatorControllerParameterType.Int) m_ints[h] = p.m_DefaultInt;
                    else m_bools[h] = p.m_Type == AnimatorControllerParameterType.Bool && p.m_DefaultBool;
                }
            for (int i = 0; i < m_layers.Count; i++)
            {
                var ls = m_layers[i]; var data = m_Controller != null && i < m_Controller.m_Layers.Length ? m_Controller.m_Layers[i] : null;
                ls.weight = i == 0 ? 1f : data?.m_DefaultWeight ?? 0f;
                ls.state = null; ls.entered = false; ls.fullPath = ls.shortName = ls.tag = 0;
                ls.pending = data != null && !string.IsNullOrEmpty(data.m_DefaultState) ? StringToHash(data.m_DefaultState) : (int?)null;
            }
        }
        List<LayerState> Layers { get { Defaults(); return m_layers; } }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) { Defaults(); return m_floats.TryGetValue(id, out var v) ? v : 0f; }
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) { Defaults(); m_floats[id] = value; }
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) { Defaults(); m_ints[id] = value; }
        internal bool GetBool(int id) { Defaults(); return m_bools.TryGetValue(id, out var v) && v; }
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) { Defaults(); m_bools[id] = value; }
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetTrigger(int id) => SetBool(id, true);
        public void ResetTrigger(string name) => SetBool(name, false);
        public void ResetTrigger(int id) => SetBool(id, false);

        // ---- layers and states ----
        public int GetLayerIndex(string layerName) => Layers.FindIndex(l => l.name == layerName);
        public void SetLayerWeight(int layerIndex, float weight) => Layers[layerIndex].weight = weight;

        // The state (by short name or full path hash) is taken at the animator's next update.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// The normalizedTime argument is ignored here, so the state always counts from the frame
        /// it is entered, unlike Unity, which starts the state at that point of its clip.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Layers[layer < 0 ? LayerOf(stateNameHash) : layer].pending = stateNameHash;
        // Layer -1: the first layer that has the state.
        int LayerOf(int hash)
        {
            if (m_Controller != null)
                for (int i = 0; i < m_Controller.m_Layers.Length && i < Layers.Count; i++)
                    if (Array.Exists(m_Controller.m_Layers[i].m_States, st => StringToHash(st.m_Name) == hash || StringToHash(m_Controller.m_Layers[i].m_Name + "." + st.m_Name) == hash)) return i;
            return 0;
        }
        /// <summary>
        /// The fade duration and time offset are ignored here: the state is switched to outright at
        /// the next update, as by Play, unlike Unity, which blends into it over that many seconds.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateHashName, layer);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which ends the animator's playback of recorded
        /// frames.
        /// </summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = Layers[layerIndex];
            // Normalized time here is the count of frames since the state was entered (0 on the
            // frame of entry, 3 three frames later), unlike Unity, where it is the progress
            // through the state's clip, whose whole part counts the completed loops.
            return new AnimatorStateInfo { m_FullPath = l.fullPath, m_Name = l.shortName, m_Tag = l.tag, m_NormalizedTime = l.entered ? Math.Max(0, Time.frameCount - l.enteredFrame) : 0f };
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var l in Layers) if (l.behaviours != null) foreach (var b in l.behaviours) if (b is T t) list.Add(t);
            return list.ToArray();
        }

        // Steps the state machine now (deltaTime plays no clip).
        public void Update(float deltaTime) => Step();

        static Animator()
        {
            Engine.CategoryStarting += category => { if (category == typeof(PlayerLoop.PreLateUpdate)) StepAll(); };
        }
        static void StepAll()
        {
            foreach (var a in Object.FindObjectsOfType<Animator>())
            {
                if (!a.isActiveAndEnabled) continue;
                a.Step();
                // Root motion (none here) goes to the object's scripts that take it.
                foreach (var c in a.m_go.m_components.ToArray()) if (c is MonoBehaviour mb && mb.isActiveAndEnabled) World.Send(mb, "OnAnimatorMove");
            }
        }

        // Disabling (or deactivating) an animator resets it to its defaults unless it keeps its state.
        internal void ResetOnDisable() { if (!m_KeepAnimatorStateOnDisable && m_layers != null) ResetState(); }

        void Step()
        {
            var ls = Layers;
            for (int i = 0; i < ls.Count; i++)
            {
                var l = ls[i];
                int? to = l.pending; l.pending = null;
                if (to == null && m_Controller != null && i < m_Controller.m_Layers.Length)
                {
                    var data = m_Controller.m_Layers[i];
                    var t = Fire(data.m_AnyStateTransitions, l, false) ?? (l.state != null ? Fire(l.state.m_Transitions, l, true) : null);
                    if (t != null) to = StringToHash(t.m_Destination);
                }
                if (to != null) Enter(i, l, to.Value);
            }
        }
        RuntimeAnimatorController.Transition Fire(RuntimeAnimatorController.Transition[] ts, LayerState l, bool fromState)
        {
            foreach (var t in ts)
            {
                if (fromState && t.m_HasExitTime && !(l.entered && Time.frameCount > l.enteredFrame)) continue;
                if (!fromState && StringToHash(t.m_Destination) == l.shortName && l.entered) continue;
                if (t.m_Conditions.Length == 0 && !t.m_HasExitTime) continue;
                bool ok = true;
                foreach (var c in t.m_Conditions) ok &= Holds(c);
                if (!ok) continue;
                foreach (var c in t.m_Conditions) if (IsTrigger(c.m_Parameter)) m_bools[StringToHash(c.m_Parameter)] = false;
                return t;
            }
            return null;
        }
        bool IsTrigger(string name) => Array.Exists(m_Controller.m_Parameters, p => p.m_Name == name && p.m_Type == AnimatorControllerParameterType.Trigger);
        bool Holds(RuntimeAnimatorController.Condition c)
        {
            var h = StringToHash(c.m_Parameter);
            float v = m_floats.TryGetValue(h, out var f) ? f : m_ints.TryGetValue(h, out var n) ? n : 0f;
            switch (c.m_Mode)
            {
                case RuntimeAnimatorController.ConditionMode.If: return GetBool(h);
                case RuntimeAnimatorController.ConditionMode.IfNot: return !GetBool(h);
                case RuntimeAnimatorController.ConditionMode.Greater: return v > c.m_Threshold;
                case RuntimeAnimatorController.ConditionMode.Less: return v < c.m_Threshold;
                case RuntimeAnimatorController.ConditionMode.Equals: return v == c.m_Threshold;
                default: return v != c.m_Threshold;
            }
        }
        void Enter(int index, LayerState l, int hash)
        {
            RuntimeAnimatorController.State found = null;
            if (m_Controller != null && index < m_Controller.m_Layers.Length)
                found = Array.Find(m_Controller.m_Layers[index].m_States, s => StringToHash(s.m_Name) == hash || StringToHash(l.name + "." + s.m_Name) == hash);
            if (l.entered && l.behaviours != null)
            {
                var old = GetCurrentAnimatorStateInfo(index);
                foreach (var b in l.behaviours) if (b != null) b.OnStateExit(this, old, index);
            }
            l.state = found; l.entered = true; l.enteredFrame = Time.frameCount;
            l.shortName = found != null ? StringToHash(found.m_Name) : hash;
            l.fullPath = found != null ? StringToHash(l.name + "." + found.m_Name) : hash;
            l.tag = StringToHash(found?.m_Tag ?? "");
            if (l.behaviours != null)
            {
                var info = GetCurrentAnimatorStateInfo(index);
                foreach (var b in l.behaviours) if (b != null) b.OnStateEnter(this, info, index);
            }
        }
    }

    // A key of a curve: its time, value and the slopes coming in and going out.
    [Serializable]
    internal struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
        internal Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        internal float time => m_Time;
        internal float value => m_Value;
        internal float inTangent => m_InTangent;
        internal float outTangent => m_OutTangent;
    }

    // Hermite curve through its keys; before the first and after the last key it holds their values.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];
        internal AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }
        AnimationCurve() { }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
