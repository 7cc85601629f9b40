/*
 * Drives a spear-wielding chief enemy by swapping custom think states into its base AI. Each frame
 * the Wait state checks the enemy's distance from its spawn point and from its target, the
 * player-found flag and the summon check, then requests GoHome, Trace, Confront, or an attack
 * mode. The move states share a base that turns navmesh search on at entry, steers toward a target
 * point each frame, and turns search off at exit; each subclass decides when to hand control back.
 * The attack states load their act IDs from the level table at entry and fall back to Wait once
 * playback runs none of those acts. AIInitialize must run first, because it registers the states
 * on a fresh instance.
 */
using App.ActorCartridge;
using App.AIEnemy;
using System;
using App.AICore;
using System.Runtime.CompilerServices;
using App.AIEnemy.Utility;
using UnityEngine;

namespace App.AIEnemy
{
    [Serializable]
    public class AIEnemyChiefSpear : AIEnemyChiefBase
    {
        #region Actions
        /// <summary>
        /// Shared base for every custom state here; `ai` is the owning AIEnemyChiefSpear, so states
        /// call its private helpers directly.
        /// </summary>
        private abstract class ThinkBaseClass : ThinkBase<AIEnemyChiefSpear>
        {
            
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                // True when act playback is running none of the listed IDs, meaning the act this
                // state started has ended or been replaced; states use this to drop back to Wait.
                return ai.actor.actPlayback.isActiveAct(in managedActArray) == false;
            }
        }

        /// <summary>
        /// Central decision state, re-evaluated every frame; the other states mostly return here
        /// instead of choosing their next mode themselves.
        /// </summary>
        private class ThinkWaitCustom : ThinkBaseClass//Thinkモードのクラスは命名規則が決まっています。
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                // While isIdleShift is false nothing is requested, so the enemy stays in Wait
                // until the flag is raised.
                if (ai.isIdleShift)
                {
                    // The enemy must still be within activeRangeInit of its spawn point and the
                    // target within activeRangePlayer; otherwise it heads home.
                    if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                    {
                        // Once isFoundPlayer is set, the search check is skipped on later frames,
                        // so the player stays found until RequestThinkMode_TryGoHome clears the
                        // flag.
                        if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList, 1f))
                        {
                            ai.isFoundPlayer = true;

                            // Summon takes priority over the distance-based choice; if summon is
                            // possible but isAttackShift is off, no request is made this frame and
                            // Wait continues.
                            if (ai.checkEnableSummon())
                            {
                                if(ai.isAttackShift)
                                {
                                    ai.clearSummonFlag();
                                    ai.RequestThinkMode(ThinkMode.Attack04, (think) => { });
                                }
                                
                            }
                            else
                            {
                                if (ai.InAttackRange())
                                {
                                    // Plain distance, not squared, is handed to the behavior
                                    // lottery; a target 4 m ahead and 3 m to the side gives 5.
                                    float km = (ai.targetPosition - ai.myPosition).magnitude;
                                    ai.RequestThinkMode_LotsBehavior(km);
                                }
                                else
                                {
                                    ai.RequestThinkMode_Trace();
                                }
                            }
                        }
                        else
                        {
                            ai.RequestThinkMode_TryGoHome();
                        }
                    }
                    else
                    {
                        ai.RequestThinkMode_TryGoHome();
                    }
                }

               
            }

            public override void OnExit()
            {
                
            }
            
        }

        /// <summary>
        /// Movement states: local state 0 requests the MOVE act once, then local state 1 steers
        /// with UpdateMove each frame and asks TryNextThink whether to leave.
        /// </summary>
        private  abstract class ThinkMoveCustomBase : ThinkBaseClass//Thinkモードのクラスは命名規則が決まっています。
        {
            protected static readonly DataTableAct.ID[] kManagedActIDArray =
            {
                DataTableAct.ID.MOVE,
            };
            /// <summary>
            /// Squared radius: 0.0625 is 0.25², so a goal within 0.25 m horizontally counts as
            /// reached; only the Confront state uses it.
            /// </summary>
            public static readonly float SqrReachDistance = 0.0625f;

            public Vector3 targetPos { set; get; } = Vector3.zero;// 目的地点
            /// <summary>
            /// Arrival radius, compared squared against the distance to targetPos in UpdateMove.
            /// </summary>
            public float targetLength { set; get; } = 1.0f; // どれだけ近づいたら到着扱いか
            /// <summary>
            /// Inside this radius the movement blend eases in gradually instead of being set
            /// outright.
            /// </summary>
            public float targetLengthSlowDown { set; get; } = 1.5f;
            public ActorCartridge.Actor targetActor;

            public bool isSetSearch = false;

            /// <summary>
            /// Sentinel far above the map, so the first real waypoint always differs from it by
            /// more than the 0.01 squared threshold Confront uses.
            /// </summary>
            public Vector3 lastNextPos = Vector3.up * float.MaxValue;
            /// <summary>
            /// Turn rate in degrees per second, scaled by deltaTime before each RotateTo call.
            /// </summary>
            protected readonly float kRotationAnglePerSeconds = 80.0f;

            protected abstract void TryNextThink(float deltaTime);
            
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
               
                // The callback runs before the resets below, so targetPos and targetActor set by a
                // request callback survive, while lastNextPos and isSetSearch are always
                // reinitialised.
                entryCallback?.Invoke(this);
                ai.NavMeshSearchEnable(true);
                // Aim height is raised to 1.5 while moving; OnExit restores kAimOffsetY.
                ai.SetAimOffset(1.5f);
                lastNextPos = Vector3.up * float.MaxValue;
                isSetSearch = false;
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.isIdleShift)//フラグが立っていないと更新しない。
                {

                    // localStateActive is 0 on the first update after entry and advances through
                    // RequestNextLocalState.
                    switch (localStateActive)
                    {
                        case 0:    // 初回
                            UpdateFirstLocalState();
                            RequestNextLocalState();
                            break;
                        case 1:
                        default:
                            // If MOVE is no longer playing, the state gives up and returns to Wait
                            // instead of steering.
                            if (IsActInterrupted(in kManagedActIDArray))
                                ai.RequestThinkMode_Wait();
                            else
                            {
                                // UpdateMove returns false only after it has requested Wait on
                                // arrival, so TryNextThink is skipped on that frame.
                                if(UpdateMove(deltaTime))
                                {
                                    TryNextThink(deltaTime);
                                }
                                
                            }

                            break;
                    }
                }

            }

            protected virtual void UpdateFirstLocalState()
            {
                ai.RequestIdleAct(kManagedActIDArray[0]);
            }

            /// <summary>
            /// 【必要なら】最初のステート update処理 
            /// （ここを継承したクラスの１ステート目で呼び出す）
            /// </summary>            
            protected virtual bool UpdateMove(float deltaTime)
            {

                // 対象が生きているなら対象座標に移動する
                if (targetActor != null)
                {
                    // A live target is followed each frame: targetPos is refreshed from its
                    // transform and the aim tracks it too.
                    targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }

                // The navmesh raycast is re-run every frame with the current positions, so the
                // path adapts as the target moves.
                isSetSearch = ai.NavMeshSearchRaycast(ai.myPosition, targetPos, radius: 0.2f, offset: 1.4f);
                if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
                {
                    // Flattened onto the ground plane so height differences on the path don't tilt
                    // the facing or the move direction.
                    var vec = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
                    var rot = ai.RotateTo(vec, kRotationAnglePerSeconds * deltaTime);
                    float goalToDir = (targetPos - ai.myPosition).sqrMagnitude;
                    // Outside the slow-down radius a step of 1 sets the move parameter outright;
                    // inside it, the parameter lerps by deltaTime*5, about 0.083 per frame at 60
                    // fps, easing in.
                    ai.MoveTo(vec.normalized, goalToDir > targetLengthSlowDown * targetLengthSlowDown ? 1.0f : deltaTime * 5.0f);
                    if (ai.NavMeshSearchIsGoalTarget() == true)
                    {
                        // ゴールの３m / ゴールではない、近場まで来たら到着とする
                        var qrot = ai.actor.transform.gameObject.transform.rotation;
                        const float cosine = 0.95f; // 約9.1度以内の差なら回転完了
                        // Arrival needs both checks: within targetLength of the goal and facing
                        // close to the path direction returned by RotateTo; otherwise steering
                        // continues.
                        if (goalToDir < targetLength * targetLength &&
                            Quaternion.Dot(qrot, rot) > cosine)
                        {
                            ai.RequestThinkMode_Wait();
                            return false;
                        }
                    }
                    else
                    {
                        if (vec.sqrMagnitude < 0.5f * 0.5f)
                        {
                            ai.navMeshCornerNum = 0;
                        }
                    }
                }
                else
                {
                    // On a failed raycast or a search result of -1 the state requests Wait but
                    // still returns true, so TryNextThink also runs in the same frame.
                    if (isSetSearch == false || ai.NavMeshSearchIsSearchComplete() == -1)
                    {
                        ai.RequestThinkMode_Wait();
                    }
                }
                
                
                return true;
            }

            /// <summary>終了</summary>
            public override void OnExit()
            {
                // Undoes OnEntry: navmesh search off and the default aim height restored.
                ai.NavMeshSearchEnable(false);
                ai.SetAimOffset(kAimOffsetY);
            }
        }

        /// <summary>
        /// Walks back to spawnPosition, which RequestThinkMode_TryGoHome sets; it leaves early only
        /// if the player is detected again within search range.
        /// </summary>
        private class ThinkGoHomeCustom : ThinkMoveCustomBase
        {
            protected override void TryNextThink(float deltaTime)
            {
                // All three ranges must hold: still near spawn, target within the active range,
                // and target within the search length.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer()  && ai.InSearchRangePlayer())  
                {
                    if (ai.SearchIsWithIn(AIBase.info.targetList, 1f))
                    {
                        ai.isFoundPlayer = true;
                        ai.RequestThinkMode_Wait();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Chases targetActor; it returns to Wait once in attack range, or heads home if either
        /// active-range check fails.
        /// </summary>
        private class ThinkTraceCustom : ThinkMoveCustomBase
        {
            protected override void TryNextThink(float deltaTime)
            {
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.InAttackRange() == true)
                    {
                        ai.RequestThinkMode_Wait();
                        return;
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }

        /// <summary>
        /// Short timed step in a chosen local direction while facing the player; it drives the move
        /// parameter through MoveStep and uses the navmesh path only to pick the next waypoint.
        /// </summary>
        private class ThinkConfrontCustom : ThinkMoveCustomBase
        {
            public float actTime = 1.0f;
            DirectionType dirType;// 移動方向
            float timer;// 計測
            /// <summary>
            /// Write-only; it converts the lottery result to a DirectionType. It must be set in the
            /// request callback, because UpdateFirstLocalState reads dirType on the first update.
            /// </summary>
            public AIEnemyBase.LotsBehavior movetype
            {
                set{
                    dirType = MoveStep.CreateDirectionType(value, ai) ;
                }
                
            }


            // 移動方向1m分の力ベクトル
            Vector3 moveDirectionPow = Vector3.zero;
            // 移動方向正規化（この値を当てて何かに使用する）
            Vector3 moveDirection = Vector3.zero;
            
            /// <summary>
            /// One MoveStep per state instance, reused across entries and reset through
            /// SetupMoveStep and MoveStepReset.
            /// </summary>
            MoveStep moveStep = new MoveStep();

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);
                timer = 0.0f;
                moveDirectionPow = Vector3.zero;
                moveDirection = Vector3.zero;
                ai.AimStart(ai.targetActor.transform, kAimOffsetY);
                
            }
            protected override void UpdateFirstLocalState()
            {
                base.UpdateFirstLocalState();
                // The second argument is true when the active act is something other than MOVE at
                // the moment the step starts.
                moveStep.SetupMoveStep(dirType, ai.activeActID != ThinkMoveCustomBase.kManagedActIDArray[0]);
                // Unit offsets in local axes; UpdateMove turns them into a world target point one
                // meter away. Wait and any other type get zero.
                switch (dirType)
                {
                    case DirectionType.Forward:
                        moveDirectionPow = Vector3.forward;
                        break;
                    case DirectionType.Back:
                        moveDirectionPow = Vector3.back;
                        break;
                    case DirectionType.Left:
                        moveDirectionPow = Vector3.left;
                        break;
                    case DirectionType.Right:
                        moveDirectionPow = Vector3.right;
                        break;
                    default:
                        moveDirectionPow = Vector3.zero;
                        break;
                }
            }

            /// <summary>
            /// 【必要なら】最初のステート update処理 
            /// （ここを継承したクラスの１ステート目で呼び出す）
            /// </summary>            
            protected override bool UpdateMove(float deltaTime)
            {
                // NavMeshにぶつかった時の動きがキモイので直接制御する

                if (dirType == DirectionType.Wait)
                {
                    // For Wait, a zero direction is fed with MoveStep's velocity, so the move
                    // parameter is blended toward zero until Step reaches 1.
                    if (moveStep.Step < 1f)
                    {
                        var velocity = moveStep.UpdateMoveStep(deltaTime);
                        ai.MoveTo(Vector3.zero, velocity);
                    }
                    return true;
                }

                // Local offset to world point: for Right this is myPosition + myRight * 1,
                // recomputed each frame as the enemy turns.
                targetPos = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;

                isSetSearch = ai.NavMeshSearchRaycast(ai.myPosition, targetPos, radius: 0.2f, offset: 1.0f);

                // NavMesh経路から向かう位置を求める
                if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
                {
                    //ゴールでない　かつ　向かう先が違う　場合 前の移動し停止する
                    if ((lastNextPos - nextPos).sqrMagnitude > 0.01f)
                    {
                        moveStep.MoveStepReset(0.5f);
                        lastNextPos = nextPos;
                    }
                    
                    // 向かう先 Y=0
                    moveDirection = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
                    // Reaching the goal only clears isSetSearch; moveDirection keeps its last
                    // value, and so does it on frames with no waypoint.
                    if (ai.NavMeshSearchIsGoalTarget() && moveDirection.sqrMagnitude < SqrReachDistance) // ゴールとの距離なら完了
                    {
                        isSetSearch = false;
                    }
                }

                // Moves only while the step is unfinished and the direction is longer than 0.1 m.
                if (moveStep.Step < 1f && moveDirection.sqrMagnitude > 0.01f)
                {
                    var velocity = moveStep.UpdateMoveStep(deltaTime);
                    ai.MoveTo(moveDirection.normalized, velocity); // 移動
                }

                // Facing tracks the player independently of the step direction, which lets side
                // and back steps keep the player in front.
                ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);

                return true;
            }


            /// <summary>
            /// Always reached here because this UpdateMove returns true, so actTime counts from the
            /// first steering frame.
            /// </summary>
            protected override void TryNextThink(float deltaTime)
            {
                timer += deltaTime;
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (timer > actTime)
                    {
                        // Wait without forcing the IDLE act, so the current act is left as it is.
                        ai.RequestThinkMode_Wait(reqIdle: false);
                        return;
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }


        /// <summary>
        /// Attack states: the first update requests actionIDs[0]; afterwards the state lives as
        /// long as playback runs any ID in the array, so a chain of listed acts keeps it alive.
        /// </summary>
        private abstract class ThinkAttackCustomBase : ThinkBaseClass
        {
            protected DataTableAct.ID[] actionIDs;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            protected ThinkMode atkMode = ThinkMode.None;

            /// <summary>
            /// The array length is fixed here, 4 by default, and OnEntry fills exactly that many
            /// entries.
            /// </summary>
            public ThinkAttackCustomBase(ThinkMode mode, int numActions = 4)
            {
                atkMode = mode;
                actionIDs = new DataTableAct.ID[numActions];
            }
            
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // atkMode must be one of Attack01 to Attack16, and the matching level-table row
                // must hold at least actionIDs.Length entries, since the loop below indexes it
                // directly.
                int[] idArray = atkMode == ThinkMode.Attack01 ? ai.aiLevelAction.Attack01 :
                atkMode == ThinkMode.Attack02 ? ai.aiLevelAction.Attack02 :
                atkMode == ThinkMode.Attack03 ? ai.aiLevelAction.Attack03 :
                atkMode == ThinkMode.Attack04 ? ai.aiLevelAction.Attack04 :
                atkMode == ThinkMode.Attack05 ? ai.aiLevelAction.Attack05 :
                atkMode == ThinkMode.Attack06 ? ai.aiLevelAction.Attack06 :
                atkMode == ThinkMode.Attack07 ? ai.aiLevelAction.Attack07 :
                atkMode == ThinkMode.Attack08 ? ai.aiLevelAction.Attack08 :
                atkMode == ThinkMode.Attack09 ? ai.aiLevelAction.Attack09 :
                atkMode == ThinkMode.Attack10 ? ai.aiLevelAction.Attack10 :
                atkMode == ThinkMode.Attack11 ? ai.aiLevelAction.Attack11 :
                atkMode == ThinkMode.Attack12 ? ai.aiLevelAction.Attack12 :
                atkMode == ThinkMode.Attack13 ? ai.aiLevelAction.Attack13 :
                atkMode == ThinkMode.Attack14 ? ai.aiLevelAction.Attack14 :
                atkMode == ThinkMode.Attack15 ? ai.aiLevelAction.Attack15 :
                atkMode == ThinkMode.Attack16 ? ai.aiLevelAction.Attack16 : null;

                for (int i = 0; i < actionIDs.Length; ++i)
                    actionIDs[i] = (DataTableAct.ID)idArray[i];

                entryCallback?.Invoke(this);
                // Reset so the first UpdateInternal call sees the active act as new.
                lastActId = DataTableAct.ID.NONE;
            }

            protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;

            public override void OnUpdate(float deltaTime)
            {
                if (localStateActive == 0)
                {
                    ai.RequestAttackAct(actionIDs[0]);
                    RequestNextLocalState();
                }
                else if (IsActInterrupted(in actionIDs))
                    ai.RequestThinkMode_Wait();
                else
                {
                    UpdateInternal(deltaTime);
                    // Recorded after UpdateInternal, so subclasses compare this frame's act with
                    // the previous frame's to spot act changes.
                    lastActId = ai.activeActID;
                }
            }

            protected readonly float kRotationAnglePerSeconds = 120.0f;

            protected abstract void UpdateInternal(float deltatime);

            public override void OnExit()
            {
                // Hands back any attack ticket on every exit, whether the attack finished or was
                // interrupted.
                ai.RecallActiveAttackTicket();
            }
        }

        /// <summary>
        /// This and the other attack states with empty UpdateInternal rely on the base class's act
        /// chain and interruption check alone.
        /// </summary>
        private class ThinkAttack01Custom : ThinkAttackCustomBase
        {
            public ThinkAttack01Custom() : base(ThinkMode.Attack01) { }

            protected override void UpdateInternal(float deltatime)
            {

            }
        }


        private class ThinkAttack02Custom : ThinkAttackCustomBase
        {
            public ThinkAttack02Custom() : base(ThinkMode.Attack02) { }

            protected override void UpdateInternal(float deltatime)
            {

            }
        }

        private class ThinkAttack03Custom : ThinkAttackCustomBase
        {
            public ThinkAttack03Custom() : base(ThinkMode.Attack03, 4) { }

            protected override void UpdateInternal(float deltatime)
            {

            }
        }

        private class ThinkAttack05Custom : ThinkAttackCustomBase
        {
            public ThinkAttack05Custom() : base(ThinkMode.Attack05) { }

            protected override void UpdateInternal(float deltatime)
            {

            }
        }

        private class ThinkAttack06Custom : ThinkAttackCustomBase
        {
            public ThinkAttack06Custom() : base(ThinkMode.Attack06) { }
            /// <summary>
            /// Indexes into actionIDs, so table entries 0 to 3 must be the ready, jump start, jump
            /// and impact acts in that order; JumpStart has no branch, and velocity is left as it
            /// is.
            /// </summary>
            private enum ActionType : int
            {
                Ready,
                JumpStart,
                Jump,
                Impact,
            }

            float jumpHorizontalLength;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);
                jumpHorizontalLength = 0.0f;
            }
            
            protected override void UpdateInternal(float deltatime)
            {
                if (ai.activeActID == actionIDs[(int)ActionType.Ready])
                {
                    // Velocity is zeroed once, on the first frame of the act, not every frame.
                    if (ai.activeActID != lastActId)
                        ai.actor.actPlayback.actVelocity = Vector3.zero;
                }
                else if (ai.activeActID == actionIDs[(int)ActionType.Jump])
                {
                    // Horizontal distance only, so height differences don't lengthen the leap.
                    var vec = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);

                    // Set on the first jump frame, then only allowed to shrink: target starts 6 m
                    // away and closes to 4 → 4; if it then backs off to 7, it stays 4.
                    if (ai.activeActID != lastActId)
                        jumpHorizontalLength = vec.magnitude;
                    else
                        jumpHorizontalLength = Math.Min(jumpHorizontalLength, vec.magnitude);

                    // Forward velocity with a magnitude equal to the held distance, along the
                    // current facing rather than toward the target.
                    ai.actor.actPlayback.actVelocity = ai.myForward * jumpHorizontalLength;
                }
                else if (ai.activeActID == actionIDs[(int)ActionType.Impact])
                {
                    // Like Ready, the reset happens only on the transition into the impact act.
                    if (ai.activeActID != lastActId)
                        ai.actor.actPlayback.actVelocity = Vector3.zero;
                }
            }
        }

        private class ThinkAttack10Custom : ThinkAttackCustomBase
        {
            public ThinkAttack10Custom() : base(ThinkMode.Attack10) { }

            protected override void UpdateInternal(float deltatime)
            {

            }
        }

        #endregion

        /// <summary>
        /// Default aim height, used by SetAimOffset's default and restored when a move state exits.
        /// </summary>
        private const float kAimOffsetY = 1.25f;

        private bool m_bIsFoundPlayer = false;

        /// <summary>
        /// Setting the flag also drives aiming: aim turns on or off with it, and the aim target is
        /// targetActor's transform only when found and a target exists.
        /// </summary>
        protected bool isFoundPlayer
        {
            get
            {
                return m_bIsFoundPlayer;
            }
            set
            {
                m_bIsFoundPlayer = value;

                actor.secondaryAnimation.aimStart = m_bIsFoundPlayer;
                actor.secondaryAnimation.aimTarget = (m_bIsFoundPlayer == true && null != targetActor) ? targetActor.transform : null;
            }
        }

        //チーフスピアの初期化で呼ばれる。
        public override void AIInitialize(bool fromPool)
        {
            // Base initialisation runs first; overrides are registered only for a fresh instance,
            // while the found-flag reset and SearchUpdate run on every initialisation, pooled or
            // not.
            base.AIInitialize(fromPool);
            
            if (!fromPool)
            {
                // 思考ごとの処理オーバーライド
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());
                OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
                OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());
                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack01Custom());
                OverrideThinkMode(ThinkMode.Attack02, new ThinkAttack02Custom());
                OverrideThinkMode(ThinkMode.Attack03, new ThinkAttack03Custom());
                OverrideThinkMode(ThinkMode.Attack05, new ThinkAttack05Custom());
                OverrideThinkMode(ThinkMode.Attack06, new ThinkAttack06Custom());
                OverrideThinkMode(ThinkMode.Attack10, new ThinkAttack10Custom());
            }
            // プレイヤー発見フラグリセット
            isFoundPlayer = false;
            SearchUpdate(aiTableRecord.searchAngle, -20.0f, +20.0f, aiTableRecord.searchLength);

        }

        /// <summary>
        /// The float overloads compare a given distance with the table value, inclusive; the
        /// parameterless ones measure it themselves.
        /// </summary>
        public bool InSearchRange(float range)
        {
            return range <= aiTableRecord.searchLength;
        }

        //索敵範囲の判定
        public bool InSearchRangePlayer()
        {
            
            // With no target the player checks return false, which sends Wait and the move states
            // toward going home.
            if (targetActor != null)
                return ((targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength);
            return false;
        }

        //INIT状態 
        public bool InActiveRangeInit(float range)
        {
            return range <= aiTableRecord.activeRangeInit;
        }

        //INIT状態 
        public bool InActiveRangeInit()
        {
            // Measured from spawnPosition, not from the target; squared on both sides, so
            // activeRangeInit 10 compares against 100.
            return ((spawnPosition - myPosition).sqrMagnitude <= (aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit));
        }

        //ターゲット状態
        public bool InActiveRangePlayer(float range)
        {
            return range <= aiTableRecord.activeRangePlayer;
        }

        public bool InActiveRangePlayer()
        {
            if (targetActor != null)
                return ((targetPosition - myPosition).sqrMagnitude <= (aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer));
            return false;
        }

        public bool InAttackRange(float range)
        {
            return range <= aiTableRecord.longRange;
        }

        //攻撃可能距離
        public bool InAttackRange()
        {
            // Attack range is longRange, inclusive; longRange 5 accepts a squared distance up to
            // 25.
            if (targetActor != null)
                return ((targetPosition - myPosition).sqrMagnitude <= (aiTableRecord.longRange * aiTableRecord.longRange));
            return false;
        }

        // Wait
        protected void RequestThinkMode_Wait(bool reqIdle = true)
        {
            // 待機要求（次の行動が終了しても待機にもどす）
            RequestThinkMode(ThinkMode.Wait, null);

            // Callers that must not disturb the current act pass false, as Confront does when its
            // timer runs out.
            if (reqIdle)
            {
                RequestIdleAct(DataTableAct.ID.IDLE);
            }
        }

        // GoHome
        //スポーンした地点まで移動
        protected void RequestThinkMode_TryGoHome()
        {
            // Cleared before anything else, so aiming stops even when no GoHome request follows.
            isFoundPlayer = false;
            if (isIdleShift)// isIdleShiftフラグがOFFの時は待機
            {
                // Within 3 m of spawn nothing is requested, and the current mode continues.
                float absDistParam = 9.0f;// 3m * 3m
                if ((spawnPosition - myPosition).sqrMagnitude > absDistParam)
                {
                    RequestThinkMode(ThinkMode.GoHome, (t) =>
                    {
                        (t as ThinkGoHomeCustom).targetPos = spawnPosition; // 目的地
                    });
                }
            }
            else
            {
                RequestThinkMode_Wait();
            }
        }

        // Trace
        protected void RequestThinkMode_Trace()
        {
            if (isIdleShift)// isIdleShiftフラグがOFFの時は待機
            {
                // Arrival at 0.8 × longRange and slow-down beyond longRange + 1: longRange 5 gives
                // arrival within 4 m and easing within 6 m.
                RequestThinkMode(ThinkMode.Trace, (t) =>
                {
                    (t as ThinkTraceCustom).targetActor = targetActor;
                    (t as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8f;
                    (t as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1.0f;
                });
            }
            else
            {
                RequestThinkMode_Wait();
            }
        }

        // LotsBehavior
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            // The lottery also returns a value, ange, that is passed to RangeParameterBehaviorTime
            // to set the Confront duration.
            var behavior = CurrentAILotsBehavior(range, out var ange);

            // アタック側: 条件による棚上げを気にしなくて良いプランの場合
            if (behavior == LotsBehavior.Attack04
                    && checkEnableSummonForLotsBehavior() == false)
            {
                // 棚上げ条件にはじかれた場合に棚上げされてしまう可能性があるのでこちらだけ分ける
                behavior = LotsBehavior.Wait;
            }

            // ステートを更新する前に「移動距離」を下げたアクション指定がある場合は調整する
            switch (behavior)
            {
                // アタックステート
                case LotsBehavior.Attack01:
                // Attack picks turn into a sideways move when the enemy is behind the camera;
                // otherwise the ticket call may rewrite behavior by reference.
                case LotsBehavior.Attack02:
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack04:
                case LotsBehavior.Attack05:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack07:
                case LotsBehavior.Attack08:
                case LotsBehavior.Attack10:
                    // カメラに切れてたら横移動。 そうでなければアタックチケット情報を使用しようとする
                    if (MoveStep.IsBehindCamera(this))
                    {
                        behavior = LotsBehavior.MoveSide;
                    }
                    else
                    {
                        this.TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
                    }
                    break;

                // Any non-attack pick returns an attack ticket still held.
                default:
                    RecallActiveAttackTicket();
                    break;
            }

            switch (behavior)
            {
                case LotsBehavior.Wait:
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    if (isIdleShift)
                    {
                        // Duration comes from the final behavior and ange and is captured before
                        // the callback runs.
                        float time = RangeParameterBehaviorTime(behavior, ange);
                        RequestThinkMode(ThinkMode.Confront, (think) =>
                        {
                            (think as ThinkConfrontCustom).actTime = time;
                            (think as ThinkConfrontCustom).movetype = behavior;
                        });
                    }

                    break;
                // Each attack is requested only while isAttackShift is set; otherwise nothing is
                // requested, and the check at the end falls back to Wait.
                case LotsBehavior.Attack01:
                    // 攻撃ボタンを押してたら長射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack01, (think) =>
                        {

                        });
                    }

                    break;
                case LotsBehavior.Attack02:
                    // 攻撃ボタンを押してたら長射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack02, (think) =>
                        {

                        });
                    }

                    break;
                case LotsBehavior.Attack03:
                    // 攻撃ボタンを押してたら長射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack03, (think) =>
                        {

                        });
                    }

                    break;
                case LotsBehavior.Attack04:
                    // 攻撃ボタンを押してたら長射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack04, (think) =>
                        {

                        });
                    }

                    break;
                case LotsBehavior.Attack05:
                    // 攻撃ボタンを押してたら中射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack05, (think) =>
                        {

                        });
                    }

                    break;
                case LotsBehavior.Attack06:
                    // 攻撃ボタンを押していたら中射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack06, (think) =>
                        {

                        });
                    }

                    break;
                // Attack07, Attack08 and Attack10 all map to the Attack10 state.
                case LotsBehavior.Attack07:
                case LotsBehavior.Attack08:
                case LotsBehavior.Attack10:
                    // 攻撃ボタンを押してたら短射程攻撃要求（攻撃ボタンが押されていれば要求が連続で行われるため持続する）
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack10, (think) =>
                        {

                        });
                    }

                    break;
                    // アクション決定されていない場合、「Ｘ秒間待機」とする
                case LotsBehavior.None:
                    break;
            }

            // リクエストがない場合は待機にする
            if (thinkModeRequest == ThinkMode.None) {
                RequestThinkMode_Wait();
            }
            

        }

        /// <summary>
        /// Turns at most rotDegree degrees toward the direction but returns the full goal rotation,
        /// which lets callers compare current facing against the goal.
        /// </summary>
        protected Quaternion RotateTo(Vector3 direction, float rotDegree)
        {
            Quaternion setAngle = Quaternion.LookRotation(direction.normalized, Vector3.up);

            actor.transform.gameObject.transform.rotation = Quaternion.RotateTowards(actor.transform.gameObject.transform.rotation, setAngle, rotDegree);

            return setAngle;
        }


        protected Quaternion RotateToPlayer(float rotDegree)
        {
            if (targetActor != null)
                return RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
            // With no target, nothing is turned and the current rotation is returned.
            return actor.transform.rotation;
        }

        protected void MoveTo(Vector3 direction, float step)
        {
            // World direction to local move parameter: its components along myRight and myForward,
            // with Y fixed; a direction equal to myRight gives (1, 0, 0).
            Vector3 setP = new Vector3(
                Vector3.Dot(direction, myRight),
                0, //Y軸は固定
                Vector3.Dot(direction, myForward));


            // step 1 replaces the parameter, step 0 keeps it, and values between blend linearly.
            setP = Vector3.Lerp(actor.actPlayback.actParameter, setP, step);
            actor.actPlayback.SetActParameter(setP);
        }
        private void SetAimOffset(float yOffset = kAimOffsetY)
        {
            // Only the vertical offset of the aim point is set; its default is kAimOffsetY.
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
        }
    }
}
