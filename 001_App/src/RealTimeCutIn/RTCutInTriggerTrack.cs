/*
 * Timeline track that holds trigger clips, is bound to a RealTimeCutInDirectorController, and
 * creates an empty mixer. The trigger behaviour fires its event without using the binding.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    [TrackClipType(typeof(RTCutInTriggerClip))]
    [TrackColor(127.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f)]
    [TrackBindingType(typeof(RealTimeCutInDirectorController))]
    public class RTCutInTriggerTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<RTCutInTriggerMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
