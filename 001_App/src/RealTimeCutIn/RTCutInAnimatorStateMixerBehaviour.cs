/*
 * An empty mixer: the track creates it, but it blends nothing.
 */
using App.ActorCartridge;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Playables;

namespace RealTimeCutIn
{
    public class RTCutInAnimatorStateMixerBehaviour : PlayableBehaviour
    {
    }
}
