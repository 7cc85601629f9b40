// Stand-in for UnityEngine.Playables' graph types (PlayableGraph, Playable, ScriptPlayable<T>, PlayableBehaviour, FrameData, PlayState, DirectorUpdateMode):
// a graph of playables, each with its time, duration and inputs, evaluated from its roots; outputs hand the bound object to ProcessFrame.
// Written for the callers in 001_App; the timeline stand-in (Unity.Timeline) builds its graphs through the internals below.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Unity.Timeline")]

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    public enum PlayState { Paused, Playing }

    public struct FrameData { }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        // A template's copy for a new playable: its fields as they are (a shallow copy).
        internal PlayableBehaviour CloneBehaviour() => (PlayableBehaviour)MemberwiseClone();
    }

    public struct Playable
    {
        internal readonly PlayableNode m_Node;
        internal Playable(PlayableNode node) { m_Node = node; }
        public double GetTime() => m_Node?.m_Time ?? 0.0;
        public double GetPreviousTime() => m_Node?.m_PreviousTime ?? 0.0;
        public double GetDuration() => m_Node?.m_Duration ?? 0.0;
        public PlayableGraph GetGraph() => new PlayableGraph(m_Node?.m_Graph);
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        readonly PlayableNode m_Node;
        ScriptPlayable(PlayableNode node) { m_Node = node; }
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, null, inputCount);
        // The behaviour is a copy of the template (a new T when there is none).
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            var behaviour = template != null ? (T)template.CloneBehaviour() : new T();
            return new ScriptPlayable<T>(graph.m_Graph?.Add(behaviour));
        }
        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.m_Node);
    }

    // A default graph (as an Animator's, whose animation is not played here) does nothing.
    public struct PlayableGraph
    {
        internal readonly PlayableGraphData m_Graph;
        internal PlayableGraph(PlayableGraphData graph) { m_Graph = graph; }
        public void Evaluate() => Evaluate(0f);
        public void Evaluate(float deltaTime) => m_Graph?.Evaluate(deltaTime);
        public void Stop() => m_Graph?.Stop();
        public void SetTimeUpdateMode(DirectorUpdateMode value) { if (m_Graph != null) m_Graph.m_UpdateMode = value; }
        public int GetRootPlayableCount() => m_Graph?.Roots().Count ?? 0;
        public Playable GetRootPlayable(int index) => new Playable(m_Graph.Roots()[index]);
    }

    internal sealed class PlayableNode
    {
        internal readonly PlayableGraphData m_Graph;
        internal readonly PlayableBehaviour m_Behaviour;
        internal readonly List<PlayableNode> m_Inputs = new List<PlayableNode>();
        internal PlayableNode m_Parent;
        internal double m_Time, m_PreviousTime, m_Duration = double.MaxValue;
        internal bool m_Playing = true;     // the playable's own state: paused playables (and their inputs) are not evaluated
        internal bool m_BehaviourPlaying;   // OnBehaviourPlay sent and OnBehaviourPause not yet
        internal PlayableNode(PlayableGraphData graph, PlayableBehaviour behaviour) { m_Graph = graph; m_Behaviour = behaviour; }
        internal Playable Handle => new Playable(this);

        internal void SetTime(double time) { m_PreviousTime = m_Time; m_Time = time; }

        internal void AddInput(PlayableNode input)
        {
            if (input == null) return;
            m_Inputs.Add(input);
            input.m_Parent = this;
        }

        // Playing a paused playable sends OnBehaviourPlay; pausing a played one sends OnBehaviourPause.
        internal void SetPlaying(bool playing)
        {
            if (m_Playing == playing) return;
            m_Playing = playing;
            if (playing) { m_BehaviourPlaying = true; m_Graph.Call(this, b => b.OnBehaviourPlay(Handle, default)); }
            else if (m_BehaviourPlaying) { m_BehaviourPlaying = false; m_Graph.Call(this, b => b.OnBehaviourPause(Handle, default)); }
        }
    }

    internal sealed class PlayableGraphData
    {
        internal readonly List<PlayableNode> m_Nodes = new List<PlayableNode>();
        // Each output hands its source's evaluation the object bound to its key (the director's binding).
        readonly List<KeyValuePair<PlayableNode, Object>> m_Outputs = new List<KeyValuePair<PlayableNode, Object>>();
        readonly Func<Object, Object> m_Binding;
        internal DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
        bool m_Started, m_Destroyed;

        internal PlayableGraphData(Func<Object, Object> binding) { m_Binding = binding; }

        internal PlayableNode Add(PlayableBehaviour behaviour)
        {
            var node = new PlayableNode(this, behaviour);
            m_Nodes.Add(node);
            return node;
        }
        internal void AddOutput(PlayableNode source, Object key) { if (source != null) m_Outputs.Add(new KeyValuePair<PlayableNode, Object>(source, key)); }
        internal List<PlayableNode> Roots() => m_Nodes.FindAll(n => n.m_Parent == null);

        internal void Evaluate(float deltaTime)
        {
            foreach (var root in Roots()) root.SetTime(root.m_Time + deltaTime);
            Run();
        }
        internal void EvaluateAt(double time)
        {
            foreach (var root in Roots()) root.SetTime(time);
            Run();
        }

        // OnGraphStart once, then PrepareFrame from the roots down, then ProcessFrame from each output's source down.
        void Run()
        {
            if (m_Destroyed) return;
            if (!m_Started)
            {
                m_Started = true;
                foreach (var n in m_Nodes.ToArray()) Call(n, b => b.OnGraphStart(n.Handle));
            }
            foreach (var root in Roots()) Prepare(root);
            foreach (var output in m_Outputs.ToArray())
            {
                var playerData = output.Value != null ? m_Binding?.Invoke(output.Value) : null;
                Process(output.Key, playerData);
            }
        }
        void Prepare(PlayableNode n)
        {
            if (!n.m_Playing) return;
            Call(n, b => b.PrepareFrame(n.Handle, default));
            foreach (var i in n.m_Inputs.ToArray()) Prepare(i);
        }
        void Process(PlayableNode n, object playerData)
        {
            if (!n.m_Playing) return;
            Call(n, b => b.ProcessFrame(n.Handle, default, playerData));
            foreach (var i in n.m_Inputs.ToArray()) Process(i, playerData);
        }

        // The played behaviours are paused, then every behaviour hears that the graph stopped.
        internal void Stop()
        {
            foreach (var n in m_Nodes.ToArray())
                if (n.m_BehaviourPlaying) { n.m_BehaviourPlaying = false; n.m_Playing = false; Call(n, b => b.OnBehaviourPause(n.Handle, default)); }
            if (!m_Started) return;
            m_Started = false;
            foreach (var n in m_Nodes.ToArray()) Call(n, b => b.OnGraphStop(n.Handle));
        }
        internal void Destroy()
        {
            if (m_Destroyed) return;
            Stop();
            m_Destroyed = true;
            foreach (var n in m_Nodes.ToArray()) Call(n, b => b.OnPlayableDestroy(n.Handle));
        }

        // As in the engine, an exception in a behaviour is logged and the evaluation goes on.
        internal void Call(PlayableNode n, Action<PlayableBehaviour> call)
        {
            if (n.m_Behaviour == null) return;
            try { call(n.m_Behaviour); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
