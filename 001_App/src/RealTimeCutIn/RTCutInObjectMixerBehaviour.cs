/*
 * Empty mixer for object tracks; the clip behaviours do all the work.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    public class RTCutInObjectMixerBehaviour : PlayableBehaviour
    {
    }
}
