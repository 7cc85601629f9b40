/*
 * Timeline clip that spawns a pooled effect once per play and attaches it to a cut-in actor, one
 * of its bones, the actor's camera, or the world cut-in root. ProcessFrame spawns the effect when
 * the system is ready and no effect is held. The playback mode decides which of the pause, destroy
 * and graph-stop callbacks return the effect to the pool. The effect's lifetime is either the clip
 * duration or is stretched to the longest root playable of the graph.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Rensaren.GameFrame;
using App.CutInPlayables;
using Rensaren.Core;
using App.Core;
using App;
using static App.DataTableRealTimeCutInActors;

namespace RealTimeCutIn
{
    [System.Serializable]
    public class RTCutInEffectBehaviour : PlayableBehaviour
    {
        [System.Serializable]
        public struct Parameter
        {
            public ID                               targetActorId;
            public ActPlaybackEffect.EffectParameter effParam;
            public PlaybackTime                     playbackTime;
            public void Initialize()
            {
                this.targetActorId = ID.NONE;
                this.effParam.Initialize();
                // The default mode is TimelineDuration, so a new clip's effect lives as long as
                // the longest root playable.
                this.playbackTime = PlaybackTime.TimelineDuration;
            }
        }
        public Parameter    parameter;
        /// <summary>
        /// Holds the spawned effect; while it is non-null, ProcessFrame spawns no further effect.
        /// </summary>
        GameObject m_effect;


        public RTCutInEffectBehaviour()
        {
            this.parameter.Initialize();
        }

        override public void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);
            // Original-mode effects are left alive here and end through their own EffectController
            // lifetime.
            if (parameter.playbackTime == PlaybackTime.ClipDuration || parameter.playbackTime == PlaybackTime.TimelineDuration) {
                StopInternal();
            }
            m_effect = null;
        }

        override public void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);
            StopInternal();
            m_effect = null;
        }

        override public void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
            // Only ClipDuration effects end when the clip stops playing; effects in the other
            // modes outlive the clip.
            if (parameter.playbackTime == PlaybackTime.ClipDuration) {
                StopInternal();
            }
        }

        override public void OnBehaviourPlay(Playable playable, FrameData info)
        {
            base.OnBehaviourPlay(playable, info);
            // Clears any leftover effect so that ProcessFrame spawns a fresh one for this play.
            StopInternal();
        }

        override public void OnGraphStart(Playable playable)
        {
            base.OnGraphStart(playable);
            StopInternal();
        }

        override public void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // Nothing spawns until the cut-in system is ready; the check repeats every frame, so
            // the effect spawns on the first ready frame.
            if (CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay() == false)
                return;

            if (this.parameter.effParam.id == DataTableEffect.ID.NONE)
                return;

            if (m_effect)
                return;

            // playerData is the track's bound director controller; an unbound track spawns
            // nothing.
            RealTimeCutInDirectorController controller = playerData as RealTimeCutInDirectorController;
            if (controller == null)
                return;

            App.ActorCartridge.Actor    actor = controller.Actors.GetActor(this.parameter.targetActorId);
            GameObject              go = CartridgeBase<EffectPlayer>.Instance.Play(this.parameter.effParam.id);
            if (go == null)
                return;

            Transform   parent = CartridgeBase<WorldObjects>.Instance.cutinRoot.transform;
            Transform   bone = null;
            if (actor != null)
            {
                if (this.parameter.targetActorId == ID.CAMERA)
                {
                    // The camera target attaches to the Camera found under that actor and ignores
                    // boneID.
                    bone = actor.GetComponentInChildren<Camera>().gameObject.transform;
                }
                else
                {
                    if (this.parameter.effParam.boneID != DataTableBoneCollection.ID.NONE &&
                        actor.boneCollection != null)
                    {
                        bone = actor.boneCollection.GetBone(this.parameter.effParam.boneID);
                    }
                    else
                    {
                        bone = actor.transform;
                    }
                }
            }

            // If no actor matched, or GetBone returned null, the effect falls back to the world
            // cut-in root.
            go.transform.SetParent(bone != null ? bone : parent);
            go.transform.localPosition = this.parameter.effParam.boneOffsetPosition;
            go.transform.localScale    = this.parameter.effParam.scale;
            go.transform.localRotation = Quaternion.Euler(this.parameter.effParam.boneEulerAngle);
            // Forces the world rotation to identity, which overrides boneEulerAngle, while the
            // position stays relative to the parent.
            if (this.parameter.effParam.rotationForceIdentity)
            {
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = this.parameter.effParam.scale;
            }
            // Example: a 1.5 s clip in a graph whose longest root playable is 4 s gives a lifetime
            // of 1.5 s for ClipDuration and 4 s for the other modes.
            this.parameter.effParam.lifeTime = (float)playable.GetDuration();
            switch (this.parameter.playbackTime)
            {
                case PlaybackTime.ClipDuration:
                    break;
                case PlaybackTime.Original:
                case PlaybackTime.TimelineDuration:
                default:
                        PlayableGraph   graph = playable.GetGraph();
                        for (int index = 0; index < graph.GetRootPlayableCount(); ++index)
                        {
                            Playable    item = graph.GetRootPlayable(index);

                            this.parameter.effParam.lifeTime = System.Math.Max(this.parameter.effParam.lifeTime, (float)item.GetDuration());
                    }
                    break;
            }
            // The EffectController on the instance is started with lifeMode, the actor and the
            // computed lifetime.
            go.ExSafeAddComponent<EffectController>().StartupInitialize(this.parameter.effParam.lifeMode, actor, this.parameter.effParam.lifeTime, false, 0.0f);
            go.SetActive(true);
            m_effect = go;
        }

        void StopInternal()
        {
            if (m_effect)
            {
                m_effect.SetActive(false);
                // The effect is deactivated before it goes back to the EffectPlayer pool, and the
                // reference is dropped so a later ProcessFrame can spawn again.
                CartridgeBase<EffectPlayer>.Instance.RemoveAndToPool(m_effect);
            }
            m_effect = null;
        }
    }

    [System.Serializable]
    public class RTCutInEffectClip : App.CutInPlayables.CutInSimpleClipBase<RTCutInEffectBehaviour>
    {
    }
}   // RealTimeCutIn
