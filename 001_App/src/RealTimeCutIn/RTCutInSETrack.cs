/*
 * Timeline track that accepts both SE and voice clips and binds a RealTimeCutInDirectorController,
 * which each clip behaviour receives as playerData. Its mixer does nothing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    [TrackClipType(typeof(RTCutInSEClip))]
    [TrackClipType(typeof(RTCutInVoiceClip))]
    [TrackColor(166.0f / 255.0f, 154.0f / 255.0f, 189.0f / 255.0f)]
    [TrackBindingType(typeof(RealTimeCutInDirectorController))]
    public class RTCutInSETrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<RTCutInSEMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
