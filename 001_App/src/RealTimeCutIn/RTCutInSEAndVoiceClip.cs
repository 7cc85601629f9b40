/*
 * Timeline clip that starts a sound effect once per graph run and attaches the sound source under
 * a cut-in actor, one of its bones, the actor's camera, or the world cut-in root. PlaySE is the
 * virtual hook that the voice behaviour overrides to add lip sync. The sound stops only on graph
 * stop or playable destruction, not when the clip ends.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Rensaren.GameFrame;
using App.CutInPlayables;
using App.Core;
using App;
using static App.DataTableRealTimeCutInActors;
using System;

namespace RealTimeCutIn
{
    [System.Serializable]
    public class RTCutInSEBehaviour : PlayableBehaviour
    {
        [System.Serializable]
        public struct Parameter
        {
            public App.DataTableSE.ID         seId;
            public ID           targetActorId;
            public App.DataTableBoneCollection.ID boneID;
            /// <summary>
            /// Local position of the sound source under the chosen parent.
            /// </summary>
            public Vector3      boneOffsetPosition;
            public void Initialize()
            {
                this.seId = App.DataTableSE.ID.NONE;
                this.targetActorId = ID.NONE;
                this.boneID = App.DataTableBoneCollection.ID.NONE;
                this.boneOffsetPosition = Vector3.zero;
            }
        }
        public Parameter    parameter;
        /// <summary>
        /// Controller of the playing sound; while it is non-null, ProcessFrame does not start
        /// another sound.
        /// </summary>
        CriAtomSourceController     m_sndCtrl;


        public RTCutInSEBehaviour()
        {
            this.parameter.Initialize();
        }

        override public void OnGraphStop(Playable playable)
        {
            // The sound is stopped at graph stop and at playable destruction. There is no pause
            // handler, so leaving the clip lets the sound play on.
            StopSE();
        }

        override public void OnPlayableDestroy(Playable playable)
        {
            StopSE();
        }

        override public void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay() == false)
                return;

            // Only one start happens per graph run, since the controller is cleared only by
            // StopSE.
            if (m_sndCtrl != null)
                return;

            if (this.parameter.seId == App.DataTableSE.ID.NONE)
                return;

            RealTimeCutInDirectorController controller = playerData as RealTimeCutInDirectorController;
            if (controller == null)
                return;

            App.ActorCartridge.Actor    actor = controller.Actors.GetActor(this.parameter.targetActorId);
            Transform               parent = CartridgeBase<WorldObjects>.Instance.cutinRoot.transform;
            if (actor != null)
            {
                if (this.parameter.targetActorId == ID.CAMERA)
                {
                    // The camera target uses the Camera found under that actor and ignores boneID.
                    parent = actor.GetComponentInChildren<Camera>().gameObject.transform;
                }
                else
                {
                    if (this.parameter.boneID != App.DataTableBoneCollection.ID.NONE &&
                        actor.boneCollection != null)
                    {
                        parent = actor.boneCollection.GetBone(this.parameter.boneID);
                    }
                    else
                    {
                        parent = actor.transform;
                    }
                }
            }
            m_sndCtrl = PlaySE(actor);
            // The sound starts at the origin and is then reparented; resetting the local transform
            // and applying boneOffsetPosition places it relative to the chosen parent.
            m_sndCtrl.gameObject.transform.SetParent(parent);
            m_sndCtrl.gameObject.transform.localScale = Vector3.one;
            m_sndCtrl.gameObject.transform.localRotation = Quaternion.identity;
            m_sndCtrl.gameObject.transform.localPosition = this.parameter.boneOffsetPosition;
        }

        virtual protected CriAtomSourceController PlaySE(App.ActorCartridge.Actor actor)
        {
            // Plain SE playback with no lip-sync controller; the voice subclass passes one
            // instead.
            return CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(this.parameter.seId, Vector3.zero, false, null, App.DataTableSESelectorLabel.ID.NONE, null);
        }

        void StopSE()
        {
            if (m_sndCtrl != null)
            {
                m_sndCtrl.Stop();
            }
            // Cleared so that a later ProcessFrame can start the sound again.
            m_sndCtrl = null;
        }
    }

    [System.Serializable]
    public class RTCutInSEClip : App.CutInPlayables.CutInSimpleClipBase<RTCutInSEBehaviour>
    {
    }
}   // RealTimeCutIn
