/*
 * Drives a slime enemy's decisions by swapping five think states (wait, go home, trace, confront
 * and a jump attack) in and out through RequestThinkMode. Wait is the hub: each update it checks
 * the spawn, player and search ranges and either sends the slime home, chases the target, or rolls
 * a behaviour by distance. Movement states share a navmesh-driven base that steers the act
 * parameter and hands control back to Wait when the goal is reached or the act is cut off. The
 * attack state walks a fixed list of act IDs and sets the actor's velocity to launch, carry and
 * brake the jump. The isFoundPlayer flag is shared by all states and also switches the secondary
 * animation's aim on or off.
 */
using System;
using App.ActorCartridge;
using App.AICore;

namespace App.AIEnemy
{
    /// <summary>
    /// スライムの動作パターンの基本
    /// </summary>
    [Serializable]
    public class AIEnemySlime : AIEnemyInfantryBase
    {

        #region AIパラメータ
        /// <summary>
        /// Default height of the aim point above the target; SetAimOffset falls back to it, while
        /// the movement states raise it to 1.5 between entry and exit.
        /// </summary>
        private const float kAimOffsetY = 1.25f;
        /// <summary>
        /// 一度でもプレイヤーを見つけたか
        /// </summary>
        private bool m_bIsFoundPlayer = false;
        /// <summary>
        /// Setting the flag also drives the aim: the aim target is the target's transform only when
        /// the flag is true and a target exists, otherwise null, so clearing the flag clears the
        /// aim.
        /// </summary>
        protected bool isFoundPlayer
        {
            get => m_bIsFoundPlayer;
            set
            {
                m_bIsFoundPlayer = value;
                actor.secondaryAnimation.aimStart = m_bIsFoundPlayer;
                actor.secondaryAnimation.aimTarget = m_bIsFoundPlayer && targetActor != null ? targetActor.transform : null;
            }
        }
        #endregion

        #region AI共通
        /// <summary>
        /// Think objects are installed only on a fresh instance; an instance reused from the pool
        /// keeps the ones installed the first time. The found flag is reset in both cases, which
        /// also clears the aim.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);
        
            if (!fromPool)
            {
                OverrideThinkMode(ThinkMode.Wait,new ThinkWaitCustom());
                OverrideThinkMode(ThinkMode.GoHome,new ThinkGoHomeCustom());
                OverrideThinkMode(ThinkMode.Trace,new ThinkTraceCustom());
                OverrideThinkMode(ThinkMode.Confront,new ThinkConfrontCustom());
                OverrideThinkMode(ThinkMode.Attack01,new ThinkAttack01Custom());
            }

            isFoundPlayer = false;
        }

        // これらは相対位置で判定する
        public bool InSearchRange(float range)
        {
            // Compares an already measured distance, so the caller chooses how it was measured.
            return range <= aiTableRecord.searchLength;
        }
        /// <summary>
        /// Compares squared distances to avoid a square root; returns false when there is no
        /// target, so no target never counts as in range.
        /// </summary>
        public bool InSearchRangePlayer()
        {
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <= (aiTableRecord.searchLength * aiTableRecord.searchLength);
            }

            return false;
        }
        // 初期位置
        public bool InActiveRangeInit(float range)
        {
            return range <= aiTableRecord.activeRangeInit;
        }
        /// <summary>
        /// Measures from the spawn point, not from the target, so it needs no target and works
        /// while going home.
        /// </summary>
        public bool InActiveRangeInit()
        {
            return (spawnPosition - myPosition).sqrMagnitude <= (aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit);
        }
        // プレイヤー位置
        public bool InActiveRangePlayer(float range)
        {
            return range <= aiTableRecord.activeRangePlayer;
        }
        /// <summary>
        /// Same squared test as InSearchRangePlayer but against activeRangePlayer; false without a
        /// target.
        /// </summary>
        public bool InActiveRangePlayer()
        {
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <= (aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer);
            }

            return false;
        }
        
        /// <summary>
        /// A negative argument (the default -1) stands for longRange; zero is kept as a real
        /// radius, so only the target's exact position would pass.
        /// </summary>
        public bool InAttackRange(float rangeMax=-1)
        {
            if (rangeMax<0)
            {
                rangeMax = aiTableRecord.longRange;
            }
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <= (rangeMax * rangeMax);
            }
    
            return false;
        }

        /// <summary>
        /// Requests Wait and, unless reqIdle is false, the IDLE act too; Confront passes false so
        /// its moving act is not replaced by idle on handover.
        /// </summary>
        protected void RequestThinkMode_Wait(bool reqIdle = true)
        {
            RequestThinkMode(ThinkMode.Wait);
            if (reqIdle)
            {
                RequestIdleAct(DataTableAct.ID.IDLE);
            }
        }

        /// <summary>
        /// Always forgets the player first, so the next Wait has to find the target by search
        /// again. When the slime cannot act it falls back to Wait. Within 3 units of spawn (9
        /// squared) nothing is requested and the current state goes on.
        /// </summary>
        protected void RequestThinkMode_TryGoHome()
        {
            isFoundPlayer = false;

            if (!isIdleShift)
            {
                RequestThinkMode_Wait(true);
                return;
            }
            float goHomeRange = 3 * 3;
            if ((spawnPosition - myPosition).sqrMagnitude <= goHomeRange)
            {
                return;
            }
            // The lambda receives the GoHome think object and sets its goal; GoHome never sets
            // targetActor, so UpdateMove steers to this fixed point.
            RequestThinkMode(ThinkMode.GoHome, t =>
            {
                (t as ThinkGoHomeCustom).targetPos = spawnPosition;
            });
        }

        /// <summary>
        /// Falls back to Wait with idle when the slime is not free to act, the same guard that
        /// TryGoHome uses.
        /// </summary>
        protected void RequestThinkMode_Trace(AIRangeGroup rangegroup=AIRangeGroup.Long)
        {
            if (!isIdleShift)
            {
                RequestThinkMode_Wait(true);
                return;
            }
            RequestThinkMode(ThinkMode.Trace, t =>
            {
                // The chase stops one range band closer than the band the slime is in: Long chases
                // to middleRange, Middle to shortRange, Short to half of shortRange. With
                // middleRange 6, a Long chase stops inside 4.8 (6 × 0.8) and slows down from 7 (6
                // + 1).
                float traceLength = rangegroup == AIRangeGroup.Long ? aiTableRecord.middleRange : rangegroup == AIRangeGroup.Middle ? aiTableRecord.shortRange : aiTableRecord.shortRange * 0.5f;
                // ジャストアタックの距離調整対応
                (t as ThinkTraceCustom).targetActor = targetActor;
                (t as ThinkTraceCustom).targetLength = traceLength * 0.8f;
                (t as ThinkTraceCustom).targetLengthSlowDown = traceLength + 1;
            });
        }

        /// <summary>
        /// プレイヤーとの距離から行動確率を算出し、次の行動をリクエストする
        /// （共通部分なので単体では連続しない）
        /// </summary>
        /// <param name="range">プレイヤーとの距離</param>
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            // rangeGroup is filled by CurrentAILotsBehavior from the same distance and is used to
            // choose between Confront and Trace and to parameterise the attack.
            AIRangeGroup rangeGroup;
            LotsBehavior behavior = CurrentAILotsBehavior(range, out rangeGroup);
    
            // When IsBehindCamera returns true for this slime, the jump attack is swapped for a
            // sideways step instead.
            if (behavior == LotsBehavior.Attack01)
            {
                if(Utility.MoveStep.IsBehindCamera(this))
                {
                    behavior = LotsBehavior.MoveSide;
                }
            }
            switch (behavior)
            {
                // プレイヤーを見る
                case LotsBehavior.Wait:
                // プレイヤーから離れる
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    {
                        // Movement is requested only when the slime is free to act; otherwise
                        // nothing is requested and the check at the end of the method puts it in
                        // Wait.
                        if (isIdleShift)
                        {
                            // Only the Short band stands and strafes for a set time; Middle and
                            // Long bands close in with Trace at the matching stop distance.
                            if (rangeGroup == AIRangeGroup.Short)
                            {
                                float actTimeParam = RangeParameterBehaviorTime(behavior, rangeGroup);
                                // Values are copied into locals before the lambda so the confront
                                // object gets the values of this call. Setting movetype turns the
                                // behaviour into a direction through MoveStep.CreateDirectionType.
                                RequestThinkMode(ThinkMode.Confront, (think) =>
                                {
                                    (think as ThinkConfrontCustom).actTime = actTimeParam;
                                    (think as ThinkConfrontCustom).movetype = behavior;
                                });
                            }
                            else
                            {
                                RequestThinkMode_Trace(rangeGroup);
                            }
                        }
                    }
                    break;

                // プレイヤーにジャンプして攻撃する
                case LotsBehavior.Attack01:
                    {
                        // The attack is requested only when isAttackShift is true; the rangeGroup
                        // handed over chooses the jump speed and height offset that the attack
                        // reads in OnEntry.
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack01, t =>
                            {
                                (t as ThinkBaseClass).rangeGroup = rangeGroup;
                            });
                        }
                    }
                    break;
                // Behaviours with no slime action request nothing here and end in Wait through the
                // check below.
                case LotsBehavior.None:
                    break;
                case LotsBehavior.Attack02:
                    break;
                case LotsBehavior.Attack03:
                    break;
                case LotsBehavior.Attack04:
                    break;
                case LotsBehavior.Attack05:
                    break;
                case LotsBehavior.Attack06:
                    break;
                case LotsBehavior.Attack07:
                    break;
                case LotsBehavior.Attack08:
                    break;
                default:
                    break;
            }
            // When no branch above left a pending request, this keeps the slime from idling in its
            // current state: it returns to Wait and replays IDLE.
            if (thinkModeRequest == ThinkMode.None)
            {
                RequestThinkMode_Wait(true);
            }
        }
        #endregion

        #region ヘルパーメソッド
        /// <summary>
        /// Returns the full target rotation but turns the actor at most rotDegree toward it per
        /// call, so callers can compare how far they still have to turn. A zero-length direction
        /// leaves the rotation alone and returns it.
        /// </summary>
        protected UnityEngine.Quaternion RotateTo(UnityEngine.Vector3 direction, float rotDegree)
        {
            if (direction.sqrMagnitude <= 0f)
            {
                return actor.gameObject.transform.rotation;
            }
            UnityEngine.Quaternion Up = UnityEngine.Quaternion.LookRotation(direction.normalized, UnityEngine.Vector3.up);
            actor.gameObject.transform.rotation = UnityEngine.Quaternion.RotateTowards(actor.gameObject.transform.rotation, Up, rotDegree);
            return Up;
        }
        /// <summary>
        /// Flattens the offset to the target onto the ground plane so the slime only yaws; without
        /// a target it returns the current rotation and does not turn.
        /// </summary>
        protected UnityEngine.Quaternion RotateToPlayer(float rotDegree)
        {
            if (targetActor != null)
            {
                return RotateTo(UnityEngine.Vector3.ProjectOnPlane(targetPosition - myPosition, UnityEngine.Vector3.up), rotDegree);
            }
            return actor.transform.rotation;
        }

        /// <summary>
        /// Turns a world direction into the act's local input: x is the share along the actor's
        /// right, z the share along its forward. The current act parameter is then lerped toward
        /// that by step, so step 1 snaps at once and small steps ease in.
        /// </summary>
        protected void MoveTo(UnityEngine.Vector3 direction, float step)
        {
            UnityEngine.Vector3 dirParam = new UnityEngine.Vector3(
                UnityEngine.Vector3.Dot(direction, myRight),
                0,
                UnityEngine.Vector3.Dot(direction, myForward)
                );
            dirParam = UnityEngine.Vector3.Lerp(actor.actPlayback.actParameter, dirParam, step);
            actor.actPlayback.SetActParameter(dirParam);
        }
        /// <summary>
        /// Aims at a point yOffset above the aim target instead of at its pivot.
        /// </summary>
        private void SetAimOffset(float yOffset = kAimOffsetY)
        {
            actor.secondaryAnimation.aimTargetWorldOffset = UnityEngine.Vector3.up * yOffset;
        }
        #endregion

        #region AI
        /// <summary>
        /// Shared base for every slime think state; rangeGroup is set by the request lambda before
        /// the state reads it.
        /// </summary>
        protected abstract class ThinkBaseClass : ThinkBase<AIEnemySlime>
        {
            public AIRangeGroup rangeGroup;
            /// <summary>
            /// True when actPlayback.isActiveAct reports false for the listed acts, which the
            /// states treat as being cut off (landing, a hit) and answer by going back to Wait.
            /// </summary>
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                return !ai.actor.actPlayback.isActiveAct(in managedActArray);
            }
        }

        /// <summary>
        /// 待ち: プレイヤーが近ければ追跡へ
        /// </summary>
        private class ThinkWaitCustom : ThinkBaseClass
        {
            /// <summary>
            /// Wait needs no set-up of its own, so the entry callback is its only work.
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
            }
            public override void OnUpdate(float deltaTime)
            {
                // reaction中は何もしない
                if (!ai.isIdleShift)
                {
                    return;
                }
                // プレイヤーが近ければ追跡へ
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    // Once the player has been found, the search test is skipped, so the slime
                    // keeps reacting until TryGoHome clears the flag.
                    if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList))
                    {   
                        ai.isFoundPlayer = true;
                        // Within longRange the real distance (not squared) goes to the behaviour
                        // roll; farther out the slime chases with the default Long band.
                        if (ai.InAttackRange())
                        {
                            var d = ai.targetPosition - ai.myPosition;
                            float dfloat = d.magnitude;
                            ai.RequestThinkMode_LotsBehavior(dfloat);
                        }
                        else
                        {
                            ai.RequestThinkMode_Trace();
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
            public override void OnExit()
            {
            }
        }
        
        /// <summary>
        /// 移動動作クラス
        /// </summary>
        protected abstract class ThinkMoveCustomBase : ThinkBaseClass
        {
            /// <summary>
            /// Used by Confront to treat a next path point within 0.25 units as reached.
            /// </summary>
            protected static readonly float SqrReachDistance = 0.0625f; // = 0.25^2
            /// <summary>
            /// MOVE is both the act started on the first update and the only act whose loss counts
            /// as an interruption.
            /// </summary>
            protected static readonly DataTableAct.ID[] kManagedActIDArray =
                {
                    DataTableAct.ID.MOVE
                };

            /// <summary>
            /// Target point and stop radii; Trace and GoHome set these through their request
            /// lambdas, and GoHome keeps the defaults of 1 and 1.5.
            /// </summary>
            public UnityEngine.Vector3 targetPos { get; set; } = UnityEngine.Vector3.zero;
            public float targetLength { get; set; } = 1f;
            public float targetLengthSlowDown { get; set; } = 1.5f;
            public ActorCartridge.Actor targetActor;
            /// <summary>
            /// Set so far away that the first path point found always counts as new.
            /// </summary>
            protected UnityEngine.Vector3 lastNextPos = UnityEngine.Vector3.up * float.MaxValue;
            protected bool isSetSearch = false;
            /// <summary>
            /// Turn speed in degrees per second; multiplied by deltaTime to get each update's turn
            /// limit.
            /// </summary>
            protected readonly float kRotationAnglePerSeconds = 40f;

            protected abstract void TryNextThink(float deltaTime);
        
            /// <summary>
            /// The callback runs first so the requested goal is set before the search is switched
            /// on; the path state is then reset so nothing from an earlier run carries over.
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
                ai.NavMeshSearchEnable(true);
                ai.SetAimOffset(1.5f);
                lastNextPos = UnityEngine.Vector3.up * float.MaxValue;
                isSetSearch = false;
            }
            public override void OnUpdate(float deltaTime)
            {
                if (!ai.isIdleShift)
                {
                    return;
                }
        
                // Local state 0 runs once: it starts the move act and moves on. From then on each
                // update checks for an interruption and steers.
                switch (localStateActive)
                {
                    case 0:
                        // 状態初期位置
                        UpdateFirstLocalState();
                        RequestNextLocalState();
                        break;
                    case 1:
                    default:
                        if (IsActInterrupted(kManagedActIDArray))
                        {
                            //　移動の途中で（着地など）中断扱いとした
                            ai.RequestThinkMode_Wait();
                            return;
                        }

                        // タゲられてない時でも移動する
                        if (UpdateMove(deltaTime))
                        {
                            // UpdateMove returns false only after it has already requested Wait at
                            // the goal, so the state's own exit checks are skipped in that update.
                            TryNextThink(deltaTime);
                        }
                        break;
                }
               
            }

            protected virtual void UpdateFirstLocalState()
            {
                ai.RequestIdleAct(kManagedActIDArray[0]);
            }

            /// <summary>
            /// Follows a target actor when one is set and otherwise heads to the fixed targetPos.
            /// When the navmesh gives a next point, the slime turns toward it and feeds the
            /// direction into the act. It stops in Wait only once it is at the final point, within
            /// targetLength and facing its path.
            /// </summary>
            protected virtual bool UpdateMove(float deltaTime)
            {

                if (targetActor != null)
                {
                    targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }

                // 移動モード
                isSetSearch = ai.NavMeshSearch(ai.myPosition,targetPos,0.2f,1.4f);
                if (isSetSearch && ai.NavMeshSearchNextPosition(out UnityEngine.Vector3 dir))
                {
                
                    UnityEngine.Vector3 moveDirection = UnityEngine.Vector3.ProjectOnPlane(dir - ai.myPosition, UnityEngine.Vector3.up);
                    var targetRotation = ai.RotateTo(moveDirection, kRotationAnglePerSeconds * deltaTime);
                    var distance = (targetPos - ai.myPosition).sqrMagnitude;
                    // distance is squared. Beyond the slow-down radius the input snaps to the new
                    // direction (step 1); inside it the step is deltaTime × 5, about 0.083 at 60
                    // fps, so the slime eases in.
                    ai.MoveTo(moveDirection.normalized, distance > targetLengthSlowDown*targetLengthSlowDown ? 1f : ((deltaTime) * 0.2f) * 25f);
                    if (ai.NavMeshSearchIsGoalTarget())
                    {   
                        // ゴール付近の場合
                        if (distance < targetLength*targetLength
                            && UnityEngine.Quaternion.Dot(ai.actor.gameObject.transform.rotation, targetRotation) > 0.95f)
                        {
                            ai.RequestThinkMode_Wait();
                            return false;
                        }
                    }
                    else
                    {
                        // 最終地点以外は細かく止めない
                        if (moveDirection.sqrMagnitude < 0.25)
                        {
                            ai.navMeshCornerNum = 0;   
                        }
                    }
                }
                else
                {
                    // 最終地点 && サーチ完了したため到達できないことがわかっている（直近位置に待機）
                    if (!isSetSearch || ai.NavMeshSearchIsSearchComplete()==-1)
                    {
                        ai.RequestThinkMode_Wait();
                    }
                }
                return true;
            }

            /// <summary>
            /// Turns the search off and puts the aim offset back to the default set up on entry.
            /// </summary>
            public override void OnExit()
            {
                ai.NavMeshSearchEnable(false);
                ai.SetAimOffset();
            }
        }
        
        /// <summary>
        /// 家に帰る
        /// </summary>
        protected class ThinkGoHomeCustom : ThinkMoveCustomBase
        {
           
            protected override void TryNextThink(float deltaTime)
            {
                // While walking home the slime turns back as soon as it again meets all the range
                // tests and sees the target; Wait then decides whether to chase or attack.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer()
                    && ai.InSearchRangePlayer() && ai.SearchIsWithIn(AIBase.info.targetList))
                {
                    ai.isFoundPlayer = true;
                    ai.RequestThinkMode_Wait();
                }
            }
        }

        /// <summary>
        /// 追跡: プレイヤーが近くなったら停止へ。離れすぎたら家に帰る
        /// </summary>
        protected class ThinkTraceCustom : ThinkMoveCustomBase
        {
            protected override void TryNextThink(float deltaTime)
            {
                // Reaching targetLength (0.8 of the band's stop distance) hands control to Wait,
                // which rolls the next behaviour; leaving either active range sends the slime
                // home.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.InAttackRange(targetLength))
                    {
                        ai.RequestThinkMode_Wait();
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }
        
        /// <summary>
        /// 前後左右に歩く(StrafeMove)
        /// プレイヤーを正面に見る
        /// </summary>
        private class ThinkConfrontCustom : ThinkMoveCustomBase
        {
            /// <summary>
            /// Set by the movetype setter during the entry callback; Wait means stand still and
            /// face the target.
            /// </summary>
            private Utility.DirectionType dirType;
            /// <summary>
            /// How long the strafe lasts, in seconds, measured by timer in TryNextThink.
            /// </summary>
            public float actTime = 1f;
            private float timer = 0f;
            private UnityEngine.Vector3 moveDirectionPow = UnityEngine.Vector3.zero;
            private UnityEngine.Vector3 moveDirection = UnityEngine.Vector3.zero;
            /// <summary>
            /// Provides the eased step values used to ramp the act input; it is reset on entry and
            /// again whenever the path point changes.
            /// </summary>
            private Utility.MoveStep moveStep = new Utility.MoveStep();
            
            public AIEnemyBase.LotsBehavior movetype
            {
                set
                {
                    dirType = Utility.MoveStep.CreateDirectionType(value, ai);
                }
            }

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // The base entry runs the callback, so actTime and dirType are set before the
                // timers and the move step are reset.
                base.OnEntry(entryCallback);
                this.timer = 0f;
                moveDirectionPow = UnityEngine.Vector3.zero;
                moveDirection = UnityEngine.Vector3.zero;
                ai.AimStart(ai.targetActor.transform, kAimOffsetY);
                moveStep.MoveStepResetOnce();
            }
            
            protected override void UpdateFirstLocalState()
            {
                base.UpdateFirstLocalState();
                // The second argument tells the move step whether MOVE was not already playing, so
                // it can start differently when the slime was at rest.
                moveStep.SetupMoveStep(dirType, ai.activeActID != kManagedActIDArray[0]);
                
                // The direction is kept in local axes (x right, z forward) and turned into world
                // space each update, so the strafe follows the slime's facing.
                switch (dirType)
                {
                    case Utility.DirectionType.Forward:
                        moveDirectionPow = UnityEngine.Vector3.forward;
                        break;
                    case Utility.DirectionType.Back:
                        moveDirectionPow = UnityEngine.Vector3.back;
                        break;
                    case Utility.DirectionType.Left:
                        moveDirectionPow = UnityEngine.Vector3.left;
                        break;
                    case Utility.DirectionType.Right:
                        moveDirectionPow = UnityEngine.Vector3.right;
                        break;
                    default:
                        moveDirectionPow = UnityEngine.Vector3.zero;
                        break;
                }
            }
            
            /// <summary>
            /// Replaces the base steering: the goal is one unit along the chosen local direction
            /// from where the slime stands now, and the slime turns toward the player instead of
            /// toward its path.
            /// </summary>
            protected override bool UpdateMove(float deltaTime)
            {
                // Actの入力数値作成
                if (dirType == Utility.DirectionType.Wait)
                {
                    // 停止の時
                    if (moveStep.Step < 1f)
                    {
                        // Standing still still eases the act input to zero over the step instead
                        // of cutting it at once.
                        var step = moveStep.UpdateMoveStep(deltaTime);
                        ai.MoveTo(UnityEngine.Vector3.zero, step);
                    }
                    return true;
                }
                var movePow = ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
                // Because the goal moves with the slime, this ends only through the timer or the
                // range checks, not by arrival.
                targetPos = ai.myPosition + movePow;
                // 移動モード
                isSetSearch = ai.NavMeshSearch(ai.myPosition,targetPos,0.2f,1f);
                if (isSetSearch && ai.NavMeshSearchNextPosition(out UnityEngine.Vector3 dir))
                {
                    // A next point that has moved more than 0.1 units (0.01 squared) restarts the
                    // ramp at 0.5, so the input eases toward the new path.
                    if ((lastNextPos - dir).sqrMagnitude > 0.01f)
                    {
                        moveStep.MoveStepReset(0.5f);
                        lastNextPos = dir;
                    }
                    
                    moveDirection = UnityEngine.Vector3.ProjectOnPlane(dir - ai.myPosition, UnityEngine.Vector3.up);

                    if (ai.NavMeshSearchIsGoalTarget()
                        && moveDirection.sqrMagnitude < SqrReachDistance)
                    {
                        isSetSearch = false;
                    }
                }
                // direction
                if (moveStep.Step < 1f && moveDirection.sqrMagnitude > 0.01f)
                {
                    var step = moveStep.UpdateMoveStep(deltaTime);
                    ai.MoveTo(moveDirection.normalized, step);
                }
                // Turns toward the target every update, even when standing still.
                ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);
                return true;
            }

            /**
             * 終了する場合は次のThinkに引き継ぐ
             * 範囲チェックも必要に応じて
             */
            protected override void TryNextThink(float deltaTime)
            {
                // Only time spent in this state counts; timer was reset on entry.
                timer = timer + deltaTime;
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    // After actTime the slime returns to Wait without replaying IDLE, so it keeps
                    // moving while the next behaviour is rolled.
                    if (timer > actTime)
                    {
                        ai.RequestThinkMode_Wait(false);
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
            public override void OnExit()
            {
                base.OnExit();
            }
        }
        #endregion

        /// <summary>
        /// 体当たり動作基底クラス
        /// actionIDsの所定数を使える
        /// </summary>
        protected abstract class ThinkAttackCustomBase : ThinkBaseClass
        {
            /// <summary>
            /// State the attack would leave to; the attack code here always requests Wait.
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;
            /// <summary>
            /// 攻撃モード。ThinkMode.AttackXXの
            /// </summary>
            protected ThinkMode atkMode = ThinkMode.None;

            /// <summary>
            /// Acts this attack plays, filled on entry from the level table; a subclass indexes it
            /// with its own enum, so enum order must match the table order.
            /// </summary>
            protected DataTableAct.ID[] actionIDs;
            protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;
            protected readonly float kRotationAnglePerSeconds = 120f;

            /// <summary>
            /// numActions fixes how many entries are read from the table, and each table list must
            /// have at least that many.
            /// </summary>
            public ThinkAttackCustomBase(ThinkMode mode, int numActions = 5)
            {
                atkMode = mode;
                actionIDs = new DataTableAct.ID[numActions];    
            }
            
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                var l = ai.aiLevelAction;
                // Only Attack01 to Attack07 map to a table list; ThinkAttack01Custom passes
                // Attack01.
                int[] list = atkMode == ThinkMode.Attack01 ? l.Attack01
                    : (atkMode == ThinkMode.Attack02 ? l.Attack02
                        : (atkMode == ThinkMode.Attack03 ? l.Attack03
                            : (atkMode == ThinkMode.Attack04 ? l.Attack04
                                : (atkMode == ThinkMode.Attack05 ? l.Attack05
                                    : (atkMode == ThinkMode.Attack06 ? l.Attack06
                                        : (atkMode == ThinkMode.Attack07 ? l.Attack07 : null))))));
                    
                for (int i = 0; i < actionIDs.Length; i++)
                {
                    actionIDs[i] = (DataTableAct.ID)list[i];
                }
                
                // The callback runs after the IDs are filled and before lastActId is cleared, so a
                // subclass that reads the callback's values after base.OnEntry gets them set.
                entryCallback?.Invoke(this);
                lastActId = DataTableAct.ID.NONE;
            }

            public override void OnUpdate(float deltaTime)
            {
                // The first update only starts the first act (slot 0) and moves on; the act change
                // check starts from the next update.
                if (localStateActive == 0)
                {
                    // 状態初期位置
                    ai.RequestAttackAct(actionIDs[0]);
                    RequestNextLocalState();
                    return;
                }

                // If the playing act is none of this attack's acts, the attack was cut short, for
                // example by a hit, and the slime returns to Wait.
                if (IsActInterrupted(actionIDs))
                {
                    // 攻撃の最中に中断処理（被弾した）
                    ai.RequestThinkMode_Wait();
                    return;
                }

                UpdateInternal(deltaTime);
                // Remembering the act after UpdateInternal is what makes IsTriggerAct true only in
                // the first update of a new act.
                lastActId = ai.activeActID;
            }
            
            protected abstract void UpdateInternal(float deltatime);

            public override void OnExit()
            {}
            
            protected bool IsTriggerAct()
            {
                return ai.activeActID != lastActId;
            }
            /// <summary>
            /// True only in the first update of an act, and only if that act is the slot the enum
            /// value names.
            /// </summary>
            protected bool IsTriggerAct<T>(T type) where T : Enum
            {
                if (ai.activeActID == lastActId)
                {
                    return false;
                }
                return IsActiveAct<T>(type);
            }
            protected bool IsActiveAct<T>(T type) where T : Enum
            {
                return ai.activeActID == ActID<T>(type);
            }
            /// <summary>
            /// The enum's integer value is the index into actionIDs, so ActionType.Attack (3) reads
            /// slot 3.
            /// </summary>
            protected DataTableAct.ID ActID<T>(T type) where T : Enum
            {
                return actionIDs[EnumUtils.EnumToInt<T>(type)];
            }

            /// <summary>
            /// Compares the cosine of the angle between the facing and the direction to the target;
            /// with 0.5 it is true once that angle is more than 60 degrees.
            /// </summary>
            protected bool IsFinishedTurningToPlayer(float innderPrd=0.5f)
            {
                return UnityEngine.Vector3.Dot((ai.targetPosition-ai.myPosition).normalized,ai.myForward) < innderPrd;
            }
            /// <summary>
            /// The actor counts as ready only when its brain is ready and its act playback has
            /// started.
            /// </summary>
            protected bool IsReady(ActorCartridge.Actor actor)
            {
                return actor.brain.isReady && actor.actPlayback.isPlaybackStart;
            }
        }
        
        /// <summary>
        /// ジャンプアタック
        /// </summary>
        protected class ThinkAttack01Custom : ThinkAttackCustomBase
        {
            /// <summary>
            /// The order must match the Attack01 list in the level table, because each value is
            /// used as an index into actionIDs.
            /// </summary>
            private enum ActionType
            {
                Ready,
                Jump,
                JumpAttack,
                Attack,
                Landing,
            }

            /// <summary>
            /// Launch speed and how far above the target's feet the jump aims; both are set again
            /// on entry from the range table.
            /// </summary>
            public float JumpVelocity { get; set; } = 30f;
            
            public float TargetOffsetY { get; set; } =0.75f;

            private UnityEngine.Vector3 target = UnityEngine.Vector3.zero;

            /// <summary>
            /// True from take-off until the slime is close enough to the landing point to switch to
            /// the Attack act.
            /// </summary>
            private bool bJumped = false;

            public ThinkAttack01Custom() : base(ThinkMode.Attack01, 5)
            {
            }
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // rangeGroup is set by the entry callback inside base.OnEntry, so the range table
                // must be read after it.
                base.OnEntry(entryCallback);
                JumpVelocity = ai.RangeParameter(rangeGroup).Attack01Params[0];
                TargetOffsetY = ai.RangeParameter(rangeGroup).Attack01Params[1];
                bJumped = false;
            }

            public override void OnExit()
            {
                base.OnExit();
                // Clears any velocity left from the jump so it does not carry into the next state.
                ai.actor.actPlayback.actVelocity = UnityEngine.Vector3.zero;
            }
            
            protected override void UpdateInternal(float deltatime)
            {
                // 上記から抜けて、待機みたいなことをさせてみる
                if (IsTriggerAct<ActionType>(ActionType.Ready))
                {
                    // On the first update of Ready, any leftover velocity is cleared so the slime
                    // stands still before jumping.
                    ai.actor.actPlayback.actVelocity = UnityEngine.Vector3.zero;
                }
                
                if (IsActiveAct(ActionType.Jump) || IsActiveAct(ActionType.JumpAttack))
                {
                    var vec = ai.targetPosition - ai.myPosition;
                    // ジャンプさせる
                    if (!bJumped 
                        && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
                    {
                        // The landing point lies along the current facing at the full distance to
                        // the target, not at the target itself, so a slime that is not facing the
                        // player jumps past it.
                        target = ai.myForward * (vec.magnitude) + ai.myPosition;
                        target.y = ai.targetPosition.y + TargetOffsetY;
                        
                        // The call returns a launch vector for the given speed and gravity scale;
                        // the false argument is passed through as it is.
                        var resultVec = Vector3Utils.CalcFiringDirectionForce(ai.myPosition, target, JumpVelocity, ai.actor.controller.mulGravity, false);
                        var groundDirVec = UnityEngine.Vector3.ProjectOnPlane(resultVec, UnityEngine.Vector3.up);
                        var groundDirVecForce = UnityEngine.Vector3.ProjectOnPlane(target-ai.myPosition, UnityEngine.Vector3.up);
                        // This divides the horizontal distance to the landing point by the
                        // horizontal distance the launch would cover in ten physics steps. With 4
                        // units to go, a horizontal speed of 30 and fixedDeltaTime 0.02, ten steps
                        // cover 6 units, giving about 0.67. The whole launch vector, vertical part
                        // included, is then scaled by that.
                        var correctPower = groundDirVecForce.magnitude / (groundDirVec.magnitude * UnityEngine.Time.fixedDeltaTime * 10f);
                        if (correctPower<1f)
                        {
                            resultVec *= correctPower;
                        }

                        aiActVelocity = resultVec;
                        bJumped = true;
                    }
                    
                    if (bJumped)
                    {
                        var ignorePosition = UnityEngine.Vector3.ProjectOnPlane(ai.myPosition, UnityEngine.Vector3.up);
                        var ignoreTarget = UnityEngine.Vector3.ProjectOnPlane(target, UnityEngine.Vector3.up);
                        // pow
                        var moveMove = UnityEngine.Vector3.ProjectOnPlane(aiActVelocity, UnityEngine.Vector3.up);
                    
                        // Both sides are squared horizontal lengths; the switch to Attack happens
                        // once the landing point is closer than 24 physics steps at the current
                        // horizontal speed, for example 9.6 units at speed 20 with fixedDeltaTime
                        // 0.02.
                        float dist = (ignoreTarget - ignorePosition).sqrMagnitude;
                        var moveDistance = (moveMove * UnityEngine.Time.fixedDeltaTime * 24f).sqrMagnitude;
                        
                        if (dist <= moveDistance)
                        {
                            ai.RequestAttackAct(actionIDs[3]);
                            bJumped = false;
                        }
                    }
                    else
                    {
                        // キャンセル相当
                        if (vec.sqrMagnitude < 1.2f * 1.2f)
                        {
                            // Before take-off, a target already within 1.2 units gets the Attack
                            // act at once and the jump is skipped.
                            ai.RequestAttackAct(actionIDs[3]);
                        }
                    }
                }
                
                // 滑らかに補完して停止
                if (IsActiveAct(ActionType.Attack))
                {
                    // Braking runs only while the speed is above 1 (squared above 1), so a slow
                    // slime is left to finish the act.
                    if (aiActVelocity.sqrMagnitude > 1f)
                    {
                        bool bLerp = false;
                        float lerpStep = 0.1f;
                        if (bJumped)
                        {
                            bLerp = true;
                            lerpStep = 0.2f;
                        }
                        else
                        {
                            // 反転動作
                            var ignoreForce = UnityEngine.Vector3.ProjectOnPlane(target-ai.myPosition, UnityEngine.Vector3.up);
                            var ignoreForward= UnityEngine.Vector3.ProjectOnPlane(ai.myForward, UnityEngine.Vector3.up);
                            // ignoreForce is not normalised, so this is a scaled cosine; below 0.1
                            // the landing point is beside or behind the slime or already reached,
                            // and it brakes.
                            float c = UnityEngine.Vector3.Dot(ignoreForce, ignoreForward);
                            if ( c < 0.1f)
                            {
                                bLerp = true;
                            }
                            else
                            {
                                var ignoreVelocity = UnityEngine.Vector3.ProjectOnPlane(aiActVelocity, UnityEngine.Vector3.up);
                                // Otherwise it brakes once the landing point is closer than four
                                // physics steps of the current horizontal travel.
                                var moveDistance = (ignoreVelocity * UnityEngine.Time.fixedDeltaTime * 4f);
                                if (ignoreForce.sqrMagnitude < moveDistance.sqrMagnitude)
                                {
                                    bLerp = true;    
                                }
                            }
                        }

                        if (bLerp)
                        {
                            LerpToZeroVelocity(lerpStep);
                        }
                    }
                }

                // 滑らかに補完して停止
                if (IsActiveAct(ActionType.Landing))
                {
                    // The landing brake is strong: each update keeps only 20% of the velocity, so
                    // it quickly falls to nearly nothing.
                    if (aiActVelocity.sqrMagnitude > 0f)
                    {
                        LerpToZeroVelocity(0.8f);
                    }
                }
            }
            
            /// <summary>
            /// Reads and writes the actor's act playback velocity directly, so whatever value is
            /// written here moves the slime.
            /// </summary>
            private UnityEngine.Vector3 aiActVelocity
            {
                get
                {
                    return ai.actor.actPlayback.actVelocity;
                } 
                set
                {
                    ai.actor.actPlayback.actVelocity = value;
                }
            }
            /// <summary>
            /// Each call moves the velocity step of the way to zero (0.1 keeps 90%), so repeated
            /// calls give an exponential slow-down rather than a stop.
            /// </summary>
            private UnityEngine.Vector3 LerpToZeroVelocity(float step)
            {
                UnityEngine.Vector3 dirParam = UnityEngine.Vector3.Lerp(aiActVelocity, UnityEngine.Vector3.zero, step);
                aiActVelocity = dirParam;

                return dirParam;
            }
        }
    }
}
