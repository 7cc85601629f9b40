// Stand-in for UnityEngine.Playables.PlayableAsset and PlayableBinding: an asset that makes the playables of a graph,
// and the outputs it offers for binding (the timeline stand-in's tracks).
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => double.PositiveInfinity;
        public virtual IEnumerable<PlayableBinding> outputs => new PlayableBinding[0];
    }

    public struct PlayableBinding
    {
        internal PlayableBinding(string streamName, Object sourceObject, Type outputTargetType)
        {
            this.streamName = streamName; this.sourceObject = sourceObject; this.outputTargetType = outputTargetType;
        }
        public string streamName { get; }
        public Object sourceObject { get; }
        public Type outputTargetType { get; }
    }
}
