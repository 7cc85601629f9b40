/*
 * Runs a boss-type enemy's decisions by installing its own think states in the base AI's
 * think-mode table on a fresh (non-pool) initialization, after which those states request each
 * other. ThinkWaitRaijin is the hub. Each frame it measures the squared distance to the target and
 * sets IsFindPlayer from the active range and a forced search. An unlocked enemy that has strayed
 * too far walks back toward its spawn point; a locked-on one draws a behavior from the range
 * tables and turns it into a Trace or attack request. ThinkTraceRaijin steers along a NavMesh path
 * and hands back to Wait when a distance, timer or range rule says so. The attack states play act
 * IDs from aiLevelAction, follow whichever listed act is active, and leave for exitThinkMode when
 * an unlisted act takes over; their shared base recalls the attack ticket on exit.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Unity.Mathematics;
using DataTableAct = App.DataTableAct;
using App.ActorCartridge;
using App.AICore;
using App.AIEnemy.Utility;

namespace App.AIEnemy
{
    /// <summary>
    /// 千引
    /// </summary>
    [Serializable]
    public sealed class AIEnemyChiefRaijin : AIEnemyChiefBase
    {
        /// <summary>
        /// Set to true on every initialization. ThinkWaitRaijin clears it and requests
        /// ThinkMode.Attack04 once, the first time it reaches the attack decision while locked on,
        /// off cooldown and playing the idle act.
        /// </summary>
        private bool m_isNew = true;

        // 戦場に出てるか
        private bool m_isFindPlayer;
        /// <summary>戦場に出てるかフラグ取得更新</summary>
        public bool IsFindPlayer { get => m_isFindPlayer; set => m_isFindPlayer = value; }

        //--------------------------------------------------------------------------------
        #region Override
        /// <summary>
        /// 千引初期化
        /// </summary>
        /// <param name="fromPool">PoolObject flag</param>
        public override void AIInitialize(bool fromPool)
        {
            // Base initialization runs before anything here touches the think modes, the aim flag
            // or aiTableRecord.
            base.AIInitialize(fromPool);

            // A pooled reuse only resets the two per-life flags and installs no think overrides;
            // the overrides below are installed only when fromPool is false.
            if (fromPool)
            {
                m_isNew = true;
                // Clearing IsFindPlayer makes a reused enemy start unlocked, so ThinkWaitRaijin
                // has to get a SearchIsWithIn hit again before it will close in or attack.
                m_isFindPlayer = false;
            }
            else
            {
                // ThinkWaiting は Override 不可
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitRaijin());
                // Every Trace request below casts the new thinker with "as ThinkTraceRaijin" and
                // writes to it, so with a different type in this slot those callbacks would throw
                // a NullReferenceException.
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceRaijin());
                // Override thinker individualistically:
                OverrideThinkMode(ThinkMode.Attack01, new ThinkRoarAttack());
                // From here through Attack10, each thinker reads the aiLevelAction array with the
                // same number as its slot, so slot and table row have to stay paired when either
                // is changed.
                OverrideThinkMode(ThinkMode.Attack02, new ThinkHookAttack());
                OverrideThinkMode(ThinkMode.Attack03, new ThinkRightStraightAttack());
                OverrideThinkMode(ThinkMode.Attack05, new ThinkThrowAttack());
                OverrideThinkMode(ThinkMode.Attack06, new ThinkChargeAttack());
                OverrideThinkMode(ThinkMode.Attack07, new ThinkHipDropAttack());
                OverrideThinkMode(ThinkMode.Attack09, new Think09Attack());
                OverrideThinkMode(ThinkMode.Attack10, new Think10Attack());
                // The Attack08 slot holds the hammer thinker, which reads its acts from
                // aiLevelAction.Attack04 and its jump cap from Attack08Params. ThinkWaitRaijin
                // routes a drawn LotsBehavior.Attack04 to this slot.
                OverrideThinkMode(ThinkMode.Attack08, new ThinkHammerAttack());
            }

            // ThinkWaitRaijin later sets secondaryAnimation.aimStart to true when it locks on and
            // back to false when it loses the lock.
            actor.secondaryAnimation.aimStart = false;//どうしても見下ろし視線になるのでaimはしない

            // 最後に必ず初期化
            m_isNew = true;
            //千引用の探知ルーチンを上書き
            SearchUpdate(aiTableRecord.searchAngle, -20.0f, 20.0f, aiTableRecord.searchLength);
        }

        /// <summary>
        /// 引数のsqrLengthが千引のactiveRangePlayerの中か判定
        /// </summary>
        /// <param name="sqrLength">甚句のactiveRangePlayerと比較する値</param>
        /// <returns>千引のactiveRangePlayerの中か</returns>
        private bool IsWithInActiveRange(float sqrLength)
        {
            // Compares squared values, so the caller must pass a squared length, not a distance.
            // With activeRangePlayer 10, a squared length of 100 is inside and 100.01 is outside.
            return sqrLength <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
        }

        /// <summary>
        /// 引数のActorから千引のactiveRangePlayerの中か判定
        /// </summary>
        /// <param name="actor">判定対象になるActor</param>
        /// <returns>千引のactiveRangePlayerの中か</returns>
        private bool IsWithInActiveRange(Actor actor)
        {
            // Uses the full 3D offset including height, while the trace steering elsewhere
            // flattens offsets onto the ground plane first.
            var sqrLengthVec = actor.transform.position - myPosition;
            return sqrLengthVec.sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
        }

        /// <summary>
        /// 引数のsqrLengthが千引のlongRangeの中か判定
        /// </summary>
        /// <param name="sqrLength">千引のlongRangeと比較する値</param>
        /// <returns>千引のlongRangeの中か</returns>
        private bool IsWithInLongRange(float sqrLength)
        {
            // In ThinkWaitRaijin, longRange is the inner band. Outside it but within
            // activeRangePlayer the enemy traces closer; inside it the enemy draws an action from
            // the lots tables.
            return sqrLength <= aiTableRecord.longRange * aiTableRecord.longRange;
        }

        /// <summary>
        /// 引数のActorから千引のlongRangeの中か判定
        /// </summary>
        /// <param name="actor">判定対象になるActor</param>
        /// <returns>千引のlongRangeの中か</returns>
        private bool IsWithInLongRange(Actor actor)
        {
            // Same squared 3D comparison as the Actor overload of IsWithInActiveRange, against
            // longRange instead.
            var sqrLengthVec = actor.transform.position - myPosition;
            return sqrLengthVec.sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange;
        }
        #endregion


        #region ThinkModeClass

        /// <summary>
        /// 千引のAttack基底ThinkMode
        /// </summary>
        private abstract class ChiefRaijinAttackThinkClass : ThinkBase<AIEnemyChiefRaijin>
        {
            /// <summary>
            /// Each attack thinker derived from this class gives back its attack ticket whenever it
            /// is left, whatever mode follows. ThinkHammerAttack overrides this and still reaches
            /// it through base.OnExit.
            /// </summary>
            public override void OnExit()
            {
                ai.RecallActiveAttackTicket();
            }
        }

        /// <summary>
        /// 千引のThinkWait動作
        /// </summary>
        private class ThinkWaitRaijin : ThinkBase<AIEnemyChiefRaijin>
        {
            /// <summary>
            /// The idle act this state plays. The choice logic compares ai.activeActID against it
            /// to make sure the enemy is really idle before it picks an action.
            /// </summary>
            private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;

            /// <summary>
            /// Cooldown in seconds, set from RangeParameterBehaviorTime when a Wait behavior is
            /// drawn. While it is positive, OnUpdate counts it down and skips both the lock-on
            /// checks and any new choice, and the longRange branch of case 0 also skips choosing.
            /// Nothing in this class resets it on entry.
            /// </summary>
            public float waitTimer { get; set; } = 0;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // The null-conditional call lets callers enter Wait with a null callback, as most
                // requests in this class do.
                entryCallback?.Invoke(this);
            }

            // 通常時の更新動作
            public override void OnUpdate(float deltaTime)
            {
                // 動作のタイプをリクエストして実行するのを待たないといけない
                if (ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE) return;

                // The squared distance to the target is shared by the range checks in case 0 and
                // by the lock-loss check further down, all of which compare squared values.
                var sqrLengthVec = ai.targetPosition - ai.myPosition;
                var sqrLength = sqrLengthVec.sqrMagnitude;

                switch (localStateActive)
                {
                    case 0:
                        // While locked on and between longRange and activeRangePlayer, the enemy
                        // closes in. Example with longRange 8 and activeRangePlayer 20: a target
                        // 12 away gives sqrLength 144, which is within 400 but above 64, so Trace
                        // is requested.
                        if (ai.IsFindPlayer && ai.IsWithInActiveRange(sqrLength) && !ai.IsWithInLongRange(sqrLength))
                        {
                            // ThinkTraceRaijin.OnEntry invokes this lambda with itself before
                            // enabling the NavMesh search. targetLength longRange stops the
                            // approach at the edge of the action band, directionRotate 0 means
                            // straight pursuit, and traceTimer 0 lets the distance check end the
                            // trace at once.
                            ai.RequestThinkMode(ThinkMode.Trace,
                                a =>
                                {
                                    (a as ThinkTraceRaijin).targetActor = ai.targetActor;
                                    (a as ThinkTraceRaijin).targetLength = (a as ThinkTraceRaijin).ai.aiTableRecord.longRange;
                                    (a as ThinkTraceRaijin).targetLengthSlowDown = 2.5f;
                                    (a as ThinkTraceRaijin).directionRotate = 0.0f;
                                    (a as ThinkTraceRaijin).traceTimer = 0.0f;
                                });
                        }
                        else if (ai.IsFindPlayer && ai.IsWithInLongRange(sqrLength) && waitTimer <= 0.0f)
                        {
                            // Inside longRange and off cooldown: the real distance, not the
                            // squared one, selects the range group and the drawn behavior.
                            var midRange = math.sqrt(sqrLength);
                            var aiLotsBehavior = ai.CurrentAILotsBehavior(midRange, out var rangeGroup);

                            //召喚ゲージの確認
                            if (ai.checkEnableSummon())
                            {
                                // 召喚アクションのリクエスト
                                if (ai.isAttackShift)
                                {
                                    //chiefの召喚フラグを消す
                                    ai.clearSummonFlag();
                                    // The summon goes to ThinkMode.Attack04 with an empty
                                    // callback. The summon flag is cleared only when isAttackShift
                                    // allows the request.
                                    ai.RequestThinkMode
                                    (
                                        ThinkMode.Attack04,
                                        think =>
                                        {
                                        }
                                    );
                                }

                                // Returns whether or not the summon was requested, so an enabled
                                // summon blocks every other choice until isAttackShift lets it
                                // through.
                                return;
                            }
                            else
                            {
                                // Without a pending summon, the drawn behavior goes through the
                                // same validation as the later attack path, including the camera
                                // and ticket checks.
                                ValidateRequestThinkMode(aiLotsBehavior, rangeGroup);
                            }
                        }

                        // モード変更の必要時はスルーして待機
                        if (ai.thinkModeRequest == ThinkMode.Wait ||
                            ai.thinkModeRequest == ThinkMode.None &&
                            !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) &&
                            !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) &&
                            !ai.actor.actPlayback.isState(ActPlaybackState.State.Dead))
                        {
                            // C# binds && before ||. A pending Wait request therefore always
                            // re-requests the idle act, while having no pending request does so
                            // only when the actor is in neither a damage, dead-act nor dead state.
                            ai.RequestIdleAct(ACTION_ID, false);
                        }

                        // Once the local state leaves 0, this switch matches nothing and later
                        // updates go straight to the lock-on and choice logic below.
                        RequestNextLocalState();
                        break;
                }

                // Any request already made this frame, whether Trace, summon or attack, ends the
                // update, so the code below cannot stack a second request on top of it.
                if (ai.thinkModeRequest != ThinkMode.None) return;

                //ロックオン範囲に入らない時はタゲを外す（だが、ルーチンは継続したいので止めない）
                //ここで、targetListに対し、判定を入れて、距離が外れてたらタゲ解除をすればいい
                //戦場のOn/Off切り替えチェック
                bool IsForce = false;
                // While the cooldown runs, IsFindPlayer keeps its value and no new action is
                // chosen. For example, 1.5 seconds lasts about 90 frames at 60 fps.
                if (waitTimer > 0.0f)
                {
                    waitTimer -= deltaTime;
                    return;//クールタイム中に戦場側の判定をチェックしない
                }
                else
                {
                    // IsForce is true only when SearchIsWithIn reports a hit in info.targetList.
                    // That hit can keep or gain the lock regardless of activeRangePlayer.
                    IsForce = ai.SearchIsWithIn(App.AICore.AIBase.info.targetList, 1.0f);//強制的な継続判定
                }


                // ロックオンが消えているケース
                if (ai.IsFindPlayer && !ai.IsWithInActiveRange(sqrLength) && IsForce == false)
                {
                    // The lock is lost only when the target is outside activeRangePlayer and the
                    // search also fails; either condition alone keeps it.
                    ai.IsFindPlayer = false;
                    ai.secondaryAnimation.aimStart = false;
                }

                // ロックオンするケース
                if (!ai.IsFindPlayer && IsForce == true)
                {
                    // Gaining the lock needs a search hit; being inside activeRangePlayer alone
                    // never locks on.
                    ai.IsFindPlayer = true;
                    ai.secondaryAnimation.aimStart = true;
                }

                // ロックオンしてなければ
                if (!ai.IsFindPlayer)
                {
                    // 配置位置から離れていたら戻ってくる
                    if ((ai.spawnPosition - ai.myPosition).sqrMagnitude >
                        ai.aiTableRecord.activeRangeInit * ai.aiTableRecord.activeRangeInit)
                    {
                        // An unlocked enemy farther than activeRangeInit from spawnPosition
                        // returns home. With a null targetActor, ThinkTraceRaijin heads for
                        // spawnPosition and finishes within 2 units. Example with activeRangeInit
                        // 6: standing 7 away gives 49, above 36, so the return starts.
                        ai.RequestThinkMode(ThinkMode.Trace,
                            a =>
                            {
                                (a as ThinkTraceRaijin).targetActor = null;
                                (a as ThinkTraceRaijin).targetLength = 2.0f;
                                (a as ThinkTraceRaijin).targetLengthSlowDown = 2.5f;
                                (a as ThinkTraceRaijin).directionRotate = 0.0f;
                                (a as ThinkTraceRaijin).traceTimer = 0.0f;
                            });
                    }

                    // An unlocked enemy never attacks; it either stays in Wait or is walking home.
                    return;
                }

                // 他のアクション中なら、何もしない
                if (ai.activeActID != ACTION_ID)
                {
                    // Choices are made only while the idle act is active, so a move or attack act
                    // that is still playing keeps this state waiting.
                    return;
                }

                // 初回のみ、必殺技
                if (ai.m_isNew)
                {
                    // The flag is cleared before the request, so the opening move fires once per
                    // initialization until AIInitialize sets the flag back to true.
                    ai.m_isNew = false;
                    ai.RequestThinkMode
                    (
                        ThinkMode.Attack04,
                        null
                    );
                    return;
                }

                //召喚ゲージの確認
                if (ai.checkEnableSummon())
                {
                    // 召喚アクションのリクエスト
                    if (ai.isAttackShift)
                    {
                        //chiefの召喚フラグを消す
                        ai.clearSummonFlag();
                        // Same summon gate as in case 0. The flag is cleared only if the request
                        // goes out, and the update returns in both cases.
                        ai.RequestThinkMode
                        (
                            ThinkMode.Attack04,
                            think =>
                            {
                            }
                        );
                    }

                    return;
                }

                // 攻撃
                {
                    // CurrentAILotsBehavior takes the real distance and returns the drawn behavior
                    // together with the range group it came from.
                    var midRange = math.sqrt(sqrLength);
                    var aiLotsBehavior = ai.CurrentAILotsBehavior(midRange, out var rangeGroup);

                    // A drawn Attack04 becomes Wait when checkEnableSummonForLotsBehavior refuses
                    // it. The Wait case then sets a cooldown instead of requesting the hammer
                    // slot.
                    if (aiLotsBehavior == AIEnemyBase.LotsBehavior.Attack04 && !ai.checkEnableSummonForLotsBehavior())
                    {
                        aiLotsBehavior = AIEnemyBase.LotsBehavior.Wait;
                    }

                    ValidateRequestThinkMode(aiLotsBehavior, rangeGroup);
                }

            }

            public override void OnExit()
            {
            }

            // 動作リクエスト
            private void ValidateRequestThinkMode(AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup)
            {
                // The ticketed behaviors are Attack01 to Attack07 and Attack09 to Attack16. The
                // integer test relies on those enum members having ascending values, so adding
                // members between them changes which behaviors need a ticket.
                const int ragingAttackMin = (int)AIEnemyBase.LotsBehavior.Attack01;
                const int ragingAttackMax = (int)AIEnemyBase.LotsBehavior.Attack07;
                const int attack09 = (int)AIEnemyBase.LotsBehavior.Attack09;
                const int attack16 = (int)AIEnemyBase.LotsBehavior.Attack16;

                var requestBehavior = (int)behavior;

                // C# groups this as (Attack01..Attack07) or (Attack09..Attack16). Attack08 and
                // every move or wait behavior take the else branch and recall the ticket.
                if (requestBehavior >= ragingAttackMin && requestBehavior <= ragingAttackMax ||
                    requestBehavior >= attack09 && requestBehavior <= attack16)
                {
                    //チャージ攻撃時はMoveSideを回避する（許可制）
                    if (Utility.MoveStep.IsBehindCamera(ai))
                    {
                        // When IsBehindCamera holds, a ticketed behavior is replaced by a side
                        // step. The recursion stops only because MoveSide lies outside both
                        // ticketed ranges, which has to stay true.
                        ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
                        return;
                    }
                    // The behavior is passed by ref and may come back changed, so the switch below
                    // acts on the result of the ticket check, not on the value that was drawn.
                    ai.TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
                }
                else
                {
                    // Non-attack behaviors give back any ticket that is still held.
                    ai.RecallActiveAttackTicket();
                }

                switch (behavior)
                {
                    // Wait only sets the cooldown, and only when isIdleShift allows it. Otherwise
                    // nothing happens and the next idle update draws again.
                    case AIEnemyBase.LotsBehavior.Wait:
                        if (!ai.isIdleShift)
                        {
                            break;
                        }
                        //クールタイムを設定する
                        waitTimer = ai.RangeParameterBehaviorTime(behavior, rangeGroup);
                        break;

                    // 追跡
                    case AIEnemyBase.LotsBehavior.MoveForward:
                        if (!ai.isIdleShift)
                        {
                            break;
                        }
                        // Pursues the target down to longRange. traceTimer keeps the trace running
                        // for at least the MoveForward time of the range group before the
                        // longRange test can end it; coming within 2 units ends it regardless of
                        // the timer.
                        ai.RequestThinkMode(ThinkMode.Trace,
                            a =>
                            {
                                var trace = a as ThinkTraceRaijin;

                                trace.targetActor = ai.targetActor;
                                trace.targetLength = (a as ThinkTraceRaijin).ai.aiTableRecord.longRange;
                                trace.targetLengthSlowDown = 2.5f;
                                trace.directionRotate = 0.0f;

                                // The range group is recomputed from the distance at entry time.
                                // The behavior that this call returns is discarded and only
                                // innerRangeGroup is used.
                                trace.ai.CurrentAILotsBehavior((ai.targetPosition - (a as ThinkTraceRaijin).ai.myPosition).magnitude, out var innerRangeGroup);
                                trace.traceTimer = trace.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, innerRangeGroup);
                            });
                        break;

                    // 移動（横）
                    case AIEnemyBase.LotsBehavior.MoveSide:
                        if (!ai.isIdleShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Trace,
                            a =>
                            {
                                var trace = a as ThinkTraceRaijin;

                                trace.targetActor = ai.targetActor;
                                // A non-zero directionRotate skips the distance test in
                                // ThinkTraceRaijin, so only the expiry of traceTimer ends a side
                                // step. If the angle came back as 0, float.MaxValue squared is
                                // infinity, so the trace ends once the timer expires and the
                                // facing test passes.
                                trace.targetLength = float.MaxValue;
                                trace.targetLengthSlowDown = 2.5f;
                                trace.directionRotate = MoveStep.CalcMoveSideAngleDeg(ai);

                                trace.ai.CurrentAILotsBehavior((ai.targetPosition - (a as ThinkTraceRaijin).ai.myPosition).magnitude, out var innerRangeGroup);
                                trace.traceTimer = trace.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, innerRangeGroup);
                            });
                        break;

                    // 移動（後）
                    case AIEnemyBase.LotsBehavior.MoveBack:
                        if (!ai.isIdleShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(
                        ThinkMode.Trace,
                        a =>
                        {
                            var trace = a as ThinkTraceRaijin;

                            trace.targetActor = ai.targetActor;
                            trace.targetLength = float.MaxValue;
                            trace.targetLengthSlowDown = 2.5f;
                            // The 180 degree rotation reverses the move input, while the body
                            // keeps turning toward the next path point. The enemy therefore backs
                            // away along the path while facing down it.
                            trace.directionRotate = 180.0f;

                            trace.ai.CurrentAILotsBehavior((ai.targetPosition - (a as ThinkTraceRaijin).ai.myPosition).magnitude, out var innerRangeGroup);
                            trace.traceTimer = trace.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, innerRangeGroup);
                        });
                        break;

                    // 攻撃x7
                    case AIEnemyBase.LotsBehavior.Attack01:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        // Each attack case requests only when isAttackShift allows. Otherwise the
                        // drawn attack is dropped and the next idle update draws again.
                        ai.RequestThinkMode(ThinkMode.Attack01,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack02:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack02,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack03:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack03,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack04:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        // LotsBehavior.Attack04 requests ThinkMode.Attack08, the hammer slot. Here
                        // ThinkMode.Attack04 is requested only for the opening move and the
                        // summon.
                        ai.RequestThinkMode(ThinkMode.Attack08,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack05:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack05,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack06:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        // The charge time is drawn uniformly between 2 and 3 seconds. It is how
                        // long ThinkChargeAttack keeps charging without contact before moving to
                        // the next act.
                        ai.RequestThinkMode(ThinkMode.Attack06,
                            a =>
                            {
                                (a as ThinkChargeAttack).chargeTimer = UnityEngine.Random.Range(2.0f, 3.0f);
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack07:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack07,
                            a =>
                            {
                                (a as ThinkHipDropAttack).dropCounter = (int)ai.RangeParameter(rangeGroup).Attack07Params[0];
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack08:
                        // Attack08 requests nothing. It is also outside the ticketed ranges, so
                        // its only effect is the ticket recall above.
                        break;

                    case AIEnemyBase.LotsBehavior.Attack09:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack09,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack10:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack10,
                            _ =>
                            {
                            });
                        break;

                    case AIEnemyBase.LotsBehavior.Attack11:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        // Attack11 to Attack15 request their slots with a null callback, so no
                        // fields are set on entry.
                        ai.RequestThinkMode(ThinkMode.Attack11, null);
                        break;

                    case AIEnemyBase.LotsBehavior.Attack12:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack12, null);
                        break;

                    case AIEnemyBase.LotsBehavior.Attack13:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack13, null);
                        break;

                    case AIEnemyBase.LotsBehavior.Attack14:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack14, null);
                        break;

                    case AIEnemyBase.LotsBehavior.Attack15:
                        if (!ai.isAttackShift)
                        {
                            break;
                        }
                        ai.RequestThinkMode(ThinkMode.Attack15, null);
                        break;

                    case AIEnemyBase.LotsBehavior.Attack16:

                        // Same isAttackShift gate as the other attack cases, written as a positive
                        // test.
                        if (ai.isAttackShift)
                        {
                            ai.RequestThinkMode(ThinkMode.Attack16, null);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 千引の追跡動作
        /// </summary>
        private class ThinkTraceRaijin : ThinkBase<AIEnemyChiefRaijin>
        {
            private const float TARGET_LENGTH_MIN = 2.0f;

            /// <summary>
            /// The acts that count as tracing. When none of them is active after the first local
            /// state, the trace gives up and returns to Wait.
            /// </summary>
            private readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]
            {
                DataTableAct.ID.MOVE,
            };

            /// <summary>
            /// Maximum turn speed in degrees per second. At 60 fps each frame turns at most about
            /// 0.67 degrees, so a 180 degree turn takes 4.5 seconds.
            /// </summary>
            private const float kRotationAnglePerSeconds = 40.0f;

            private const DataTableAct.ID kActionID = DataTableAct.ID.MOVE;

            /// <summary>
            /// A null value makes the trace head for spawnPosition instead of an actor. The callers
            /// set it in their entry callbacks.
            /// </summary>
            public Actor targetActor;

            /// <summary>
            /// Recomputed on every update from targetActor or spawnPosition, so a value assigned
            /// from outside is overwritten.
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;

            /// <summary>
            /// Radius that finishes a straight pursuit. It is compared squared, so float.MaxValue
            /// squares to infinity and always satisfies the distance part of that test.
            /// </summary>
            public float targetLength { get; set; } = 1.0f;

            /// <summary>
            /// Radius inside which the move input keeps its raw length instead of being normalized;
            /// every caller here passes 2.5.
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// Degrees about the up axis applied to the move input. Zero means pursuit and enables
            /// the distance-based finish; any other value ends the trace only when traceTimer runs
            /// out.
            /// </summary>
            public float directionRotate { get; set; }

            /// <summary>
            /// Minimum trace duration in seconds. It counts down only on updates where a next path
            /// point is found.
            /// </summary>
            public float traceTimer { get; set; } = 0.0f;


            // エントリー
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // The callback runs before the NavMesh search is enabled, so its field settings
                // are in place for the first update.
                entryCallback.Invoke(this);
                // Paired with OnExit, which disables the search whichever mode follows.
                ai.NavMeshSearchEnable(true);
                //TraceのみaimTargetWordオフセットを上方にずらす
                ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
            }

            // 通常時の更新動作
            public override void OnUpdate(float deltaTime)
            {
                // In local state 0 only the MOVE act is requested and the update ends; the
                // active-act check below runs from the next local state on.
                switch (localStateActive)
                {
                    case 0:
                        RequestNextLocalState();
                        ai.RequestIdleAct(kActionID, false);
                        return;
                }

                if (!ai.actor.actPlayback.isActiveAct(in kManagedActIDArray))
                {
                    //タゲが有効なときに一時停止を選択をしていなければ再設定するようにする。
                    ai.RequestThinkMode(ThinkMode.Wait, null);
                    // If MOVE is no longer active, the trace hands back to Wait.
                    return;
                }


                if (targetActor != null)
                {
                    // When following an actor, the goal moves with that actor on every update.
                    targetPos = targetActor.transform.position;
                    //タゲ指定があるときだけ視線追従させる
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }
                else
                {
                    // Without an actor the goal is the spawn point. A search hit on the way home
                    // requests Wait so the enemy can lock on; the update still continues, so the
                    // steering below runs once more.
                    targetPos = ai.spawnPosition;
                    //視線操作は常に切っておく
                    ai.secondaryAnimation.aimTarget = null;

                    //　戦場から出た後にtargetがいなかった場合は必ずwaitするように修正
                    if (ai.SearchIsWithIn(App.AICore.AIBase.info.targetList, 1.0f))
                    {
                        ai.RequestThinkMode(ThinkMode.Wait, null);
                    }
                }

                // 移動中なら、自分や目標から一定範囲から離れていたら待機状態に変える
                if (DataTableAct.ID.MOVE == ai.actor.actPlayback.activeActID)
                {
                    // Only while following an actor: leaving activeRangePlayer hands back to Wait,
                    // which clears IsFindPlayer unless its search still hits. The steering below
                    // still runs on this update.
                    if (targetActor != null)
                    {
                        var targetLengthVec = targetPos - ai.myPosition;
                        var sqrLenght = targetLengthVec.sqrMagnitude;

                        if (!ai.IsWithInActiveRange(sqrLenght))
                        {
                            ai.RequestThinkMode(ThinkMode.Wait, null);
                        }
                    }

                    // NavMesh計算
                    ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.0f, true);

                    // 回転取得
                    if (ai.NavMeshSearchNextPosition(out var nextPosition))
                    {
                        // Flattening the offset onto the ground plane keeps the facing rotation
                        // upright even on slopes.
                        var cross = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);

                        var toQuaternion = Quaternion.LookRotation(cross.normalized, Vector3.up);

                        // 移動量
                        {
                            var offset = nextPosition - ai.myPosition;
                            var offsetSqrMagnitude = offset.sqrMagnitude;

                            var direction = cross;
                            var directionSqrMagnitude = direction.sqrMagnitude;

                            {
                                // Turns at most kRotationAnglePerSeconds times deltaTime degrees
                                // per frame toward the path direction, whatever directionRotate
                                // is.
                                ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation, toQuaternion, kRotationAnglePerSeconds * deltaTime);
                            }

                            // 回すのを調整
                            direction = Quaternion.Euler(new Vector3(0f, directionRotate, 0f)) * direction;
                            // Expresses the rotated world direction in the actor's frame, with x
                            // along myRight and z along myForward. Facing +Z with a direction of
                            // (0,0,3) gives (0,0,3); rotated by 180 degrees it gives (0,0,-3), a
                            // backward input.
                            var cross1 = new Vector3(Vector3.Dot(direction, ai.myRight), 0.0f, Vector3.Dot(direction, ai.myForward));

                            // 目的地までの距離で減速
                            var targetLengthSlowDown = this.targetLengthSlowDown;

                            // The slowdown test uses the distance to the goal, but the raw
                            // vector's length is the flat distance to the next path point. With a
                            // slowdown of 2.5, a goal 3 away (9 above 6.25) normalizes the vector,
                            // while a goal 2 away keeps the raw length.
                            var targetLengthVec = targetPos - ai.myPosition;
                            var targetLengthVecSqrMagnitude = targetLengthVec.sqrMagnitude;
                            // Inside the targetLengthSlowDown radius the stick vector keeps its raw
                            // length and the walk eases off; outside it the vector is normalized
                            // to full input.
                            if (targetLengthVecSqrMagnitude > targetLengthSlowDown * targetLengthSlowDown)
                            {
                                cross1 = cross1.normalized;
                            }

                            // Lerpする
                            cross1 = Vector3.Lerp(ai.actor.actPlayback.actParameter, cross1, Mathf.Clamp01(deltaTime * 5.0f));
                            ai.actor.actPlayback.SetActParameter(cross1);

                            if (traceTimer > 0.0f)
                            {
                                traceTimer -= deltaTime;
                            }

                            // The distance-based finish applies only to straight pursuit, and only
                            // after NavMeshSearchIsGoalTarget reports the goal. It needs both
                            // distance and facing.
                            if (ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(directionRotate, 0.0f))
                            {
                                // Finishes when the timer has run out and the goal is inside
                                // targetLength, or when the goal is within 2 units regardless of
                                // the timer, and in both cases the facing is close. The absolute
                                // quaternion dot above 0.95 means the rotations differ by less
                                // than about 36 degrees.
                                if ((traceTimer <= 0.0f && targetLengthVecSqrMagnitude < targetLength * targetLength || targetLengthVecSqrMagnitude < 2.0f * 2.0f) &&
                                    Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, toQuaternion)) > 0.95f)//追尾完了
                                {
                                    ai.RequestThinkMode(ThinkMode.Wait, null);
                                    return;
                                }
                            }
                            else if (!Mathf.Approximately(directionRotate, 0.0f) && traceTimer <= 0.0f)
                            {
                                ai.RequestThinkMode(ThinkMode.Wait, null);
                                return;
                            }
                        }
                    }
                    // NavMesh検索失敗したケース
                    // ほぼ移動してないケースのリトライは、チェックしない
                    // ロックオンしていたらターゲットが取得できてない可能性もあるのでリトライさせない
                    else if (ai.NavMeshSearchIsSearchComplete() == -1)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait, null);
                    }
                }
            }

            // 終了処理
            public override void OnExit()
            {
                // Disables the NavMesh search that OnEntry enabled.
                ai.NavMeshSearchEnable(false);
            }
        }

        /// <summary>
        /// ロア攻撃
        /// </summary>
        private class ThinkRoarAttack : ChiefRaijinAttackThinkClass
        {
            private int m_actIndex = 0;
            private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                // Only the first entry of aiLevelAction.Attack01 is used, and the act ID is fixed
                // at entry.
                m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack01[m_actIndex];
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        // The attack act is requested once in local state 0; later updates only
                        // watch it.
                        ai.RequestAttackAct(m_actionId, false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (m_actionId != ai.actor.actPlayback.activeActID)
                {
                    // exitThinkMode is public and starts as Wait; nothing in this class changes
                    // it.
                    ai.RequestThinkMode(exitThinkMode, null);
                }
            }
        }

        /// <summary>
        /// 釣り攻撃
        /// </summary>
        private class ThinkHookAttack : ChiefRaijinAttackThinkClass
        {
            private int m_actIndex = 0;
            private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                // Same single-act pattern as ThinkRoarAttack, using the first entry of
                // aiLevelAction.Attack02.
                m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack02[m_actIndex];
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        ai.RequestAttackAct(m_actionId, false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (m_actionId != ai.actor.actPlayback.activeActID)
                {
                    ai.RequestThinkMode(exitThinkMode, null);
                }
            }
        }

        /// <summary>
        /// 右ストレート+突進
        /// </summary>
        private class ThinkRightStraightAttack : ChiefRaijinAttackThinkClass
        {
            private int m_actIndex = 0;
            private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                // Same single-act pattern as ThinkRoarAttack, using the first entry of
                // aiLevelAction.Attack03.
                m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack03[m_actIndex];
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        ai.RequestAttackAct(m_actionId, false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (m_actionId != ai.actor.actPlayback.activeActID)
                {
                    ai.RequestThinkMode(exitThinkMode, null);
                }
            }
        }

        /// <summary>
        /// ハンマー
        /// </summary>
        private class ThinkHammerAttack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// A duration of 23 frames at ConstSettings.UnitFrameRate. For example, at 30 it is
            /// about 0.77 seconds and at 60 about 0.38 seconds.
            /// </summary>
            private const float SWING_TIME = 23.0f / ConstSettings.UnitFrameRate;

            private float m_jumpTime = 0;

            /// <summary>
            /// The range group whose Attack08Params[0] caps the jump distance. It is a public field
            /// that no code in this class assigns.
            /// </summary>
            public AIEnemyBase.AIRangeGroup latestRange;

            /// <summary>
            /// Reads aiLevelAction.Attack04 fresh on each access; index 1 of it is the jump act.
            /// </summary>
            private int[] AttackArray { get => ai.aiLevelAction.Attack04; }
            private DataTableAct.ID JumpId { get => (DataTableAct.ID)AttackArray[1]; }

            private Vector3 m_targetPosition = Vector3.zero;

            private int m_actIndex = 0;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Both the jump clock and the sequence position restart on every entry.
                m_jumpTime = 0;
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        // Starts the sequence with its first listed act.
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }

                    // On the update where the jump act is first recognized, a landing point is
                    // fixed along the current forward direction. Its distance is the flat distance
                    // to the target times 1.1 times the absolute quaternion dot, capped at 1.1
                    // times Attack08Params[0].
                    if (AttackArray[m_actIndex] == (int)JumpId)
                    {
                        var direction = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
                        direction *= 1.1f;

                        var toQuaternion = Quaternion.LookRotation(direction.normalized, Vector3.up);

                        var doTCross = Quaternion.Dot(ai.actor.gameObject.transform.rotation, toQuaternion);

                        var jumpLimit = ai.RangeParameter(latestRange).Attack08Params[0];
                        jumpLimit *= 1.1f;

                        //ビヘイビア聞いてなかったけど、単発のTが取れない。2段目にしかつかない
                        //仕方なく荒業ですが、チェックを二個置く（ご指摘あればお願いします）
                        var jumpVec = ai.myForward * jumpLimit;
                        // Example with the target 5 away flat and facing it exactly (dot 1): the
                        // scaled distance is 5.5. A parameter of 4 gives a cap of 4.4, and 30.25
                        // exceeds 19.36, so landing is 4.4 ahead; a parameter of 10 lands 5.5
                        // ahead.
                        if ((direction * Mathf.Abs(doTCross)).sqrMagnitude > jumpLimit * jumpLimit)
                        {
                            m_targetPosition = ai.myPosition + jumpVec;
                        }
                        else 
                        {
                            m_targetPosition = ai.myPosition + ai.myForward * (direction * Mathf.Abs(doTCross)).magnitude;
                        }
                    }
                }

                if (ai.actor.actPlayback.activeActID == JumpId)
                {
                    // While jumping, the horizontal velocity is 2.5 times the remaining flat
                    // offset to the landing point, so it slows on approach: 4 units left gives 10
                    // per second, and 1 unit gives 2.5.
                    ai.actor.actPlayback.actVelocity = Vector3.ProjectOnPlane(m_targetPosition - ai.myPosition, Vector3.up) * 2.5f;
                    // The jump clock runs only while the jump act is active and is reset only in
                    // OnEntry.
                    m_jumpTime += deltaTime;

                    // 落下が異様に遅いので、ちょっとジャンプしたてから地面のチェック入れる
                    if (m_jumpTime >= SWING_TIME)
                    {
                        // After SWING_TIME the hit test runs: the target must be within 1.5 flat
                        // and the facing within about 51 degrees, since an absolute quaternion dot
                        // above 0.9 means half the angle is under about 25.8 degrees.
                        var direction = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
                        
                        var toQuaternion = Quaternion.LookRotation(direction.normalized, Vector3.up);
                        
                        //当たり判定も球から矩形に変更(修正できる人がいたら変えてください）
                        if (direction.sqrMagnitude < 1.5f * 1.5f && 
                            Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, toQuaternion)) > 0.9f)
                        {
                            // On a hit the sequence moves past the jump. Stepping beyond the last
                            // act ends the attack; otherwise the next listed act is requested.
                            m_actIndex++;
                            if (m_actIndex < AttackArray.Length)
                            {
                                ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                            }
                            else
                            {
                                ai.RequestThinkMode(exitThinkMode, null);
                            }
                        }
                    }
                }
                else
                {
                    // Outside the jump act, any velocity set by this state is cleared on every
                    // update.
                    ai.actor.actPlayback.actVelocity = Vector3.zero;
                }
            }

            public override void OnExit()
            {
                // The velocity is cleared before the base exit recalls the attack ticket, so no
                // jump drift carries into the next mode.
                ai.actor.actPlayback.actVelocity = Vector3.zero;
                base.OnExit();
            }
        }

        /// <summary>
        /// 投げ攻撃
        /// </summary>
        private class ThinkThrowAttack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// Reads aiLevelAction.Attack05 fresh on each access. Only the first act is requested;
            /// later acts are followed through the lookup below.
            /// </summary>
            private int[] AttackArray { get => ai.aiLevelAction.Attack05; }

            private int m_actIndex = 0;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }
                }
            }
        }

        /// <summary>
        /// 前方へ突進
        /// </summary>
        private class ThinkChargeAttack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// Seconds the charge may continue without contact. It is set by the Wait state's entry
            /// callback to between 2 and 3 seconds and is not reset here.
            /// </summary>
            public float chargeTimer { get; set; } = 0;

            private int[] AttackArray { get => ai.aiLevelAction.Attack06; }
            /// <summary>
            /// Index 1 of aiLevelAction.Attack06 is the charging act.
            /// </summary>
            private DataTableAct.ID ChargingId { get => (DataTableAct.ID)AttackArray[1]; }

            private int m_actIndex = 0;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {

                    case 0:
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // While the charging act runs, this branch replaces the list lookup and returns,
                // so only this branch advances m_actIndex during the charge.
                if (ai.actor.actPlayback.activeActID == ChargingId)
                {
                    var cross = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
                    
                    var toQuaternion = Quaternion.LookRotation(cross.normalized, Vector3.up);
                    
                    //当たる
                    if (cross.sqrMagnitude < 1.5f * 1.5f&& 
                        Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, toQuaternion)) > 0.9f)
                    {
                        m_actIndex++;
                        if (m_actIndex < AttackArray.Length)
                        {
                            ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        }
                        else
                        {
                            ai.RequestThinkMode(exitThinkMode, null);
                        }
                    }
                    //当たらない
                    else
                    {
                        // Without contact, the charge spends chargeTimer and then moves on as if
                        // it had hit. For example, 2.5 seconds lasts 150 frames at 60 fps.
                        if (chargeTimer > 0.0f)
                        {
                            chargeTimer -= deltaTime;
                        }
                        else
                        {
                            m_actIndex++;
                            if (m_actIndex < AttackArray.Length)
                            {
                                ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                            }
                            else
                            {
                                ai.RequestThinkMode(exitThinkMode, null);
                            }
                        }
                    }
                    return;
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }
                }
            }
        }

        /// <summary>
        /// なんか振り下ろす
        /// </summary>
        private class ThinkHipDropAttack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// Number of loop passes, set by the Wait state's entry callback from
            /// Attack07Params[0]. It is counted down as each pass ends.
            /// </summary>
            public int dropCounter { get; set; } = 0;

            private int[] AttackArray { get => ai.aiLevelAction.Attack07; }
            /// <summary>
            /// Indices 1 and 3 of aiLevelAction.Attack07 are the loop act and the bound act that
            /// starts another pass.
            /// </summary>
            private DataTableAct.ID LoopId { get => (DataTableAct.ID)AttackArray[1]; }
            private DataTableAct.ID BoundId { get => (DataTableAct.ID)AttackArray[3]; }

            private int m_actIndex = 0;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            /// <summary>
            /// The rising acts are the first listed act and the bound act; these get the forward
            /// drift below.
            /// </summary>
            private bool isRiseId(DataTableAct.ID id)
            {
                return (int)id == AttackArray[0] || id == BoundId;
            }
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        // Unlike the other attacks, the first act is requested only when
                        // isAttackShift allows, but the local state advances either way. Without
                        // that request the lookup below ends the attack, unless the current act
                        // happens to be in the list.
                        if (ai.isAttackShift)
                        {
                            ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        }
                        RequestNextLocalState();
                        return;
                }

                // Detects a change from the loop act to anything other than the bound act. Each
                // such change costs one pass, and while passes remain a bound is requested. With
                // dropCounter 2, the first change leaves 1 and requests a bound, and the second
                // leaves 0 and lets the sequence continue.
                if (ai.actor.actPlayback.oldActID != ai.actor.actPlayback.activeActID &&
                    ai.actor.actPlayback.oldActID == LoopId &&
                    ai.actor.actPlayback.activeActID != BoundId)
                {
                    dropCounter--;
                    if (dropCounter > 0)
                    {
                        ai.RequestAttackAct(BoundId, false);
                    }
                }

                if (isRiseId(ai.actor.actPlayback.activeActID))
                {
                    var direction = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);

                    // 80 divided by 3.67 is about 21.8, the forward speed at full facing.
                    const float jumpPower = 80.0f / 3.67f;

                    // Drift applies only while moving upward past a tiny threshold and while the
                    // target is more than 1 unit away flat. The speed scales with the absolute
                    // quaternion dot, so a target straight behind (dot about 0) gives almost none.
                    if (ai.actor.controller.characterController.verticalVelocity.y > 0.00001f && direction.sqrMagnitude > 1.0f)
                    {
                        var toQuaternion = Quaternion.LookRotation(direction.normalized, Vector3.up);

                        var doTCross = Quaternion.Dot(ai.actor.gameObject.transform.rotation, toQuaternion);

                        ai.actor.actPlayback.actVelocity = ai.myForward * jumpPower* Mathf.Abs(doTCross);       //落下タイミングを計りながら向かせつつ移動を入れる
                    }
                    else
                    {
                        // Clears the drift once the rise ends or the target is close.
                        ai.actor.actPlayback.actVelocity = Vector3.zero;
                    }
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }

                    ai.actor.actPlayback.actVelocity = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// 攻撃では無い
        /// </summary>
        private class Think09Attack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// Reads aiLevelAction.Attack09 fresh on each access and follows it with the same
            /// pattern as ThinkThrowAttack.
            /// </summary>
            private int[] AttackArray { get => ai.aiLevelAction.Attack09; }

            private int m_actIndex = 0;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }
                }
            }
        }

        /// <summary>
        /// 攻撃では無い
        /// </summary>
        private class Think10Attack : ChiefRaijinAttackThinkClass
        {
            /// <summary>
            /// Reads aiLevelAction.Attack10 fresh on each access and follows it with the same
            /// pattern as ThinkThrowAttack.
            /// </summary>
            private int[] AttackArray { get => ai.aiLevelAction.Attack10; }

            private int m_actIndex;
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                m_actIndex = 0;
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);
                        // move to next case and execute sequentially:
                        RequestNextLocalState();
                        return;
                }

                // if did respond request:
                if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                {
                    for (var cmpIndex = 0; cmpIndex < AttackArray.Length; cmpIndex++)
                    {
                        if (AttackArray[cmpIndex] == (int)ai.actor.actPlayback.activeActID)
                        {
                            m_actIndex = cmpIndex;
                            break;
                        }
                    }

                    if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
                    {
                        ai.RequestThinkMode(exitThinkMode, null);
                    }
                }
            }
        }

        #endregion
    }
}
