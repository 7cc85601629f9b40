/*
 * Empty mixer for trigger tracks; the clip behaviour sends the event.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    public class RTCutInTriggerMixerBehaviour : PlayableBehaviour
    {
    }
}
