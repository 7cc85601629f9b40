/*
 * Timeline track that holds object clips. Its bound RealTimeCutInDirectorController is passed to
 * each clip behaviour as playerData, and its mixer is empty.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    [TrackClipType(typeof(RTCutInObjectClip))]
    [TrackColor(0.0f, 255.0f, 255.0f)]
    [TrackBindingType(typeof(RealTimeCutInDirectorController))]
    public class RTCutInObjectTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<RTCutInObjectMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
