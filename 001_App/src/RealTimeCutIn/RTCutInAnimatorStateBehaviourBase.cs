/*
 * Runs a per-clip state machine that plays one animator state on one actor under a Timeline.
 * OnBehaviourPlay moves to Play unless the target is NONE. On each ProcessFrame, once the system
 * manager is ready, the clip's time delta goes to UpdateSate and the resulting state is reported
 * to the bound RealTimeCutInDirectorController. Play fetches the actor, shows it, switches its
 * animator graphs to manual update and starts the state at time 0. Playing advances those graphs
 * by hand until the state finishes; then Stop halts them and Stopped drops the actor.
 */
using System;
using App;
using App.ActorCartridge;
using App.Core;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

namespace RealTimeCutIn
{
    /// <summary>
    /// 野良カットイン連携
    /// playableBehabiourクラス.時間を加算し、設定したアニメーションステートを再生させる.
    /// graphStartでキャラを生成、graphStopで削除.終了後はキャラはそのままstop.
    /// </summary>
    [Serializable]
    public class RTCutInAnimatorStateBehaviourBase : PlayableBehaviour
    {
        [Serializable]
        public class Parameter
        {
            [SerializeField] public int AnimatorLayerIndex;
            [SerializeField] public bool IsVisibleControl;
            [SerializeField] public DataTableRealTimeCutInActors.ID TargetActorId = DataTableRealTimeCutInActors.ID.NONE;
            [SerializeField] public AnimatorStateIDRealTimeCutIn AnimatorStateId = AnimatorStateIDRealTimeCutIn.NONE;
        }
        
        public enum State
        {
            Stopped, // まだ始まってない
            Play, // 始まったファーストフレーム
            Playing, // 始まった後でかつ終了してない
            Stop // stopの後
        }
        
        protected State state;
        /// <summary>
        /// Subclasses replace or fill this in OnGraphStart. This default has TargetActorId NONE,
        /// which keeps the machine in Stopped.
        /// </summary>
        protected Parameter parameter = new Parameter();
        protected Actor targetActor;
        
        // ステートが始まった、再生が始まったフレーム.　まだ進行度Evaluateなしフレーム
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            base.OnBehaviourPlay(playable, info);
            
            // CameraはTarget_ID = NONE、再生しないのでスルーする
            if (parameter.TargetActorId != DataTableRealTimeCutInActors.ID.NONE)
            {
                SetState(State.Play);
            }
            else
            {
                SetState(State.Stopped);
            }
        }
        
        public override void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);
            // Only the reference is dropped; the actor's animators are not stopped here.
            targetActor = null;
        }
        
        public override void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);
            targetActor = null;
        }

        /// <summary>
        /// state処理をおこなう
        /// </summary>
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (CartridgeBase<RealTimeCutInSystemManager>.Instance.IsReadyToPlay() == false)
            {
                return;
            }

            base.ProcessFrame(playable, info, playerData);
            // This is the time that passed on this clip since the last frame, e.g. 1.5 - 1.4667
            // gives about 0.033 s. UpdateSate feeds it straight into the animator graphs.
            var deltaTime = (float)(playable.GetTime() - playable.GetPreviousTime());
            UpdateSate(deltaTime);

            // RealTimeCutInControllerからステートを参照できるようにステータスを通知する
            {
                var director = playerData as RealTimeCutInDirectorController;
                if (director != null)
                {
                    // States are keyed by actor ID, so when two clips target the same actor, the
                    // last one processed in a frame wins.
                    director.SetAnimationBehaviourState(parameter.TargetActorId, state);
                }
            }
        }
        
        // ステートが終わったフレーム
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
            
            // 以下の条件は維持したほうがひつようになるまでは良いかとおもいます。
            // Stop処理は再生中のアニメーションと分かるときしか載せたくないため
            
            // カメラはTargetActorId = NONE、再生しないのでスルーする
            // Visibleをfalseにしない.beginCustomTimeでtrueに設定している間にpauseするため、visibleの設定をしてはいけない.
            if (parameter.TargetActorId != DataTableRealTimeCutInActors.ID.CAMERA)
            {
                SetState(State.Stop);
            }
        }

        protected virtual void SetState(State newState)
        {
            var currentState = state;
            state = newState;

            switch (state)
            {
                case State.Play:
                    {
                        if (currentState == State.Playing) // Playのはずが２回起こっていたらplayingの処理だけさせる.
                        {
                            state = currentState;
                        }

                        break;
                    }
                case State.Stop:
                {
                    // Both animator graphs are halted before any hiding, and the camera is never
                    // hidden.
                    if (targetActor != null)
                    {
                        targetActor.animator.StopPlayback();
                        targetActor.animator.playableGraph.Stop();
                        if (targetActor.animatorSub != null)
                        {
                            targetActor.animatorSub.StopPlayback();
                            targetActor.animatorSub.playableGraph.Stop();
                        }

                        if (parameter.IsVisibleControl && parameter.TargetActorId != DataTableRealTimeCutInActors.ID.CAMERA)
                        {
                            targetActor.SetVisible(false);
                        }
                    }
                    // Stop always falls through to Stopped in the same call, which clears
                    // targetActor, so ProcessFrame never reports Stop itself.
                    SetState(State.Stopped);
                    break;
                }
                case State.Stopped:
                {
                    targetActor = null;
                    break;
                }
                case State.Playing: break;
                // Any value outside the enum falls back to Stopped.
                default:            state = State.Stopped; break;
            }
        }

        protected virtual void UpdateSate(float deltaTime)
        {
            switch (state)
            {
                case State.Play:
                {
                    if (parameter.TargetActorId != DataTableRealTimeCutInActors.ID.NONE)
                    {
                        // The actor is looked up again here, overriding whatever OnGraphStart
                        // stored.
                        targetActor = CartridgeBase<RealTimeCutInSystemManager>.Instance.GetActor(parameter.TargetActorId);
                    }

                    if (targetActor != null)
                    {
                        targetActor.SetVisible(true);
                        
                        var animators = new[]
                        {
                            targetActor.animator,
                            targetActor.animatorSub
                        };
                        foreach (var animator in animators)
                        {
                            if (animator == null)
                            {
                                continue;
                            }
                            
                            // In Manual mode the graph advances only through the Evaluate calls in
                            // this class, so the animation follows Timeline time instead of its
                            // own clock.
                            animator.playableGraph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
                            // The enum value is passed as the state hash, so each
                            // AnimatorStateIDRealTimeCutIn value must equal the hash of a state on
                            // the given layer. Playback starts at normalized time 0, and
                            // Evaluate(0) applies that first pose at once.
                            animator.Play((int)parameter.AnimatorStateId, parameter.AnimatorLayerIndex, 0);
                            animator.playableGraph.Evaluate(0);
                        }

                        SetState(State.Playing);
                    }
                    else
                    {
                        // There is no actor to animate, so the clip goes straight to Stopped.
                        SetState(State.Stopped);
                    }

                    break;
                }
                case State.Playing:
                {
                    // A state counts as finished when normalizedTime reaches 1 on the main
                    // animator and, if present, on the sub animator. Until both do, both graphs
                    // keep advancing. The frame in which it finishes does no evaluation.
                    if(targetActor.animator.GetCurrentAnimatorStateInfo(parameter.AnimatorLayerIndex).normalizedTime >= 1)                  
                    {
                        // サブアニメーターのアニメーションが終わるまでステートを終了しない (サブアニメーターが指定されていない場合はメインアニメーターのみが判定対象になる)
                        if (targetActor.animatorSub == null || targetActor.animatorSub.GetCurrentAnimatorStateInfo(parameter.AnimatorLayerIndex).normalizedTime >= 1)
                        {
                            SetState(State.Stop);
                            break;
                        }
                    };
                    targetActor.animator.playableGraph.Evaluate(deltaTime);
                    
                    if(targetActor.animatorSub) 
                        targetActor.animatorSub.playableGraph.Evaluate(deltaTime); 
                    break;
                }
                 
                
                case State.Stopped:
                case State.Stop: break;
            };
        }
    }
}
