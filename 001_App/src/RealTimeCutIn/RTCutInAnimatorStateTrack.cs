/*
 * A Timeline track that accepts both animator-state clip types and binds to a
 * RealTimeCutInDirectorController, which the behaviours receive as playerData in ProcessFrame. Its
 * mixer is the empty behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    [TrackClipType(typeof(RTCutInAnimatorStateClip))]
    [TrackClipType(typeof(RTCutInRandomAnimatorStateClip))]
    [TrackColor(0.855f, 0.4623f, 0.470f)]
    [TrackBindingType(typeof(RealTimeCutInDirectorController))]
    public class RTCutInAnimatorStateTrack : TrackAsset
    {
        #region TrackAsset

        public override bool CanCreateTrackMixer() => base.CanCreateTrackMixer();

        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return  ScriptPlayable<RTCutInAnimatorStateMixerBehaviour>.Create(graph, inputCount);
        }
        #endregion
    }
}
