// Stand-in for Unity's Timeline package (UnityEngine.Timeline): a timeline of tracks, each holding clips at their start and duration.
// Played by a PlayableDirector: one root playable whose time is the timeline's; under it each track's mixer, under which each clip's
// playable. A clip plays (OnBehaviourPlay) while the timeline's time is within [start, start + duration), is paused (OnBehaviourPause)
// outside, and its time is the timeline's less its start. Each track is an output: its mixer and playing clips get ProcessFrame with
// the object the director binds to the track.
// The asset's JSON form: TimelineAsset { m_Tracks: [track assets] }, a track { m_Clips: [{ m_Start, m_Duration, m_Asset }] }; the tracks
// and clip assets are the timeline file's sub-assets ({"$ref": id}) or files of their own ({"$asset": path}); a track's name is its stream name.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] internal List<TrackAsset> m_Tracks = new List<TrackAsset>();

        // The end of its last clip.
        public override double duration
        {
            get
            {
                double end = 0.0;
                foreach (var track in m_Tracks)
                    if (track != null) foreach (var clip in track.m_Clips) if (clip != null) end = Math.Max(end, clip.m_Start + clip.m_Duration);
                return end;
            }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                var list = new List<PlayableBinding>();
                foreach (var track in m_Tracks)
                {
                    if (track == null) continue;
                    var binding = (TrackBindingTypeAttribute)Attribute.GetCustomAttribute(track.GetType(), typeof(TrackBindingTypeAttribute), true);
                    list.Add(new PlayableBinding(track.name, track, binding?.m_Type));
                }
                return list;
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var data = graph.m_Graph;
            if (data == null) return default;
            var timeline = new TimelinePlayable();
            var root = data.Add(timeline);
            root.m_Duration = duration;
            foreach (var track in m_Tracks)
            {
                if (track == null) continue;
                var mixer = (track.CanCreateTrackMixer() ? track.CreateTrackMixer(graph, owner, track.m_Clips.Count) : default).m_Node ?? data.Add(null);
                root.AddInput(mixer);
                foreach (var clip in track.m_Clips)
                {
                    if (clip == null || clip.m_Asset == null) continue;
                    var node = clip.m_Asset.CreatePlayable(graph, owner).m_Node;
                    if (node == null) continue;
                    node.m_Duration = clip.m_Duration;
                    node.m_Playing = false;
                    mixer.AddInput(node);
                    timeline.m_Clips.Add(new KeyValuePair<TimelineClip, PlayableNode>(clip, node));
                }
                data.AddOutput(mixer, track);
            }
            return root.Handle;
        }

        // Sets each clip's time and plays or pauses it by the timeline's time.
        sealed class TimelinePlayable : PlayableBehaviour
        {
            internal readonly List<KeyValuePair<TimelineClip, PlayableNode>> m_Clips = new List<KeyValuePair<TimelineClip, PlayableNode>>();
            public override void PrepareFrame(Playable playable, FrameData info)
            {
                double time = playable.GetTime();
                foreach (var kv in m_Clips)
                {
                    var clip = kv.Key;
                    kv.Value.SetTime(time - clip.m_Start);
                    kv.Value.SetPlaying(time >= clip.m_Start && time < clip.m_Start + clip.m_Duration);
                }
            }
        }
    }

    [Serializable]
    public class TimelineClip
    {
        [SerializeField] internal double m_Start, m_Duration;
        [SerializeField] internal PlayableAsset m_Asset;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] internal List<TimelineClip> m_Clips = new List<TimelineClip>();

        public virtual bool CanCreateTrackMixer() => true;

        // A mixer that only carries its clips.
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => new Playable(graph.m_Graph?.Add(null));

        // A track is played through its timeline.
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => default;
    }
}
