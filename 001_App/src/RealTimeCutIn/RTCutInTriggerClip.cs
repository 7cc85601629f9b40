/*
 * Timeline clip that sends its triggerFlags to the cut-in system manager each time the clip starts
 * playing. It ignores the bound controller and spawns nothing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Rensaren.GameFrame;
using App.CutInPlayables;
using App.Core;

namespace RealTimeCutIn
{
    [System.Serializable]
    public class RTCutInTriggerBehaviour : PlayableBehaviour
    {
        [System.Serializable]
        public struct Parameter
        {
            /// <summary>
            /// Passed unchanged to TriggerEvent, which decides how the value is read.
            /// </summary>
            public int                  triggerFlags;
            public void Initialize()
            {
                this.triggerFlags = 0;
            }
        }

        public Parameter    parameter;


        public RTCutInTriggerBehaviour()
        {
            this.parameter.Initialize();
        }

        override public void OnBehaviourPlay(Playable playable, FrameData info)
        {
            base.OnBehaviourPlay(playable, info);
            // The event fires on OnBehaviourPlay, so seeking back into the clip or replaying it
            // sends the flags again.
            CartridgeBase<RealTimeCutInSystemManager>.Instance.TriggerEvent(this.parameter.triggerFlags);
        }

        override public void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay();
        }
    }

    [System.Serializable]
    public class RTCutInTriggerClip : App.CutInPlayables.CutInSimpleClipBase<RTCutInTriggerBehaviour>
    {
    }
}   // RealTimeCutIn
