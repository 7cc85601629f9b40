/*
 * Mixer for effect tracks with no per-frame work; each clip behaviour acts on its own.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    public class RTCutInEffectMixerBehaviour : PlayableBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }
}
