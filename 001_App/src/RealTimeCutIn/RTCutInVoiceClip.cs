/*
 * Voice variant of the SE behaviour. It shares all of the placement and stop logic and changes
 * only how the sound starts, handing the actor's LipSyncController to the sound player.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Rensaren.GameFrame;
using App.CutInPlayables;
using App.Core;
using App;
using System;

namespace RealTimeCutIn
{
    [System.Serializable]
    public class RTCutInVoiceBehaviour : RTCutInSEBehaviour
    {
        override protected CriAtomSourceController PlaySE(App.ActorCartridge.Actor actor)
        {
            // The first LipSyncController found under the actor is used; if none is found, null is
            // passed.
            LipSyncController   lipSyacController = actor.GetComponentInChildren<LipSyncController>();
            return CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(this.parameter.seId, Vector3.zero, false, null, App.DataTableSESelectorLabel.ID.NONE, lipSyacController);
        }
    }

    [System.Serializable]
    public class RTCutInVoiceClip : App.CutInPlayables.CutInSimpleClipBase<RTCutInVoiceBehaviour>
    {
    }
}   // RealTimeCutIn
