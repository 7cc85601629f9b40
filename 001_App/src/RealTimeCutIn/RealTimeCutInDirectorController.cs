/*
 * Owns the PlayableDirector and camera actor for a real-time cut-in and steps the timeline by
 * hand. The expected order is Initialize, then Setup with a non-null asset, then Play; OnDestroy
 * also relies on Initialize having created Actors. Play binds the tracks and hands the director to
 * a nested tracker that Update advances each frame. In Initialize the tracker waits for the system
 * manager. In Playing it adds Time.deltaTime to director time, up to the duration. Stopping
 * becomes Stopped on the next Update, which releases the director.
 */
using System;
using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using CutinUtils;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Playables;

namespace RealTimeCutIn
{
    public class RealTimeCutInDirectorController : MonoBehaviour
    {
        [SerializeField] private PlayableDirector
            director; // playerdireftorがタイムラインを再生する為の時間管理、レイヤー評価管理も担っている
        [SerializeField] private Actor cameraActor;
        public PlayableDirector Director => director;
        public ActorDatas Actors { get; private set; }
        public bool IsReady { get; private set; }
        private AnimationTracker animationTracker = new AnimationTracker();
        /// <summary>
        /// The animator-state behaviours fill this through SetAnimationBehaviourState. Its capacity
        /// is the number of actor ID enum values.
        /// </summary>
        private Dictionary<DataTableRealTimeCutInActors.ID, RTCutInAnimatorStateBehaviourBase.State> anmBehaviourStates = new Dictionary<DataTableRealTimeCutInActors.ID, RTCutInAnimatorStateBehaviourBase.State>(typeof(DataTableRealTimeCutInActors.ID).GetEnumValues().Length);
       
        private void OnDestroy()
        {
            //　始まりと一緒。純粋C#クラスのもの以外Disposeを呼ぶ必要がない。
            //　特に理由はないが、見やすさのためにコードをまとめた。
            Utils.ClearPlayableAsset(director);
            Utils.SafeDestroy(ref director);

            Utils.RemoveActor(ref cameraActor);
            Actors.Release();
            Actors = null;
        }

        public void Initialize()
        {
            Actors = new ActorDatas();
            Actors.SetCamera(cameraActor);
        }

        private void Update()
        {
            animationTracker.Update();
        }

        public bool Setup(PlayableAsset asset)
        {
            director.Stop();
            Utils.ClearPlayableAsset(director);
            director.playableAsset = asset;
            // The director is stopped and emptied even when asset is null. A false result means
            // Play must not follow, because Bind reads the asset's outputs.
            return asset != null;
        }
       
        public void Play()
        {
            cameraActor.gameObject.SetActive(true);
            director.gameObject.SetActive(true);
            Bind();
            animationTracker.Play(director);
        }

        public void Stop()
        {
            animationTracker.Stop();
            // Calling Update right after Stop moves Stopping to Stopped now, releasing the
            // director before it is deactivated. The tracker's Stop acts only from Playing; from
            // Initialize the tracker keeps waiting.
            animationTracker.Update();

            cameraActor.gameObject.SetActive(false);
            director.gameObject.SetActive(false);
            Utils.ClearPlayableAsset(director);
            IsReady = false;
        }

        private void Bind()
        {
            var atomSource = gameObject.ExSafeAddComponent<CriWare.CriAtomSource>();
            // Only tracks that target this controller or a CriAtomSource get bound; tracks with
            // any other binding type, or none, are left as they are.
            foreach (var playableBinding in director.playableAsset.outputs)
            {
                var type = playableBinding.outputTargetType;
                if (type == null)
                    continue;

                if (type == typeof(RealTimeCutInDirectorController))
                {
                    director.SetGenericBinding(playableBinding.sourceObject, this);
                }
                else if (type == typeof(CriWare.CriAtomSource))
                {
                    director.SetGenericBinding(playableBinding.sourceObject, atomSource);
                }
            }

            // Only Stop clears IsReady again.
            IsReady = true;
        }
        
        private Actor GetActor(DataTableRealTimeCutInActors.ID actorID) => Actors.GetActor(actorID);

        public enum PlayState
        {
            Initialize, // 再生の準備中
            Playing, //　再生中.
            Stopping, //　停止されようとしている途中
            Stopped, // 停止された
        }

        //　animationStateBehaviourからdirectorControllerへ属性値を入れるさいにつかう
        public void SetAnimationBehaviourState(DataTableRealTimeCutInActors.ID actorId, RTCutInAnimatorStateBehaviourBase.State state) =>　anmBehaviourStates[actorId] = state;

        public PlayState CurrPlayState => animationTracker.PlayState;
        
        private class AnimationTracker
        {
            public PlayState PlayState { get; private set; } = PlayState.Stopped;
            private PlayableDirector m_director;
            /// <summary>
            /// A one-shot handler: it unsubscribes itself the first time the director raises
            /// stopped.
            /// </summary>
            private void _evStopped(PlayableDirector d) => d.stopped -= _evStopped;

            public void Update()
            {
                switch (PlayState)
                {
                    default: break;
                    case PlayState.Initialize: UpdateStateInitialize(); break;
                    case PlayState.Playing: UpdateStatePlaying(); break;
                    // Stopping lasts exactly one Update before moving to Stopped.
                    case PlayState.Stopping: SetState(PlayState.Stopped); break;
                    case PlayState.Stopped: break;
                }
            }

            private void UpdateStateInitialize()
            {
                if (CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay())
                {
                    SetState(PlayState.Playing);
                }
            }

            private void UpdateStatePlaying()
            {
                var isReady = CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay();
                // While the manager is not ready, the timeline is still evaluated, but at the same
                // time.
                var deltaTime = isReady ? Time.deltaTime : 0f;
                var prevTime = m_director.time;
                // isEnd is taken before advancing, so the end frame is evaluated first and
                // Stopping starts one frame later. For example, with duration 2.0, time 1.99 and
                // delta 0.033, time clamps to 2.0; the next frame then sees isEnd and stops.
                var isEnd = prevTime >= m_director.duration;
                m_director.time = Math.Min(prevTime + deltaTime, m_director.duration);
                m_director.Evaluate();
                if (isEnd)
                {
                    SetState(PlayState.Stopping);
                }
            }

            private void SetState(PlayState state)
            {
                PlayState = state;
                switch (PlayState)
                {
                    default: break;
                    case PlayState.Initialize: TriggerStateInitialze(); break;
                    case PlayState.Playing: TriggerStatePlaying(); break;
                    case PlayState.Stopping: TriggerStateStopping(); break;
                    case PlayState.Stopped: TriggerStateStopped(); break;
                }
            }

            private void TriggerStateInitialze()
            {
                m_director.stopped += _evStopped;
                m_director.timeUpdateMode = DirectorUpdateMode.Manual;
                // The director is started, then forced to time 0 and evaluated so the first frame
                // is applied at once.
                m_director.Play();
                m_director.time = 0.0;
                m_director.Evaluate();
            }

            private void TriggerStatePlaying()
            {
            }

            private void TriggerStateStopping()
            {
                m_director.Stop();
                if (m_director.timeUpdateMode == DirectorUpdateMode.Manual)
                {
                    // TriggerStateInitialze sets Manual mode, so on that path this pins director
                    // time at the end.
                    m_director.time = m_director.duration;
                }
            }

            private void TriggerStateStopped()
            {
                if (m_director.state == UnityEngine.Playables.PlayState.Playing)
                {
                    m_director.Stop();
                }

                // Dropping the director here is what lets Play accept a new one.
                m_director = null;
            }

            public void Play(PlayableDirector director)
            {
                // A new Play is ignored until the previous run has reached Stopped.
                if (PlayState != PlayState.Stopped)
                {
                    return;
                }

                m_director = director;
                SetState(PlayState.Initialize);
            }

            public void Stop()
            {
                if (PlayState != PlayState.Playing)
                {
                    return;
                }

                SetState(PlayState.Stopping);
            }
        }
    }
}
