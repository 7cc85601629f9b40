/*
 * Timeline track that holds effect clips and is bound to a RealTimeCutInDirectorController. The
 * binding reaches each clip behaviour as playerData, and the mixer it creates does nothing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    [TrackClipType(typeof(RTCutInEffectClip))]
    [TrackColor(220.0f / 255.0f, 0.0f / 255.0f, 223.0f / 255.0f)]
    [TrackBindingType(typeof(RealTimeCutInDirectorController))]
    public class RTCutInEffectTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<RTCutInEffectMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
