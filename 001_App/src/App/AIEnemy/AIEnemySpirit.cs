/*
 * Drives a floating enemy through idle, trace, go-home and two-stage charge behaviours.
 * AIInitialize registers the custom think states with OverrideThinkMode. Each frame, the active
 * state checks range predicates and throttled sphere-cast line-of-sight tests, then requests the
 * next state through the RequestThinkMode_* helpers. All movement flows through a shared
 * currentVelocity: CalculateMove eases it toward a wobble vector from FuwaFuwaVector, HomingMove
 * steers it at the target, and CalculateMovePosition turns it into actPlayback.actVelocity. The
 * flags isFoundPlayer and isCanBackSpawn, the waitRayTimer and the fluctuation clock are shared by
 * all states, and Attack01 passes its speed and rangeGroup to Attack02 through the request
 * callback.
 */
using System;
using App.ActorCartridge;
using App.AICore;
using Rensaren.Core;
using UnityEngine;

namespace App.AIEnemy
{
    [Serializable]
    public class AIEnemySpirit : AIEnemyBase
    {
        //--------------------------------------
        //--------------------------------------
        static readonly LayerMask floorCollisionLayerMask = 524801;
        static readonly LayerMask moveCollisionLayerMask = 525185;

        /// <summary>
        /// Radius of the sphere cast in GetHitToTargetType. It is also padding in Attack01's stop
        /// distance, and it sets the short cast length (twice this, 0.2) used when the cast is not
        /// run to the full target distance.
        /// </summary>
        static readonly float RAY_SPILIT_RADIUS = 0.1f;
        /// <summary>
        /// Seconds of accumulated deltaTime between line-of-sight casts. waitRayTimer returns to 0
        /// only when a cast fails, so after a clear cast the check repeats every frame until one
        /// fails.
        /// </summary>
        static readonly float WAIT_RAY_TIME = 5f;
        /// <summary>
        /// Drag applied through ExApplyDrag when Attack01 hands over to Attack02, and on every
        /// frame of Attack02.
        /// </summary>
        const float END_HOMING_DRAG = 0.1f;
        //--------------------------------------

        // Spiritの状態
        protected abstract class ThinkBaseClass : ThinkBase<AIEnemySpirit>
        {
            /// <summary>
            /// Range group chosen by CurrentAILotsBehavior. It is set through the Attack01 request
            /// callback, selects Attack01's tuning values from RangeParameter, and is carried on to
            /// Attack02.
            /// </summary>
            public AIEnemyBase.AIRangeGroup rangeGroup;

            //
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                // True once playback is on none of the listed acts, which the states treat as
                // being interrupted by another act.
                return !ai.actor.actPlayback.isActiveAct(in managedActArray);
            }
        }
        // Spiritの状態:アイドル
        class ThinkWaitCustom : ThinkBaseClass
        {
            const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;
            //
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
                // Restarts the idle act on every entry into Wait.
                ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
            }
            //
            public override void OnUpdate(float deltaTime)
            {
                // While the base AI disallows idle shifting, nothing is decided and the wobble
                // drift below is skipped as well.
                if (ai.isIdleShift == false) return;

                // Decision chain: leaving the spawn leash or the player range sends the AI home,
                // and so does a target that is neither found nor seen by the search. Otherwise the
                // attack lottery runs within longRange, and Trace runs beyond it.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList))
                    {
                        if (ai.waitRayTimer >= WAIT_RAY_TIME)
                        {
                            // A cast that fails to reach the target (or a decoy, when the target
                            // is not a player) clears isFoundPlayer and restarts the 5 s wait. A
                            // clear cast keeps isFoundPlayer true, so later frames skip
                            // SearchIsWithIn. The rest of this frame still runs either way.
                            if (!IsCanHitToTarget(ai.myPosition, ai.targetAddOffsetYPosition, ai.actor, ai.targetActor.actorType != DataTableActorType.ID.PLAYER))
                            {
                                ai.waitRayTimer = 0f;
                                ai.isFoundPlayer = false;
                            }
                            else
                            {
                                ai.isFoundPlayer = true;
                            }
                        }
                        else
                        {
                            ai.waitRayTimer += deltaTime;
                        }

                        if (ai.InAttackRange())
                        {
                            // The lottery is fed the distance to the target's mid-height point
                            // rather than to targetPosition.
                            var attackRange = (ai.targetAddOffsetYPosition - ai.myPosition).magnitude;
                            ai.RequestThinkMode_LotsBehavior(attackRange);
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

                //
                var tufuwaTargetDirection = FuwaFuwaVector(ai.fluctuation);
                CalculateMove(ai, tufuwaTargetDirection, deltaTime, true);
            }
            //
            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Shared move state. Local state 0 starts the idle act and advances. Later frames fall
        /// back to Wait if that act is interrupted; otherwise they run the throttled path check
        /// and, when it passes, let the subclass choose the next state. Subclasses supply targetPos
        /// and the reaction to a blocked path.
        /// </summary>
        protected abstract class ThinkMoveCustomBase : ThinkBaseClass
        {
            public Actor targetActor;
            protected readonly float kRotationAnglePerSeconds = 80.0f;

            //
            protected static readonly DataTableAct.ID[] kManagedActIDArray = new []
            {
                DataTableAct.ID.IDLE,
            };

            /// <summary>
            /// Point the path cast aims at. RequestThinkMode_TryGoHome sets it to the spawn
            /// position, and Trace sets it to ai.targetPosition on entry.
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;
            public float targetLength { get; set; } = 1.0f;
            public float targetLengthSlowDown { get; set; } = 1.5f;

            //
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
            }

            //
            public override void OnUpdate(float deltaTime)
            {
                if (ai.isIdleShift == false) return;

                switch (localStateActive)
                {
                    case 0:
                        //
                        UpdateFirstLocalState();
                        RequestNextLocalState();
                        break;
                    default:
                        //
                        if (IsActInterrupted(in kManagedActIDArray))
                        {
                            ai.RequestThinkMode_Wait();
                            break;
                        }

                        //
                        if (UpdateMove(deltaTime))
                        {
                            //
                            TryNextThink(deltaTime);
                        }
                        break;
                }
            }
            //
            protected virtual void UpdateFirstLocalState()
            {
                // 捕捉開始
                ai.RequestIdleAct(kManagedActIDArray[0]);
            }
            //
            protected virtual bool UpdateMove(float deltaTime)
            {
                // Same throttle as in Wait. A blocked result resets the timer, lets the subclass
                // react and reports false, so TryNextThink is skipped that frame. While the timer
                // is below the limit, the frame reports true.
                if (ai.waitRayTimer >= WAIT_RAY_TIME)
                {
                    // The decoy flag is taken from ai.targetActor, not from this state's
                    // targetActor field.
                    var hitType = GetHitToTargetType(ai.myPosition, targetPos, ai.actor, ai.targetActor.actorType != DataTableActorType.ID.PLAYER);
                    if (IsPathBlocked(hitType))
                    {
                        ai.waitRayTimer = 0f;
                        CantGoToTarget(deltaTime);
                        return false;
                    }
                }
                else
                {
                    ai.waitRayTimer += deltaTime;
                }

                return true;
            }

            // The way to the target is blocked unless the cast reaches the target itself.
            protected virtual bool IsPathBlocked(HitActorType hitType) => hitType != HitActorType.TARGET;
            protected abstract void CantGoToTarget(float deltaTime);
            protected abstract void TryNextThink(float deltaTime);

            //
            public override void OnExit()
            {
                // Leaving any move state switches nav-mesh searching off on the AI.
                ai.NavMeshSearchEnable(false);
            }
        }

        protected class ThinkGoHomeCustom : ThinkMoveCustomBase
        {
            // The spawn point is no actor, so only another actor in the way blocks the trip home.
            protected override bool IsPathBlocked(HitActorType hitType) => hitType == HitActorType.OTHER;

            /// <summary>
            /// Giving up the trip home also clears isCanBackSpawn. After that, InActiveRangeInit
            /// always passes and RequestThinkMode_TryGoHome falls back to Wait, until AIInitialize
            /// sets the flag again.
            /// </summary>
            protected override void CantGoToTarget(float deltaTime)
            {
                ai.isFoundPlayer = false;
                ai.isCanBackSpawn = false;
                ai.RequestThinkMode_Wait();
            }

            protected override void TryNextThink(float deltaTime)
            {
                // The trip home is abandoned as soon as the target is inside the leash, the active
                // range and the search range, and is also found by the search. Wait then reruns
                // the decision chain.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer() && ai.InSearchRangePlayer() && ai.SearchIsWithIn(AIBase.info.targetList))
                {
                    ai.isFoundPlayer = true;
                    ai.RequestThinkMode_Wait();
                }
            }
        }
        protected class ThinkTraceCustom : ThinkMoveCustomBase
        {
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);
                // The target position is captured only once on entry, so the path check keeps
                // aiming at this point even as the target moves.
                targetPos = ai.targetPosition;
            }

            protected override void CantGoToTarget(float deltaTime)
            {
                ai.isFoundPlayer = false;
                ai.RequestThinkMode_Wait();
            }

            protected override void TryNextThink(float deltaTime)
            {
                // Trace hands back to Wait only inside longRange, where Wait runs the attack
                // lottery. Leaving the leash or the player range sends the AI home.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.InAttackRange())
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

        protected abstract class ThinkAttackCustomBase : ThinkBaseClass
        {
            protected DataTableAct.ID[] actionIDs;

            public ThinkMode exitThinkMode = ThinkMode.Wait;
            //--------------------------------------

            protected ThinkMode atkMode = ThinkMode.None;

            //--------------------------------------
            protected readonly float kRotationAnglePerSeconds = 120.0f;

            /// <summary>
            /// mode picks which aiLevelAction list OnEntry copies from, and numActions (5 by
            /// default) sets how many ids are copied, so that list needs at least that many
            /// entries.
            /// </summary>
            public ThinkAttackCustomBase(ThinkMode mode, int numActions = 5)
            {
                atkMode = mode;
                actionIDs = new DataTableAct.ID[numActions];
            }
            //--------------------------------------

            //
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Selects the level's action list for atkMode, from Attack01 through Attack07.
                int[] actionIDFullList = atkMode == ThinkMode.Attack01 ? ai.aiLevelAction.Attack01 :
                    atkMode == ThinkMode.Attack02 ? ai.aiLevelAction.Attack02 :
                    atkMode == ThinkMode.Attack03 ? ai.aiLevelAction.Attack03 :
                    atkMode == ThinkMode.Attack04 ? ai.aiLevelAction.Attack04 :
                    atkMode == ThinkMode.Attack05 ? ai.aiLevelAction.Attack05 :
                    atkMode == ThinkMode.Attack06 ? ai.aiLevelAction.Attack06 :
                    atkMode == ThinkMode.Attack07 ? ai.aiLevelAction.Attack07 : null;

                for (int i = 0; i < actionIDs.Length; ++i)
                {
                    actionIDs[ i ] = (DataTableAct.ID) actionIDFullList[ i ];
                }
                entryCallback?.Invoke(this);
                // Clearing lastActId makes the first act seen after entry count as a trigger.
                lastActId = DataTableAct.ID.NONE;
            }
            //
            public override void OnUpdate(float deltaTime)
            {
                // 捕捉開始
                if (localStateActive == 0)
                {
                    // The first frame starts the first attack act and advances the local state, so
                    // the interruption check begins on the next frame.
                    ai.RequestAttackAct(actionIDs[ 0 ], false);

                    RequestNextLocalState();
                    return;
                }

                //
                if (IsActInterrupted(actionIDs))
                {
                    ai.RequestThinkMode_Wait();
                    return;
                }

                //
                UpdateInternal(deltaTime);

                //
                lastActId = ai.activeActID;
            }
            //
            public override void OnExit()
            {
            }
            protected abstract void UpdateInternal(float deltatime);
            //--------------------------------------

            // アクションがトリガーされたか？
            protected bool IsTriggerAct() => ai.activeActID != lastActId;
            // アクションがトリガーされたか。アクセス型
            protected bool IsTriggerAct<T>(T type) where T : Enum
            {
                // Reports a trigger only on the frame activeActID differs from the value recorded
                // at the end of the previous update, and only if the new act is the one mapped to
                // type.
                if (ai.activeActID == lastActId) return false;
                return IsActiveAct(type);
            }
            // アクションがトリガーされたか
            protected bool IsActiveAct<T>(T type) where T : Enum => ai.activeActID == ActID(type);
            // アクションIDを取得
            protected DataTableAct.ID ActID<T>(T type) where T : Enum => actionIDs[EnumUtils.EnumToInt(type)];
            // プレイヤー方向見る終わりか
            protected bool IsFinishedTurningToPlayer(float innderPrd = 0.5f) =>
                Vector3.Dot((ai.targetAddOffsetYPosition - ai.myPosition).normalized, ai.myForward) < innderPrd;
            // 次のアクションISReadyフロッグ
            protected bool IsReady(Actor actor) => actor.brain.isReady && actor.actPlayback.isPlaybackStart;

            /// <summary>
            /// Act id recorded at the end of each update and compared with activeActID to detect a
            /// change.
            /// </summary>
            protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;
        }

        //--------------------------------------

        protected class ThinkAttack01Custom : ThinkAttackCustomBase
        {
            private const float ACCELERATION_SPEED = 1.0f;
            private const float DECELERATION_DRAG = 0.01f;
            /// <summary>
            /// Grows by deltaTime in local state 1 and is clamped to 0..1 inside HomingMove, so
            /// steering reaches full strength after one second. Local state 2 sets it to 1.
            /// </summary>
            private float turningPerformance;
            private float speed;
            private float speedLimit = 3.5f;

            /// <summary>
            /// Seconds of wobbling before the charge, read from Attack01Params[0]. It also scales
            /// maxDegreesDelta.
            /// </summary>
            private float delayTime;
            private float currDelayTime;
            private float homingTime;
            /// <summary>
            /// Base stop distance, replaced on entry by Attack02Params[0].
            /// </summary>
            private float stopMagnitude = 0.6f;
            //
            public float stopAddBodyMagnitude
            {
                get
                {
                    // Stop distance measured from the target's centre. For example, 0.6 + a body
                    // radius of 0.5 + 0.1 gives 1.2.
                    return stopMagnitude + ai.targetActor.bodyInformation.radius + RAY_SPILIT_RADIUS;
                }
            }
            /// <summary>
            /// Seconds spent in local states 1 and 2. Once it exceeds homingTime, the charge ends.
            /// </summary>
            public float thinkTimer { get; set; }
            //
            private DataTableAct.ID thinkActID;
            /// <summary>
            /// Set when the short forward cast hits something other than the target. It stays set
            /// for the rest of this state.
            /// </summary>
            private bool isOtherHit;
            //--------------------------------------

            public ThinkAttack01Custom() : base(ThinkMode.Attack01)
            {
            }

            //--------------------------------------

            //
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
                thinkTimer = 0f;
                // The first Attack01 id is played directly, because this override replaces the
                // base OnUpdate that would call RequestAttackAct.
                thinkActID = (DataTableAct.ID) ai.aiLevelAction.Attack01[0];
                ai.actor.actPlayback.RequestAct(thinkActID, false);
                isOtherHit = false;

                speed = 0f;

                // The charge is tuned by the lottery's range group: Attack01Params give the wobble
                // delay and speed cap, and Attack02Params give the stop distance and homing time.
                delayTime = ai.RangeParameter(rangeGroup).Attack01Params[0];
                speedLimit = ai.RangeParameter(rangeGroup).Attack01Params[1];
                stopMagnitude = ai.RangeParameter(rangeGroup).Attack02Params[0];
                homingTime = ai.RangeParameter(rangeGroup).Attack02Params[1];

                currDelayTime = 0f;
            }
            //
            public override void OnUpdate(float deltaTime)
            {
                //
                if (!isLocalStateFirst && !isOtherHit && ai.actor.actPlayback.activeActID != thinkActID)
                {
                    // After the first frame, losing the charge act requests Wait, but the rest of
                    // this frame still runs.
                    ai.RequestThinkMode_Wait();
                }

                //
                if (!isOtherHit && localStateActive != 0)
                {
                    // With false, the cast runs only 0.2 from the AI toward the target, so it
                    // catches only what is directly ahead.
                    isOtherHit = GetHitToTargetType(ai.myPosition, ai.targetAddOffsetYPosition, ai.actor, ai.targetActor.actorType != DataTableActorType.ID.PLAYER, false) == HitActorType.OTHER;
                    if (isOtherHit)
                    {
                        // An obstacle ahead switches to Attack03. Because isOtherHit stays true,
                        // any further update of this state returns at once.
                        ai.RequestThinkMode(ThinkMode.Attack03);
                        return;
                    }
                }
                else if (isOtherHit)
                {
                    //
                    return;
                }

                //
                var fwTargetDirection = ai.targetAddOffsetYPosition - ai.myPosition;
                Vector3 targetDirection = fwTargetDirection.normalized;

                //
                float maxDegreesDelta = 180f * delayTime;

                // Local state 0 wobbles in place until delayTime passes, 1 accelerates toward the
                // target, and 2 brakes near it and then either ends homing or falls back to 1.
                switch (localStateActive)
                {
                    case 0:
                        //
                        currDelayTime += deltaTime;
                        //
                        var tmpFuwaTargetDirection = FuwaFuwaVector(ai.fluctuation);
                        CalculateMove(ai, tmpFuwaTargetDirection, deltaTime, true);
                        if (delayTime <= currDelayTime)
                        {
                            speed = 0f;
                            // Velocity is reset to a unit vector pointing at the target, so
                            // HomingMove starts the charge already aimed and has a nonzero vector
                            // to turn. Speed restarts at 0.
                            ai.currentVelocity = targetDirection.normalized; // 勢いがあった、固め投げ

                            RequestNextLocalState();
                        }
                        // State 0 returns before the homing timer check and before HomingMove.
                        return;
                    case 1:
                    {
                        //
                        thinkTimer += deltaTime;
                        turningPerformance += deltaTime;
                        // Speed grows by ACCELERATION_SPEED per second and is capped at speedLimit
                        // times the unscaled frame time, which makes the cap a per-frame
                        // displacement. For example, 3.5 at 1/60 s caps it near 0.058, about 3.5
                        // units per second once divided by deltaTime.
                        speed += deltaTime * ACCELERATION_SPEED;
                        if (speed >= speedLimit * Time.unscaledDeltaTime)
                        {
                            speed = speedLimit * Time.unscaledDeltaTime;
                        }

                        // Inside twice the stop distance (compared squared), the charge moves on
                        // to braking.
                        var stopRadiusCubic = stopAddBodyMagnitude * 2;
                        //
                        var stopTargetDirection = ai.targetAddOffsetYPosition - ai.myPosition;
                        if (!isLocalStateFirst && stopTargetDirection.sqrMagnitude <= stopRadiusCubic * stopRadiusCubic)
                        {
                            RequestNextLocalState();
                        }
                    }
                        break;
                    case 2:
                        thinkTimer += deltaTime;
                        turningPerformance = 1f;
                        // Braking decays speed with a small drag each frame.
                        speed = speed.ExApplyDrag(DECELERATION_DRAG, deltaTime);

                        var stopRadiusCubic2 = stopAddBodyMagnitude * 2;
                        //
                        var stopTargetDirection2 = ai.targetAddOffsetYPosition - ai.myPosition;
                        // Inside the stop distance the charge ends, beyond twice that distance
                        // acceleration resumes, and in between braking continues. For example,
                        // with a stop distance of 1.2: under 1.2 ends the charge, and over 2.4
                        // returns to state 1.
                        if (!isLocalStateFirst && stopTargetDirection2.sqrMagnitude <= stopAddBodyMagnitude * stopAddBodyMagnitude)
                        {
                            EndHoming(deltaTime);
                        }
                        else if (!isLocalStateFirst && stopTargetDirection2.sqrMagnitude > stopRadiusCubic2 * stopRadiusCubic2)
                        {
                            RequestLocalState(1);
                        }
                        break;
                }

                // The homing time limit ends the charge in state 1 or 2, whatever the distance.
                if (thinkTimer > homingTime)
                {
                    EndHoming(deltaTime);
                }

                // maxDegreesDelta limits the body's turn per frame. For example, a 0.5 s delay
                // allows 90 degrees.
                HomingMove(ai, targetDirection, speed, turningPerformance, maxDegreesDelta, deltaTime);
            }

            void EndHoming(float deltaTime)
            {
                // Speed is damped once more and then handed to Attack02, together with rangeGroup,
                // through the request callback, so the coast continues at the charge's speed.
                speed = speed.ExApplyDrag(END_HOMING_DRAG, deltaTime);
                ai.RequestThinkMode(ThinkMode.Attack02, a =>
                {
                    (a as ThinkAttack02Custom).speed = speed;
                    (a as ThinkAttack02Custom).rangeGroup = rangeGroup;
                });
            }
            //
            public override void OnExit()
            {
            }

            protected override void UpdateInternal(float deltatime)
            {
            }

            //--------------------------------------
        }

        protected class ThinkAttack02Custom : ThinkAttackCustomBase
        {
            /// <summary>
            /// Coast speed received from Attack01, reduced by END_HOMING_DRAG every frame.
            /// </summary>
            public float speed { get; set; }
            //
            private const float kTurningPerformance = 1;
            private DataTableAct.ID thinkActID;

            //--------------------------------------

            public ThinkAttack02Custom() : base(ThinkMode.Attack02)
            {
            }

            //--------------------------------------

            //
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
                thinkActID = (DataTableAct.ID) ai.aiLevelAction.Attack02[0];
                ai.actor.actPlayback.RequestAct(thinkActID, false);
            }
            //
            public override void OnUpdate(float deltaTime)
            {
                // Once the coast act stops playing, the AI returns to Wait.
                if (!isLocalStateFirst && ai.actor.actPlayback.activeActID != thinkActID)
                {
                    if (ai.actor.actPlayback.activeActID != thinkActID)
                    {
                        ai.RequestThinkMode_Wait();
                    }
                }

                speed = speed.ExApplyDrag(END_HOMING_DRAG, deltaTime);

                var fwTargetDirection = ai.targetAddOffsetYPosition - ai.myPosition;
                Vector3 targetDirection = fwTargetDirection.normalized;
                // Full turning performance applies the whole measured angles toward the target,
                // while the body turns at most 5 * deltaTime degrees per frame.
                HomingMove(ai, targetDirection, speed, kTurningPerformance, 5f * deltaTime, deltaTime);
            }
            //
            public override void OnExit()
            {
            }
            protected override void UpdateInternal(float deltatime)
            {
            }
            //--------------------------------------
        }

        //--------------------------------------

        protected bool isFoundPlayer
        {
            get => _isFoundPlayer;
            set => _isFoundPlayer = value;
        }

        protected bool isCanBackSpawn
        {
            get => _isCanBackSpawn;
            set => _isCanBackSpawn = value;
        }
        //
        public Vector3 targetAddOffsetYPosition
        {
            get
            {
                var position = targetActor.transform.position;
                return new Vector3(position.x, position.y + targetActor.bodyInformation.height / 2, position.z);
            }
        }

        //--------------------------------------
        bool _isFoundPlayer = false;
        bool _isCanBackSpawn = false;

        //
        public Vector3 targetOffset { get; set; } = default;
        //
        public float fluctuation { get; set; }
        //
        public Vector3 currentVelocity { get; set; }
        // 移動できないレイ
        public float waitRayTimer { get; set; }
        /// <summary>
        /// Cast outcome: NONE when nothing qualifying is hit, TARGET when a player (or the decoy
        /// gimmick) is hit first, and OTHER when something else is in the way.
        /// </summary>
        protected enum HitActorType
        {
            NONE,
            TARGET, // ターゲット
            OTHER,
        }

        /// <summary>
        /// Sphere-casts from fromPosition toward toPosition, over either the full distance or only
        /// 0.2, then reads the work array up to hitCount and decides on the first hit that is not
        /// skipped.
        /// </summary>
        private static HitActorType GetHitToTargetType(Vector3 fromPosition, Vector3 toPosition, Actor ignoreActor, bool isTargetDecoy, bool isUseLengthTargetMagnitude = true)
        {
            var hitResult = HitActorType.NONE;

            Vector3 targetDirection = toPosition - fromPosition;
            var hitCount = RayCast3D.SphereCast(out RayCast3D.HitInfo hitInfo, fromPosition, RAY_SPILIT_RADIUS, targetDirection.normalized, isUseLengthTargetMagnitude ? targetDirection.magnitude : RAY_SPILIT_RADIUS * 2f, moveCollisionLayerMask);
            if (hitCount <= 0) return hitResult;

            RaycastHit[] hits = RayCast3D.RaycastWorkArray();
            for (var i = 0; i < hitCount; i++)
            {
                // On character layers, hits on the caster or on non-players are skipped. Any
                // player counts as TARGET, not only the AI's own target.
                if (hits[ i ].collider.gameObject.layer == (int)ConstSettings.LayerNo.Pushing ||
                    hits[ i ].collider.gameObject.layer == (int)ConstSettings.LayerNo.PhysicsCharacter)
                {
                    var targetActor = hits[ i ].rigidbody.GetComponent<Actor>();
                    if (ignoreActor == targetActor || targetActor.actorType != DataTableActorType.ID.PLAYER)
                    {
                        continue;
                    }

                    hitResult = HitActorType.TARGET;
                    break;
                }
                else
                {
                    // Every other layer ends the scan as OTHER. Gimmick layers first skip the
                    // caster and, when isTargetDecoy is set, accept the GIMMICK_CHAR_041 actor as
                    // TARGET.
                    if (hits[ i ].collider.gameObject.layer == (int)ConstSettings.LayerNo.PhysicsGimmick ||
                        hits[ i ].collider.gameObject.layer == (int)ConstSettings.LayerNo.PhysicsGimmickNoRide)
                    {
                        // The actor is taken from the collider's ActorColliderInfo, or else from
                        // the rigidbody.
                        Actor targetActor = hits[i].collider.GetComponent<ActorColliderInfo>()?.actor;
                        if (targetActor == null) targetActor = hits[i].rigidbody?.GetComponent<Actor>();

                        if (ignoreActor == targetActor)
                        {
                            continue;
                        }

                        if (isTargetDecoy)
                        {
                            if (targetActor.actorID == DataTableActor.ID.GIMMICK_CHAR_041)
                            {
                                hitResult = HitActorType.TARGET;
                                break;
                            }
                        }
                    }
                        
                    hitResult = HitActorType.OTHER;
                    break;
                }
            }

            return hitResult;
        }

        /// <summary>
        /// True only when the result is TARGET; a clear cast (NONE) also counts as unable to reach
        /// the target.
        /// </summary>
        private static bool IsCanHitToTarget(Vector3 fromPosition, Vector3 toPosition, Actor ignoreActor, bool isTargetDecoy = false)
        {
            var hitResult = GetHitToTargetType(fromPosition, toPosition, ignoreActor, isTargetDecoy);

            return hitResult == HitActorType.TARGET;
        }

        private static void CalculateMove(AIEnemySpirit ai, Vector3 targetDirection, float deltaTime, bool isRotate = false)
        {
            // ふわふわ移動用
            ai.currentVelocity = Vector3.Lerp(ai.currentVelocity, targetDirection, deltaTime);
            // currentVelocity is eased toward the wobble vector by a factor of deltaTime and used
            // as this frame's displacement. Height retention zeroes its vertical part.
            CalculateMovePosition(ai.actor, ai.myPosition, ai.myPosition + ai.currentVelocity, true, deltaTime);

            if (isRotate)
            {
                // Turns the body toward the horizontal velocity by at most 180 degrees per second.
                RotateCurrentVelocityForward(ai, 180f * deltaTime, true);
            }
        }

        // 追跡
        private static void HomingMove(AIEnemySpirit ai, Vector3 targetDirection, float speed, float turningPerformance, float maxDegreesDelta, float deltaTime)
        {
            // Measures the signed angles from the current velocity to the target direction around
            // the world Y and X axes. Both are scaled by turningPerformance clamped to 0..1, then
            // used to rotate currentVelocity.
            Vector3 currentDirection = ai.currentVelocity.normalized;
            Vector3 newTargetDirection = targetDirection;

            //
            float angle = Vector3.SignedAngle(currentDirection, newTargetDirection, Vector3.up);
            Quaternion qua = Quaternion.Euler(Vector3.SignedAngle(currentDirection, newTargetDirection, Vector3.right) * Mathf.Clamp01(turningPerformance), // x軸
                angle * Mathf.Clamp01(turningPerformance), // y軸
                0);

            // 新規ベクトルを生成
            ai.currentVelocity = qua * ai.currentVelocity;
            // The length becomes speed. CalculateMovePosition divides by deltaTime, so speed acts
            // as a per-frame displacement.
            ai.currentVelocity = ai.currentVelocity.normalized * speed;

            RotateCurrentVelocityForward(ai, maxDegreesDelta, false);

            // 移動
            CalculateMovePosition(ai.actor, ai.myPosition, ai.myPosition + ai.currentVelocity, false, deltaTime);
        }

        //
        private static void RotateCurrentVelocityForward(AIEnemySpirit ai, float maxDegreesDelta, bool isYZero = true)
        {
            // true faces the velocity with its vertical part removed, and false faces the full 3D
            // velocity. Near-zero vectors leave the rotation unchanged, which keeps LookRotation
            // from being given a zero vector.
            switch (isYZero)
            {
                case true:
                    Vector3 tmpCurrVel = ai.currentVelocity;
                    tmpCurrVel.y = 0;
                    if (tmpCurrVel.sqrMagnitude > 1e-10f) // ベクトルがゼロに近い場合は回転しない
                    {
                        Quaternion tar = Quaternion.LookRotation(tmpCurrVel.normalized, Vector3.up);
                        ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, tar, maxDegreesDelta);
                    }
                    break;
                case false:
                    if (ai.currentVelocity.sqrMagnitude > 1e-10f) // ベクトルがゼロに近い場合は回転しない
                    {
                        Quaternion tar = Quaternion.LookRotation(ai.currentVelocity.normalized, Vector3.up);
                        ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, tar, maxDegreesDelta);
                    }
                    break;
            }
        }

        // 移動計算
        public static void CalculateMovePosition(Actor actor,
            Vector3 fromPosition, Vector3 toPosition, bool isRetentionHeight, float deltaTime)
        {
            // Turns a per-frame displacement into a velocity by dividing by deltaTime. With
            // isRetentionHeight, a displacement whose squared length exceeds 2 is rescaled to
            // length 2, and y is then set to 0. For example, (0.03, 0.1, 0) at dt 0.02 gives (1.5,
            // 0, 0).
            Vector3 targetDirection = toPosition - fromPosition;
            float heightY = 0f;
            //
            if (isRetentionHeight)
            {
                if (targetDirection.sqrMagnitude > 2f)
                {
                    targetDirection = targetDirection.normalized * 2f;
                }

                targetDirection.y = heightY;
            }

            actor.actPlayback.actVelocity = targetDirection * 1f / deltaTime;
        }
        //
        private bool UpdateDeadAction()
        {
            // While the dead act state is active, the normal update is skipped. On the act's first
            // frame, the request argument is added to the rigidbody velocity and the act velocity
            // is cleared.
            if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
            {
                if (actor.actPlayback.isActFirst)
                {
                    actor.unityRigidbody.velocity += actor.actPlayback.actRequestArg;
                    actor.actPlayback.actVelocity = Vector3.zero;
                }
                return true;
            }
            return false;
        }

        //--------------------------------------
        public override void AIInitialize(bool fromPool)
        {
            // Base initialisation runs first. The custom states and the wobble phase are set only
            // on first creation, not on reuse from a pool, while the timer and flags below are
            // reset every time.
            base.AIInitialize(fromPool);
            if (!fromPool)
            {
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());
                OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack01Custom());
                OverrideThinkMode(ThinkMode.Attack02, new ThinkAttack02Custom());

                //--------------------------------------
                fluctuation = UnityEngine.Random.Range(0f, 60f);
                currentVelocity = Vector3.zero;
            }

            // Starting at the limit makes the first line-of-sight cast happen on the first
            // eligible frame.
            waitRayTimer = WAIT_RAY_TIME;

            isCanBackSpawn = true;
            isFoundPlayer = false;
        }
        //
        public override void AIUpdate(float deltaTime)
        {
            // Dead actors skip both the base update and the wobble clock.
            if (UpdateDeadAction())
            {
                return;
            }

            base.AIUpdate(deltaTime);
            fluctuation += deltaTime;
        }
        //
        public bool InSearchRange(float range)
        {
            // The overloads that take a range compare that distance directly. The forms without
            // arguments compare squared distances from myPosition, so no square root is needed.
            return range <= aiTableRecord.searchLength;
        }
        //
        public bool InSearchRangePlayer()
        {
            if (targetActor != null)
            {
                // Without a target, the check always fails.
                return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength;
            }
            else
            {
                return false;
            }
        }
        //
        public bool InActiveRangeInit(float range)
        {
            return range <= aiTableRecord.activeRangeInit;
        }
        //
        public bool InActiveRangeInit()
        {
            // While returning home is allowed, the leash is activeRangeInit around the spawn
            // point; once returning is disabled, the leash always passes.
            if (isCanBackSpawn)
            {
                return (spawnPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit;
            }
            return true;
        }
        //
        public bool InActiveRangePlayer(float range)
        {
            return range <= aiTableRecord.activeRangePlayer;
        }

        //
        public bool InActiveRangePlayer()
        {
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
            }
            else
            {
                return false;
            }
        }
        //
        public bool InAttackRange(float range)
        {
            return range <= aiTableRecord.longRange;
        }
        //
        public bool InAttackRange()
        {
            if (targetActor != null)
            {
                // longRange serves as the attack range. For example, 4 means within 16 squared
                // units.
                return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange;
            }
            else
            {
                return false;
            }
        }
        //
        protected void RequestThinkMode_Wait()
        {
            // Wait mode and the idle act are requested together.
            RequestThinkMode(ThinkMode.Wait);
            RequestIdleAct(DataTableAct.ID.IDLE);
        }

        protected void RequestThinkMode_TryGoHome()
        {
            // Going home forgets the target, even when the AI ends up only waiting.
            isFoundPlayer = false;

            // Without idle shifting, or with returning home disabled, Wait is requested instead of
            // GoHome.
            if (!isIdleShift || !isCanBackSpawn)
            {
                RequestThinkMode_Wait();
                return;
            }

            var offset = 3f;

            // Within 3 units of the spawn point nothing is requested, and the current state keeps
            // running.
            if ((spawnPosition - myPosition).sqrMagnitude <= offset * offset)
            {
                return;
            }

            RequestThinkMode(ThinkMode.GoHome, t =>
            {
                (t as ThinkGoHomeCustom).targetPos = spawnPosition;
            });
        }

        //
        protected void RequestThinkMode_Trace()
        {
            if (!isIdleShift)
            {
                RequestThinkMode_Wait();
                return;
            }
            else
            {
                // targetLength is 80% of longRange and targetLengthSlowDown is longRange + 1. For
                // example, a longRange of 5 gives 4 and 6.
                RequestThinkMode(ThinkMode.Trace, t =>
                {
                    (t as ThinkTraceCustom).targetActor = targetActor;
                    (t as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8f;
                    (t as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1f;
                });
            }
        }
        //
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            // The lottery returns a behaviour together with the range group it came from.
            var behavior = CurrentAILotsBehavior(range, out AIRangeGroup rangeGroup);
            switch (behavior)
            {
                // Every movement outcome becomes Trace, but only while idle shifting is allowed.
                case LotsBehavior.Wait:
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    if (isIdleShift)
                    {
                        RequestThinkMode_Trace();
                    }
                    break;
                // Attack01 needs attack shifting and carries the range group into the state.
                case LotsBehavior.Attack01:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack01, a =>
                        {
                            (a as ThinkBaseClass).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                // These outcomes request nothing here, so the fallback below decides.
                case LotsBehavior.None:
                case LotsBehavior.Attack02:
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack04:
                case LotsBehavior.Attack05:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack07:
                case LotsBehavior.Attack08:
                default:
                    break;
            }

            // 何も設定されなかった場合はWAITへ
            if (thinkModeRequest == ThinkMode.None)
            {
                // If none of the cases above set a request, the AI falls back to Wait.
                RequestThinkMode_Wait();
            }
        }
        //--------------------------------------

        private static Vector3 FuwaFuwaVector(float fuwatimer)
        {
            // Builds a wobble from sines of fluctuation, counted in seconds: x and z sway 0.02 at
            // 60 and 90 degrees per second, and y combines 0.2 at 100 with 0.1 at 200 degrees per
            // second. For example, at 0.9 s, y = 0.2·sin 90° + 0.1·sin 180° = 0.2.
            return new Vector3(Mathf.Sin(Mathf.Deg2Rad * fuwatimer * 60f) * 0.02f, Mathf.Sin(Mathf.Deg2Rad * fuwatimer * 100f) * 0.2f + Mathf.Sin(Mathf.Deg2Rad * fuwatimer * 200f) * 0.1f,
                Mathf.Sin(Mathf.Deg2Rad * fuwatimer * 90f) * 0.02f);
        }
    }
}
