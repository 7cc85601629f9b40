/*
 * Mixer for sound tracks that does nothing per frame; each SE or voice clip plays itself.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using App.Core;
using Rensaren.GameFrame;

namespace RealTimeCutIn
{
    public class RTCutInSEMixerBehaviour : PlayableBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }
}
