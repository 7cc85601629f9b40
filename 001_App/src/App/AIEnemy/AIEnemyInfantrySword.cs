/*
 * Runs a sword-wielding infantry enemy AI by installing its own Wait, Trace, single-attack and
 * formation jump-attack thinks on a fresh (non-pooled) initialization. The Wait think compares the
 * squared distance to the target with table ranges, and uses the shared IsFindPlayer flag, to
 * choose between tracing the target, drawing a random behavior, or walking back to spawn. Most
 * choices go through ai.RequestThinkMode with a callback that sets ThinkTraceSword's fields when
 * that think is entered. The Trace think steers along a NavMesh path and hands control back to
 * Wait, and both attack thinks fall back to their exitThinkMode once the playing act no longer
 * matches what they expect.
 */
using App.ActorCartridge;
using UnityEngine;
using App.AICore;
using App.AIEnemy.Utility;


namespace App.AIEnemy
{
    [System.Serializable]
    public class AIEnemyInfantrySword : AIEnemyInfantryBase
    {
        /// <summary>
        /// Set whenever the Wait think's search succeeds, and cleared only when the target is
        /// beyond activeRangePlayer and the search also fails, or on a pooled reinitialization.
        /// </summary>
        private bool m_isFindPlayer = false;
        public bool IsFindPlayer { get => m_isFindPlayer; set => m_isFindPlayer = value; }

        /// <summary>
        /// Reads null when layoutParameter is null or holds no sword formation;
        /// ThinkAttackPlatoon.OnEntry handles the null case before using it.
        /// </summary>
        private LayoutParameterEnemy.FormationAttackSword FormationAttack => layoutParameter?.formationAttackSword;

        /// <summary>
        /// A null FormationAttack compares unequal to UntilApproaching, so this is false without a
        /// sword formation.
        /// </summary>
        private bool IsMovePatternUntilApproaching
            => FormationAttack?.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.UntilApproaching;

        //初期化
        public override void AIInitialize(bool fromPool)
        {
            // On a pooled reuse only the discovery flag is cleared; the think overrides are
            // installed only when fromPool is false.
            base.AIInitialize(fromPool);

            if (fromPool)
            {
                m_isFindPlayer = false;
            }
            else
            {
                // 思考のオーバーライド
                this.OverrideThinkMode(ThinkMode.Wait, new ThinkWaitSword());
                this.OverrideThinkMode(ThinkMode.Trace, new ThinkTraceSword());
                this.OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack());
                this.OverrideThinkMode(ThinkMode.Attack08, new ThinkAttackPlatoon());
            }

            // Aiming is turned off on every initialization and is turned back on only when the
            // Wait think's search succeeds.
            actor.secondaryAnimation.aimStart = false;
        }

        /// <summary>
        /// Idle decision think: its first update (local state 0) may start a trace or a random
        /// behavior and re-requests the idle act, then later updates count down waitTimer, refresh
        /// discovery and, while the idle act plays, draw a behavior through
        /// ValidateRequestThinkMode.
        /// </summary>
        private class ThinkWaitSword : ThinkBase<AIEnemyInfantrySword>
        {
            private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;

            /// <summary>
            /// Seconds during which no new behavior is drawn; set by the Wait lots behavior and
            /// counted down in OnUpdate.
            /// </summary>
            public float waitTimer { get; set; } = 0f;

            /// <summary>
            /// The callback is optional here, unlike ThinkTraceSword.OnEntry, which calls it
            /// unconditionally.
            /// </summary>
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                if (entryCallback != null)
                {
                    entryCallback(this);
                }
            }

            public override void OnUpdate(float deltaTime)
            {
                // 派生アクションが存在する場合
                if (ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE)
                {
                    // A pending derived act blocks every decision in this update, so no think
                    // request competes with it.
                    return;
                }

                if (localStateActive == 0)
                {
                    // Squared distance is compared against squared ranges; e.g. activeRangePlayer
                    // 20 and longRange 5 trace when len lies in (25, 400].
                    float len = (ai.targetPosition - ai.myPosition).sqrMagnitude;

                    // 追跡(プレイヤーを発見＆プレイヤームーブエリア外)
                    if (ai.IsFindPlayer && (len <= ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer) && (len > ai.aiTableRecord.longRange * ai.aiTableRecord.longRange)) {
                        // The trace stops at longRange from the target, with a zero direction
                        // offset and a zero traceTimer, so it can end as soon as it is within
                        // longRange and facing the path.
                        ai.RequestThinkMode( ThinkMode.Trace, (think) =>
                        {
                            (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                            (think as ThinkTraceSword).targetLength = (think as ThinkTraceSword).ai.aiTableRecord.longRange;
                            (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;

                            (think as ThinkTraceSword).directionRotate = 0f;
                            (think as ThinkTraceSword).traceTimer = 0f;
                        });
                    }
                    // プレイヤーと近い場合、ランダム行動
                    else if (ai.IsFindPlayer && (len <= ai.aiTableRecord.longRange * ai.aiTableRecord.longRange))
                    {
                        // The draw uses the real distance, Mathf.Sqrt(len), because the lots
                        // lookup is range based, not squared.
                        if (waitTimer <= 0f)
                        {
                            AIEnemyBase.AIRangeGroup rangeGroup;
                            var behavior = ai.CurrentAILotsBehavior(Mathf.Sqrt(len), out rangeGroup);
                            ValidateRequestThinkMode(behavior, rangeGroup);
                        }
                    }
                    // 基本のステートのまま更新が止まらないようにIdleを継続的に流し直す
                    if (ai.thinkModeRequest == ThinkMode.Wait || (ai.thinkModeRequest == ThinkMode.None &&
                        !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) && !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) && !ai.actor.actPlayback.isState(ActPlaybackState.State.Dead)))
                    {
                        // Skipped while damage, death or a different think request is in play, so
                        // the idle request never overrides those.
                        ai.RequestIdleAct(ACTION_ID, false);
                    }

                    // 次のステートへ移行
                    RequestLocalState(1);
                }

                // Any think request made earlier in this update, including in state 0 above, ends
                // the update here.
                if (ai.thinkModeRequest != ThinkMode.None)
                {
                    return;
                }

                // 思考待機中
                if (waitTimer > 0f)
                {
                    // The countdown can drop slightly below zero; the next update then moves on to
                    // the search.
                    waitTimer -= deltaTime;
                    return;
                }

                // The search result over the shared target list decides both losing and regaining
                // discovery below.
                bool isSearchSuccess = ai.SearchIsWithIn(AIBase.info.targetList, 1f);
                float length = (ai.targetPosition - ai.myPosition).sqrMagnitude;

                // プレーヤー(プレイヤー近くに隊員)を発見している場合
                if (ai.IsFindPlayer)
                {
                    // プレイヤーを完全に失った場合
                    if (length > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer && !isSearchSuccess)
                    {
                        // Discovery is lost only when the target is out of range and the search
                        // also fails, and aiming stops with it.
                        ai.IsFindPlayer = false;
                        ai.secondaryAnimation.aimStart = false;
                    }
                }

                // 発見時
                if (isSearchSuccess)
                {
                    // A successful search always restores discovery, even right after the block
                    // above cleared it, so it overrides the loss.
                    ai.IsFindPlayer = true;
                    ai.secondaryAnimation.aimStart = true;
                }

                // プレィヤー未確認
                if (!ai.IsFindPlayer)
                {
                    // 初期地点から移動しているか
                    Vector3 offsetFromSpawnPoint = ai.spawnPosition - ai.myPosition;
                    // Beyond activeRangeInit from spawn, a trace with a null targetActor heads to
                    // spawnPosition, because ThinkTraceSword uses spawnPosition when it has no
                    // target, and stops within 2 units.
                    if (offsetFromSpawnPoint.sqrMagnitude > ai.aiTableRecord.activeRangeInit * ai.aiTableRecord.activeRangeInit)
                    {
                        //初期地点に戻る
                        ai.RequestThinkMode(ThinkMode.Trace, (think) =>
                        {
                            (think as ThinkTraceSword).targetActor = null;
                            (think as ThinkTraceSword).targetLength = 2f;
                            (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                            (think as ThinkTraceSword).directionRotate = 0f;
                            (think as ThinkTraceSword).traceTimer = 0f;
                        });
                    }

                    // IsFindPlayer未確認の場合はここで抜ける
                    return;
                }

                // Behaviors are drawn only while the idle act is actually active; during any other
                // act the think just waits.
                if (ai.activeActID != ACTION_ID)
                {
                    return;
                }

                // Unlike the squared lengths above, the lots lookup here needs the plain distance.
                length = (ai.targetPosition - ai.myPosition).magnitude;

                // 行動をランダムで選出
                AIEnemyBase.AIRangeGroup rangeGroup2;
                var behavior2 = ai.CurrentAILotsBehavior(length, out rangeGroup2);
                ValidateRequestThinkMode(behavior2, rangeGroup2);
            }

            public override void OnExit()
            {
            }

            /// <summary>
            /// Maps a drawn behavior to a think request. The movement behaviors, Wait and Attack16
            /// are gated by isIdleShift, while Attack01, Attack02 and Attack08 are gated by
            /// isAttackShift. Unlisted behaviors, or ones whose gate is false, request nothing, so
            /// the AI stays in Wait and draws again on a later update.
            /// </summary>
            private void ValidateRequestThinkMode(AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup)
            {
                switch (behavior)
                {
                    // 待機
                    case AIEnemyBase.LotsBehavior.Wait:
                        if (ai.isIdleShift)
                        {
                            // Wait does not switch think; it only blocks further draws for the
                            // range group's behavior time.
                            waitTimer = ai.RangeParameterBehaviorTime(behavior, rangeGroup);
                        }
                        break;

                    // 前方へ移動
                    case AIEnemyBase.LotsBehavior.MoveForward:
                        if (ai.isIdleShift)
                        {
                            // The callback recomputes the range group from the distance at entry,
                            // so traceTimer comes from the MoveForward time of that group and not
                            // of the group passed in here.
                            ai.RequestThinkMode(ThinkMode.Trace, (think) =>
                            {
                                (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;
                                float len = ((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).sqrMagnitude;

                                (think as ThinkTraceSword).targetLength = (think as ThinkTraceSword).ai.aiTableRecord.longRange;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;
                                (think as ThinkTraceSword).directionRotate = 0f;

                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(Mathf.Sqrt(len), out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, rangeGroup);
                            });
                        }
                        break;

                    // 横へ移動
                    case AIEnemyBase.LotsBehavior.MoveSide:
                        if (ai.isIdleShift)
                        {
                            // A targetLength of float.MaxValue means distance never ends this
                            // trace; with a non-zero side angle it ends only when traceTimer runs
                            // out.
                            ai.RequestThinkMode(ThinkMode.Trace, (think) =>
                            {
                                (think as ThinkTraceSword).targetActor = (think as ThinkTraceSword).ai.targetActor;

                                (think as ThinkTraceSword).targetLength = float.MaxValue;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;

                                (think as ThinkTraceSword).directionRotate = MoveStep.CalcMoveSideAngleDeg((think as ThinkTraceSword).ai);
                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).magnitude, out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                            });
                        }
                        break;

                    // 後ろへ下がる
                    case AIEnemyBase.LotsBehavior.MoveBack:
                        if (ai.isIdleShift)
                        {
                            // This callback leaves targetActor unassigned, unlike forward and side
                            // moves; a 180-degree offset makes the input point away from the next
                            // path point while the body still faces it.
                            ai.RequestThinkMode(ThinkMode.Trace, (think) =>
                            {
                                (think as ThinkTraceSword).targetLength = float.MaxValue;
                                (think as ThinkTraceSword).targetLengthSlowDown = 2.5f;

                                (think as ThinkTraceSword).directionRotate = 180f;
                                (think as ThinkTraceSword).ai.CurrentAILotsBehavior(((think as ThinkTraceSword).ai.targetPosition - (think as ThinkTraceSword).ai.myPosition).magnitude, out var rangeGroup);
                                (think as ThinkTraceSword).traceTimer = (think as ThinkTraceSword).ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, rangeGroup);
                            });
                        }
                        break;

                    // 攻撃
                    case AIEnemyBase.LotsBehavior.Attack01:
                        // Behind the camera, the side move is requested instead, and that move's
                        // isIdleShift gate applies rather than isAttackShift.
                        if (MoveStep.IsBehindCamera(ai))
                        {
                            // 画面内に表示するよう、サイドに回る
                            ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                        }
                        else if (ai.isAttackShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack01);
                        }
                        break;

                    case AIEnemyBase.LotsBehavior.Attack02:
                        if (MoveStep.IsBehindCamera(ai))
                        {
                            // 画面内に表示するよう、サイドに回る
                            ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                        }
                        else if (ai.isAttackShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack02);
                        }
                        break;

                    case AIEnemyBase.LotsBehavior.Attack16:
                        // Unlike the other attacks, Attack16 is gated by isIdleShift.
                        if (ai.isIdleShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack16);
                        }
                        break;

                    case AIEnemyBase.LotsBehavior.Attack08:
                        if (ai.isAttackShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack08);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves toward targetActor, or toward spawnPosition when it is null, along a NavMesh path.
        /// Its public fields are set by the entry callback before state 0 runs. It returns to Wait
        /// on arrival, on a timeout when the direction is offset, on a failed search, or when the
        /// MOVE act stops.
        /// </summary>
        private class ThinkTraceSword : ThinkBase<AIEnemyInfantrySword>
        {
            /// <summary>
            /// When null, the destination is spawnPosition and aiming is cleared.
            /// </summary>
            public ActorCartridge.Actor targetActor;
            /// <summary>
            /// Yaw offset in degrees applied only to the movement input, not to the facing; a
            /// non-zero value makes the trace end on traceTimer instead of on arrival.
            /// </summary>
            public float directionRotate { get; set; } = 0f;

            /// <summary>
            /// Seconds counted down only while the act is MOVE and a path step exists.
            /// </summary>
            public float traceTimer { get; set; } = 0f;

            /// <summary>
            /// Overwritten on every update of state 1 from targetActor or spawnPosition.
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;
            /// <summary>
            /// Arrival distance, compared squared against the squared distance to targetPos.
            /// </summary>
            public float targetLength { get; set; } = 1f;
            /// <summary>
            /// Within this distance the input is left unnormalized, so the approach slows.
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // The callback is called without a null check; every Trace request in this file
                // supplies one.
                entryCallback(this);

                // The NavMesh search stays enabled for the whole trace and is disabled in OnExit;
                // the aim point is raised 1.5 units above the target.
                ai.NavMeshSearchEnable(true);
                ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    // 思考オープン
                    case 0:
                        {
                            // The first update requests the MOVE act and switches to state 1; path
                            // following waits until MOVE becomes active.
                            RequestLocalState(1);

                            ai.RequestIdleAct(kActionID, false);
                        }
                        break;

                    // 移動処理
                    case 1:
                    default:
                        {
                            // Once isActiveAct reports that MOVE is no longer active, the trace
                            // hands back to Wait.
                            if (!ai.actor.actPlayback.isActiveAct(kManagedActIDArray))
                            {
                                ai.RequestThinkMode(ThinkMode.Wait);
                                break;
                            }

                            if (targetActor != null)
                            {
                                targetPos = targetActor.gameObject.transform.position;
                                ai.secondaryAnimation.aimTarget = targetActor.gameObject.transform;
                            }
                            else
                            {
                                targetPos = ai.spawnPosition;
                                ai.secondaryAnimation.aimTarget = null;

                                // ワールド内に隊員がいる
                                if (ai.SearchIsWithIn(AIBase.info.targetList, 1f))
                                {
                                    // With no target actor, a successful search ends the return
                                    // trip so that Wait can take over discovery.
                                    ai.RequestThinkMode(ThinkMode.Wait);
                                }
                            }

                            // Before MOVE is active, only targetPos and the aim target are
                            // refreshed.
                            if (kActionID == ai.actor.actPlayback.activeActID)
                            {
                                if (targetActor != null)
                                {
                                    Vector3 playersToMe = targetPos - ai.myPosition;
                                    // 対象のプレイヤーが範囲外の場合
                                    if (playersToMe.sqrMagnitude > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer)
                                    {
                                        // The request does not stop this update; steering below
                                        // still runs once more.
                                        ai.RequestThinkMode(ThinkMode.Wait);
                                    }
                                }

                                // The path is searched again on every update from the current
                                // position, so a moving target is followed.
                                ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1f, true);
                                if (ai.NavMeshSearchNextPosition(out var nextPosition))
                                {
                                    // The path direction is flattened onto the horizontal plane so
                                    // that the turn only changes yaw.
                                    Vector3 nextDirection = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);
                                    Vector3 rawDirection = nextPosition - ai.myPosition;

                                    Quaternion rotation = Quaternion.LookRotation(nextDirection.normalized, Vector3.up);
                                    // Turns at most 40 degrees per second, e.g. about 0.67 degrees
                                    // in a 1/60 s frame.
                                    ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation, rotation, kRotationAnglePerSeconds * deltaTime);

                                    // The offset is applied after the facing is set, so only the
                                    // input is rotated; e.g. Euler yaw 90 turns a straight-ahead
                                    // direction to the actor's right.
                                    nextDirection = Quaternion.Euler(new Vector3(0f, directionRotate, 0f)) * nextDirection;

                                    //Move入力値
                                    Vector3 input = new Vector3(Vector3.Dot(nextDirection, ai.myRight), 0f, Vector3.Dot(nextDirection, ai.myForward));

                                    Vector3 playersToMe = targetPos - ai.myPosition;
                                    float length = playersToMe.sqrMagnitude;
                                    // Full-speed input only beyond targetLengthSlowDown; closer
                                    // in, the raw smaller input slows the approach.
                                    if (length > targetLengthSlowDown * targetLengthSlowDown)
                                    {
                                        input = input.normalized;
                                    }

                                    // Eases the act parameter toward the new input at deltaTime*5
                                    // per update, e.g. 0.1 of the way at deltaTime 0.02; the clamp
                                    // keeps a long frame from overshooting.
                                    input = Vector3.Lerp(ai.actor.actPlayback.actParameter, input, Mathf.Clamp01(deltaTime * 5f));
                                    ai.actor.actPlayback.SetActParameter(input);

                                    if (traceTimer > 0f)
                                    {
                                        traceTimer -= deltaTime;
                                    }
                                    // Arrival needs a zero offset and the path goal reached. It
                                    // then needs either an expired timer within targetLength or a
                                    // distance under 2 units (4.0 squared), plus |quaternion dot|
                                    // above 0.95, which is roughly within 36 degrees of the path
                                    // direction.
                                    if (ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(directionRotate, 0f))
                                    {
                                        if (((traceTimer <= 0f && length < targetLength * targetLength) ||
                                            length < 4.0f)
                                            && Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation)) > 0.95f)
                                        {
                                            ai.RequestThinkMode(ThinkMode.Wait);
                                        }
                                    }
                                    else if (!Mathf.Approximately(directionRotate, 0f) && traceTimer <= 0f)
                                    {
                                        // Offset moves end only when traceTimer expires, never on
                                        // distance.
                                        ai.RequestThinkMode(ThinkMode.Wait);
                                    }
                                }
                                else if (ai.NavMeshSearchIsSearchComplete() == -1)
                                {
                                    // A -1 result from the search-complete query also returns
                                    // control to Wait.
                                    ai.RequestThinkMode(ThinkMode.Wait);
                                }

                            }
                        }
                        break;
                }
            }

            public override void OnExit()
            {
                // Pairs with the enable call in OnEntry.
                ai.NavMeshSearchEnable(false);
            }

            /// <summary>
            /// Degrees per second used by RotateTowards above.
            /// </summary>
            private readonly float kRotationAnglePerSeconds = 40f;

            private static readonly DataTableAct.ID kActionID = DataTableAct.ID.MOVE;
            /// <summary>
            /// The set of acts passed to isActiveAct in state 1; only MOVE is in it.
            /// </summary>
            private static readonly DataTableAct.ID[] kManagedActIDArray =
            {
                kActionID,
            };
        }

        /// <summary>
        /// Plays the first act ID in the Attack01 list once and then hands control to exitThinkMode
        /// as soon as a different act is active.
        /// </summary>
        private class ThinkAttack : ThinkBase<AIEnemyInfantrySword>
        {
            /// <summary>
            /// Wait unless an entry callback changes it.
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            private DataTableAct.ID actionID = DataTableAct.ID.NONE;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // 指定された行動種別から、アクションIDを選択する
                actionID = (DataTableAct.ID)ai.aiLevelAction.Attack01[0];
                if (entryCallback != null)
                {
                    entryCallback(this);
                }
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    // 思考オープン
                    case 0:
                        {
                            // Requested only once, after which the think moves to the checking
                            // state.
                            ai.RequestAttackAct(actionID);

                            RequestNextLocalState();
                        }
                        break;

                    // 移動処理
                    case 1:
                    default:
                        {
                            // 行動をフェイルセーフとする
                            if (actionID != ai.actor.actPlayback.activeActID)
                            {
                                // From state 1 on, any update where the active act differs from
                                // actionID ends this think.
                                ai.RequestThinkMode(exitThinkMode);
                            }
                        }
                        break;
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Formation jump attack that plays the Attack08 act sequence. It may first wait until the
        /// target is within startRange and then for delayTime. It tracks which sequence entry is
        /// playing and, a few updates after the jump act starts, sets a ballistic velocity toward
        /// the target. It repeats by requesting Attack08 again, up to numAttacks times.
        /// </summary>
        public class ThinkAttackPlatoon : ThinkBase<AIEnemyInfantrySword>
        {
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            /// <summary>
            /// Counted in updates, not seconds, between the jump act starting and the velocity
            /// being applied.
            /// </summary>
            private const int JUMP_WAIT_FRAME = 3;
            /// <summary>
            /// These indices are into Attack08; reading LandingId needs at least five entries.
            /// </summary>
            private const int kJumpIndex = 1;
            private const int kLandingIndex = 4;

            /// <summary>
            /// Read again on every access, so it follows the current aiLevelAction.
            /// </summary>
            private int[] AttackArray => ai.aiLevelAction.Attack08;
            private DataTableAct.ID JumpId => (DataTableAct.ID)AttackArray[kJumpIndex];
            /// <summary>
            /// Copied from the formation on entry and counted down in state 0.
            /// </summary>
            public float delayTime = 0f;

            /// <summary>
            /// The order matters: ++m_waitState advances UntilApproaching to DelayTime to None.
            /// </summary>
            private enum WaitState
            {
                UntilApproaching,
                DelayTime,
                None,
            }

            /// <summary>
            /// Overwritten on entry by the threat-level jump height.
            /// </summary>
            public float jumpHeight = 4f;

            private DataTableAct.ID LandingId => (DataTableAct.ID)AttackArray[kLandingIndex];

            /// <summary>
            /// Filled by CalcInitialVelocity and applied once the jump wait ends.
            /// </summary>
            private Vector3 m_initialVelocity = Vector3.zero;
            private WaitState m_waitState = WaitState.None;

            /// <summary>
            /// Index into AttackArray of the act expected to be playing; resynced when the active
            /// act changes.
            /// </summary>
            private int m_actIndex = 0;
            private float m_targetLength = 0;
            /// <summary>
            /// OnEntry leaves this untouched, so the count carries across the Attack08 re-requests
            /// made in state 1 and is cleared only on finishing.
            /// </summary>
            private int m_numRepetitions = 0;
            /// <summary>
            /// Armed to JUMP_WAIT_FRAME when the jump act becomes active.
            /// </summary>
            private int m_jumpWaitTimer = 0;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // Without a layout the think falls back to Wait and returns before invoking
                // entryCallback.
                if (ai.FormationAttack == null)
                {
                    if (ai.layoutParameter == null)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                    // Builds a sword formation from the existing formationAttack entry.
                    ai.layoutParameter.formationAttack = new LayoutParameterEnemy.FormationAttackSword(ai.layoutParameter.formationAttack);
                }

                m_actIndex = 0;
                // The sequence always restarts at its first entry on entry.
                delayTime = ai.FormationAttack.delayTime;

                jumpHeight = ai.GetThreatLevelParam<ThreatLevelParamSword>(ThreatLevelParamSword.JumpHeight);

                // e.g. an UntilApproaching pattern with startRange 6 waits on distance; otherwise
                // a delayTime of 1.5 waits on time; otherwise the attack starts on the first
                // update.
                m_waitState = ai.IsMovePatternUntilApproaching && ai.FormationAttack.startRange > 0f
                            ? WaitState.UntilApproaching
                            : delayTime > 0f
                            ? WaitState.DelayTime
                            : WaitState.None;

                // While waiting, the idle act is requested so that the state-0 check below does
                // not treat its absence as an interruption.
                if (m_waitState != WaitState.None && ai.activeActID != DataTableAct.ID.IDLE)
                {
                    ai.RequestIdleAct(DataTableAct.ID.IDLE);
                }

                if (entryCallback != null) entryCallback(this);
            }

            public override void OnUpdate(float deltaTime)
            {

                switch (localStateActive)
                {
                    // 思考オープン
                    case 0:
                        {
                            if (m_waitState == WaitState.UntilApproaching)
                            {
                                // After advancing here, the DelayTime block below runs in the same
                                // update.
                                if ((ai.targetPosition - ai.myPosition).sqrMagnitude <= ai.FormationAttack.startRange * ai.FormationAttack.startRange)
                                {
                                    ++m_waitState;
                                }
                            }
                            if (m_waitState == WaitState.DelayTime)
                            {
                                // The check comes before the decrement, so e.g. a delay of 0.05 at
                                // deltaTime 0.033 advances on the third update.
                                if (delayTime <= 0f)
                                {
                                    ++m_waitState;
                                }
                                delayTime -= deltaTime;
                            }

                            if (m_waitState == WaitState.None)
                            {
                                // Starts the sequence at m_actIndex, which is 0 after entry.
                                ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
                                RequestNextLocalState();
                            }
                            else if (ai.activeActID != DataTableAct.ID.IDLE && ai.actor.actPlayback.requestActID != DataTableAct.ID.IDLE)
                            {
                                // If a non-idle act plays during the wait and no idle act is
                                // pending, the formation attack is abandoned.
                                ai.RequestThinkMode(exitThinkMode);
                                RequestNextLocalState();
                            }
                        }
                        break;

                    // 移動処理
                    case 1:
                    default:
                        {
                            // 想定している行動でないなら、思考を切り替える
                            if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                            {
                                // 行動の再生管理としてはFailSafeだが、行動の再生管理に班が配置されると、このケースは発生する
                                for (int index = 0; index < AttackArray.Length; index++)
                                {
                                    if (AttackArray[index] == (int)ai.actor.actPlayback.activeActID)
                                    {
                                        m_actIndex = index;
                                        break;
                                    }
                                }

                                // An active act that is not in the sequence means either a LANDING
                                // slowdown, a possible repeat from idle, or the end of the attack.
                                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                                {
                                    // 着地モーションらしい
                                    if (ai.activeActID == DataTableAct.ID.LANDING)
                                    {
                                        // 徐々に止める
                                        float time = Mathf.Lerp(0.05f, 0.5f, Mathf.Clamp01(ai.actor.actPlayback.actVelocity.magnitude / 10));
                                        ai.actor.actPlayback.actVelocity = Vector3.Lerp(ai.actor.actPlayback.actVelocity, Vector3.zero, time);
                                    }
                                    else
                                    {
                                        // 再度攻撃可能か
                                        if (ai.activeActID == DataTableAct.ID.IDLE)
                                        {
                                            if (ai.isIdleShift || ai.isAttackShift)
                                            {
                                                // Pre-increment: with numAttacks 3, repeats are
                                                // requested at counts 1 and 2, and the third pass
                                                // finishes.
                                                if (++m_numRepetitions < ai.FormationAttack.numAttacks)
                                                {
                                                    ai.RequestThinkMode(ThinkMode.Attack08);
                                                    break;
                                                }
                                            }
                                        }

                                        // 終了
                                        m_numRepetitions = 0;
                                        ai.RequestThinkMode(exitThinkMode);
                                    }
                                    break;
                                }

                                // Armed only on the update where the index resyncs to the jump
                                // act, since this block runs only on a mismatch.
                                if (ai.actor.actPlayback.activeActID == JumpId)
                                {
                                    m_jumpWaitTimer = JUMP_WAIT_FRAME;
                                }

                                if (ai.actor.actPlayback.activeActID == LandingId)
                                {
                                    // The landing act in the sequence stops the body at once,
                                    // unlike the gradual LANDING blend above.
                                    ai.actor.actPlayback.actVelocity = Vector3.zero;
                                }
                            }

                            // ジャンプするまでの待機
                            if (m_jumpWaitTimer > 0)
                            {
                                // Pre-decrement: from 3, the velocity is applied on the third
                                // update after arming.
                                if (--m_jumpWaitTimer <= 0)
                                {
                                    // ジャンプする
                                    CalcInitialVelocity();
                                    ai.actor.actPlayback.actVelocity = m_initialVelocity;
                                }
                            }
                        }
                        break;
                }
            }

            public override void OnExit()
            {
                // Clears any jump velocity so it does not carry into the next think.
                ai.actor.actPlayback.actVelocity = Vector3.zero;
            }

            /// <summary>
            /// Ballistic jump: the apex sits jumpHeight above the start (raised further when the
            /// target is higher), and the flight time covers the horizontal distance. E.g. gravity
            /// 9.81, jumpHeight 4 and a level target 10 away give a vertical speed of 8.86, a
            /// duration of 1.806 and a horizontal speed of 5.54. The velocity uses myForward, so it
            /// reaches the target only when the body faces it.
            /// </summary>
            private void CalcInitialVelocity()
            {
                Vector3 spawnToTarget = ai.targetPosition - ai.myPosition;

                m_targetLength = Vector3.ProjectOnPlane(spawnToTarget, Vector3.up).magnitude;
                float ascentHeight = jumpHeight;        // 初期ジャンプの高さ  
                float descentHeight = -spawnToTarget.y;        // ターゲットまでの上昇・下降距離 (ターゲットが高い場合は、初期のジャンプから高さを足す)
                float gravity = Mathf.Abs(Physics.gravity.y * ai.actor.controller.mulGravity); // 重力加速度
                if (spawnToTarget.y > 0)
                {
                    // e.g. a target 2 units up gives an ascent of 6, a vertical speed of 10.85 and
                    // a descentHeight of -2, so the duration is (10.85+8.86)/9.81 = 2.01.
                    ascentHeight += spawnToTarget.y;
                }
                float initialVerticalVelocity = Mathf.Sqrt(2 * gravity * ascentHeight);//初速度
                // Solves v*t - g*t*t/2 = -descentHeight for the later, falling root.
                float duration = (initialVerticalVelocity + Mathf.Sqrt(Mathf.Pow(initialVerticalVelocity, 2) + 2 * gravity * descentHeight)) / gravity;
                m_initialVelocity = ai.myForward * m_targetLength / duration;
                m_initialVelocity.y = initialVerticalVelocity;
            }
        }
    }
}
