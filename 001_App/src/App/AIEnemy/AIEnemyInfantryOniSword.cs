/*
 * Drives a sword-wielding infantry enemy through four think states that AIInitialize installs over
 * the base ones: a wait state that decides what to do, a trace state that steers along a nav-mesh
 * path, a single attack, and a formation jump attack. States are switched by RequestThinkMode,
 * often with a callback that fills in the new state's public fields. Most states hand control back
 * to Wait when their act ends or a condition is met. Each OnUpdate uses localStateActive 0 as a
 * one-time setup step before its ongoing checks. The IsFindPlayer flag, set and cleared only
 * inside the Wait state, decides there whether the enemy engages the target or heads back toward
 * its spawn point.
 */
using System;
using UnityEngine;
using DataTableEnemyKind = App.DataTableEnemyKind;
using DataTableAct = App.DataTableAct;
using Vector3 = UnityEngine.Vector3;
using App.ActorCartridge;
using App.AICore;
using App.AIEnemy.Utility;
namespace App.AIEnemy
{
    /// <summary>
    /// Infantry enemy AI whose think states are configured in AIInitialize; the nested think
    /// classes reach this instance through ai.
    /// </summary>
    [System.Serializable]
    public class AIEnemyInfantryOniSword : AIEnemyInfantryBase
    {
        #region private-members
        /// <summary>
        /// Null when there is no layout parameter, so readers such as ThinkAttackPlatoon.OnEntry
        /// check it before reading delay, range or count values.
        /// </summary>
        private LayoutParameterEnemy.FormationAttackSword FormationAttack { get => layoutParameter != null ? layoutParameter.formationAttackSword : null; }
        /// <summary>
        /// False whenever FormationAttack is null, because the null-conditional yields null and the
        /// lifted enum comparison with null is false.
        /// </summary>
        private bool IsMovePatternUntilApproaching { get => FormationAttack?.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.UntilApproaching; }
        #endregion private-members

        #region public-members
        /// <summary>
        /// Whether the target is currently engaged; during play only ThinkWaitSword changes it, and
        /// a pooled reuse clears it.
        /// </summary>
        private bool m_isFindPlayer;
        public bool IsFindPlayer { get => m_isFindPlayer; set => m_isFindPlayer = value; }
        #endregion public-members

        #region public-AICore.AIBase-methos
        public override void AIInitialize(bool fromPool)
        {
            // Runs first, so the flag reset, the state overrides and the aim switch below take
            // precedence over anything the base sets.
            base.AIInitialize(fromPool);

            // A pooled instance already holds the custom think states from its first
            // initialisation, so only the engagement flag is cleared; a new instance starts with
            // the flag false by default and gets the state overrides instead.
            if (fromPool)
            {
                m_isFindPlayer = false;
            }
            else
            {
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitSword());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceSword());
                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack());
                OverrideThinkMode(ThinkMode.Attack08, new ThinkAttackPlatoon());
            }

            // Aiming is switched off in both paths; ThinkWaitSword turns it back on when the
            // target enters the search list.
            actor.secondaryAnimation.aimStart = false;
        }
        #endregion public-AICore.AIBase-methos

        #region public-AIEnemyInfantryOniSword-ThinkWaitSword
        /// <summary>
        /// ThinkWaitSword
        /// </summary>
        class ThinkWaitSword : ThinkBase<AIEnemyInfantryOniSword>
        {
            private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;

            /// <summary>
            /// 待機ウェイト時間
            /// </summary>
            public float waitTimer { get; set; }

            /// <summary>
            /// 入場関数
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Passes this state to any caller-supplied callback so it can configure fields
                // such as waitTimer before the first update.
                entryCallback?.Invoke(this);
            }

            /// <summary>
            /// フレーム更新関数
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                //# 入場演出待ち
                if (ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE)
                {
                    // Any pending act request, not only an entrance one, holds off every decision
                    // until it is consumed.
                    return;
                }

                //# アイドルステート関数確認
                if (false == ai.isIdleShift)
                {
                    // Nothing below runs until isIdleShift is true, including the detection
                    // updates and the waitTimer countdown.
                    return;
                }

                //# 行動ローカステート初期設定
                if (0 == localStateActive)
                {
                    //# 距離に応じて行動リクエスト
                    var targetDistanceSqr = (ai.targetPosition - ai.myPosition).sqrMagnitude;
                    // Trace case: engaged, with the target between longRange and
                    // activeRangePlayer. Squared distances avoid a square root; e.g. with
                    // activeRangePlayer 20 and longRange 5, a target 10 away gives 100, which is
                    // at most 400 and above 25, so the unit traces until it is within longRange.
                    if (ai.IsFindPlayer && targetDistanceSqr <= ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer && targetDistanceSqr > ai.aiTableRecord.longRange * ai.aiTableRecord.longRange)
                    {
                        ai.RequestThinkMode(ThinkMode.Trace, think =>
                        {
                            (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                            (think as ThinkTraceSword).targetLength = (think as ThinkTraceSword).ai.aiTableRecord.longRange;
                            (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                            (think as ThinkTraceSword).directionRotate = 0;
                            (think as ThinkTraceSword).traceTimer = 0;
                        });
                    }
                    else if (ai.IsFindPlayer && targetDistanceSqr <= ai.aiTableRecord.longRange * ai.aiTableRecord.longRange && waitTimer <= 0)
                    {
                        // Within longRange and with no wait pending, the distance goes to
                        // CurrentAILotsBehavior, whose behaviour and range group
                        // ValidateRequestThinkMode turns into a request.
                        var behavior = ai.CurrentAILotsBehavior(Mathf.Sqrt(targetDistanceSqr), out var rangeGroup);
                        ValidateRequestThinkMode(behavior, rangeGroup);
                    }
                    //# 他が指定されない場合の初期設定
                    if (ai.thinkModeRequest == ThinkMode.Wait || (ai.thinkModeRequest == ThinkMode.None && !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) && !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) && !ai.actor.actPlayback.isState(ActPlaybackState.State.Dead)))
                    {
                        // Idle is requested only when nothing else was requested, or Wait itself
                        // was, and the actor is not in a damage, dead or dead-act state, so an
                        // idle act never replaces those.
                        ai.RequestIdleAct(DataTableAct.ID.IDLE);
                    }
                    // Moving to local state 1 keeps this setup block from running again on later
                    // updates of this state.
                    RequestLocalState(1);
                }
                //## 上書き指示確認リクエスト
                if (ai.thinkModeRequest != ThinkMode.None)
                {
                    // Leaves any pending request to take effect before anything else is decided.
                    return;
                }

                //# 行動指定待ち
                if (waitTimer > 0)
                {
                    // waitTimer, set by the Wait behaviour, delays the next decision; it only
                    // counts down while idle shift holds and no request is pending, because the
                    // earlier returns skip it.
                    waitTimer -= deltaTime;
                    return;
                }

                //# 見つかった瞬間
                var isFindSearchList = ai.SearchIsWithIn(AIBase.info.targetList, 1f);
                var targetDistanceSqr2 = (ai.targetPosition - ai.myPosition).sqrMagnitude;
                //## 見つかっている時に開放する距離で開放された
                if (ai.IsFindPlayer && targetDistanceSqr2 > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer && false == isFindSearchList)
                {
                    // Release needs both conditions, so a target still in the search list stays
                    // engaged at any distance.
                    ai.IsFindPlayer = false;
                    ai.secondaryAnimation.aimStart = false;
                }
                //## 見つからない時にサーチリストに含まれた
                if (isFindSearchList)
                {
                    // Entering the search list engages the target and starts aiming at once,
                    // whatever the distance.
                    ai.IsFindPlayer = true;
                    ai.secondaryAnimation.aimStart = true;
                }

                //# 見つかっていない
                if (false == ai.IsFindPlayer)
                {
                    //## 自分の距離に着くまで追跡する
                    var spawnDistanceSqr = (ai.spawnPosition - ai.myPosition).sqrMagnitude;
                    // An unengaged unit farther than activeRangeInit from its spawn is sent back:
                    // a null targetActor makes the trace head for spawnPosition and stop within 2
                    // units. Inside that radius it simply stays in Wait.
                    if (spawnDistanceSqr > ai.aiTableRecord.activeRangeInit * ai.aiTableRecord.activeRangeInit)
                    {
                        ai.RequestThinkMode(ThinkMode.Trace, (think) =>
                        {
                            (think as ThinkTraceSword).targetActor = null;
                            (think as ThinkTraceSword).targetLength = 2f;
                            (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                            (think as ThinkTraceSword).directionRotate = 0;
                            (think as ThinkTraceSword).traceTimer = 0;
                        });
                    }
                    return;
                }

                //# 行動中
                if (ai.activeActID != DataTableAct.ID.IDLE)
                {
                    // While any non-idle act is playing, no new behaviour is drawn.
                    return;
                }

                //# 行動確立確認
                var targetDistance = (ai.targetPosition - ai.myPosition).magnitude;
                // Uses the plain distance, unlike the squared comparisons above, because
                // CurrentAILotsBehavior takes a distance.
                var behaviour = ai.CurrentAILotsBehavior(targetDistance, out var rangeGroup2);
                ValidateRequestThinkMode(behaviour, rangeGroup2);
            }

            /// <summary>
            /// 退場関数
            /// </summary>
            public override void OnExit()
            {
            }

            /// <summary>
            /// 行動確立関数
            /// </summary>
            private void ValidateRequestThinkMode(AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup)
            {
                // Maps a drawn behaviour to a request. Wait and the move cases are gated by
                // isIdleShift, Attack01 and Attack02 by isAttackShift, and Attack16 by
                // isIdleShift; a failed gate makes no request.
                switch (behavior)
                {
                    //# 待機
                    case AIEnemyBase.LotsBehavior.Wait:
                        if (ai.isIdleShift)
                        {
                            // The duration comes from the range group's parameter for Wait;
                            // ThinkWaitSword counts it down before drawing again.
                            waitTimer = ai.RangeParameterBehaviorTime(behavior, rangeGroup);
                        }
                        break;
                    //# 前に追跡
                    case AIEnemyBase.LotsBehavior.MoveForward:
                        if (ai.isIdleShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Trace, think =>
                            {
                                (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                                // The lambda receives the Trace state and re-measures the distance
                                // from the AI's current positions, so the following
                                // CurrentAILotsBehavior call, used only for its rangeGroup output,
                                // picks the range group that sets traceTimer.
                                var targetDistanceSqr = ((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).sqrMagnitude;
                                (think as ThinkTraceSword).targetLength = (think as ThinkTraceSword).ai.aiTableRecord.longRange;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                                (think as ThinkTraceSword).directionRotate = 0;
                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(Mathf.Sqrt(targetDistanceSqr), out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, rangeGroup);
                            });
                        }
                        break;
                    //# 横に追跡
                    case AIEnemyBase.LotsBehavior.MoveSide:
                        if (ai.isIdleShift)
                        {
                            // With targetLength float.MaxValue the distance-based stop in Trace
                            // can never fire, so the strafe ends when traceTimer runs out;
                            // directionRotate turns the movement sideways while the body still
                            // turns toward the path.
                            ai.RequestThinkMode(ThinkMode.Trace, think =>
                            {
                                (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                                (think as ThinkTraceSword).targetLength = float.MaxValue;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                                (think as ThinkTraceSword).directionRotate = MoveStep.CalcMoveSideAngleDeg((think as ThinkTraceSword).ai);
                                // Holds the plain distance despite its name, which is what
                                // CurrentAILotsBehavior takes.
                                var targetDistanceSqr = ((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).magnitude;
                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(targetDistanceSqr, out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                            });
                        }
                        break;
                    //# 後ろに追跡
                    case AIEnemyBase.LotsBehavior.MoveBack:
                        if (ai.isIdleShift)
                        {
                            // A 180-degree rotation makes the unit walk away from the next path
                            // point while still turning toward it; like the side move, it ends
                            // only by traceTimer.
                            ai.RequestThinkMode(ThinkMode.Trace, think =>
                            {
                                (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                                (think as ThinkTraceSword).targetLength = float.MaxValue;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                                (think as ThinkTraceSword).directionRotate = 180f;
                                var targetDistanceSqr = ((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).magnitude;
                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(targetDistanceSqr, out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, rangeGroup);
                            });
                        }
                        break;
                    //# 攻撃01
                    case AIEnemyBase.LotsBehavior.Attack01:
                        //## カメラ後ろの場合横へ変更
                        if (MoveStep.IsBehindCamera(ai))
                        {
                            // When MoveStep reports the unit behind the camera, the attack becomes
                            // a sideways move using the same range group.
                            ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                            break;
                        }
                        //## 攻撃状態
                        if (ai.isAttackShift)
                        {
                            // No callback is passed, so ThinkAttack keeps its exitThinkMode,
                            // initialised to Wait.
                            ai.RequestThinkMode(ThinkMode.Attack01, null);
                        }
                        break;
                    //# 攻撃02
                    case AIEnemyBase.LotsBehavior.Attack02:
                        //## カメラ後ろの場合横へ変更
                        if (MoveStep.IsBehindCamera(ai))
                        {
                            ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                            break;
                        }
                        //## 攻撃状態
                        if (ai.isAttackShift)
                        {
                            // Attack02 is not overridden in AIInitialize, so this requests
                            // whichever Attack02 state the AI holds.
                            ai.RequestThinkMode(ThinkMode.Attack02, null);
                        }
                        break;
                    //# 攻撃16
                    case AIEnemyBase.LotsBehavior.Attack16:
                        //## カメラ後ろの場合横へ変更
                        if (MoveStep.IsBehindCamera(ai))
                        {
                            ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                            break;
                        }
                        //## 攻撃状態
                        if (ai.isIdleShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack16, null);
                        }
                        break;
                }
            }
        }
        #endregion public-AIEnemyInfantryOniSword-ThinkWaitSword

        #region public-AIEnemyInfantryOniSword-ThinkTraceSword
        /// <summary>
        /// ThinkTraceSword
        /// </summary>
        private class ThinkTraceSword : ThinkBase<AIEnemyInfantryOniSword>
        {
            private const float TARGET_LENGTH_MIN = 2f;

            /// <summary>
            /// When null the trace heads for spawnPosition instead of an actor; set by the
            /// requesting callback.
            /// </summary>
            public Actor targetActor;

            /// <summary>
            /// ターゲットポジション
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;

            /// <summary>
            /// ターゲットと距離による方向転換
            /// </summary>
            public float targetLength { get; set; } = 1f;

            /// <summary>
            /// ターゲットと距離による方向転換
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// ターゲットの向きを無視できる方向転換
            /// </summary>
            public float directionRotate { get; set; }

            /// <summary>
            /// 追跡タイマー
            /// </summary>
            public float traceTimer { get; set; }

            /// <summary>
            /// Acts that count as this trace still running; once none of them is active the state
            /// returns to Wait.
            /// </summary>
            private readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] { DataTableAct.ID.MOVE };

            /// <summary>
            /// １秒のあたり方向転換
            /// </summary>
            private const float kRotationAnglePerSeconds = 40f;

            private const DataTableAct.ID kActionID = DataTableAct.ID.MOVE;

            /// <summary>
            /// 入場関数
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Unlike the other states, the callback is invoked without a null check, so a
                // Trace request needs one; each request in this file passes a lambda that fills
                // targetActor, the lengths, the rotation and the timer.
                entryCallback(this);
                // Path search stays enabled for the whole trace and is disabled again in OnExit.
                ai.NavMeshSearchEnable(true);
                // Raises the aim point 1.5 units above the aimed transform.
                ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
            }

            /// <summary>
            /// フレーム更新関数
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                //	## 要求行動移動リクエスト１回のみ
                if (0 == localStateActive)
                {
                    // The MOVE act is requested on the first update only; returning here means the
                    // active-act check below first runs on the next update.
                    RequestLocalState(1);
                    ai.RequestIdleAct(DataTableAct.ID.MOVE);
                    return;
                }

                //## 追跡モードが他の行動へ変更
                if (!ai.actor.actPlayback.isActiveAct(kManagedActIDArray))
                {
                    // Once MOVE is no longer active, for example after another act took over, the
                    // trace ends.
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                //ターゲット確認更新
                if (targetActor != null)
                {
                    //ターゲットが居る場合ターゲット位置ターゲット設定
                    targetPos = targetActor.transform.position;
                    // The aim follows the traced actor on every update.
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }
                else
                {
                    //ターゲットが居ない場合生成位置ターゲット設定
                    targetPos = ai.spawnPosition;
                    ai.secondaryAnimation.aimTarget = null;
                    // A unit heading home stops tracing as soon as the target enters the search
                    // list, letting Wait engage it; the rest of this update still runs.
                    if (ai.SearchIsWithIn(AIBase.info.targetList, 1f))
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                    }
                }
                // Steering only happens while MOVE is the playing act.
                if (DataTableAct.ID.MOVE == ai.actor.actPlayback.activeActID)
                {
                    //キャラクター後ろからターゲットへリクエスト位置設定
                    Vector3 nextPosition;
                    if (targetActor != null)
                    {
                        var targetDistanceSqr = targetPos - ai.myPosition;
                        // A traced actor beyond activeRangePlayer ends the trace, but the movement
                        // below still runs this update.
                        if (targetDistanceSqr.sqrMagnitude > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                    }
                    // The path is searched on every update from the current position to targetPos,
                    // so a moving target is followed.
                    ai.NavMeshSearch(ai.myPosition, targetPos);
                    // nextPosition is the next point along the path; the offset to it is flattened
                    // onto the horizontal plane before use.
                    if (ai.NavMeshSearchNextPosition(out nextPosition))
                    {
                        var next = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);
                        var nextDistanceSqr = next.sqrMagnitude;
                        var targetDistanceSqr = nextPosition - ai.myPosition;
                        // The body turns toward the next path point by at most 40 degrees per
                        // second, about 0.67 degrees in a 60 fps frame.
                        var lookRotation = Quaternion.LookRotation(next.normalized, Vector3.up);


                        //キャラクタービューの方向変更
                        ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation, lookRotation, kRotationAnglePerSeconds * deltaTime);


                        // directionRotate turns only the movement direction about the vertical
                        // axis, after the facing was set, so side and back moves walk at an angle
                        // to where the unit looks.
                        next = Quaternion.Euler(new Vector3(0f, directionRotate, 0f)) * next;
                        // Projects the world offset onto the actor's right and forward axes,
                        // giving a local (x, 0, z) move input for the act.
                        var nextDirection = new Vector3(Vector3.Dot(next, ai.myRight), 0f, Vector3.Dot(next, ai.myForward));
                        var length = (targetLength);
                        var target = (targetPos - ai.myPosition);
                        // lengthDistanceSqr measures to targetPos, not to the next path point, so
                        // the input stays unit length until the final target is within
                        // targetLengthSlowDown.
                        var lengthDistanceSqr = target.sqrMagnitude;
                        // Within targetLengthSlowDown (squared to match the squared distance) the
                        // direction is left unnormalised, so the move input shrinks as the next
                        // corner nears.
                        if (lengthDistanceSqr > targetLengthSlowDown * targetLengthSlowDown)
                        {
                            nextDirection = nextDirection.normalized;
                        }
                        // Blends the input toward the new direction by deltaTime times 5, clamped
                        // to 1; at 60 fps about 0.083 of the gap closes per frame, and a frame of
                        // 0.2 s or longer jumps straight to it.
                        nextDirection = Vector3.Lerp(ai.actor.actPlayback.actParameter, nextDirection, Mathf.Clamp01(deltaTime * 5));
                        ai.actor.actPlayback.SetActParameter(nextDirection);
                        // traceTimer only counts down while a path point exists; a zero timer from
                        // the caller lets the distance test below end the trace as soon as it is
                        // in range.
                        if (traceTimer > 0)
                        {
                            traceTimer -= deltaTime;
                        }
                        //回り込み回転緩やか停止
                        if (ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(directionRotate, 0))
                        {
                            //注Rangeの値はキャラクター移動は速度により動いてるから
                            if ((traceTimer <= 0 && lengthDistanceSqr < (length * length) || lengthDistanceSqr < 4) && Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, lookRotation)) > 0.95f)
                            {
                                // For a straight trace that reached the path goal: stop when the
                                // timer has run out and the target is within targetLength, or at
                                // any time within 2 units (4 is 2 squared), and in both cases only
                                // once facing is within about 36 degrees of the path direction,
                                // since a quaternion |dot| above 0.95 means a half-angle under
                                // 18.2 degrees.
                                ai.RequestThinkMode(ThinkMode.Wait);
                            }
                        }
                        else
                        {
                            if (false == Mathf.Approximately(directionRotate, 0) && traceTimer <= 0)
                            {
                                // A rotated move ends only by its timer, goal or not; a straight
                                // trace still short of the goal keeps going.
                                ai.RequestThinkMode(ThinkMode.Wait);
                            }
                        }
                    }
                    else
                    {
                        // With no next point, a search result of -1 returns to Wait; any other
                        // result keeps the trace waiting for a path.
                        if (ai.NavMeshSearchIsSearchComplete() == -1)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                    }
                }
            }

            /// <summary>
            /// 退場関数
            /// </summary>
            public override void OnExit()
            {
                // Pairs with NavMeshSearchEnable(true) in OnEntry.
                ai.NavMeshSearchEnable(false);
            }

        }
        #endregion public-AIEnemyInfantryOniSword-ThinkTraceSword

        #region public-AIEnemyInfantryOniSword-ThinkAttack
        /// <summary>
        /// 攻撃行動
        /// </summary>
        class ThinkAttack : ThinkBase<AIEnemyInfantryOniSword>
        {
            /// <summary>
            /// 終了後リクエスト型
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            /// <summary>
            /// Set on each entry from the first entry of aiLevelAction.Attack01, so level data
            /// decides which act this attack plays.
            /// </summary>
            private DataTableAct.ID actionID = DataTableAct.ID.NONE;

            /// <summary>
            /// 入場関数
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                actionID = (DataTableAct.ID)ai.aiLevelAction.Attack01[0];
                entryCallback?.Invoke(this);
            }

            /// <summary>
            /// フレーム更新関数
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                //# 行動ローカステート初期設定
                if (0 == localStateActive)
                {
                    //# リクエスト
                    if (ai.isAttackShift)
                    {
                        //## 行動アクト
                        ai.RequestAttackAct(actionID);
                    }

                    // The local state advances even when isAttackShift blocked the request; the
                    // act check below then ends the state on the next update unless actionID is
                    // already playing.
                    RequestNextLocalState();
                    return;
                }

                //# 行動終了確認
                if (actionID != ai.actor.actPlayback.activeActID)
                {
                    // Leaves as soon as the playing act is not actionID, which also covers an act
                    // that never started.
                    ai.RequestThinkMode(exitThinkMode);
                }
            }

            /// <summary>
            /// 退場関数
            /// </summary>
            public override void OnExit()
            {
            }
        }
        #endregion public-AIEnemyInfantryOniSword-ThinkAttack

        #region public-AIEnemyInfantryOniSword-ThinkAttackPlatoon
        /// <summary>
        /// 攻撃行動
        /// </summary>
        public class ThinkAttackPlatoon : ThinkBase<AIEnemyInfantryOniSword>
        {
            /// <summary>
            /// Seconds to wait before the first act; reloaded from the formation on entry and
            /// counted down during the DelayTime stage.
            /// </summary>
            public float delayTime = 0;

            private const float JUMP_HEIGHT_DEFAULT = 4;
            /// <summary>
            /// Base apex height used by CalcInitialVelocity, replaced on entry by the threat-level
            /// JumpHeight.
            /// </summary>
            public float jumpHeight = JUMP_HEIGHT_DEFAULT;

            /// <summary>
            /// 終了後リクエスト型
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            /// <summary>
            /// Index into AttackArray of the act currently expected to play.
            /// </summary>
            private int m_actIndex = 0;

            private Vector3 m_initialVelocity = Vector3.zero;

            /// <summary>
            /// Horizontal distance to the target, measured when the jump velocity is computed.
            /// </summary>
            private float m_targetLength = 0;

            /// <summary>
            /// Counts completed runs across re-entries. OnEntry does not reset it, so it survives
            /// each Attack08 re-request and is cleared only when the sequence finally exits.
            /// </summary>
            private int m_numRepetitions = 0;

            /// <summary>
            /// The declared order UntilApproaching, DelayTime, None matters, because OnUpdate
            /// advances from one stage to the next with ++.
            /// </summary>
            private enum WaitState { UntilApproaching, DelayTime, None }
            private WaitState m_waitState = WaitState.None;

            /// <summary>
            /// Act IDs for the sequence, taken from level data. Index 1 is treated as the jump and
            /// index 4 as the landing, so the array needs at least five entries.
            /// </summary>
            private int[] AttackArray { get => ai.aiLevelAction.Attack08; }
            private DataTableAct.ID JumpId { get => (DataTableAct.ID)AttackArray[1]; }
            private DataTableAct.ID LandingId { get => (DataTableAct.ID)AttackArray[4]; }

            /// <summary>
            /// Counted in updates, not seconds.
            /// </summary>
            private const int JUMP_WAIT_FRAME = 3;
            private int m_jumpWaitTimer;

            /// <summary>
            /// 入場関数
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Without a sword formation, one is built from the generic formationAttack; the
                // lines below then read FormationAttack and rely on that assignment.
                if (null == ai.FormationAttack)
                {
                    if (ai.layoutParameter == null)
                    {
                        // With no layout at all, the state returns to Wait before entryCallback is
                        // invoked.
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                    ai.layoutParameter.formationAttack = new LayoutParameterEnemy.FormationAttackSword(ai.layoutParameter.formationAttack);
                }

                m_actIndex = 0;
                delayTime = ai.FormationAttack.delayTime;
                jumpHeight = ai.GetThreatLevelParam(AIEnemyInfantryBase.ThreatLevelParamSword.JumpHeight);

                // Chooses the first wait stage: approach when the pattern asks for it and
                // startRange is positive, else a delay when delayTime is positive, else none. E.g.
                // pattern UntilApproaching with startRange 0 and delayTime 1 gives DelayTime.
                m_waitState = (ai.IsMovePatternUntilApproaching && (0 < ai.FormationAttack.startRange)) ? WaitState.UntilApproaching : (0 < delayTime) ? WaitState.DelayTime : WaitState.None;
                if (m_waitState != WaitState.None && ai.activeActID != DataTableAct.ID.IDLE)
                {
                    // Any waiting stage starts from idle, which the waiting branch in OnUpdate
                    // uses to detect that another act took over.
                    ai.RequestIdleAct(DataTableAct.ID.IDLE);
                }

                entryCallback?.Invoke(this);
            }

            /// <summary>
            /// フレーム更新関数
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                //# 行動ローカステート初期設定
                if (0 == localStateActive)
                {
                    if (m_waitState == WaitState.UntilApproaching)
                    {
                        //### ターゲットに近づくまで待つ
                        var targetDistanceSqr = ai.targetPosition - ai.myPosition;
                        if (targetDistanceSqr.sqrMagnitude <= ai.FormationAttack.startRange * ai.FormationAttack.startRange)
                        {
                            // Advancing lands in DelayTime, which is checked in the same update;
                            // with delayTime already zero or less it passes straight to None, and
                            // the attack starts this update.
                            m_waitState++;
                        }
                    }
                    if (m_waitState == WaitState.DelayTime)
                    {
                        //### 待機
                        if (delayTime <= 0)
                        {
                            // The check comes before the decrement, so the stage passes one update
                            // after the timer reaches zero or below.
                            m_waitState++;
                        }
                        delayTime -= deltaTime;
                    }
                    if (m_waitState == WaitState.None)
                    {
                        // Starts the sequence with the first act in AttackArray, since OnEntry set
                        // m_actIndex to 0.
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
                        RequestNextLocalState();
                    }
                    else
                    {
                        //## リクエスト状態変更待ち
                        if (ai.activeActID != DataTableAct.ID.IDLE && ai.actor.actPlayback.requestActID != DataTableAct.ID.IDLE)
                        {
                            // While waiting, the actor leaving idle with no idle request pending
                            // means another act took over, so the attack is abandoned.
                            ai.RequestThinkMode(exitThinkMode);
                            RequestNextLocalState();
                        }
                    }
                    return;
                }

                //# 攻撃08のアクトパターンの判定
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    // When the playing act is not the expected one, the array is searched for it,
                    // so the index follows whatever sequence act the playback moved on to.
                    for (int i = 0; i < AttackArray.Length; i++)
                    {
                        if (AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = i;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {

                        // The playing act is outside the sequence. During the generic LANDING act
                        // the state stays and blends velocity toward zero at a rate from 0.05 at
                        // rest to 0.5 at speed 10 or more; e.g. speed 5 gives 0.275.
                        if (ai.activeActID == DataTableAct.ID.LANDING)
                        {
                            //## 着地演出

                            float stopRate = Mathf.Lerp(0.05f, 0.5f, Mathf.Clamp01(ai.actor.actPlayback.actVelocity.magnitude / 10f));
                            //### 動きを止める
                            ai.actor.actPlayback.actVelocity = Vector3.Lerp(ai.actor.actPlayback.actVelocity, Vector3.zero, stopRate);
                            return;
                        }
                        if (ai.activeActID == DataTableAct.ID.IDLE)
                        {
                            //## 止まっている場合大丈夫か確認
                            if (ai.isIdleShift || ai.isAttackShift)
                            {
                                // Back in idle and able to act, the whole sequence restarts while
                                // the count stays below numAttacks: with numAttacks 3, the ends of
                                // runs one and two re-request Attack08 and the end of run three
                                // exits, giving three runs.
                                if (++m_numRepetitions < ai.FormationAttack.numAttacks)
                                {
                                    ai.RequestThinkMode(ThinkMode.Attack08);
                                    return;
                                }
                            }
                        }
                        //## リクエスト状態変更待ち
                        m_numRepetitions = 0;
                        ai.RequestThinkMode(exitThinkMode);
                        return;
                    }
                    else
                    {
                        //## 変更時の特殊設定

                        //## ジャンプ
                        if (ai.actor.actPlayback.activeActID == JumpId)
                        {
                            // The launch waits for the countdown below; because it is also
                            // decremented in this same update, the velocity is applied on the
                            // third update counting this one.
                            m_jumpWaitTimer = JUMP_WAIT_FRAME;
                        }

                        //## ジャンプ移動停止
                        if (ai.actor.actPlayback.activeActID == LandingId)
                        {
                            // Entering the sequence's landing act cancels the jump motion.
                            ai.actor.actPlayback.actVelocity = Vector3.zero;
                        }
                    }
                }

                //# 待機後ジャンプ放物線設置
                if (m_jumpWaitTimer > 0)
                {
                    m_jumpWaitTimer--;
                    //ターゲットとジャンプの高さを使うことで着地時は自分とターゲットは同じ高さになる
                    if (m_jumpWaitTimer <= 0)
                    {
                        // Computed at launch time from current positions, so target movement
                        // during the countdown is taken into account.
                        CalcInitialVelocity();
                        //### ジャンプ移動リクエスト
                        ai.actor.actPlayback.actVelocity = m_initialVelocity;
                    }
                }
            }

            /// <summary>
            /// 退場関数
            /// </summary>
            public override void OnExit()
            {
                // Leaves no jump or damped velocity on the playback when the state ends.
                ai.actor.actPlayback.actVelocity = Vector3.zero;
            }

            /// <summary>
            /// Builds a launch velocity that rises to apexHeight and comes down at the target's
            /// height after covering the horizontal distance to it, travelling along myForward
            /// rather than toward the target.
            /// </summary>
            private void CalcInitialVelocity()
            {
                //## リクエスト終了後ジャンプ移動
                Vector3 heightDifferencePos = ai.targetPosition - ai.myPosition;
                // Horizontal distance only; height is handled through the parabola below.
                m_targetLength = Vector3.ProjectOnPlane(heightDifferencePos, Vector3.up).magnitude;

                //## 放物線設計計算
                var apexHeight = jumpHeight;
                // Positive when the target is below the launch point.
                var targetHeight = -heightDifferencePos.y;
                //### 自分自身の重力倍率計算
                var gravityAccel = Mathf.Abs(Physics.gravity.y * ai.actor.controller.mulGravity);
                //### ターゲットよりジャンプ力が低い場合
                if (heightDifferencePos.y > 0)
                {
                    // A higher target raises the apex by the height difference, keeping the peak
                    // jumpHeight above the target.
                    apexHeight += heightDifferencePos.y;
                }

                //### 上昇時間
                var ascendTime = Mathf.Sqrt(2f * gravityAccel * apexHeight);
                //### 下降時間
                var descentTime = ((ascendTime + Mathf.Sqrt(Mathf.Pow(ascendTime, 2) + (2 * gravityAccel * (targetHeight)))) / gravityAccel);

                // ascendTime is the upward launch speed v = sqrt(2 g h) that peaks at apexHeight,
                // and descentTime is the total flight time, the later root of v t - g t²/2 = dy.
                // E.g. with g 9.81, jumpHeight 4 and a level target 10 away: v = 8.86, time = 1.81
                // s, horizontal speed 5.54.
                m_initialVelocity = ai.myForward * m_targetLength / descentTime;
                // The vertical component is that launch speed; horizontal speed stays constant in
                // flight, so the horizontal distance is covered exactly in the flight time.
                m_initialVelocity.y = ascendTime;
            }
        }
        #endregion public-AIEnemyInfantryOniSword-ThinkAttackPlatoon
    }
}
