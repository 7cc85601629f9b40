/*
 * Runs a boss enemy that stays invincible until it first detects the player or receives its layout
 * message, and then summons waves of subordinate actors taken from its positioning data.
 * checkEnableSummon decides when a summon is due, using a first-sight trigger, HP and
 * surviving-subordinate conditions, a cooldown and an optional delay. The chosen wave goes into
 * requestSummonWave, which RequestSummon can also set. ThinkAttack04Summon reads and clears that
 * value and starts SummonTask, an async sequence that is cancelled when the boss is removed.
 * SummonTask kills the previous squad, turns the boss toward the player and spawns each wave
 * member at a marker position, which may be relative to the boss or the player. summonUpdate must
 * run every AI tick so that the cooldown and delay timers count down to zero.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System;
using App.ActorCartridge;
using Rensaren.GameFrame;
using App.AICore;
using App.Core;
using UniRx;
using Unity.Mathematics;

namespace App.AIEnemy
{
    /// <summary>
    /// Abstract boss AI that extends the common enemy AI with summoning. It exposes RequestSummon
    /// and GetWaveMax publicly, and the summon checks and think modes are shared with derived
    /// bosses.
    /// </summary>
    [Serializable]
    public abstract class AIEnemyBossBase : AIEnemyBase, IAIEnemySummon
    {
        /// <summary>
        /// レイアウトからのメッセージを受信したか
        /// </summary>
        protected bool isReceivedLayoutMessage = false;
        /// <summary>
        /// 初回プレイヤー発見したとき
        /// </summary>
        protected bool isFirstSearchIsWithIn = false;

        /// <summary>
        /// 要求された召喚タスクを中止可能にするためのキャンセル
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// 召喚フラグ
        /// </summary>
        private bool requestSummonFlag;
        /// <summary>
        /// 召喚ディレイタイマー
        /// </summary>
        private float summonDelayTimer = 0.0f;
        /// <summary>
        /// 召喚タイマー
        /// </summary>
        private float summonTimer = 0.0f;
        /// <summary>
        /// 召喚回数記録
        /// </summary>
        private int summonCounter = 0;

        /// <summary>
        /// Wave index of a pending summon. The value -1 means nothing is requested. It is set by
        /// RequestSummon or checkEnableSummon, and ThinkAttack04Summon reads it and resets it to -1
        /// on entry.
        /// </summary>
        public int requestSummonWave
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Holds the actorUniqID of each subordinate spawned by the last summon. The staff counters
        /// overwrite an entry with 0 once that actor can no longer be found, so the list length
        /// stays the size of the last squad.
        /// </summary>
        public List<int> staffList = new List<int>();

        /// <summary>
        /// Returns false for every boss to the base class's stun-interrupt check.
        /// </summary>
        protected override bool AllowInterruptActionStun
        {
            get { return false; }
        }

        /// <summary>
        /// The think-mode override, the cool-time list and the message subscription are created
        /// only on first creation. When the actor is reused from the pool, they are kept and only
        /// the cool-time list is re-initialized with the current actor ID.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);
            // The subscription is attached to the actor through AddTo, so it is created once per
            // actor object rather than once per pooled reuse.
            if (!fromPool)
            {
                // 思考を上書き
                OverrideThinkMode(ThinkMode.Wait, new ThinkWait());

                m_coolTimeProcList = new Utility.CoolTimeProcList();

                // メッセージを購読
                GameManager.Instance.Reciver().Subscribe(ReceiveMessage).AddTo(actor);
            }
            // This runs on every initialization, pooled or not, so a reused boss starts with cool
            // times keyed to its actor ID.
            m_coolTimeProcList.Initialize(actor.actorID);

            // The boss starts invincible. Only the first successful SearchIsWithIn call removes
            // this, and AIUpdate reapplies it every tick until then.
            actor.actPlayback.setState(true, ActPlaybackState.State.ArmorTypeInvincible);

            isReceivedLayoutMessage = false;
            isFirstSearchIsWithIn = false;

            // Guards against a null list, for example after serialization, before the squad
            // bookkeeping is reset.
            if(staffList == null)
            {
                staffList = new List<int>();
            }
            // The summon counter field is reset directly instead of through summonCount, so
            // re-initialization does not start the summon cooldown.
            summonCounter = 0;
            staffList.Clear();
            requestSummonFlag = false;
            summonTimer = 0.0f;

            // 仲間を呼ぶ中で倒されると。。。ってのを回避する。
            actor.onRemoveActor += OnRemoveActor;
        }

        /// <summary>
        /// 呼び出し時
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="isSystemRemove"></param>
        private void OnRemoveActor(Actor actor, bool isSystemRemove)
        {
            // Cancels any running SummonTask so that it stops at its next cancellation check
            // instead of spawning units for a boss that has been removed.
            if (tokenSource != null)
            {
                tokenSource.Cancel();
                tokenSource = null;
            }
            // Unsubscribes from the removed actor's event. This pairs with the += in AIInitialize,
            // which runs again on each pooled reuse.
            actor.onRemoveActor -= OnRemoveActor;
        }

        /// <summary>
        /// 受信したメッセージを処理
        /// </summary>
        /// <param name="packet"></param>
        protected virtual void ReceiveMessage(GameManagerMessage.Packet packet)
        {
            // A packet whose ID matches the layout's configured receive ID is counted as if the
            // player had been seen. The flag is consumed by the next SearchIsWithIn call.
            if (packet.id == summonParameter.reciveMessageID)
            {
                isReceivedLayoutMessage = true;
            }
        }

        /// <summary>
        /// 一定距離近づいたかどうか
        /// </summary>
        /// <param name="targetActorList"></param>
        /// <returns></returns>
        public override bool SearchIsWithIn(LinkedList<Actor> targetActorList, float mulRadius = 1f)
        {
            // A received layout message forces a positive result even when the base range check
            // fails.
            var result = isReceivedLayoutMessage || base.SearchIsWithIn(targetActorList, mulRadius);
            // The message flag is cleared on every call, so one message produces exactly one
            // positive detection.
            isReceivedLayoutMessage = false;
            // On the first positive detection only, invincibility is removed and the first-sight
            // flag is latched until the next AIInitialize.
            if (result && !isFirstSearchIsWithIn)
            {
                actor.actPlayback.setState(false, ActPlaybackState.State.ArmorTypeInvincible);
                isFirstSearchIsWithIn = true;
            }
            return result;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime"></param>
        public override void AIUpdate(float deltaTime)
        {
            // 目視したら無敵を解除する。
            if (!isFirstSearchIsWithIn)
            {
                // Until the first detection, invincibility is reapplied every tick, so other code
                // that clears the state cannot leave the boss vulnerable early.
                actor.actPlayback.setState(true, ActPlaybackState.State.ArmorTypeInvincible);
            }

            // 召喚タイマーアップデート
            summonUpdate(deltaTime);

            // 基底
            base.AIUpdate(deltaTime);
        }

        /// <summary>
        /// 召喚回数MAX取得
        /// </summary>
        /// <returns></returns>
        public int GetWaveMax()
        {
            // Returns the number of waves in the positioning group, or 0 when the positioning,
            // group or wave list is missing.
            if (positioning != null
                && positioning.Group != null
                && positioning.Group.Wave != null)
            {
                return positioning.Group.Wave.Count;
            }
            return 0;
        }

        /// <summary>
        /// 召喚リクエスト
        /// </summary>
        /// <param name="waveNo"></param>
        public void RequestSummon(int waveNo)
        {
            // Only stores the wave index. Nothing spawns until a think mode such as
            // ThinkAttack04Summon reads it.
            requestSummonWave = waveNo;
        }

        /// <summary>
        /// 召喚キャンセル処理
        /// </summary>
        public void ClearRequestSummon()
        {
            // Resets the request to the -1 sentinel.
            requestSummonWave = -1;
        }

        /// <summary>
        /// 召喚タスク起動
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="waveNo"></param>
        /// <param name="actIDArray"></param>
        protected void CallSummonTask(AIEnemyBossBase ai, int waveNo, DataTableAct.ID[] actIDArray)
        {
            // The token source is stored in a field so that OnRemoveActor can cancel the summon if
            // the boss is removed while it is running.
            tokenSource = new CancellationTokenSource();
            SummonTask(tokenSource.Token, ai, waveNo, actIDArray).Forget();
        }

        /// <summary>
        /// 共通召喚処理
        /// </summary>
        /// <param name="token"></param>
        /// <param name="ai"></param>
        /// <param name="waveNo"></param>
        /// <param name="actIDArray"></param>
        /// <returns></returns>
        protected static async UniTask SummonTask(CancellationToken token, AIEnemyBossBase ai, int waveNo, DataTableAct.ID[] actIDArray)
        {
            // 召喚可能なウェーブか調べる
            if (waveNo < 0
                || ai.positioning == null
                || ai.positioning.Group == null
                || ai.positioning.Group.Wave == null)
            {
                // Negative wave indices, including the -1 "no request" value, and missing
                // positioning data end the task before anything changes.
                return;
            }

            // ウェーブが0始まりなので数が要求ウェーブより少ないか調べる
            if (ai.positioning.Group.Wave.Count <= waveNo)
            {
                // Waves are indexed from 0. For example, with 3 waves, waveNo 3 is rejected and
                // waveNo 2 is accepted.
                return;
            }

            // 指定回数以下かチェックする
            if(ai.summonCount >= ai.summonLimitCount)
            {
                // The limit check runs before any side effect. A rejected summon neither kills the
                // existing squad nor increases the count.
                Debug.Log("上限回数より多いため召喚がキャンセルされました");
                return;
            }

            // 敵キャラ共通召喚コールバック
            var actorManager = GameFrame.GetCartridge<ActorManager>();

            // まず仲間の死亡モーションを実行
            foreach (var s in ai.staffList)
            {
                // Each previous subordinate that can still be found is made to play DEAD_PLATOON,
                // so the old squad dies before the new one arrives.
                var actor = MissionUnitility.FindActor(s);
                if (actor != null)
                {
                    // This checks whether the boss is dead, not the subordinate. When the boss is
                    // dead, the old squad is left alive, but the list is still cleared below.
                    if (!ai.CheckDead())
                    {

                        actor.actPlayback.RequestAct(DataTableAct.ID.DEAD_PLATOON, false);

                    }
                }
            }
            // The list is emptied here and refilled as new units spawn. The summonCount++ that
            // follows also restarts summonTimer from coolTime, because of the property setter.
            ai.staffList.Clear();

            // 召喚カウント
            ai.summonCount++;

            // プレイヤーのほうをむく。
            var player = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.player;
            // The direction is flattened onto the horizontal plane, so the boss turns only around
            // its vertical axis.
            var toward = Vector3.ProjectOnPlane(player.transform.position - ai.actor.transform.position, Vector3.up).normalized;
            var toQ = Quaternion.LookRotation(toward);


            // 召喚モーション
            var _time = 0.25f;
            // The turn lasts 0.25 seconds of fixed-step time. Each step waits one FixedUpdate, and
            // the loop runs about 0.25 / fixedDeltaTime times.
            for (var t = 0.0f; t <= _time; t += Time.fixedDeltaTime)
            {
                // キャンセレーション要求されてる可能性お
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (ai == null || ai.actor == null)
                {
                    return;
                }
                // Turns at most 360 degrees per second of frame time per step. Cancellation or a
                // missing actor ends the task before the final snap.
                ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, toQ, Time.deltaTime * 360.0f);
                // Yields until the next FixedUpdate, so the turn is spread across physics frames.
                await UniTask.DelayFrame(0, PlayerLoopTiming.FixedUpdate);
            }
            // Snaps to the exact facing, whatever angle the limited turning steps reached.
            ai.actor.transform.rotation = toQ;


            // ポジショニングから名前を拾ってくる
            var wave = ai.positioning.Group.Wave[waveNo].Actor;

            // 召喚部隊をすべて召喚
            foreach (var actorPositioning in wave)
            {
                // キャンセレーション要求されてる可能性お
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (ai == null || ai.actor == null)
                {
                    return;
                }

                // 自身が死亡しているなら召喚をキャンセルする
                if (ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                {
                    // If the boss dies partway through the wave, the remaining units are not
                    // spawned, but the units already spawned stay.
                    return;
                }

                // 召喚位置の調査
                Vector3 summonPosition = default;
                // The out position is either a NavMesh-snapped point or the raw computed one. The
                // returned bool is not used, so an off-mesh position is still used as the spawn
                // point.
                ai.CheckEnablePosition(actorPositioning, out summonPosition);


                // Awaits the creation of the unit. Cancellation is checked only at the top of each
                // loop pass, so a unit whose creation has started is still placed and recorded.
                var summonActor = await actorPositioning.CreateActor(true);

                //ネットベーク上にGameObject作るとき、ポジションがを少しずらすので、そもそもキャンセルされないように非相対位置で生成してあとから移動
                ai.CalculateRelativePosition(actorPositioning, summonActor, summonPosition);

                // 召喚モーション
                summonActor.actPlayback.RequestAct(DataTableAct.ID.ENTRANCE);
                // Started with Forget, so the spawn loop does not wait for the unit to reach its
                // entrance mode.
                RequestSummonThinkMode(summonActor).Forget();

                // Recording the unit ID lets the next summon kill it and lets the zako conditions
                // count it while it is alive.
                ai.staffList.Add(summonActor.actorUniqID);

                // GameObjectが作られてsummonActorにInstanceIDが保存されるので1フレーム待つ
                await UniTask.DelayFrame(0, PlayerLoopTiming.FixedUpdate);


            }
        }


        /// <summary>
        /// 召喚したAIのステートを変更する
        /// </summary>
        /// <param name="actor"></param>
        /// <returns></returns>
        private static async UniTask RequestSummonThinkMode(Actor actor)
        {
            // Only infantry AIs are redirected. For any other brain class the method returns
            // straight away and the unit keeps its own behavior.
            if (actor.brain.brainClass is AIEnemyInfantryBase infantryAI)
            {
                // Units whose layout says to switch to AI immediately are left alone.
                if (((actor.layoutParameter as LayoutParameterEnemy)?.formationAttack.movementPattern) == LayoutParameterEnemy.FormationAttack.MovementPattern.ImmedidateToAI)
                {
                    return;
                }

                // 考えるモードに移行
                var enemyAi = actor.brain.brainClass as AIEnemyBase;
                // Polls every Update until the unit's AI reaches its Entrance mode, because the
                // entrance think instance whose next mode is changed below exists only then.
                await UniTask.WaitUntil(() => enemyAi.thinkModeActive == ThinkMode.Entrance, PlayerLoopTiming.Update);

                // Maidenに向かって進むように変う更

                actor.actPlayback.setState(true, ActPlaybackState.State.Idle_Shift);
                // These states are set before the next mode is replaced, so that mode starts with
                // the idle and attack shifts already on.
                actor.actPlayback.setState(true, ActPlaybackState.State.Attack_Shift);


                ((enemyAi.thinkModeActiveInstance as AIEnemyInfantryBase.ThinkInfantryEntrance).NextThinkMode) = ThinkMode.Attack08;
            }
        }

        /// <summary>
        /// 召喚要求してからの経過時間更新
        /// </summary>
        /// <param name="deltaTime"></param>
        protected void summonUpdate(float deltaTime)
        {
            // Counts both timers down by deltaTime and clamps them at exactly 0.
            // checkEnableSummonForLotsBehavior tests summonTimer against 0 exactly, so the clamp
            // matters.
            if (summonTimer > 0.0f)
            {
                summonTimer -= deltaTime;
                if (summonTimer < 0.0f)
                {
                    summonTimer = 0.0f;
                }
            }

            if (summonDelayTimer > 0.0f)
            {
                summonDelayTimer -= deltaTime;
                if (summonDelayTimer < 0.0f)
                {
                    summonDelayTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// 召喚フラグのクリア
        /// </summary>
        protected void clearSummonFlag()
        {
            // Only clears the latch set by checkEnableSummon. requestSummonWave is left unchanged.
            requestSummonFlag = false;
        }

        /// <summary>
        /// 召喚フラグを操作しないバージョンの判定処理
        /// </summary>
        /// <returns></returns>
        protected bool checkEnableSummonForLotsBehavior()
        {
            // 規定回数以上呼び出し済みかチェック
            if (summonLimitCount <= summonCount)
            {
                // Checks the same limit and cooldown as checkEnableSummon but never sets the flag,
                // wave or delay. It returns true only when under the limit and summonTimer has
                // fully reached 0.
                return false;
            }

            // 呼び出し中はクールタイム内のため呼び出せない
            if (summonTimer != 0.0f)
            {
                // summonTimer is restarted from coolTime whenever summonCount is assigned, so this
                // blocks another summon until the cooldown has run out.
                return false;
            }


            return true;
        }

        /// <summary>
        /// 召喚可能か判定する
        /// </summary>
        /// <returns></returns>
        protected bool checkEnableSummon()
        {
            // 規定回数以上呼び出し済みかチェック
            if (summonLimitCount <= summonCount)
            {
                // Once the limit is reached, this returns false without changing the flag, wave or
                // delay.
                return false;
            }

            // 最初の一回目の判定
            if (summonCount == 0 && !requestSummonFlag)
            {
                // ダミーじゃない場合はチェックしない
                if (summonParameter.reciveMessageID != DataTableMessage.ID.Mission_EventDummy
                    || SearchIsWithIn(info.targetList))
                {
                    // A first summon is triggered right away unless the receive message ID is the
                    // dummy ID. With the dummy ID, it waits for the boss to detect a target.
                    // Because of the flag test, this runs only once before the first summon.
                    requestSummonFlag = true;
                    requestSummonWave = getSummonWave();
                    summonDelayTimer = getSummonDelayTime(summonCount);
                    if (summonDelayTimer > 0.0f)
                    {
                        Debug.Log($"ディレイタイムが設定されているので{summonDelayTimer}秒後に召喚");
                    }
                }
            }

            // 条件一覧をチェック
            foreach (var condition in summonParameter.conditionTable)
            {
                // Only the first condition that fires is used, and it picks a fresh wave and
                // delay. A condition can fire even while a request is already latched, which
                // replaces its wave and restarts the delay.
                if (checkEnableSummonCondition(condition))
                {
                    requestSummonFlag = true;
                    requestSummonWave = getSummonWave();
                    summonDelayTimer = getSummonDelayTime(summonCount);
                    if (summonDelayTimer > 0.0f)
                    {
                        Debug.Log($"ディレイタイムが設定されているので{summonDelayTimer}秒後に召喚");
                    }
                    break;
                }
            }

            // ディレイ時間が設定されている場合の処理
            if (summonDelayTimer > 0.0f)
            {
                // While the delay runs, this returns false even with the flag latched. It becomes
                // true on the first call after summonUpdate brings the delay to 0.
                return false;
            }

            // 召喚可能なら呼び出し。
            if (requestSummonFlag)
            {
                // The flag stays true after this returns, so later calls keep returning true until
                // clearSummonFlag is called.
                return true;
            }

            // リクエストされていない場合は召喚できない
            return false;
        }

        /// <summary>
        /// 設定されている召喚条件でフラグがたっているものをチェック
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private bool checkEnableSummonCondition(SummonCondition condition)
        {
            // チェック済みならスキップ
            if (condition.isChecked)
            {
                // Only the hitpoint case sets isChecked, so an HP threshold triggers once, while
                // the two subordinate conditions can trigger again on later summons.
                return false;
            }

            // タイプ別チェック
            switch (condition.type)
            {
                // The threshold is a percentage of remaining HP. For example, a value of 50 with
                // an HP ratio of 0.4 gives 50 >= 40, so the condition fires.
                case SummonCondition.CONDITION_TYPE.hitpoint:
                    // HPチェック
                    var actor = this.actor;
                    var currentPercent = actor.parameter.actorParameter.hp.ratio * 100.0f;
                    if (condition.value >= currentPercent)
                    {
                        condition.isChecked = true;
                        return true;
                    }
                    break;
                // The value is the highest number of live subordinates that still triggers. For
                // example, a value of 1 fires when 0 or 1 of the squad remain. An empty squad
                // counts as 0.
                case SummonCondition.CONDITION_TYPE.zako:
                    // フラグを使っているため召喚中には召喚しない
                    if (!requestSummonFlag)
                    {
                        var liveStaffCount = getStaffValue();
                        if (condition.value >= liveStaffCount)
                        {
                            return true;
                        }
                    }
                    break;
                // For example, a value of 25 with 1 of 4 subordinates alive gives 25 >= 25, so the
                // condition fires.
                case SummonCondition.CONDITION_TYPE.zakoratio:
                    // フラグを使っているため召喚中には召喚しない
                    if (!requestSummonFlag)
                    {
                        var percent = getStaffRatio() * 100.0f;
                        if (condition.value >= percent)
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 生き残ってる部下の割合が指定%以下の場合はtrueを返す
        /// </summary>
        /// <returns></returns>
        private float getStaffRatio()
        {
            // An empty list returns 0, so before any summon this ratio satisfies any condition
            // value of zero or more.
            if (staffList.Count == 0)
            {
                return 0.0f;
            }
            var count = 0;
            for (int i = 0; i < staffList.Count; ++i)
            {
                var id = staffList[i];
                if (id == 0)
                {
                    continue;
                }

                // 死亡チェック
                var actor = MissionUnitility.FindActor(id);
                if (actor == null)
                {
                    // A unit that cannot be found is written as 0 rather than removed, so later
                    // scans skip it without another lookup.
                    staffList[i] = 0;
                    continue;
                }

                // ライブならカウントアップ
                ++count;
            }
            // The denominator is the whole list, zeroed entries included. For example, 4 entries
            // with 1 zeroed and 1 missing give 2 / 4 = 0.5.
            return (float)count / (float)staffList.Count;
        }

        /// <summary>
        /// 生き残ってる部下のカウント数をセットする
        /// </summary>
        /// <returns></returns>
        private int getStaffValue()
        {
            // Uses the same scan as getStaffRatio, zeroing missing units in place, but returns the
            // raw count of live subordinates.
            if (staffList.Count == 0)
            {
                return 0;
            }
            var count = 0;
            for (int i = 0; i < staffList.Count; ++i)
            {
                var id = staffList[i];
                if (id == 0)
                {
                    continue;
                }

                // 死亡チェック
                var actor = MissionUnitility.FindActor(id);
                if (actor == null)
                {
                    staffList[i] = 0;
                    continue;
                }

                // ライブならカウントアップ
                ++count;
            }
            return count;
        }

        /// <summary>
        /// ポジショニングから出現に必要なウェーブを取得
        /// </summary>
        /// <returns></returns>
        protected int getSummonWave()
        {
            // Returns -1 when positioning data is missing, which SummonTask rejects. Otherwise the
            // wave comes from the summon table row for the current summon count.
            LayoutParameterEnemySummon lpEnemy = summonParameter;

            // ポジショニングが存在しているかチェック
            if (positioning == null || positioning.Group == null || positioning.Group.Wave == null)
            {
                return -1;
            }

            // 召喚回数次第ではウェーブを増やさない
            var index = getSummonTableIndex(summonCount);
            if (index < 0)
            {
                // With no summon table, wave 0 is always used.
                return 0;
            }

            var table = lpEnemy.summonWaveTable[index];
            // Picks one wave at random from the row's list, using the integer Range overload, so
            // it returns an index from 0 to Count - 1.
            var i = UnityEngine.Random.Range(0, table.waveIndex.Count);
            return table.waveIndex[i].waveNo;
        }

        /// <summary>
        /// 呼び出し設定インデックスを取得
        /// </summary>
        /// <param name="summonCount"></param>
        /// <returns>リピートする場合は０を戻す。</returns>
        protected int getSummonTableIndex(int summonCount)
        {
            // Cycles through the table rows by summon count. For example, with 3 rows, summon
            // count 4 gives 4 % 3 = 1, and after the last row it wraps back to row 0. An empty
            // table gives -1.
            LayoutParameterEnemySummon lpEnemy = summonParameter;

            // テーブルが無いなら呼び出しは一回だけの処理のまま
            if (lpEnemy.summonWaveTable.Count == 0)
            {
                return -1;
            }

            // テーブルが存在していたら繰り返し呼び出し処理
            // テーブル数で割った余りが０始まりのインデックス
            return summonCount % lpEnemy.summonWaveTable.Count;
        }

        /// <summary>
        /// 呼び出しから次の召喚までの時間
        /// </summary>
        /// <param name="summonCount"></param>
        /// <returns></returns>
        protected float getSummonDelayTime(int summonCount)
        {
            // The delay comes from the same row as the wave chosen for this summon count. With no
            // table, the delay is 0.
            LayoutParameterEnemySummon lpEnemy = summonParameter;

            // 召喚回数の次第で内容を換える
            var index = getSummonTableIndex(summonCount);
            if (index < 0)
            {
                return 0;
            }

            // テーブルが存在していたら指定時間を戻す
            return lpEnemy.summonWaveTable[index].delayTime;
        }

        /// <summary>
        /// 召喚体生成用の座標を取得する
        /// </summary>
        /// <param name="summonPosition"></param>
        /// <returns></returns>
        public Vector3 CalculateSummonActorPosition(MissionActorPositioning summonPosition)
        {
            // Turns a marker position into a world position. The marker's offset from a reference
            // point is rotated and then added to a new base point.
            var self = this.actor;
            var layout = this.positioning;
            var parent = summonPosition.Wave;
            // 相対指定じゃないなら指定位置を返す
            if (summonPosition.IsRelative == false)
            {
                // Markers that are not relative spawn exactly where they are placed.
                return summonPosition.transform.position;
            }

            // ひな形キャラクターのマーカー配置データを取得
            Vector3 summon = summonPosition.transform.position;
            Vector3 base1 = self.transform.position;
            Vector3 base2 = layout.transform.position;
            Quaternion rotation = self.transform.rotation;

            // 相対計算
            if (summonPosition.RelativeType == MissionActorPositioning.RELATIVE_TYPE.PLAYER)
            {
                // For the player type, the offset is measured from the marker's wave parent,
                // rotated by the boss's own rotation, and placed around the player.
                var player = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.player;
                base1 = player.transform.position;

                base2 = parent.transform.position;
            }
            else
            {
                // Otherwise the offset is measured from the layout origin and rotated by the yaw
                // between the layout's forward and the boss-to-player vector. For example, with
                // layout forward +Z, the player at +X of the boss and the marker at (0,0,2), the
                // angle is 90 and the marker lands at boss + (2,0,0).
                var player = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.player;
                var target = player.transform.position;
                var selfPos = self.transform.position;
                var position = target - selfPos;
                var angle = Vector3.SignedAngle(layout.transform.forward, position, new Vector3(0.0f, 1.0f, 0.0f));
                rotation = Quaternion.Euler(0.0f, angle, 0.0f);

            }

            // 相対的な配置を計算
            summon.x -= base2.x;
            summon.y -= base2.y;
            summon.z -= base2.z;
            // Rotates the local offset before it is added to base1. A zero offset spawns the unit
            // exactly at base1.
            var dst = rotation * (summon);
            summon.x = dst.x + base1.x;
            summon.y = dst.y + base1.y;
            summon.z = dst.z + base1.z;

            // 座標を戻す
            return summon;
        }

        /// <summary>
        /// マーカー位置に移動できるかチェック
        /// </summary>
        /// <param name="summonPosition"></param>
        /// <param name="replacePosition"></param>
        /// <returns></returns>
        public bool CheckEnablePosition(MissionActorPositioning summonPosition, out Vector3 replacePosition)
        {

            // The marker position is the default, so a non-relative marker reports success without
            // a NavMesh query.
            replacePosition = summonPosition.transform.position;
            // 相対指定じゃないならエラーなし
            if (summonPosition.IsRelative == false)
            {
                return true;
            }

            // ひな形キャラクターのマーカー配置データを取得
            var summon = CalculateSummonActorPosition(summonPosition);


            // 指定した座標にキャラが移動可能かチェックする
            UnityEngine.AI.NavMeshHit hit;
            // Searches within 1 unit of the computed point on all NavMesh areas. If nothing is
            // found, it returns the unsnapped point and false.
            if (!UnityEngine.AI.NavMesh.SamplePosition(summon, out hit, 1.0f, UnityEngine.AI.NavMesh.AllAreas))
            {
                replacePosition = summon;
                return false;
            }

            // 存在したならデータを上書きして成功を戻す
            replacePosition = hit.position;
            return true;
        }

        /// <summary>
        /// 相対指定の位置を計算する。(召喚先　実際のモデル位置)
        /// </summary>
        /// <param name="summonPosition"></param>
        /// <param name="summonActor"></param>
        /// <param name="replacePosition"></param>
        /// <returns></returns>
        public void CalculateRelativePosition(MissionActorPositioning summonPosition, Actor summonActor, Vector3 replacePosition)
        {
            // Moves an already created unit onto the resolved spawn point. Non-relative units keep
            // the transform given at creation.
            var self = actor;
            var layout = this.positioning;

            // 相対指定じゃないならエラーなし
            if (summonPosition.IsRelative == false)
            {
                return;
            }

            // マーカー配置データを戻す
            summonActor.transform.position = replacePosition;
            // Turns the marker's rotation from layout space into the boss's current frame. The
            // result is the marker rotation times the boss rotation times the inverse of the
            // layout rotation.
            summonActor.transform.rotation = summonPosition.transform.rotation * self.transform.rotation * Quaternion.Inverse(layout.transform.rotation);
        }

        #region unityEditor拡張パラメーター参照
        /// <summary>
        /// 召喚カウント
        /// </summary>
        public int summonCount
        {
            get { return summonCounter; }
            // Every assignment, including ++ in SummonTask, also restarts summonTimer from the
            // layout's coolTime. So counting a summon and starting its cooldown always happen
            // together.
            set { summonCounter = value; summonTimer = summonParameter.coolTime; }
        }

        /// <summary>
        /// 設定が欠けているか
        /// </summary>
        public bool isEnableSummon
        {
            // Returns true when the positioning, group or wave list is missing, and false when all
            // three are present.
            get { return positioning == null || positioning.Group == null || positioning.Group.Wave == null; }
        }

        /// <summary>
        /// 召喚回数
        /// </summary>
        public int summonLimitCount
        {
            get { return summonParameter.limitSummon; }
        }

        /// <summary>
        /// データ取得
        /// </summary>
        public LayoutParameterEnemySummon summonParameter
        {
            // Returns null when the actor's layout parameter is not a summon layout. The summon
            // checks and getters read it without a null test.
            get { return actor.layoutParameter as LayoutParameterEnemySummon; }
        }
        #endregion


        /// <summary>
        /// 待機
        /// </summary>
        protected class ThinkWait : ThinkBase<AIEnemyBossBase>
        {
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
            }


            /// <summary>
            /// Only bosses using SecondaryAnimation_char get facial updates. Above 75% HP the face
            /// is Fun, above 25% it is Serious, and otherwise it is Weary; for example, 0.5 gives
            /// Serious.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                if (ai.actor.secondaryAnimation is SecondaryAnimation_char)
                {
                    var sec = ai.actor.secondaryAnimation;
                    var hpRatio = ai.actor.parameter.actorParameter.hp.ratio;
                    if (hpRatio > 0.75f)
                    {
                        sec.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Fun;
                    }
                    else if (hpRatio > 0.25f)
                    {
                        sec.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Serious;
                    }
                    else
                    {
                        sec.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Weary;
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        protected class ThinkTrace : ThinkBase<AIEnemyBossBase>
        {
            /// <summary>
            /// The trace mode manages only MOVE. When any other act replaces it, the mode returns
            /// to Wait.
            /// </summary>
            private static readonly DataTableAct.ID kActionID = DataTableAct.ID.MOVE;
            private static readonly DataTableAct.ID[] kManagedActIDArray = new[] { kActionID };
            /// <summary>
            /// Turn rate in degrees per second, scaled by deltaTime in OnUpdate.
            /// </summary>
            private readonly float kRotationAnglePerSeconds = 40;

            public Actor targetActor;
            public Vector3 targetPos
            {
                get;
                set;
            } = Vector3.zero;
            /// <summary>
            /// Arrival radius. Together with targetLengthSlowDown it is compared as a squared
            /// distance to avoid a square root.
            /// </summary>
            public float targetLength
            {
                get;
                set;
            } = 1.0f;
            public float targetLengthSlowDown
            {
                get;
                set;
            } = 1.5f;

            /// <summary>
            /// Registers with the caller first, then turns on pathfinding and aims the secondary
            /// animation at a point 1.5 units above the target.
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                entryCallback(this);
                ai.NavMeshSearchEnable(true);
                ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
                ai.secondaryAnimation.aimStart = true;
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    // The move act is requested once, and only when idle shift is set. Without it
                    // the next state finds no MOVE active and goes straight back to Wait.
                    case 0:
                        RequestLocalState(1);
                        if (ai.isIdleShift)
                        {
                            ai.actor.actPlayback.RequestAct(kActionID);
                        }
                        break;
                    case 1:
                    default:
                        // Case 1 also covers any unexpected local state.
                        if (!ai.actor.actPlayback.isActiveAct(kManagedActIDArray))
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                        else
                        {
                            // A tracked actor overrides targetPos every frame. Without one, the
                            // fixed targetPos is used.
                            if (targetActor != null)
                            {
                                targetPos = targetActor.transform.position;
                                ai.secondaryAnimation.aimTarget = targetActor.transform;
                            }

                            if (kActionID == ai.actor.actPlayback.activeActID)
                            {
                                // The path is rebuilt each frame that MOVE is the active act, so a
                                // moving target is followed.
                                ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f);

                                Vector3 nextPosition;
                                if (ai.NavMeshSearchNextPosition(out nextPosition))
                                {
                                    var dirVec = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);

                                    // 回頭
                                    var dirQ = Quaternion.LookRotation(dirVec.normalized, Vector3.up);
                                    // Turning is capped per frame, so a 180-degree turn at 40
                                    // degrees per second takes about 4.5 seconds.
                                    ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation, dirQ, kRotationAnglePerSeconds * deltaTime);

                                    // 前進
                                    var moveDirParam = new Vector3(Vector3.Dot(dirVec, ai.myRight), 0f, Vector3.Dot(dirVec, ai.myForward));
                                    // Despite its name this is the offset vector, and its
                                    // sqrMagnitude is used for both the slow-down and arrival
                                    // tests.
                                    var targetPositionSqrLength = targetPos - ai.myPosition;
                                    var targetPositionSqrLengthMagnitude = targetPositionSqrLength.sqrMagnitude;

                                    // MEMO: モーションのBlendTreeを参照
                                    if (targetPositionSqrLengthMagnitude > targetLengthSlowDown * targetLengthSlowDown)
                                    {
                                        // Beyond 1.5 units the unit blend parameter gives
                                        // full-speed movement in its local right and forward axes.
                                        moveDirParam = moveDirParam.normalized;
                                    }
                                    else
                                    {
                                        // Within 1.5 units the blend eases toward the raw
                                        // direction at a rate of 5 times deltaTime, so the unit
                                        // slows smoothly near the goal.
                                        moveDirParam = Vector3.Lerp(ai.actor.actPlayback.actParameter, moveDirParam, deltaTime * 5.0f);
                                    }

                                    ai.actor.actPlayback.SetActParameter(moveDirParam);

                                    // 終了判定
                                    if (ai.NavMeshSearchIsGoalTarget() &&
                                       targetPositionSqrLengthMagnitude < targetLength * targetLength &&
                                       Quaternion.Dot(ai.actor.gameObject.transform.rotation, dirQ) > 0.95f)
                                    {
                                        // Finishing requires the path goal, a distance under
                                        // targetLength and a rotation dot above 0.95, which means
                                        // roughly within 36 degrees of the path heading.
                                        ai.RequestThinkMode(ThinkMode.Wait);
                                        ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            public override void OnExit()
            {
                // Turns pathfinding off again. The aim settings set on entry are not reset here.
                ai.NavMeshSearchEnable(false);
            }
        }

        /// <summary>
        /// 攻撃（保護者と召喚のペア）
        /// </summary>
        public class ThinkAttack04Summon : ThinkBase<AIEnemyBossBase>
        {
            /// <summary>
            /// Holds a single act ID, copied from the level's Attack04 setting on each entry and
            /// used both to request and to watch the attack.
            /// </summary>
            private DataTableAct.ID[] actIDArray = new DataTableAct.ID[1];
            int summonWave;

            // 派生クラス向け
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // This is read again on every entry, so changes to the AI level take effect on the
                // next attack.
                this.actIDArray[0] = (DataTableAct.ID)ai.aiLevelAction.Attack04[0];

                // 入場コールバック呼び出し - 派生クラス側の入場処理が先に動くように
                entryCallback?.Invoke(this);

                // 召喚してから消す。
                {
                    // The pending wave is copied and then cleared, so each request is used by at
                    // most one attack. A value of -1 means the attack plays without summoning.
                    summonWave = ai.requestSummonWave;
                    ai.ClearRequestSummon();
                }
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    // The attack act is requested in the first tick, and the summon waits for the
                    // next local state.
                    case 0:
                        ai.RequestAttackAct(this.actIDArray[0]);
                        RequestNextLocalState();
                        return;
                    case 1:
                        if (isLocalStateFirst)
                        {

                            var wave = summonWave;
                            if (wave >= 0)
                            {
                                // The summon starts once, on the first tick of state 1. That tick
                                // returns early, so the exit check runs from the following tick.
                                ai.CallSummonTask(ai, wave, actIDArray);
                                return;
                            }
                        }
                        break;
                }
                // Leaves to exitThinkMode as soon as the attack act stops playing. A derived class
                // can change the target mode, which defaults to Wait.
                if (!ai.actor.actPlayback.isActiveAct(this.actIDArray))
                {
                    ai.RequestThinkMode(exitThinkMode);
                }
            }

            public override void OnExit()
            {
            }
        }
    }
}
