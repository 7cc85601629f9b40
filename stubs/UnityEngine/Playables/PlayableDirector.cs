// Stand-in for UnityEngine.Playables.PlayableDirector: plays its PlayableAsset's graph against its time. In GameTime (and
// UnscaledGameTime, DSPClock) mode a playing director advances with the stand-in's Time each frame, before LateUpdate, and
// stops at the end of its asset; in Manual mode only the caller's time and Evaluate move it. Stop destroys the graph.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        [SerializeField] DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        PlayableGraphData m_Graph;
        double m_Time;
        bool m_Playing;

        // The directors that have a graph: stepped each frame while playing, their graph destroyed with them.
        static readonly List<PlayableDirector> s_WithGraph = new List<PlayableDirector>();
        static PlayableDirector()
        {
            Engine.CategoryStarting += category => { if (category == typeof(UnityEngine.PlayerLoop.PreLateUpdate)) Tick(); };
            Engine.Resetting += s_WithGraph.Clear;
        }

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set { if (ReferenceEquals(m_PlayableAsset, value)) return; DestroyGraph(); m_PlayableAsset = value; }
        }
        public DirectorUpdateMode timeUpdateMode
        {
            get => m_UpdateMode;
            set { m_UpdateMode = value; if (m_Graph != null) m_Graph.m_UpdateMode = value; }
        }
        public double time { get => m_Time; set => m_Time = value; }
        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0.0;
        public PlayState state => m_Playing ? PlayState.Playing : PlayState.Paused;
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            if (m_PlayableAsset == null) return;
            Build();
            m_Playing = true;
        }

        // Playback ends: the graph is destroyed and time goes back to the start; `stopped` is raised if it was playing.
        public void Stop()
        {
            bool wasPlaying = m_Playing;
            m_Playing = false;
            DestroyGraph();
            m_Time = 0.0;
            if (wasPlaying) stopped?.Invoke(this);
        }

        // The graph (built if need be) at the director's time.
        public void Evaluate()
        {
            if (m_PlayableAsset == null) return;
            Build();
            m_Graph.EvaluateAt(m_Time);
        }

        // A new graph for the current asset, keeping time and play state; none when there is no asset.
        public void RebuildGraph()
        {
            DestroyGraph();
            if (m_PlayableAsset != null) Build();
            else m_Playing = false;
        }

        public void SetGenericBinding(Object key, Object value) { if (!ReferenceEquals(key, null)) m_Bindings[key] = value; }
        public void ClearGenericBinding(Object key) { if (!ReferenceEquals(key, null)) m_Bindings.Remove(key); }

        void Build()
        {
            if (m_Graph != null) return;
            m_Graph = new PlayableGraphData(key => m_Bindings.TryGetValue(key, out var v) ? v : null) { m_UpdateMode = m_UpdateMode };
            s_WithGraph.Add(this);
            m_PlayableAsset.CreatePlayable(new PlayableGraph(m_Graph), gameObject);
        }

        void DestroyGraph()
        {
            var graph = m_Graph;
            if (graph == null) return;
            m_Graph = null;
            s_WithGraph.Remove(this);
            graph.Destroy();
        }

        static void Tick()
        {
            foreach (var d in s_WithGraph.ToArray())
            {
                if (IsNull(d)) { d.m_Playing = false; d.DestroyGraph(); continue; }
                if (!d.m_Playing || d.m_UpdateMode == DirectorUpdateMode.Manual || !d.isActiveAndEnabled) continue;
                d.m_Time += d.m_UpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
                double end = d.duration;
                if (d.m_Time >= end)
                {
                    d.m_Time = end;
                    d.Evaluate();
                    d.Stop();
                }
                else d.Evaluate();
            }
        }
    }
}
