/*
 * Runs table-driven boss enemy AI: a combo think walks a list of action-unit IDs, fetches each
 * unit from AIActionList and drives it through PreEntry, OnEntry, Update, OnExit and PostExit,
 * returning to Wait when no unit is left. AIInitialize builds the action and combo dictionaries
 * and initializes the avoid, forced-evacuation and joint-battle helpers; AIUpdate then ticks them
 * each frame around base.AIUpdate. Two flags link the parts: isActEventHit is set by OnAttackHit
 * and cleared on think entry and exit, and isRequestForceEvacuated is set by
 * RequestThinkModeForceEvacuated, read when a unit starts, and cleared in PostExit. The
 * joint-battle controller turns HP events into messages and turns received messages into step
 * changes through a bit mask.
 */
using App.Core;
using System;
using System.Collections.Generic;
using App.ActorCartridge;
using App.AICore;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.AIEnemy
{
    /// <summary>
    /// 真源、真賢のAI基底
    /// </summary>
    public abstract class AIEnemyBossBase2 : AIEnemyBossBase
    {
        // AI行動の各ステップ内で使用する行動インターフェース
        public interface IAIAction
        {
            // 行動の種別を示す
            public enum ActionType
            {
                /// <summary>
                /// Idle units start with RequestIdleAct and Attack units with RequestAttackAct;
                /// only Attack units count toward ThinkAIActPlayerBase.AttackActCount.
                /// </summary>
                Idle,
                Attack,
            }

            // ステート状態
            public enum State
            {
                /// <summary>
                /// The combo player runs PreEntry and OnEntry only for a unit in None, and PostExit
                /// puts it back here, so one shared unit instance can be started again later.
                /// </summary>
                None,
                Start,      // Start 行動開始時にまとめて計算しておく
                Active,     // Active アニメ中
                ReqNextAct, // ReqNextAct アニメにリクエストを掛けて次のアニメに渡す
                End,        // End 終了
            }

            ActionType ActType { get; }

            State CurrentState { get; }

            /// <summary>
            /// OnEntry, OnExit and OnUpdate are hooks for concrete units; Update is the driver the
            /// combo player calls each frame.
            /// </summary>
            void OnEntry();

            void OnExit();

            void OnUpdate(float deltaTime);

            // -----------
            // AIから呼ぶ用

            // ActEntry前
            void PreEntry(App.AICore.IAIBase ai, App.AICore.IThinkBase think);

            // ActExit後
            void PostExit();

            // 呼び出し戻り値で有効・終了を判断できるメッソド
            bool Update(float deltaTime);
        }

        /// <summary>
        /// AI行動インターフェイスのデフォルト実装
        /// </summary>
        /// <typeparam name="TypeAI"></typeparam>
        public abstract class AIActBase<TypeAI> : AIEnemyBossBase2.IAIAction where TypeAI : AIEnemyBossBase2
        {
            /// <summary>
            /// Stored as the base type and cast on each access, so ai is null if the bound AI is
            /// not a TypeAI.
            /// </summary>
            private AIEnemyBossBase2 m_ai = null;
            public TypeAI ai { get { return m_ai as TypeAI; } }

            /// <summary>
            /// Bound in PreEntry; null if the think passed in is not a ThinkBase&lt;TypeAI&gt;.
            /// </summary>
            private App.AICore.ThinkBase<TypeAI> m_think = null;
            public App.AICore.ThinkBase<TypeAI> think { get { return m_think; } }

            /// <summary>
            /// Fixed at construction and used to look up the table row whose ActionIds fill
            /// actIdArray.
            /// </summary>
            protected readonly DataTableEnemyAIBossAction.ID aiActId = DataTableEnemyAIBossAction.ID.NONE;  // 現在の行動ID

            protected IAIAction.State m_state = IAIAction.State.None;
            public IAIAction.ActionType ActType { get { return actType; } }
            public IAIAction.State CurrentState { get { return m_state; } }

            protected readonly IAIAction.ActionType actType;

            /// <summary>
            /// Stays null if the table has no row for aiActId; Update reads actIdArray[0] in the
            /// Start step, so the row must exist and hold at least one action.
            /// </summary>
            protected DataTableAct.ID[] actIdArray;     // 再生中のアクションテーブルから変換
            protected int actIdArrayIndex = 0;          // アクションステップ

            /// <summary>
            /// Reset to NONE in PreEntry, so on the first active frame IsTriggerAct reports a
            /// change for whatever act is playing.
            /// </summary>
            protected DataTableAct.ID lastActID = DataTableAct.ID.NONE;  // 前回更新時アクションID

            /// <summary>
            /// Converts the int ActionIds of the table row into DataTableAct.ID values once, at
            /// construction, and leaves the unit in None.
            /// </summary>
            public AIActBase(DataTableEnemyAIBossAction.ID aiActionId, IAIAction.ActionType actionType = IAIAction.ActionType.Idle)
            {
                this.aiActId = aiActionId;
                this.actType = actionType;

                // 再生中のアクションテーブルから変換
                if (DataTable.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(aiActId, out var dataPack))
                {
                    actIdArray = Array.ConvertAll(dataPack.ActionIds, value => (DataTableAct.ID)value);
                }
                m_state = IAIAction.State.None;
            }

            /// <summary>
            /// Binds the AI and think for this run and moves to Start, so the next Update issues
            /// the request for actIdArray[0].
            /// </summary>
            public void PreEntry(App.AICore.IAIBase ai, App.AICore.IThinkBase think)
            {
                this.m_ai = ai as AIEnemyBossBase2;
                this.m_think = think as App.AICore.ThinkBase<TypeAI>;
                m_state = IAIAction.State.Start;
                lastActID = DataTableAct.ID.NONE;
            }
            /// <summary>
            /// Back in None, the same instance can be entered again. Clearing
            /// isRequestForceEvacuated here ends the system-priority start once any unit finishes.
            /// </summary>
            public void PostExit()
            {
                m_state = IAIAction.State.None;
                ai.isRequestForceEvacuated = false;
            }
            public abstract void OnEntry();
            public abstract void OnExit();
            public abstract void OnUpdate(float deltaTime);

            /// <summary>
            /// In Start it returns whether the first act request succeeded and moves to Active or
            /// End. Later it returns false and sets End once none of actIdArray is playing, else
            /// runs OnUpdate and returns true. The combo player ignores the return value and reads
            /// CurrentState instead.
            /// </summary>
            public bool Update(float deltaTime)
            {
                // 開始
                if (m_state == IAIAction.State.Start)
                {
                    // Starts true so that the branch where actIdArray[0] is already playing counts
                    // as a success without a request.
                    bool successOfActiveRequest = true;

                    // 緊急回避要求がかかっている場合は生存していればアニメの再生を行う
                    if (ai.isRequestForceEvacuated)
                    {
                        // A dead actor cannot start the unit, so the unit goes straight to End.
                        if (ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                        {
                            successOfActiveRequest = false;
                        }
                        else
                        {
                            // During a forced evacuation the first act is requested with System
                            // priority, so it can start while the actor is in damage states.
                            ActorActPlayback.ActRequestPriority priority = ActorActPlayback.ActRequestPriority.System; // システム側命令優先で実行
                            successOfActiveRequest = ai.actor.actPlayback.RequestActWithPriority(actIdArray[0], priority, true);
                        }
                    }
                    else
                    {
                        // 最初のアクションIDが再生中なら実行に成功とみなす
                        if (ai.activeActID == actIdArray[0])
                        {
                            successOfActiveRequest = true;
                        }
                        else if (actType == IAIAction.ActionType.Idle)
                        {
                            successOfActiveRequest = ai.RequestIdleAct(actIdArray[0], false); // 割り込みは不可
                        }
                        else
                        {
                            successOfActiveRequest = ai.RequestAttackAct(actIdArray[0], false);
                        }
                    }

                    // A failed request sets End, so on the next frame the combo player exits this
                    // unit and moves to the next one, or stops if an interrupt is needed.
                    m_state = (successOfActiveRequest ? IAIAction.State.Active : IAIAction.State.End);

                    // 途中で挿入割り込みが掛かって実行できなかった場合
                    return successOfActiveRequest;
                }

                // リザーブ状態になったら
                if (ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
                {
                    // ReqNextAct lets the player hand over to the next unit early. End set by the
                    // check below in the same call takes precedence, because it runs later.
                    m_state = IAIAction.State.ReqNextAct;
                }

                // アニメ中断をこえて次アニメ実行
                if (!ai.actor.actPlayback.isActiveAct(actIdArray))
                {
                    // The check passes while any ID in actIdArray plays. For example, with {A, B}
                    // the unit stays alive while A flows into B and ends once a third act plays.
                    m_state = IAIAction.State.End;
                    return false;
                }

                // 処理する
                OnUpdate(deltaTime);

                // Update最後に記録
                lastActID = ai.activeActID;

                // lastActID was recorded after OnUpdate, so IsTriggerAct inside OnUpdate compares
                // against the act seen on the previous frame.
                return true;
            }

            /// <summary>
            /// Setting End makes the combo player call OnExit and PostExit on this unit in its next
            /// UpdateAct.
            /// </summary>
            protected void RequestExit()
            {
                m_state = IAIAction.State.End;
            }

            /// <summary>
            /// True on the first frame the active act differs from the one recorded at the end of
            /// the last active Update.
            /// </summary>
            protected bool IsTriggerAct()
            {
                return (lastActID != ai.activeActID);
            }

            protected bool IsActiveAct(DataTableAct.ID id)
            {
                return (id == ai.activeActID);
            }
            /// <summary>
            /// True only on the single frame when id has just become the active act, which suits
            /// one-shot work such as spawning an effect per step.
            /// </summary>
            protected bool IsTriggerActiveAct(DataTableAct.ID id)
            {
                return IsTriggerAct() && IsActiveAct(id);
            }
            /// <summary>
            /// The generic overload turns an enum value into an index, so subclasses can name the
            /// steps of actIdArray.
            /// </summary>
            protected DataTableAct.ID ActID(int index) { return actIdArray[index]; }
            protected DataTableAct.ID ActID<TyEnum>(TyEnum e) where TyEnum : Enum { return ActID(EnumUtils.EnumToInt(e)); }

        }

        /// <summary>
        /// AIのアニメを再生するだけのStateInterface
        /// </summary>
        public class ThinkAIActPlayerBase<TypeAI> : App.AICore.ThinkBase<TypeAI> where TypeAI : AIEnemyBossBase2
        {
            /// <summary>
            /// IDs of the action units in this combo, in play order; stays null if the table has no
            /// row for the ID.
            /// </summary>
            protected DataTableEnemyAIBossAction.ID[] AiActIdList; // 再生中のアクションテーブルから変換
            /// <summary>
            /// Reset to 0 on entry and advanced when a unit ends or hands over.
            /// </summary>
            protected int AiActIdListIndex = 0; // AIアクションの進行インデックス
            /// <summary>
            /// The unit in progress. Null makes the next UpdateAct fetch the unit at
            /// AiActIdListIndex.
            /// </summary>
            protected IAIAction currAiAct;
            /// <summary>
            /// -1 means not yet counted. Counting reads ai.AIActionList, so it waits until OnEntry
            /// and is kept for later entries.
            /// </summary>
            protected int AttackActCount { get; private set; } = -1;
            /// <summary>
            /// True when the combo has two or more Attack units and this AI hit a player since
            /// entry. For example, units [idle, attack, attack] give a count of 2, so a hit enables
            /// chaining.
            /// </summary>
            private bool CanChainAttackHitActs { get { return AttackActCount > 1 && ai.isActEventHit; } }
            /// <summary>
            /// Fixed at construction; used only to load AiActIdList.
            /// </summary>
            protected readonly DataTableEnemyAIBossAction.ID AiThinkAttackId = DataTableEnemyAIBossAction.ID.NONE;  // 現在の行動ID

            public ThinkAIActPlayerBase(DataTableEnemyAIBossAction.ID id)
            {
                AiThinkAttackId = id;
                // 再生中のアクションテーブルから変換
                if (DataTable.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(AiThinkAttackId, out var dataPack))
                {
                    AiActIdList = Array.ConvertAll(dataPack.ActionIds, value => (DataTableEnemyAIBossAction.ID)value);
                }
                AttackActCount = -1; // 遅延生成
            }
            /// <summary>
            /// Counts IDs that resolve in AIActionList to Attack units; NONE entries and IDs
            /// missing from the dictionary are skipped.
            /// </summary>
            private int CountAttackAct()
            {
                int cntOut = 0;
                foreach (DataTableEnemyAIBossAction.ID actId in AiActIdList)
                {
                    if (actId == DataTableEnemyAIBossAction.ID.NONE) continue;
                    if (ai.AIActionList.TryGetValue(actId, out var aiAct) && aiAct.ActType == IAIAction.ActionType.Attack)
                    {
                        cntOut++;
                    }
                }
                return cntOut;
            }
            /// <summary>
            /// Resets progress and calls the callback first. It then counts attack units once,
            /// clears the hit flag so chaining needs a hit during this run, and starts the aura
            /// effect.
            /// </summary>
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback)
            {
                // 初期化
                AiActIdListIndex = 0; // AIアクション番号もアニメと連動させる
                currAiAct = null;

                entryCallback?.Invoke(this);

                // NOTE : 遅延生成初期化
                if (AttackActCount < 0)
                {
                    AttackActCount = CountAttackAct();
                }

                // アクションヒットのプロセス初期化
                ai.isActEventHit = false;

                // 固有エフェクト開始
                ai.StartAuraEffect();
            }
            /// <summary>
            /// Dropping currAiAct means the next entry starts fresh from AiActIdListIndex, which
            /// OnEntry resets to 0.
            /// </summary>
            public override void OnExit()
            {
                // 止まったらアクションは終了したなのでいったん掃除
                currAiAct = null;

                // アクションヒットのプロセス終了
                ai.isActEventHit = false;
            }
            /// <summary>
            /// Advances the combo by one frame and returns whether a unit is still in progress.
            /// False makes OnUpdate return the AI to Wait.
            /// </summary>
            private bool UpdateAct(float deltaTime)
            {
                // When true, a unit that reaches End is not followed by the next unit and no
                // ReqNextAct hand-off happens, so the combo ends.
                bool isInterruptActRequire = CanChainAttackHitActs // 攻撃が当たるたびに強制的に移動するため
                    || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown)    // ダウン、ダメージ、スタン、被覚醒時は新たな行動を割り込む
                    || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage)
                    || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeStun)
                    || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead)
                    || ai.jointStruggleController.IsInterruptActRequest;

                // 現在処理ユニット
                IAIAction processAIAct = this.currAiAct;

                // 新規の行動を始めるとき
                if (processAIAct == null)
                {
                    // Runs on the first frame after entry; a null result, such as a NONE ID at
                    // index 0, ends the combo at once.
                    processAIAct = GetActInstance(AiActIdListIndex);
                }
                else
                {
                    // 正常流れ

                    // ユニット状態
                    IAIAction.State aiState = processAIAct.CurrentState;
                    // A finished unit is closed with OnExit and then PostExit. The next index is
                    // fetched unless an interrupt is needed, in which case the combo ends.
                    if (aiState == IAIAction.State.End)
                    {
                        // 処理ユニット終了
                        processAIAct.OnExit();
                        // PostExit returns the unit to None, so if the next index names the same
                        // instance, as in [X, X], the block below enters it again.
                        processAIAct.PostExit();
                        // 次の行動
                        processAIAct = isInterruptActRequire ? null : GetActInstance(++AiActIdListIndex);
                    }
                    // 次の行動
                    else if (!isInterruptActRequire && aiState == IAIAction.State.ReqNextAct)
                    {
                        // 次行動取得
                        IAIAction check = GetActInstance(AiActIdListIndex + 1);
                        // The hand-off happens only when a next unit exists; otherwise the current
                        // unit runs on until its acts stop and it reaches End.
                        if (check != null)
                        {
                            processAIAct.OnExit();
                            processAIAct.PostExit();
                            // The index moves only after the old unit is closed, so
                            // OnAIActionEntry below receives the index of the new unit.
                            AiActIdListIndex++;
                            processAIAct = check;
                        }
                    }
                }

                // 行動開始処理
                if (processAIAct != null && processAIAct.CurrentState == IAIAction.State.None)
                {
                    // Order matters: PreEntry binds the AI and sets Start, the hook sees the unit
                    // before its OnEntry, and the Update just below issues the first act request
                    // in the same frame.
                    processAIAct.PreEntry(ai, this);
                    OnAIActionEntry(AiActIdListIndex, processAIAct);
                    processAIAct.OnEntry();
                }
                // 処理実行
                processAIAct?.Update(deltaTime);

                // 次回処理用に記憶
                this.currAiAct = processAIAct;

                // Null here covers the end of the list, a NONE or unknown ID, and an End under
                // interrupt.
                return (processAIAct != null);
            }
            public override void OnUpdate(float deltaTime)
            {
                // On failure it may chain a follow-up attack and then requests Wait. OnUpdate
                // keeps requesting Wait on each call while UpdateAct keeps returning false.
                bool success = UpdateAct(deltaTime);
                if (success == false)
                {
                    // The follow-up attack fires only after a hit in a combo with at least two
                    // Attack units, and only while the AI is in idle or attack shift.
                    if (CanChainAttackHitActs && (ai.isIdleShift || ai.isAttackShift))
                    {
                        // 通常攻撃終了後に2段目の攻撃を発動させる
                        ai.RequestAfterAttackHitAct();
                    }

                    // 終わったら待ち移動に戻る
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
            }

            /// <summary>
            /// Returns the shared instance from AIActionList, not a new one. For example, with the
            /// list [A, NONE, B] the combo stops at index 1 and never reaches B.
            /// </summary>
            protected virtual IAIAction GetActInstance(int index)
            {
                // NOTE : 存在しない場合は終了する(意図的にインスタンス生成しない)
                if (index < AiActIdList.Length)
                {
                    DataTableEnemyAIBossAction.ID actId = AiActIdList[index];
                    if (actId != DataTableEnemyAIBossAction.ID.NONE && ai.AIActionList.TryGetValue(actId, out var intf)) return intf;
                }
                return null;
            }

            /// <summary>
            /// Hook with the list index and the unit about to run OnEntry; empty by default.
            /// </summary>
            protected virtual void OnAIActionEntry(int index, IAIAction aiAction)
            {
                // 使いやすい方がつかえ
            }
        }

        /// <summary>
        /// 何もしない思考
        /// </summary>
        private class ThinkNop : App.AICore.ThinkBase<AIEnemyBossBase>
        {
            /// <summary>
            /// Used for think-mode slots whose pattern ID is NONE: entering it immediately sends
            /// the AI back to Wait.
            /// </summary>
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback)
            {
                // 待機に戻す
                ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
            }
            public override void OnUpdate(float deltaTime)
            {
                // 処理なし
            }
            public override void OnExit()
            {
                // 処理なし
            }
        }

        /// <summary>
        /// 回避の提案
        /// </summary>
        protected class AvoidCombProcess
        {
            /// <summary>
            /// The think mode requested when the avoid proposal fires; None until
            /// ResettingThinkMode finds a match.
            /// </summary>
            private App.AICore.ThinkMode avoidThinkMode = App.AICore.ThinkMode.None;
            /// <summary>
            /// Negative means no cooldown. Update counts it down while it is above zero, and Reset
            /// reloads it from Params[0].
            /// </summary>
            private float coolTimeRemain = -1f;

            private AIEnemyBossBase2 ai;
            /// <summary>
            /// The avoid-combo row: ActionIds is indexed by act level, Params[0] is the cooldown
            /// and Params[1] the percent threshold.
            /// </summary>
            private DataTableEnemyAIBossAction.DataPack datapack;

            /// <summary>
            /// Picks the avoid-combo row by concrete AI type and falls back to the NONE row if that
            /// lookup fails.
            /// </summary>
            public void Initialize(AIEnemyBossBase2 ai)
            {
                this.ai = ai;

                DataTableEnemyAIBossAction.ID avoidCombDataId = DataTableEnemyAIBossAction.ID.NONE;
                if (ai is AIEnemyBossKenshin)
                {
                    avoidCombDataId = DataTableEnemyAIBossAction.ID.KENSHIN_AVOID_COMB;
                }
                else if (ai is AIEnemyBossShingen)
                {
                    avoidCombDataId = DataTableEnemyAIBossAction.ID.SHINGEN_AVOID_COMB;
                }
                var dt = DataTable.Instance.GetTable<DataTableEnemyAIBossAction>();
                if (!dt.TryGetData(avoidCombDataId, out datapack))
                {
                    dt.TryGetData(DataTableEnemyAIBossAction.ID.NONE, out datapack); // 初期化されてないと落とす
                }
            }

            /// <summary>
            /// Looks up the avoid combo ID for the current act level and finds its position in the
            /// level row, then uses the matching AttackModeList entry. For example, if it sits at
            /// index 2 of the level row, avoidThinkMode becomes AttackModeList[2]; with no match
            /// the mode is left unchanged.
            /// </summary>
            public void ResettingThinkMode(DataTableEnemyAIBossAction.ID level)
            {
                var currentLevel = ai.GetCurrentActLevelIndex();
                var avoidCombId = datapack.ActionIds[currentLevel];

                if (DataTable.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(level, out var dataPack))
                {
                    int listIndex = Array.FindIndex(dataPack.ActionIds, id => id == avoidCombId);
                    if (listIndex >= 0)
                    {
                        avoidThinkMode = AIEnemyBase.AttackModeList[listIndex];
                    }
                }

                // ThinkModeが更新された直後はクールタイムを解除する
                coolTimeRemain = -1;
            }

            /// <summary>
            /// Checks run in order: already avoiding, cooldown, no target, not waiting or moving,
            /// too far, target not facing this AI, nobody attacking, and a failed roll. Passing
            /// them all requests the avoid mode and starts the cooldown.
            /// </summary>
            public void Update(float deltaTime)
            {
                // 動作中
                if (IsAvoiding)
                {
                    return;
                }

                // クールタイム中
                if (coolTimeRemain > 0f)
                {
                    // The cooldown decrements only on frames when the AI is not already avoiding,
                    // so time spent in the avoid mode does not count down.
                    coolTimeRemain -= deltaTime;
                    return;
                }

                // 対象
                if (ai.targetActor == null)
                {
                    return;
                }

                // 動作中ではない
                if (!IsThinkModeWait && !IsThinkModeMove)
                {
                    return;
                }

                // 対象との位置関係
                {
                    // Points from this AI to the target and is used for both the distance test and
                    // the facing test.
                    Vector3 direction = ai.targetPosition - ai.myPosition;

                    // 対象が遠い
                    if (direction.sqrMagnitude > ai.aiTableRecord.shortRange * ai.aiTableRecord.shortRange)
                    {
                        return;
                    }

                    // 対象がこちらを向いていない
                    if (Vector3.Dot(direction.normalized, ai.targetForward) > -0.819f)
                    {
                        return;
                    }
                }

                // 成立条件
                {
                    // ターゲットが攻撃中か
                    var attackFlag = ActPlaybackState.State.ActTypeAttack | ActPlaybackState.State.ActTypeAttackFirst;
                    if (!ai.targetActor.actPlayback.isState(attackFlag))
                    {
                        // ターゲットが攻撃中でなければバディを確認する

                        var gameMgr = Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance;
                        Actor buddy = null;

                        // With no active buddy, or an empty slot, the method returns without
                        // avoiding.
                        switch (CartridgeBase<GameManager>.Instance.activeBuddy)
                        {
                            case BuddyType.A: buddy = gameMgr.buddyA; break;
                            case BuddyType.B: buddy = gameMgr.buddyB; break;
                            case BuddyType.C: buddy = gameMgr.buddyC; break;
                            default: break;
                        }

                        // 対象がNullか
                        if (buddy == null)
                        {
                            return;
                        }

                        // 対象が攻撃中か
                        if (!buddy.actPlayback.isState(attackFlag))
                        {
                            return;
                        }
                    }

                    // 確率
                    if (UnityEngine.Random.Range(0, 100) > datapack.Params[1])
                    {
                        return;
                    }
                }

                // 実行
                {
                    // Reached only when Random.Range(0, 100), an integer from 0 to 99, is not
                    // above Params[1]. For example, Params[1] = 30 lets 31 of 100 rolls pass.
                    Execute();
                    Reset();
                }
            }

            private void Execute()
            {
                ai.RequestThinkMode(avoidThinkMode);
            }

            /// <summary>
            /// Starts the cooldown; ResettingThinkMode sets it back to -1 so a new mode can fire at
            /// once.
            /// </summary>
            private void Reset()
            {
                // クールタイム
                coolTimeRemain = datapack.Params[0];
            }

            /// <summary>
            /// Compared against the active mode only, so a pending request for the avoid mode does
            /// not block another proposal.
            /// </summary>
            private bool IsAvoiding { get { return ai.thinkModeActive == avoidThinkMode; } }
            protected bool IsThinkModeWait { get { return ai.thinkModeActive == ThinkMode.Wait || ai.thinkModeRequest == ThinkMode.Wait; } }
            /// <summary>
            /// Counts as moving when GoHome, Trace or Confront is either active or requested.
            /// </summary>
            protected bool IsThinkModeMove { get { return ai.thinkModeActive == ThinkMode.GoHome || ai.thinkModeRequest == ThinkMode.GoHome || ai.thinkModeActive == ThinkMode.Trace || ai.thinkModeRequest == ThinkMode.Trace || ai.thinkModeActive == ThinkMode.Confront || ai.thinkModeRequest == ThinkMode.Confront; } }
            protected bool IsActTypeDamage { get { return ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage); } }
        }

        /// <summary>
        /// 緊急回避の提案
        /// </summary>
        protected class ForceEvacuatedProcess
        {
            private App.AIEnemy.Utility.CoolTimeProc coolTimeProc = new();

            private AIEnemyBossBase2 ai;
            /// <summary>
            /// Read from WaitParams[0] of the think parameter row named by the first
            /// thinkParameterID; stays 0 if the row is missing.
            /// </summary>
            private float damageEnduranceTime = 0.0f;
            /// <summary>
            /// Damage time accumulated over consecutive frames while the AI is waiting and taking
            /// damage.
            /// </summary>
            private float damageContinuingTime = 0.0f;
            /// <summary>
            /// Kept as ints because they are compared directly with the int ActionIds of level
            /// rows.
            /// </summary>
            private int evacuateCombIdTypeGround = (int)DataTableEnemyAIBossAction.ID.NONE;
            private int evacuateCombIdTypeAir = (int)DataTableEnemyAIBossAction.ID.NONE;

            private App.AICore.ThinkMode modeEvacuateTypeGround = App.AICore.ThinkMode.None;
            private App.AICore.ThinkMode modeEvacuateTypeAir = App.AICore.ThinkMode.None;

            /// <summary>
            /// Loads the endurance time, picks the evacuation row by actorID, and reads ground and
            /// air combo IDs plus the cooldown from it. Other actor IDs use NONE and keep the NONE
            /// defaults.
            /// </summary>
            public void Initialize(AIEnemyBossBase2 ai)
            {
                this.ai = ai;

                {
                    // 継続ダメージ時間設定
                    var dt = DataTable.Instance.GetTable<DataTableEnemyAIThinkParameter>();
                    var thinkParameterID = (DataTableEnemyAIThinkParameter.ID)ai.aiTableRecord.thinkParameterID[0];
                    if (dt.TryGetData(thinkParameterID, out var param))
                    {
                        this.damageEnduranceTime = param.WaitParams[0];
                    }
                }

                DataTableEnemyAIBossAction.ID dataId = DataTableEnemyAIBossAction.ID.NONE;
                {
                    // 緊急回避の組み合わせを設定
                    var dt = DataTable.Instance.GetTable<DataTableEnemyAIBossAction>();
                    switch (ai.actor.actorID)
                    {
                        case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1: dataId = DataTableEnemyAIBossAction.ID.KENSHIN_FORCE_EVACUATED; break;
                        case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1: dataId = DataTableEnemyAIBossAction.ID.SHINGEN_FORCE_EVACUATED; break;
                    }
                    if (dt.TryGetData(dataId, out var datapack))
                    {
                        // Index 0 of the row is the ground evacuation combo and index 1 the air
                        // one.
                        evacuateCombIdTypeGround = datapack.ActionIds[0];
                        evacuateCombIdTypeAir = datapack.ActionIds[1];
                    }
                }

                {
                    float coolTime = 0f;
                    if (DataTable.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(dataId, out var datapack))
                    {
                        coolTime = datapack.Params[0];
                    }
                    // Initialized with 0 when the row is missing.
                    coolTimeProc.Initialize(coolTime);
                }
            }

            /// <summary>
            /// Finds where each evacuation combo sits in the level row and takes the matching
            /// AttackModeList entry; a mode without a match keeps its previous value.
            /// </summary>
            public void ResettingEvacuateThinkMode(DataTableEnemyAIBossAction.ID level)
            {
                if (DataTable.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(level, out var dataPack))
                {
                    int listIndex = Array.FindIndex(dataPack.ActionIds, id => id == evacuateCombIdTypeGround);
                    if (listIndex >= 0)
                    {
                        modeEvacuateTypeGround = AIEnemyBase.AttackModeList[listIndex];
                    }

                    listIndex = Array.FindIndex(dataPack.ActionIds, id => id == evacuateCombIdTypeAir);
                    if (listIndex >= 0)
                    {
                        modeEvacuateTypeAir = AIEnemyBase.AttackModeList[listIndex];
                    }
                }
            }

            /// <summary>
            /// The cooldown is ticked first, and nothing else runs until it has elapsed. For
            /// example, with damageEnduranceTime 2 and deltaTime 0.5, four straight frames of
            /// waiting while damaged add up to 2.0, which is not below 2, so evacuation fires on
            /// the fourth frame.
            /// </summary>
            public void Update(float deltaTime)
            {
                // クールタイム更新
                coolTimeProc.Update(deltaTime);

                // クールタイム中
                if (!coolTimeProc.IsElapsed)
                {
                    return;
                }

                // 待ち時間中にダメージ行動中
                if (IsThinkModeWait && IsActTypeDamage)
                {
                    // 継続ダメージ
                    damageContinuingTime += deltaTime;
                    if (damageContinuingTime < damageEnduranceTime)
                    {
                        return;
                    }

                    // 強制的な緊急回避
                    ForceEvacuated();

                    // 再リクエスト防止
                    Reset();

                    // クールタイム開始
                    coolTimeProc.Start();
                    return;
                }
                else
                {
                    // 継続ダメージ時間リセット
                    Reset();
                }
            }

            /// <summary>
            /// Air state selects the air mode, any other state the ground mode; both go through
            /// RequestThinkModeForceEvacuated so the unit starts with System priority.
            /// </summary>
            private void ForceEvacuated()
            {
                // 強制的な緊急回避
                if (ai.actor.actPlayback.isState(App.ActPlaybackState.State.ActTypeAir))
                {
                    ai.RequestThinkModeForceEvacuated(modeEvacuateTypeAir);
                }
                else
                {
                    ai.RequestThinkModeForceEvacuated(modeEvacuateTypeGround);
                }
            }

            /// <summary>
            /// Called both after firing and on any frame that is not waiting while damaged, so the
            /// damage must be continuous to reach the endurance time.
            /// </summary>
            public void Reset()
            {
                // 継続ダメージ時間リセット
                damageContinuingTime = 0f;
            }

            protected bool IsThinkModeWait { get { return ai.thinkModeActive == ThinkMode.Wait || ai.thinkModeRequest == ThinkMode.Wait; } }
            protected bool IsActTypeDamage { get { return ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage); } }
        }

        /// <summary>
        /// Turns on stun interruption of actions for every AI derived from this class.
        /// </summary>
        protected override bool AllowInterruptActionStun { get { return true; } }

        /// <summary>
        /// ターゲット発見フラグ
        /// </summary>
        protected bool IsFindTarget { get; set; } = false;

        /// <summary>
        /// Set true by Mission_BossEvent01, set false by Mission_BossEvent02 and
        /// Mission_BossEvent03, and reset to default in AIInitialize.
        /// </summary>
        public bool IsInGankBattle
        {
            get
            {
                return m_bIsInGankBattle;
            }
            set
            {
                m_bIsInGankBattle = value;
            }
        }
        private const bool c_bIsInGankBattleDefault = false;
        [UnityEngine.SerializeField]
        private bool m_bIsInGankBattle = false;


        /// <summary>
        /// レイアウトパラメータが初期化済みかどうか
        /// </summary>
        /// <remark>
        /// ※AIUpdateの一番最初に実行するとパフォーマンス記録用のActorStopwatchが期待値と異なるタイミングを計測してしまうため別途制御している
        ///   なお、本質的な動作に影響はない
        /// </remark>
        private bool isLayoutParameterInitialized = false;

        /// <summary>
        /// 行動イベントヒット済みかどうか
        /// </summary>
        private bool isActEventHit = false;

        /// <summary>
        /// 強制的な回避要求がかかっているかどうか
        /// </summary>
        private bool isRequestForceEvacuated = false;

        /// <summary>
        /// AIで使用する行動パターン
        /// </summary>
        protected Dictionary<DataTableEnemyAIBossAction.ID, IAIAction> AIActionList = new(32);
        /// <summary>
        /// Combo thinks keyed by pattern ID; OverrideThinkMode installs them into attack think-mode
        /// slots.
        /// </summary>
        protected Dictionary<DataTableEnemyAIBossAction.ID, App.AICore.IThinkBase> AIComboList = new(32);

        /// <summary>
        /// 攻撃ヒット後の行動
        /// </summary>
        private DataTableAct.ID[] afterAttackHitActList = new DataTableAct.ID[] { DataTableAct.ID.EX_PHASE000 };

        /// <summary>
        /// Called only when AIInitialize is not from the pool, so the dictionaries built here are
        /// kept across pooled reuse.
        /// </summary>
        protected abstract void InitializeAIActionList();
        protected abstract void InitializeAICombinationList();

        /// <summary>
        /// 回避の提案
        /// </summary>
        protected AvoidCombProcess avoidCombProc = new();

        /// <summary>
        /// 緊急回避の提案
        /// </summary>
        protected ForceEvacuatedProcess forceEvacuatedProc = new();

        /// <summary>
        /// Ticked at the start of AIUpdate; ThinkAIActPlayerBase reads its IsInterruptActRequest.
        /// </summary>
        protected JointStruggleController jointStruggleController = new();
        /// <summary>
        /// Later steps read actor, aiTableRecord and the two dictionaries, so base initialization
        /// and list building come first. Per-spawn state is reset each time, pooled or not.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);
            if (!fromPool)
            {
                InitializeAIActionList();
                InitializeAICombinationList();
            }
            SetInactive(false);
            // OnRemoveActor removes both handlers when the actor is removed.
            actor.onRemoveActor += OnRemoveActor;
            actor.onAttackHit += OnAttackHit;
            isActEventHit = false;
            forceEvacuatedProc.Initialize(this);
            this.IsFindTarget = false;
            this.isLayoutParameterInitialized = false;
            jointStruggleController.Initialize(this);
            avoidCombProc.Initialize(this);
            IsInGankBattle = default;
        }
        private void OnRemoveActor(Actor self, bool isSystemRemove)
        {
            actor.onAttackHit -= OnAttackHit;
            actor.onRemoveActor -= OnRemoveActor;
        }
        /// <summary>
        /// Marks a hit only when this AI's own actor hits a player-type actor; the flag feeds
        /// CanChainAttackHitActs.
        /// </summary>
        private void OnAttackHit(Actor self, Actor dest)
        {
            if (self != actor)
            {
                return;
            }

            if (dest.actorType != DataTableActorType.ID.PLAYER)
            {
                return;
            }

            this.isActEventHit = true;
        }

        /// <summary>
        /// Per frame order: one-time layout setup, joint controller, base update, forced
        /// evacuation, aura stop when dead, then the avoid proposal.
        /// </summary>
        public override void AIUpdate(float deltaTime)
        {
            if (this.isLayoutParameterInitialized == false)
            {
                this.LayoutParameterInitialize();
                this.isLayoutParameterInitialized = true;
            }

            this.jointStruggleController.Update();

            base.AIUpdate(deltaTime);

            forceEvacuatedProc.Update(deltaTime);

            if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
            {
                this.StopAuraEffect();
            }

            avoidCombProc.Update(deltaTime);
        }

        /// <summary>
        /// AIUpdate(初回限定)
        /// </summary>
        protected virtual void LayoutParameterInitialize()
        {
        }

        /// <summary>
        /// 緊急回避を挿入リクエストする
        /// </summary>
        /// <param name="thinkModeRequest"></param>
        /// <param name="entryCallback"></param>
        protected void RequestThinkModeForceEvacuated(App.AICore.ThinkMode thinkModeRequest, System.Action<App.AICore.IThinkBase> entryCallback = null)
        {
            // Read by AIActBase.Update when the next unit starts, and cleared by PostExit.
            isRequestForceEvacuated = true; // ダメージ中に緊急回避挿入を可能にするフラグ
            this.RequestThinkMode(thinkModeRequest, entryCallback);
        }

        /// <summary>
        /// Compares a given distance rather than measuring one.
        /// </summary>
        protected bool InSearchRange(float range) { return range <= aiTableRecord.searchLength; }
        /// <summary>
        /// Squared distance to the target against the squared search length; false when there is no
        /// target.
        /// </summary>
        protected bool InSearchRangePlayer()
        {
            return targetActor != null
                ? ((targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength) : false;
        }

        protected bool InActiveRangeInit(float range) { return range <= aiTableRecord.activeRangeInit; }
        /// <summary>
        /// Measures the distance from the spawn point, yet still returns false when there is no
        /// target.
        /// </summary>
        protected bool InActiveRangeInit()
        {
            return targetActor != null
                ? ((spawnPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit) : false;
        }

        protected bool InActiveRangePlayer(float range) { return range <= aiTableRecord.activeRangePlayer; }
        protected bool InActiveRangePlayer()
        {
            return targetActor != null
                ? ((targetPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer) : false;
        }
        /// <summary>
        /// True only when the AI is within activeRangeInit of its spawn and within
        /// activeRangePlayer of its target.
        /// </summary>
        protected bool IsValidActiveRange() { return InActiveRangeInit() && InActiveRangePlayer(); }

        protected bool InAttackRange(float range) { return range <= aiTableRecord.longRange; }
        protected bool InAttackRange()
        {
            return targetActor != null
                ? ((targetPosition - myPosition).sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange) : false;
        }

        // AIからタイムラインを操作したくないので派生側で実装するためにvirtual
        protected virtual void StartAuraEffect()
        {
        }
        protected virtual void StopAuraEffect()
        {
        }

        /// <summary>
        /// Waits until the data table is instancing, then maps the i-th pattern ID to
        /// AttackModeList[i]. A known combo replaces that slot and NONE installs ThinkNop; any
        /// other ID leaves the slot as is, but its cooldown is still initialized. The loop stops
        /// after Attack16.
        /// </summary>
        protected async UniTaskVoid OverrideThinkMode(DataTableEnemyAIBossAction.ID thinkModePatternId)
        {
            // DataTableのタイミングを考慮して使用できるようになるまで待機
            await UniTask.WaitUntil(static () => CartridgeBase<DataTable>.isInstancing);

            // ThinkModeの行動パターンを上書き
            var dataActBossAction = DataTable.Instance.GetTable<DataTableEnemyAIBossAction>();
            if (dataActBossAction.TryGetData(thinkModePatternId, out var dataPack))
            {
                int index = 0;
                foreach (var actionId in dataPack.ActionIds)
                {
                    ThinkMode thinkMode = AIEnemyBase.AttackModeList[index];
                    DataTableEnemyAIBossAction.ID aiActionId = (DataTableEnemyAIBossAction.ID)actionId;
                    if (aiActionId != DataTableEnemyAIBossAction.ID.NONE &&
                        dataActBossAction.ContainsKey(aiActionId) &&
                        AIComboList.TryGetValue(aiActionId, out var actionComboInterface))
                    {
                        // 組み合わせ行動で上書き
                        OverrideThinkMode(thinkMode, actionComboInterface);
                    }
                    else if (aiActionId == DataTableEnemyAIBossAction.ID.NONE)
                    {
                        OverrideThinkMode(thinkMode, new ThinkNop());
                    }

                    // クールタイム初期化
                    m_coolTimeProcList.Initialize(thinkMode, aiActionId);

                    // 最後の攻撃モードまで設定したら抜ける
                    if (thinkMode == ThinkMode.Attack16) break;

                    index++;
                }
            }
        }

        /// <summary>
        /// AIの無効化を制御(主に遺言制御から実行) ※AIでのObject操作注意
        /// </summary>
        public override void NotifySetActiveFromScript(bool b)
        {
            // Only the aura effect follows the script's active flag here.
            if (b)
            {
                this.StartAuraEffect();
            }
            else
            {
                this.StopAuraEffect();
            }
        }

        /// <summary>
        /// 攻撃ヒット後の反撃用
        /// </summary>
        /// <param name="afterAttackHitId"></param>
        protected void InitializeAfterAttackHitActionList(DataTableEnemyAIBossAction.ID afterAttackHitId)
        {
            // Fire-and-forget; until the table loads, afterAttackHitActList keeps its single
            // EX_PHASE000 default.
            _initializeAfterAttackHitActionList(afterAttackHitId).Forget();
        }
        private async UniTaskVoid _initializeAfterAttackHitActionList(DataTableEnemyAIBossAction.ID afterAttackHitId)
        {
            await UniTask.WaitUntil(static () => CartridgeBase<DataTable>.isInstancing);

            var dt = DataTable.Instance.GetTable<DataTableEnemyAIBossAction>();
            if (dt.TryGetData(afterAttackHitId, out var data))
            {
                // 攻撃反撃行動を収集する(終端のIDまでを使用する。終端が無い場合は全てのアクションIDを使用する)
                int index = Array.FindIndex(data.ActionIds, id => id == (int)DataTableAct.ID.NONE);
                // For example, ActionIds [a, b, NONE, c] yield the list {a, b}; without a NONE
                // every ID is copied.
                if (index < 0) index = data.ActionIds.Length;
                afterAttackHitActList = new DataTableAct.ID[index];
                for (int i = 0; i < afterAttackHitActList.Length; ++i)
                {
                    afterAttackHitActList[i] = (DataTableAct.ID)data.ActionIds[i];
                }
            }
        }


        /// <summary>
        /// 攻撃ヒット後の反撃中かどうか(の予定)
        /// </summary>
        /// <returns></returns>
        protected bool IsInAfterAttackHitAct()
        {
            // True if any listed act is playing or is the pending request, so a follow-up attack
            // counts as soon as it is requested.
            foreach (var actid in afterAttackHitActList)
            {
                if (actid == this.activeActID || actid == actor.actPlayback.requestActID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 攻撃ヒット後の反撃
        /// </summary>
        private void RequestAfterAttackHitAct()
        {
            // The entry is chosen by act level. For example, with a two-entry list and level index
            // 3, EX_PHASE000 is requested instead.
            var index = GetCurrentActLevelIndex();
            var prevAttackHitActID = index < afterAttackHitActList.Length ? afterAttackHitActList[index] : DataTableAct.ID.EX_PHASE000;

            // Exステップ攻撃開始リクエスト
            // ※アニメは扱っているレベルに関わらないため専用のものを使用している
            actor.actPlayback.RequestAct(prevAttackHitActID);
        }

        /// <summary>
        /// Types other than AIEnemyBossKenshin and AIEnemyBossShingen use level 0.
        /// </summary>
        private int GetCurrentActLevelIndex()
        {
            return this switch
            {
                AIEnemyBossKenshin => (int)(this as AIEnemyBossKenshin).CurrentActionLevel,
                AIEnemyBossShingen => (int)(this as AIEnemyBossShingen).CurrentActLevel,
                _ => 0,
            };
        }

        protected IActorParameter actorParameter { get { return actor.parameter.actorParameter; } }

        /// <summary>
        /// Sets or clears the SCRIPT inactive reason on the world object.
        /// </summary>
        protected void SetInactive(bool b)
        {
            actor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.SCRIPT, b);
        }

        /// <summary>
        /// Returns the think mode whose offset from Attack01 equals the target's position in the
        /// level row. For example, index 3 gives Attack01 + 3; it returns None when the row or ID
        /// is not found.
        /// </summary>
        protected App.AICore.ThinkMode FindThinkMode(DataTableEnemyAIBossAction.ID actLevelId, DataTableEnemyAIBossAction.ID targetActId)
        {
            var dataTable = Rensaren.GameFrame.CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAIBossAction>();
            if (dataTable.TryGetData(actLevelId, out var data))
            {
                var index = data.ActionIds.IndexOf((int)targetActId);
                if (index >= 0)
                {
                    return ThinkMode.Attack01 + index;
                }
            }
            return App.AICore.ThinkMode.None;
        }

        // 協力戦闘の進行制御
        protected class JointStruggleController
        {
            /// <summary>
            /// Payload sent with event messages; only self is filled in by this controller.
            /// </summary>
            public class Data
            {
                public Actor self;
                public Actor partner;
            }

            public enum Step : int
            {
                None = 0,
                Battle1st,
                Battle2nd,
                Battle3rd,
                Battle4th,
                BattleEnd,
            }

            private AIEnemyBossBase2 ai;
            public Data data = new Data();
            public Step currentStep = Step.None;
            /// <summary>
            /// One optional callback per Step value, indexed by EnumToInt and run by DoProgress
            /// when that step is entered.
            /// </summary>
            private System.Action[] onStepTrigger = new System.Action[typeof(Step).GetEnumValues().Length];
            /// <summary>
            /// Pending step requests as bits, read by DoProgress: 4 means Battle2nd, 8 Battle3rd,
            /// 16 Battle4th and 32 BattleEnd.
            /// </summary>
            private uint reqNextSteps = 0;
            /// <summary>
            /// Each event message is sent at most once per Start.
            /// </summary>
            private bool isExecEvHalfHp = false;
            private bool isExecEvDie = false;

            /// <summary>
            /// Set by Mission_BossEvent00 on ENEMY_BOSS_0003_A_LV1 so its running combo ends.
            /// DoProgress clears it on every call.
            /// </summary>
            public bool IsInterruptActRequest { get; private set; } = false;

            public void SetStepTriggerFunc( Step step, System.Action action ) { onStepTrigger[ EnumUtils.EnumToInt(step) ] = action; }

            /// <summary>
            /// Leaves the step at None, so Update does nothing until Start is called.
            /// </summary>
            public void Initialize(AIEnemyBossBase2 ai)
            {
                this.ai = ai;
                this.currentStep = Step.None;
                this.reqNextSteps = 0;
                isExecEvHalfHp = false;
                isExecEvDie = false;
                this.IsInterruptActRequest = false;
            }

            /// <summary>
            /// Caps HP by ratio and enters Battle1st, clearing pending requests and event flags.
            /// </summary>
            public void Start(float hpLimitRatio)
            {
                ai.actorParameter.hp.SetRatioLimit(hpLimitRatio);
                this.currentStep = Step.Battle1st;
                this.reqNextSteps = 0;
                isExecEvHalfHp = false;
                isExecEvDie = false;
                this.IsInterruptActRequest = false;
            }

            /// <summary>
            /// Checks run only while no step change is pending, so events are not raised again
            /// between a message and DoProgress.
            /// </summary>
            public void Update()
            {
                if (currentStep == Step.None) return;

                var actorId = ai.actor.actorID;

                // 次ステップへ移行する要請がかかっていないかどうか？
                if (reqNextSteps == 0)
                {
                    // Step1:無効化設定
                    if (currentStep == Step.Battle1st && actorId == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1)
                    {
                        // In Battle1st, ENEMY_BOSS_0004_A_LV1 is kept inactive until
                        // Mission_BossEvent00 activates it.
                        if (ai.actor.enabled || ai.actor.gameObject.activeSelf)
                        {
                            ai.SetInactive(true);
                        }
                    }

                    // ENEMY_BOSS_0003_A_LV1 reports reaching its HP limit in Battle1st, and
                    // ENEMY_BOSS_0004_A_LV1 in Battle2nd.
                    if (!isExecEvHalfHp)
                    {
                        // 特定キャラがダメージ許容値を下回った場合イベント要求
                        if (currentStep == Step.Battle1st &&
                            actorId == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1 &&
                            ai.actorParameter.hp.IsRatioLimit())
                        {
                            OnEvent_HpHalf();
                            isExecEvHalfHp = true;
                        }

                        // 特定キャラがダメージ許容値を下回った場合イベント要求
                        if (currentStep == Step.Battle2nd &&
                            actorId == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1 &&
                            ai.actorParameter.hp.IsRatioLimit())
                        {
                            OnEvent_HpHalf();
                            isExecEvHalfHp = true;
                        }
                    }

                    if (!isExecEvDie)
                    {
                        // 最終ステップで倒したらイベント要求
                        if (currentStep == Step.Battle3rd && ai.actorParameter.hp.ratio <= 0.0f)
                        {
                            OnEvent_Die();
                            isExecEvDie = true;
                        }
                    }

                }
            }

            /// <summary>
            /// Sets request bits and applies immediate side effects; the step itself changes only
            /// when DoProgress runs.
            /// </summary>
            public void ReceiveMessage( GameManagerMessage.Packet packet )
            {
                switch( packet.id )
                {
                    case DataTableMessage.ID.Mission_BossEvent00:

                        // Both bosses queue Battle2nd. The inactive one is shown at
                        // MissionPointPosition0, or at the origin if it is missing, while the
                        // other one interrupts its combo, goes idle and is dropped as the lock
                        // target.
                        this.reqNextSteps |= 4;
                        if(ai.actor.actorID == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1)
                        {
                            ai.SetInactive(false);
                            var position = CartridgeBase<GameManager>.Instance.MissionPointPosition0;
                            ai.actor.transform.localPosition = position != null ? position.transform.position : UnityEngine.Vector3.zero;
                        }
                        if( ai.actor.actorID == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1 )
                        {
                            this.IsInterruptActRequest = true;
                            _ = ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE, true);
                            Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance.lockTarget = null;
                        }

                        break;

                    case DataTableMessage.ID.Mission_BossEvent01:

                        // Both queue Battle3rd and enter the joint battle; ENEMY_BOSS_0003_A_LV1
                        // is reactivated.
                        this.reqNextSteps |= 8;
                        if (ai.actor.actorID == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1)
                        {
                            ai.SetInactive(false);
                        }
                        ai.IsInGankBattle = true;

                        break;

                    case DataTableMessage.ID.Mission_BossEvent02:

                        // The defeated boss queues BattleEnd and is dropped as lock target only if
                        // currently locked; the other queues Battle4th.
                        if( ai.actor.actorID == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1 )
                        {
                            this.reqNextSteps |= 32;
                            if (Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance.lockTarget == ai.actor) // ロックオンされていなければ何もしない
                            {
                                Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance.lockTarget = null; // ロックオン対象から除外
                            }
                        }
                        else
                        {
                            this.reqNextSteps |= 16;
                        }
                        ai.IsInGankBattle = false;

                        break;

                    case DataTableMessage.ID.Mission_BossEvent03:
                        if (ai.actor.actorID == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1)
                        {
                            this.reqNextSteps |= 32;
                            if (Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance.lockTarget == ai.actor) // ロックオンされていなければ何もしない
                            {
                                Rensaren.GameFrame.CartridgeBase<WorldObjects>.Instance.lockTarget = null; // ロックオン対象から除外
                            }
                        }
                        else
                        {
                            this.reqNextSteps |= 16;
                        }
                        ai.IsInGankBattle = false;

                        break;
                }
            }

            /// <summary>
            /// Bits are applied in rising order, so with several set the last step wins. For
            /// example, 4|8 runs the Battle2nd trigger, then the Battle3rd one, ending in
            /// Battle3rd. The return value comes from the last applied bit, and the 8 bit always
            /// yields true.
            /// </summary>
            public bool DoProgress()
            {
                bool bRet = false;

                // 次ステップへ移行する要請がかかっている場合実行する
                if(reqNextSteps != 0)
                {
                    // 追加場面
                    if ((reqNextSteps & 4) != 0)
                    {
                        this.currentStep = Step.Battle2nd;
                        bRet = doStepTrigger( this.currentStep );
                    }
                    // 戦闘場面：HP制限を解除して次の戦闘へ
                    if ((reqNextSteps & 8) != 0)
                    {
                        this.currentStep = Step.Battle3rd;
                        bRet = doStepTrigger( this.currentStep );
                        // Removes the HP cap set by Start so this boss can be defeated.
                        ai.actorParameter.hp.ClearRatioLimit();
                        bRet = true;
                    }
                    // 戦闘場面：相方が倒された
                    if ((reqNextSteps & 16) != 0)
                    {
                        this.currentStep = Step.Battle4th;
                        bRet = doStepTrigger( this.currentStep );
                    }
                    // 戦闘場面：自身が倒されて終了
                    if ((reqNextSteps & 32) != 0)
                    {
                        this.currentStep = Step.BattleEnd;
                        bRet = doStepTrigger( this.currentStep );
                    }
                    reqNextSteps = 0;
                }

                // Cleared on every call, even with nothing pending.
                this.IsInterruptActRequest = false;

                return bRet;
            }

            /// <summary>
            /// Runs the callback registered for step and returns true; returns false when none is
            /// registered.
            /// </summary>
            private bool doStepTrigger( Step step )
            {
                if(onStepTrigger[ EnumUtils.EnumToInt( step ) ] != null)
                {
                    onStepTrigger[ EnumUtils.EnumToInt( step ) ].Invoke();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// ENEMY_BOSS_0003_A_LV1 sends Mission_BossEvent00 and ENEMY_BOSS_0004_A_LV1 sends
            /// Mission_BossEvent01.
            /// </summary>
            private void OnEvent_HpHalf()
            {
                var messageId = DataTableMessage.ID.NONE;
                switch (ai.actor.actorID)
                {
                    case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
                        messageId = DataTableMessage.ID.Mission_BossEvent00;
                        break;

                    case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
                        messageId = DataTableMessage.ID.Mission_BossEvent01;
                        break;
                }

                data.self = ai.actor;
                // Sent with this actor as data.self and the AI's position, through the game
                // manager.
                Rensaren.GameFrame.CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(messageId, 0, ai.myPosition, data, null));
            }
            /// <summary>
            /// ENEMY_BOSS_0003_A_LV1 sends Mission_BossEvent02 and ENEMY_BOSS_0004_A_LV1 sends
            /// Mission_BossEvent03.
            /// </summary>
            private void OnEvent_Die()
            {
                var messageId = DataTableMessage.ID.NONE;
                switch (ai.actor.actorID)
                {
                    case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
                        messageId = DataTableMessage.ID.Mission_BossEvent02;
                        break;

                    case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
                        messageId = DataTableMessage.ID.Mission_BossEvent03;
                        break;
                }

                data.self = ai.actor;
                Rensaren.GameFrame.CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(messageId, 0, ai.myPosition, data, null));
            }
        }
    }
}
