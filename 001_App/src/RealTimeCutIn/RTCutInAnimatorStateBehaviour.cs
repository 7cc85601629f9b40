/*
 * Two playable behaviours that prepare the shared base state machine when the timeline graph
 * starts: each fills in parameter and targetActor, then calls the base OnGraphStart. The first
 * takes its inspector-set Parameter and either reuses an existing actor or asks the system manager
 * to create one. The second picks the camera, the player or a buddy placed at a result location,
 * then chooses an animator state from one of five pattern lists by result rank. Playback itself
 * happens in the base class once OnBehaviourPlay and ProcessFrame run.
 */
using System;
using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Playables;

namespace RealTimeCutIn
{
    /// <summary>
    /// 野良カットイン連携
    /// playableBehabiourクラス.時間を加算し、設定したアニメーションステートを再生させる.
    /// graphStartでキャラを生成、graphStopで削除.終了後はキャラはそのままstop.
    /// </summary>
    [Serializable]
    public class RTCutInAnimatorStateBehaviour : RTCutInAnimatorStateBehaviourBase
    {
        [SerializeField] private Parameter serializeParameter = new Parameter();

        public override void OnGraphStart(Playable playable)
        {
            var systemManager = CartridgeBase<RealTimeCutInSystemManager>.Instance;
            // This is a reference assignment, so the base class reads the inspector-edited
            // instance itself.
            parameter = serializeParameter;
            
            // VISIBLEフラグを参照する場合、自分が作成した場合のみ非表示、再表示させる
            if (systemManager.TryGetActor(parameter.TargetActorId, out targetActor) == false)
            {
                // targetActor is set only when the callback runs. The base class looks the actor
                // up again by TargetActorId when it enters Play, so playback does not rest on this
                // assignment alone.
                systemManager.CreateActor(parameter.TargetActorId, actor => targetActor = actor);
            }
            base.OnGraphStart(playable);
        }
    }
    
    [Serializable]
    public class RTCutInRandomAnimatorStateBehaviour : RTCutInAnimatorStateBehaviourBase
    {
        public enum BehaviourTargetType
        {
            Camera,
            Player,
            Buddy,
        }
        
        /// <summary>
        /// Selects which actor OnGraphStart targets; only Buddy uses LocationIndex.
        /// </summary>
        [SerializeField] BehaviourTargetType TargetType;
        [SerializeField] CutInLocationIndex LocationIndex;
        [SerializeField] int AnimatorLayerIndex;
        
        /// <summary>
        /// These lists are picked by rank 0 to 4. By default the last three hold the same three
        /// states.
        /// </summary>
        [SerializeField] private List<AnimatorStateIDRealTimeCutIn> AnimatorSateIdPattern1 = new List<AnimatorStateIDRealTimeCutIn>()
            { AnimatorStateIDRealTimeCutIn.RESULT_01, AnimatorStateIDRealTimeCutIn.RESULT_02, AnimatorStateIDRealTimeCutIn.RESULT_03 };
        [SerializeField] private List<AnimatorStateIDRealTimeCutIn> AnimatorSateIdPattern2 = new List<AnimatorStateIDRealTimeCutIn>()
            { AnimatorStateIDRealTimeCutIn.RESULT_04, AnimatorStateIDRealTimeCutIn.RESULT_05, AnimatorStateIDRealTimeCutIn.RESULT_06 };
        [SerializeField] private List<AnimatorStateIDRealTimeCutIn> AnimatorSateIdPattern3 = new List<AnimatorStateIDRealTimeCutIn>()
        { AnimatorStateIDRealTimeCutIn.RESULT_07, AnimatorStateIDRealTimeCutIn.RESULT_08, AnimatorStateIDRealTimeCutIn.RESULT_09 };
        [SerializeField] private List<AnimatorStateIDRealTimeCutIn> AnimatorSateIdPattern4 = new List<AnimatorStateIDRealTimeCutIn>()
        { AnimatorStateIDRealTimeCutIn.RESULT_07, AnimatorStateIDRealTimeCutIn.RESULT_08, AnimatorStateIDRealTimeCutIn.RESULT_09 };
        [SerializeField] private List<AnimatorStateIDRealTimeCutIn> AnimatorSateIdPattern5 = new List<AnimatorStateIDRealTimeCutIn>()
        { AnimatorStateIDRealTimeCutIn.RESULT_07, AnimatorStateIDRealTimeCutIn.RESULT_08, AnimatorStateIDRealTimeCutIn.RESULT_09 };
        
        public override void OnGraphStart(Playable playable)
        {
            var systemManager = CartridgeBase<RealTimeCutInSystemManager>.Instance;
            
            // キャラ取得
            var rank = systemManager.GetResultRankToInt();
            switch (TargetType)
            {
                case BehaviourTargetType.Camera:
                {
                    targetActor = systemManager.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                    break;
                }
                case BehaviourTargetType.Player:
                {
                    targetActor = systemManager.GetActor(DataTableRealTimeCutInActors.ID.PLAYER00);
                    break;
                }
                case BehaviourTargetType.Buddy :
                {
                    targetActor = systemManager.GetResultPlacedActor(LocationIndex);
                    rank = (int)LocationIndex - 2;  // リザルトタイムラインのロケーションインデックスは２からしか配置がないため、２を引いて参照する 
                    break;
                }
            }
            // If no actor was found, the ID becomes Max rather than NONE, so the base still enters
            // Play. This parameter is the base class's unserialized instance, so IsVisibleControl
            // stays false and Stop never hides the actor.
            parameter.TargetActorId = targetActor ? (DataTableRealTimeCutInActors.ID)targetActor.actorID : DataTableRealTimeCutInActors.ID.Max;
            parameter.AnimatorStateId = AnimatorStateIDRealTimeCutIn.IDLE;
            
            // ステートを参照する
            var animations = AnimatorSateIdPattern1;
            {
                // Ranks outside 0 to 4 keep Pattern1. For example, a Buddy at a location whose int
                // value is 3 gets rank 1 and so Pattern2.
                switch (rank)
                {
                    case 0: animations = AnimatorSateIdPattern1; break;
                    case 1: animations = AnimatorSateIdPattern2; break;
                    case 2: animations = AnimatorSateIdPattern3; break;
                    case 3: animations = AnimatorSateIdPattern4; break;
                    case 4: animations = AnimatorSateIdPattern5; break;
                }
                
                // 配列の中をランダム参照する.
                if (animations.Count > 0)
                {
                    
                    // The result indexes the list directly, so it must lie in 0..Count-1. With an
                    // empty list, the state stays IDLE.
                    var index = systemManager.GetResultAnimationPatternIndex(parameter.TargetActorId, animations.Count);
                    parameter.AnimatorStateId = animations[index];
                }
            }
            parameter.AnimatorLayerIndex = AnimatorLayerIndex;

            base.OnGraphStart(playable);
        }
    }
    
    
}
