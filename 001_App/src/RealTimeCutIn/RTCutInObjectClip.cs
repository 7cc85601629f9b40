/*
 * Timeline clip that instantiates a copy of a prefab once per play and parents it to a cut-in
 * actor, one of its bones, the actor's camera, or the world cut-in root. The copy is destroyed
 * rather than pooled. Graph stop and playable destruction also reset the parameters to their
 * defaults, which drops the prefab reference.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Rensaren.GameFrame;
using App.CutInPlayables;
using App.Core;
using App;
using static App.DataTableRealTimeCutInActors;

namespace RealTimeCutIn
{
    [System.Serializable]
    public class RTCutInObjectBehaviour : PlayableBehaviour
    {
        [System.Serializable]
        public struct Parameter
        {
            /// <summary>
            /// This is the prefab source; a null reference makes ProcessFrame do nothing.
            /// </summary>
            public GameObject                   gameObject;
            public ID                           targetActorId;
            public App.DataTableBoneCollection.ID boneID;
            public PlaybackTime                 playbackTime;
            public bool                         rotationForceIdentity;
            public Vector3                      position;
            public Vector3                      eulerAngle;
            public Vector3                      scale;
            public void Initialize()
            {
                this.gameObject = null;
                this.targetActorId = ID.NONE;
                this.boneID = App.DataTableBoneCollection.ID.NONE;
                this.playbackTime = PlaybackTime.TimelineDuration;
                this.rotationForceIdentity = false;
                this.position = Vector3.zero;
                this.eulerAngle = Vector3.zero;
                // Scale defaults to one while the other vectors default to zero, so an untouched
                // clip places the copy at the parent's origin without rotation.
                this.scale = Vector3.one;
            }
            /// <summary>
            /// Resets every field, including the prefab reference; the referenced object itself
            /// is shared and left intact.
            /// </summary>
            public void Destroy()
            {
                this.gameObject = null;
                this.Initialize();
            }
        }
        public Parameter    parameter;
        /// <summary>
        /// Holds the live copy; while it is set, ProcessFrame creates no other.
        /// </summary>
        GameObject m_target;


        public RTCutInObjectBehaviour()
        {
            this.parameter.Initialize();
        }

        override public void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);
            // Original-mode copies are not destroyed here and remain in the scene.
            if (parameter.playbackTime == PlaybackTime.ClipDuration || parameter.playbackTime == PlaybackTime.TimelineDuration) {
                StopInternal();
            }
            // Clears the prefab reference and restores the defaults, so this behaviour
            // instantiates nothing more until its parameters are set again.
            parameter.Destroy();
        }

        override public void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);
            StopInternal();
            // Graph stop destroys the copy in every mode, then resets the parameters the same way
            // playable destruction does.
            parameter.Destroy();
        }

        override public void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
            // Only ClipDuration copies disappear when the clip stops playing.
            if (parameter.playbackTime == PlaybackTime.ClipDuration) {
                StopInternal();
            }
        }

        override public void OnBehaviourPlay(Playable playable, FrameData info)
        {
            base.OnBehaviourPlay(playable, info);
            // Destroys any copy left from an earlier play so that ProcessFrame can create a fresh
            // one.
            StopInternal();
        }

        override public void OnGraphStart(Playable playable)
        {
            base.OnGraphStart(playable);
            StopInternal();
        }

        override public void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay() == false)
                return;

            // One copy per play: the live copy blocks re-instantiation on later frames.
            if (m_target)
                return;

            if (this.parameter.gameObject == null)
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
                    // The camera target parents the copy under the Camera found beneath that actor
                    // and ignores boneID.
                    parent = actor.GetComponentInChildren<Camera>().gameObject.transform;
                }
                else
                {
                    if (this.parameter.boneID != App.DataTableBoneCollection.ID.NONE &&
                        actor.boneCollection != null)
                    {
                        // Whatever GetBone returns becomes the parent, with no fallback to the
                        // cut-in root.
                        parent = actor.boneCollection.GetBone(this.parameter.boneID);
                    }
                    else
                    {
                        parent = actor.transform;
                    }
                }
            }
            // Instantiating with the parent keeps the transform values set below in the parent's
            // local space.
            m_target = MonoBehaviour.Instantiate(this.parameter.gameObject, parent);
            m_target.transform.localPosition = this.parameter.position;
            m_target.transform.localScale    = this.parameter.scale;
            m_target.transform.localRotation = Quaternion.Euler(this.parameter.eulerAngle);
            if (this.parameter.rotationForceIdentity)
            {
                // The world rotation is forced to identity after the local rotation is applied, so
                // eulerAngle has no effect, while position and scale stay local.
                m_target.transform.rotation = Quaternion.identity;
                m_target.transform.localScale = this.parameter.scale;
            }
            m_target.SetActive(true);
        }

        void StopInternal()
        {
            if (m_target)
            {
                // The copy is destroyed outright; object copies are not pooled.
                GameObject.Destroy(m_target);
            }
            m_target = null;
        }
    }

    [System.Serializable]
    public class RTCutInObjectClip : App.CutInPlayables.CutInSimpleClipBase<RTCutInObjectBehaviour>
    {
    }
}   // RealTimeCutIn
