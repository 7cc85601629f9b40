/*
 * Drives a squad-leader enemy that turns toward the player and summons waves of subordinate actors
 * taken from its layout positioning group. AIInitialize resets per-spawn state and registers the
 * Wait, Trace and Attack04 think modes. AIUpdate keeps the leader invincible until its first
 * successful search and ticks the cooldown and delay timers. checkEnableSummon sets a request flag
 * and picks a wave. ThinkAttack04Summon consumes requestSummonWave and starts SummonTask, which
 * records each spawned actor's unique ID in staffList. Those IDs feed the remaining-staff
 * conditions and are used to kill the staff when the leader dies or summons again.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using App.AICore;
using App.Core;
using App.ActorCartridge;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UniRx;
using Rensaren.GameFrame;

namespace App.AIEnemy
{
    /// <summary>
    /// Base class for leader enemies that summon subordinates. Summon state lives in the private
    /// fields at the bottom of the class and is reset in AIInitialize, so pooled instances start
    /// each spawn clean.
    /// </summary>
    [Serializable]
    public abstract class AIEnemyChiefBase : AIEnemyBase, IAIEnemySummon
    {
        /// <summary>
        /// Owned by the running SummonTask. It is replaced on every CallSummonTask and cancelled
        /// and dropped by OnRemoveActor, which is how an in-flight summon stops when the actor is
        /// removed.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Wave index waiting to be summoned, with -1 meaning none. It is set by checkEnableSummon
        /// or RequestSummon, read once by ThinkAttack04Summon.OnEntry, and then reset through
        /// ClearRequestSummon.
        /// </summary>
        public int requestSummonWave { get; set; } = -1;

        /// <summary>
        /// AI別初期化
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            // Base initialization runs first, so the think-mode overrides below replace whatever
            // the base registered for the same modes.
            base.AIInitialize(fromPool);
            // 思考モード登録
            if (!fromPool)
            {
                // Think-mode registration, the cool-time list and the message subscription happen
                // only on a fresh instance; a pooled instance keeps them from its first spawn.
                OverrideThinkMode(ThinkMode.Wait, new ThinkWait());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTrace());
                OverrideThinkMode(ThinkMode.Attack04, new ThinkAttack04Summon());

                m_coolTimeProcList = new AIEnemy.Utility.CoolTimeProcList();
                // The subscription is disposed together with the actor through AddTo, so it lives
                // exactly as long as the actor and is not duplicated on pool reuse.
                CartridgeBase<GameManager>.Instance.Reciver().
                    Subscribe(ReceiveMessage).
                    AddTo(actor);
            }
            // Runs on every spawn, including pooled ones, so the cool-time list is rebound to the
            // current actor ID.
            m_coolTimeProcList.Initialize(actor.actorID);

            // The leader starts invincible. Both SearchIsWithIn and AIUpdate keep this state in
            // sync with isFirstSearchIsWithIn.
            this.actor.actPlayback.setState(true, ActPlaybackState.State.ArmorTypeInvincible);

            this.isReceivedLayoutMessage = false;
            this.isFirstSearchIsWithIn = false;
            if(this.staffList == null)
            {
                this.staffList = new List<int>();
            }
            // Setting summonCounter directly bypasses the summonCount setter, so respawning does
            // not start a cooldown.
            this.summonCounter = 0;
            this.staffList.Clear();
            this.requestSummonFlag = false;
            this.summonTaskState = false;
            this.summonTimer = 0;
            // Subscribed on every initialization; OnRemoveActor unsubscribes itself, so each spawn
            // and removal pair leaves no handler behind.
            this.actor.onRemoveActor += OnRemoveActor;
        }

        /// <summary>
        /// Cancels any summon in progress so SummonTask exits at its next token check. The
        /// parameter shadows the actor field, so the handler is detached from the actor being
        /// removed.
        /// </summary>
        private void OnRemoveActor(Actor actor, bool isSystemRemove)
        {
            if (this.tokenSource != null)
            {
                this.tokenSource.Cancel();
                this.tokenSource = null;
            }
            actor.onRemoveActor -= OnRemoveActor;
        }

        // ゲームメッセージを受信する
        protected virtual void ReceiveMessage(GameManagerMessage.Packet packet)
        {
            // A layout message whose ID matches the configured one counts as having found the
            // player on the next SearchIsWithIn call.
            if (packet.id == this.summonParameter.reciveMessageID)
            {
                this.isReceivedLayoutMessage = true;
            }
        }

        /// <summary>
        /// プレイヤーが範囲にいるかどうか
        /// 特殊条件
        /// ・見つけたとメッセージを受信したら探索済みにする
        /// </summary>
        public override bool SearchIsWithIn(LinkedList<Actor> targetActorList, float mulRadius = 1.0f)
        {
            // A pending layout message forces a hit without a range check, and the flag is
            // consumed by this call whatever the result. A message therefore only affects one
            // search.
            bool isInWithin = this.isReceivedLayoutMessage || base.SearchIsWithIn(targetActorList, mulRadius);
            this.isReceivedLayoutMessage = false;

             // The first hit, whether from range or from a message, permanently lifts the spawn
             // invincibility for this spawn.
             if(isInWithin && !this.isFirstSearchIsWithIn)
             {
                this.actor.actPlayback.setState(false, ActPlaybackState.State.ArmorTypeInvincible);
                this.isFirstSearchIsWithIn = true;
             }
            return isInWithin;
        }

        /// <summary>
        /// 更新 (プレイヤーの検索・追跡)
        /// </summary>
        public override void AIUpdate(float deltaTime)
        {
            // While the leader is at zero HP or dead, kill requests go out for every recorded
            // staff member. staffList is not emptied by summonStaffDelete, so this branch runs on
            // each update while entries remain.
            if (this.actor.parameter.actorParameter.hp.IsZero() || this.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
            {
                if (this.staffList.Count > 0)
                {
                    this.summonStaffDelete();
                }
            }

            // Invincibility is reapplied every frame until the first search succeeds, in case
            // another system clears the state.
            if(this.isFirstSearchIsWithIn == false)
            {
                this.actor.actPlayback.setState(true, ActPlaybackState.State.ArmorTypeInvincible);
            }
            // Timers tick before the base update, so any summon checks made during base think
            // logic see this frame's decremented values.
            this.summonUpdate(deltaTime);
            base.AIUpdate(deltaTime);
        }

        /*
         * ウェーブの数を取得する
         */
        public int GetWaveMax()
        {
            // Any missing link in positioning, group or wave list means the leader has no summon
            // waves, and the count is 0.
            if (this.positioning != null &&
                this.positioning.Group != null &&
                this.positioning.Group.Wave != null)
            {
                return this.positioning.Group.Wave.Count;
            }
            return 0;
        }

        /// <summary>
        /// Queues a wave for the next Attack04 entry. Passing a negative value makes that attack
        /// skip summoning.
        /// </summary>
        public void RequestSummon(int waveNo)
        {
            this.requestSummonWave = waveNo;
        }

        public void ClearRequestSummon()
        {
            this.requestSummonWave = -1;
        }

        #region 召喚処理

        /// <summary>
        /// 召喚タスク
        /// </summary>
        /// <returns></returns>
        protected void CallSummonTask(AIEnemyChiefBase ai, int waveNo, DataTableAct.ID[] actIDArray)
        {
            // Overwrites any previous source without cancelling it, so only the newest task can be
            // cancelled by OnRemoveActor.
            this.tokenSource = new CancellationTokenSource();
            SummonTask(this.tokenSource.Token, ai, waveNo, actIDArray).Forget();
        }

        /// <summary>
        /// 召喚開始時間の取得
        /// </summary>
        private static float GetSummonStartTime(Actor actor)
        {
            // Length in seconds of the turn-toward-player phase before the first actor is spawned.
            // Certain leader IDs use their own constants instead of the default.
            float summonStartTime = Constants.kSummonStartTimeDefault;
            switch (actor.actorID)
            {
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV3:
                    {
                        // 鬼神組頭
                        summonStartTime = Constants.kSummonStartTimeTengu;
                    }
                    break;
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV3:
                    {
                        // オルガ
                        summonStartTime = Constants.kSummonStartTimeOrga;
                    }
                    break;
                default:
                    break;
            }
            return summonStartTime;
        }

        /// <summary>
        /// 召喚
        /// </summary>
        /// <seealso cref="Rensaren.GameFrame.GameFrame.GetCartridge{T}()"/>
        protected static async UniTask SummonTask(CancellationToken token, AIEnemyChiefBase ai, int waveNo, DataTableAct.ID[] actIDArray)
        {
            // ウェーブが1つも登録されていなければ終了
            if (waveNo < 0 ||
               ai.positioning == null ||
               ai.positioning.Group == null ||
               ai.positioning.Group.Wave == null)
            {
                return;
            }

            // Wave数がたりないかチェック
            if (ai.positioning.Group.Wave.Count <= waveNo)
            {
                return;
            }

            // 上限数よりおおいかチェック
            if (ai.summonCount >= ai.summonLimitCount)
            {
                // 上限数より多い
                UnityEngine.Debug.Log("上限回数より多いため召喚がキャンセルされました");
                return;
            }

            // Previously summoned staff are killed before a new wave is spawned, so each summon
            // replaces the last wave rather than adding to it.
            var actorManager = GameFrame.GetCartridge<ActorManager>();
            // スタッフを死亡させておく
            foreach (var uniqID in ai.staffList)
            {
                Actor actor = MissionUnitility.FindActor(uniqID);
                // Kill requests are sent only while ai.CheckDead() reports false; the list is
                // cleared regardless.
                if (actor != null && ai.CheckDead() == false)
                {
                    actor.actPlayback.RequestAct(DataTableAct.ID.DEAD_PLATOON, false);
                }
            }
            ai.staffList.Clear();
            // Increments through the summonCount setter, which also restarts the summon cooldown
            // timer from coolTime.
            ai.summonCount++;

            ai.summonTaskState = true;
            // Direction from the leader to the player, flattened onto the horizontal plane so the
            // leader only yaws toward it.
            Vector3 targetPos = CartridgeBase<WorldObjects>.Instance.player.transform.position - ai.actor.transform.position;
            targetPos = Vector3.ProjectOnPlane(targetPos, Vector3.up).normalized;

            Quaternion rot = Quaternion.LookRotation(targetPos);

            // 召喚開始時間の取得
            float time = GetSummonStartTime(ai.actor);

            // Advances t by one fixed step per awaited FixedUpdate, so the loop lasts about the
            // start time. For example, 1.0 s at a 0.02 s step runs roughly 50 iterations, turning
            // at up to 360 degrees per second.
            for (float t = 0; t <= time; t += UnityEngine.Time.fixedDeltaTime)
            {
                // Cancellation, a lost AI or actor, or the leader's death ends the task
                // immediately, before the turn finishes.
                if (token.IsCancellationRequested || ai == null || ai.actor == null)
                {
                    return;
                }
                if (ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                {
                    return;
                }
                ai.actor.transform.rotation =
                    Quaternion.RotateTowards(ai.actor.transform.rotation, rot, UnityEngine.Time.deltaTime * 360.0f);

                await UniTask.DelayFrame(0, PlayerLoopTiming.FixedUpdate);
            }
            // Snaps to the exact facing in case the turn did not finish within the start time.
            ai.actor.transform.rotation = rot;
                 
            // 召喚
            var summonList = ai.positioning.Group.Wave[waveNo].Actor;
            // Each position in the chosen wave spawns one actor, one at a time, with the same exit
            // checks as the turn loop before every spawn.
            foreach (var summonPosition in summonList)
            {
                if (token.IsCancellationRequested
                    || ai == null
                    || ai.actor == null)
                {
                    return;
                }
                if (ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                {
                    return;
                }

                Vector3 summonPosition1;
                // The boolean result is not used. The out position is either the NavMesh-snapped
                // point or, if sampling failed, the unsnapped computed point.
                ai.CheckEnablePosition(summonPosition, out summonPosition1);

                var createActor =
                    await summonPosition.CreateActor(true);
                
                // CreateActor places the actor at its authored spot. For relative positions this
                // moves and rotates it to the computed location, and for absolute positions it
                // does nothing.
                ai.CalculateRelativePosition(summonPosition, createActor, summonPosition1);
                createActor.actPlayback.RequestAct(DataTableAct.ID.ENTRANCE, false);

                // ガードアクトが設定されている場合ガードの思考モードにすぐにはうつらないので、
                // 召喚されたアクターはガードアクト終了後ガードの思考モードにうつるように無理やりしてしまう。
                RequestSummonThinkMode(createActor).Forget();
                // Recording the unique ID lets later staff counts, ratios and kill requests find
                // this actor through MissionUnitility.FindActor.
                ai.staffList.Add(createActor.actorUniqID);

                // 連続で召喚すると重くなるので少し時間ずらす
                await UniTask.DelayFrame(7, PlayerLoopTiming.FixedUpdate);
            }

            // Cleared only after the whole wave has been placed. While it is set,
            // checkEnableSummon refuses new summons.
            ai.summonTaskState = false;
        }

        /// <summary>
        /// Sends the platoon-death act to every staff member that can still be found. It does not
        /// clear the list or zero its entries.
        /// </summary>
        protected void summonStaffDelete()
        {
            foreach (var uniqID in staffList)
            {
                Actor actor = MissionUnitility.FindActor(uniqID);
                if (actor != null)
                {
                    actor.actPlayback.RequestAct(DataTableAct.ID.DEAD_PLATOON, false);
                }
            }
        }

        /// <summary>
        /// 召喚されたアクターが歩兵の場合、召喚されたアクターの状態を遷移処理
        /// </summary>
        private static async UniTask RequestSummonThinkMode(Actor actor)
        {
            // Only infantry brains get the forced transition; other summoned AIs keep whatever
            // think flow they start with.
            if (actor.brain.brainClass is AIEnemyInfantryBase)
            {
                // 召喚時配置調整の方法がAIの場合、アニメーションしてからプレイヤーに向かって近づいてくる
                // それ以外は思考モードをガードのままにする
                var layoutParameterEnemy = actor.layoutParameter as LayoutParameterEnemy;
                // Actors configured to go straight to AI behavior are left alone and follow their
                // own entrance flow.
                if (layoutParameterEnemy != null && layoutParameterEnemy.formationAttack.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.ImmedidateToAI)
                {
                    return;
                }
                var enemyAi = actor.brain.brainClass as AIEnemyBase;
                // Polls each Update until the actor's entrance think mode is active, so
                // NextThinkMode below is set on the ThinkInfantryEntrance instance that is
                // actually running.
                await UniTask.WaitUntil(() => { return enemyAi.thinkModeActive == ThinkMode.Entrance;},
                PlayerLoopTiming.Update);
                // Both shift states are set so the actor can move on from the entrance act.
                actor.actPlayback.setState(true, ActPlaybackState.State.Idle_Shift);
                actor.actPlayback.setState(true, ActPlaybackState.State.Attack_Shift);
                // 自動召喚敵は、ガードの思考にうつるよう命令
                (enemyAi.thinkModeActiveInstance as AIEnemyInfantryBase.ThinkInfantryEntrance).NextThinkMode = ThinkMode.Attack08;
            }
        }
        /// <summary>
        /// Counts both timers down by deltaTime and clamps them at 0.
        /// checkEnableSummonForLotsBehavior tests summonTimer for exactly 0, and checkEnableSummon
        /// waits for summonDelayTimer to reach 0.
        /// </summary>
        protected void summonUpdate(float deltaTime)
        {
            if (this.summonTimer > 0)
            {
                this.summonTimer -= deltaTime;
                if (this.summonTimer < 0)
                {
                    this.summonTimer = 0;
                }
            }
            if (this.summonDelayTimer > 0)
            {
                this.summonDelayTimer -= deltaTime;
                if (this.summonDelayTimer < 0)
                {
                    this.summonDelayTimer = 0;
                }
            }
        }

        /// <summary>
        /// Called by subclasses after a summon is dispatched, so checkEnableSummon stops returning
        /// true for the same request.
        /// </summary>
        protected void clearSummonFlag()
        {
            this.requestSummonFlag = false;
        }
        /// <summary>
        /// A looser check for other summon behaviors. It tests only the limit and cooldown, not
        /// whether a task is running or any conditions are met.
        /// </summary>
        protected bool checkEnableSummonForLotsBehavior()
        {
            // 回数上限になった
            if (this.summonLimitCount <= this.summonCount)
            {
                return false;
            }

            // クールタイムちゅう
            if (this.summonTimer != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true once a summon is requested and its delay has passed. Checks run in order:
        /// the limit, then a running task, then the first-summon request, then the condition table,
        /// then the delay. Each successful request also picks the wave and loads the table's delay
        /// time.
        /// </summary>
        protected bool checkEnableSummon()
        {
            // 回数上限になった
            if (this.summonLimitCount <= this.summonCount)
            {
                return false;
            }

            // 召喚中
            if (this.summonTaskState)
            {
                return false;
            }

            // Before the first summon, a request is made automatically. The exception is when the
            // message ID is Mission_EventDummy, in which case the player must be within range.
            if (this.summonCount == 0)
            {
                if (this.requestSummonFlag == false)
                {
                    if(this.summonParameter.reciveMessageID == DataTableMessage.ID.Mission_EventDummy)
                    { 
                        // テーブル作成時に間違えて専用以外のものがマルハチに設定されていたので、
                        // ここにきてしまった場合は、至近距離にいたら動作する
                        if (SearchIsWithIn(info.targetList))
                        {
                            this.requestSummonFlag = true;
                            this.requestSummonWave = getSummonWave();
                            this.summonDelayTimer = getSummonDelayTime(this.summonCount);
                            if (this.summonDelayTimer > 0)
                            {
                                UnityEngine.Debug.Log(string.Format("ディレイタイムが設定されているので{0}秒後に召喚", this.summonDelayTimer));
                            }
                        }
                    }
                    else
                    { 
                        this.requestSummonFlag = true;
                        this.requestSummonWave = getSummonWave();
                        this.summonDelayTimer = getSummonDelayTime(this.summonCount);
                        if (this.summonDelayTimer > 0)
                        {
                            UnityEngine.Debug.Log(string.Format("ディレイタイムが設定されているので{0}秒後に召喚", this.summonDelayTimer));
                        }
                    }
                }
            }

            // The first condition that passes wins and sets up the request. Later entries are not
            // evaluated in this call.
            foreach (var e in summonParameter.conditionTable)
            {
                if (checkEnableSummonCondition(e))
                {
                    this.requestSummonFlag = true;
                    this.requestSummonWave = getSummonWave();
                    this.summonDelayTimer = getSummonDelayTime(this.summonCount);
                    if (this.summonDelayTimer > 0)
                    {
                        UnityEngine.Debug.Log(string.Format("ディレイタイムが設定されているので{0}秒後に召喚", this.summonDelayTimer));
                    }
                    break;
                }
            }

            // A pending delay blocks the summon even when the request flag is set, until
            // summonUpdate counts it down to 0.
            if (this.summonDelayTimer > 0)
            {
                return false;
            }

            if (this.requestSummonFlag)
            { 
                // 召喚実行
                return true;
            }

            return false;
        }

        /// <summary>
        /// Conditionをチェックして希望条件をみたしていたら召喚する
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private bool checkEnableSummonCondition(SummonCondition condition)
        {
            if (condition.isChecked)
            { 
                return false;
            }
            switch (condition.type)
            {
                case SummonCondition.CONDITION_TYPE.hitpoint:
                    {
                        // For example, a value of 30 with HP at 25% gives 30 >= 25, so the summon
                        // fires and the condition will not be tested again.
                        float hpRatio = this.actor.parameter.actorParameter.hp.ratio * 100.0f;
                        if (condition.value >= hpRatio)
                        { 
                            UnityEngine.Debug.Log(string.Format("HP割合で[{0}%({1}%以下]になったので召喚", hpRatio, condition.value));
                            condition.isChecked = true;
                            return true;
                        }
                    }
                    break;
                case SummonCondition.CONDITION_TYPE.zako:
                    {
                        if (this.requestSummonFlag == false)
                        {
                            // For example, a value of 1 fires when one or no summoned staff
                            // remain. With no staff recorded the count is 0, so any non-negative
                            // value passes.
                            float staffValue = getStaffValue();
                            if (condition.value >= staffValue)
                            {
                                UnityEngine.Debug.Log(string.Format("雑魚の残数が[{0}体({1}体以下]になったので召喚", staffValue, condition.value));
                                return true;
                            }
                        }
                    }
                    break;

                case SummonCondition.CONDITION_TYPE.zakoratio:
                    {
                        if (this.requestSummonFlag == false)
                        {
                            // For example, 4 recorded staff with 1 gone gives 3 / 4 = 0.75, or
                            // 75%, so a value of 75 or more fires.
                            float staffRatio = getStaffRatio() * 100;
                            if (condition.value >= staffRatio)
                            {
                                UnityEngine.Debug.Log(string.Format("雑魚の割合で[{0}%({1}%以下]になったので召喚", staffRatio, condition.value));
                                return true;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Counts live staff and zeroes the IDs of those no longer found, so they are skipped next
        /// time. Zeroed entries stay in the list, so the denominator is the number ever recorded
        /// for this wave.
        /// </summary>
        private float getStaffRatio()
        {
            // スタッフがいない(1体も出していいない)場合はゼロで返す
            if (staffList.Count == 0)
            {
                return 0.0f;
            }
            int count = 0;
            for (int i = 0; i < staffList.Count; i++)
            {
                int uniqID = staffList[i];
                // 0のときは判定しない
                if (uniqID == 0) continue;
                Actor actor = MissionUnitility.FindActor(uniqID);
                // いない場合は0を格納し以後判定しないようにしておく
                if (actor == null)
                {
                    staffList[i] = 0;
                }
                else
                {
                    count++;
                }
            }

            // (今生きている数) / (生きていた数)
            return ((float)count) / ((float)staffList.Count);
        }
        /// <summary>
        /// The same live count as getStaffRatio without dividing, and with the same zeroing of
        /// vanished IDs.
        /// </summary>
        private int getStaffValue()
        {
            if (staffList.Count == 0)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < staffList.Count; i++)
            {
                int uniqID = staffList[i];
                // 0のときは判定しない
                if (uniqID == 0) continue;
                Actor actor = MissionUnitility.FindActor(uniqID);
                if (actor == null)
                {
                    // いない場合は0を格納し以後判定しないようにしておく
                    staffList[i] = 0;
                }
                else
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Picks the wave for the next summon. The table entry rotates with summonCount, and one
        /// wave index is drawn at random from that entry.
        /// </summary>
        protected int getSummonWave()
        {
            var level = this.summonParameter;

            // Wave数がたりないかチェック
            if (this.positioning == null ||
                this.positioning.Group == null ||
                this.positioning.Group.Wave == null)
            {
                // Wave数が足りない
                return -1;
            }

            // 何回目かみて、ローテーションする召喚テーブルを選択
            int n = this.getSummonTableIndex(this.summonCount);
            // With an empty summon table, wave 0 is returned.
            if (n < 0)
            {
                return 0;
            }
            var waveTable = level.summonWaveTable[n];
            // もし召喚ウェーブテーブルに２つ以上のインデックスが含まれていればランダムで召喚する
            int index = UnityEngine.Random.Range(0, waveTable.waveIndex.Count);
            int result = waveTable.waveIndex[index].waveNo;
            // The log uses one-based numbers for the summon count, table and wave.
            UnityEngine.Debug.Log(string.Format("{0}回目の召喚で {1}番目の召喚テーブルから {2}番目のウェーブを召喚",(this.summonCount + 1), (n + 1), (result + 1))
                , waveTable.waveIndex[index].wave);
            return result;
        }

        /// <summary>
        /// Rotates through the tables by summon count. For example, with 3 tables a count of 4
        /// gives 4 % 3 = 1, the second table. Returns -1 when there are no tables.
        /// </summary>
        protected int getSummonTableIndex(int summonCount)
        {
            var level = this.summonParameter;
            if (level.summonWaveTable.Count == 0) return -1;
            return summonCount % level.summonWaveTable.Count;
        }

        /// <summary>
        /// The delay belongs to the same table entry that getSummonWave picks for this count.
        /// Without tables it is 0, so there is no delay.
        /// </summary>
        protected float getSummonDelayTime(int summonCount)
        {
            var level = this.summonParameter;
            int n = this.getSummonTableIndex(summonCount);
            if (n < 0)
            {
                return 0;
            }
            return level.summonWaveTable[n].delayTime;
        }

        /***
         * 召喚アクターの位置計算
         */
        public Vector3 CalculateSummonActorPosition(MissionActorPositioning summonPosition)
        {
            // Relative positions are defined by the summon point's offset from a reference wave
            // position. That offset is rotated and re-anchored either on the player or on the
            // leader.
            Actor targetActor = this.actor;
            MissionActorPositioning targetPositioning = this.positioning;

            // 指定アクターからの指定位置か
            if (!summonPosition.IsRelative)
            {
                // 指定アクターからの指定位置では無い場合は 位置をそのまま設定
                return summonPosition.transform.position;
            }

            Vector3 relativePosition = summonPosition.transform.position;
            Vector3 centerPosition = targetActor.transform.position;
            Vector3 wavePosition = targetPositioning.transform.position;
            Quaternion rotate = targetActor.transform.rotation;

            // Player-relative points are anchored on the player and offset from their own wave's
            // position. The leader's current rotation is kept.
            if (summonPosition.RelativeType == MissionActorPositioning.RELATIVE_TYPE.PLAYER)
            {
                // プレイヤーいち
                centerPosition = CartridgeBase<WorldObjects>.Instance.player.transform.position;
                wavePosition = summonPosition.Wave.transform.position;
            }
            else
            {
                // アクターいち
                Vector3 player = CartridgeBase<WorldObjects>.Instance.player.transform.position;
                Vector3 actor = targetActor.transform.position;
                Vector3 actorToPlayer = player - actor;
                // Leader-relative points are turned by the signed yaw between the positioning's
                // authored forward and the leader-to-player direction. For example, an offset of
                // (0,0,2) with a 90-degree angle becomes (2,0,0) before the leader's position is
                // added.
                float dot = Vector3.SignedAngle(targetPositioning.transform.forward, actorToPlayer, Vector3.up);

                rotate = Quaternion.Euler(0.0f, dot, 0.0f);
            }

            // 相対位置分ずらす
            relativePosition.x = relativePosition.x - wavePosition.x;
            relativePosition.y = relativePosition.y - wavePosition.y;
            relativePosition.z = relativePosition.z - wavePosition.z;

            // Rotating the offset and then adding the center places the point in world space
            // around the player or leader.
            Vector3 ret = rotate * relativePosition;

            // ベースアクターの角度分も反映
            relativePosition.x = ret.x + centerPosition.x;
            relativePosition.y = ret.y + centerPosition.y;
            relativePosition.z = ret.z + centerPosition.z;

            return relativePosition;
        }

        /**
         * 召喚アクター位置が正当か判定する
         */
        public bool CheckEnablePosition(MissionActorPositioning summonPosition, out Vector3 replacePosition)
        {
            // Defaults to the authored position, which is correct for non-relative points.
            replacePosition = summonPosition.transform.position;
            // 指定アクターからの相対位置で指定可能か
            if (!summonPosition.IsRelative)
            {
                // 相対位置でない場合
                // このまま召喚してもOK
                return true;
            }

            var relativePosition = CalculateSummonActorPosition(summonPosition);

            // Looks for the nearest NavMesh point within 1 unit of the computed position, in any
            // area.
            if (!NavMesh.SamplePosition(relativePosition, out var hit, 1.0F, NavMesh.AllAreas))
            {
                // 位置が正しくないので到達できる場所まで補間した値が戻ってきた
                replacePosition = relativePosition;
                // Sampling failed, so the unsnapped computed position is handed back and false is
                // returned.
                return false;
            }

            replacePosition = hit.position;
            return true;
        }


        /// <summary>
        /// Only relative points are adjusted. The summoned actor is placed at the given position,
        /// and its authored rotation is composed with the leader's current rotation relative to its
        /// positioning's rotation.
        /// </summary>
        public void CalculateRelativePosition(MissionActorPositioning summonPosition,
                                              Actor summonActor,
                                              Vector3 replacePosition)
        {
            Actor targetActor = this.actor;
            MissionActorPositioning targetPositioning = this.positioning;

            if (!summonPosition.IsRelative)
            { 
                return;
            }
            summonActor.transform.position = replacePosition;
            summonActor.transform.rotation = summonPosition.transform.rotation * targetActor.transform.rotation * Quaternion.Inverse(targetPositioning.transform.rotation);
        }

        #endregion

        /***
         * 召喚回数
         */
        public int summonCount
        {
            get
            {
                return this.summonCounter;
            }
            // Every assignment restarts the cooldown from the layout's coolTime, including the
            // increment in SummonTask.
            set
            {
                // クールタイム設置
                this.summonCounter = value;
                this.summonTimer = this.summonParameter.coolTime;
            }
        }

        /***
         * インスペクタで召喚の定義がされているか
         */
        public bool isEnableSummon
        {
            get
            {
                // Returns true exactly when the positioning, group or wave list is missing.
                return this.positioning == null ||
                    this.positioning.Group == null ||
                    this.positioning.Group.Wave == null;
            }
        }

        /// <summary>
        /// Assumes the layout parameter is a LayoutParameterEnemySummon; summonParameter returns
        /// null for any other type.
        /// </summary>
        public int summonLimitCount
        {
            get
            { 
                return this.summonParameter.limitSummon;
            }
        }

        /// <summary>
        /// An as-cast of the actor's layout parameter. It is null when the layout is not a summon
        /// layout.
        /// </summary>
        public LayoutParameterEnemySummon summonParameter
        {
            get
            {
                return this.actor.layoutParameter as LayoutParameterEnemySummon;
            }
        }
        /// <summary>
        /// Set by a matching game message and consumed by the next SearchIsWithIn call.
        /// </summary>
        protected bool isReceivedLayoutMessage;

        /// <summary>
        /// Becomes true on the first successful search of each spawn and gates the spawn
        /// invincibility.
        /// </summary>
        protected bool isFirstSearchIsWithIn;
        /// <summary>
        /// True from the moment a summon is requested until a subclass calls clearSummonFlag. It
        /// also blocks the staff-count conditions.
        /// </summary>
        private bool requestSummonFlag;

        /// <summary>
        /// Seconds left before a requested summon may proceed. It is loaded from the table delay
        /// and counted down in summonUpdate.
        /// </summary>
        private float summonDelayTimer;

        /// <summary>
        /// True while SummonTask is spawning a wave.
        /// </summary>
        private bool summonTaskState;
        private int summonCounter;

        /// <summary>
        /// Cooldown in seconds, restarted by the summonCount setter and counted down to 0 in
        /// summonUpdate.
        /// </summary>
        private float summonTimer;

        /// <summary>
        /// Unique actor IDs of the current wave's staff. A 0 entry marks staff found to be gone.
        /// </summary>
        public List<int> staffList = new List<int>(); // 指揮系の場合最大4部隊進行ユニットIDを保持

        /// <summary>
        /// AI別待機
        /// </summary>
        protected class ThinkWait : ThinkBase<AIEnemyChiefBase>
        {
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                // Nothing happens until the leader is in its idle-shift state.
                if (ai.isIdleShift == false)
                {
                    // 表示の向きが確定していない
                    return;
                }
                var d = ai.targetPosition - ai.myPosition;
                // 25 is 5 squared, so the leader chases whenever the target is more than 5 units
                // away. It stops at 2 units and slows down from 2.5.
                if (d.sqrMagnitude > 25.0f)
                {
                    // 追跡
                    ai.RequestThinkMode(ThinkMode.Trace,
                        think =>
                        {
                            (think as ThinkTrace).targetActor = (think as ThinkTrace).ai.targetActor;
                            (think as ThinkTrace).targetLength = 2.0f;
                            (think as ThinkTrace).targetLengthSlowDown = 2.5f;
                        });
                    return;
                }
                // Inside 5 units, each update has a 50% chance of starting Attack01, so an attack
                // follows within a few frames.
                if (ai.isAttackShift || ai.isIdleShift)
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        ai.RequestThinkMode(ThinkMode.Attack01, think => { });
                        return;
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// 追跡
        /// </summary>
        protected class ThinkTrace : ThinkBase<AIEnemyChiefBase>
        {
            #region パブリックメンバ変数

            /// <summary>
            /// ターゲットアクター
            /// </summary>
            public Actor targetActor;
            /// <summary>
            /// 到達位置
            /// </summary>
            public UnityEngine.Vector3 targetPos { get; set; } = UnityEngine.Vector3.zero;
            /// <summary>
            /// 到達したと判定する距離
            /// </summary>
            public float targetLength { get; set; } = 1.0f;
            /// <summary>
            /// 減速開始する到達位置との距離
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// 1 秒間に移動方向に回転する角度
            /// </summary>
            private readonly float kRotationAnglePerSeconds = 40.0f;

            #endregion

            #region ThinkBaseメソッド

            /// <summary>
            /// Thinkの開始（遷移）で渡されるコールバック
            /// </summary>
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // The callback runs before navigation starts, so caller settings such as
                // targetActor and the distances are in place on the first update.
                entryCallback(this);
                ai.NavMeshSearchEnable(true);

                // DeadEyeRush成立用に射線オフセットを更新しておく
                ai.secondaryAnimation.aimTargetWorldOffset = UnityEngine.Vector3.up * 1.5f;
                ai.secondaryAnimation.aimStart = true;
            }

            private static readonly DataTableAct.ID kActionID = DataTableAct.ID.MOVE;
            private static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]
            {
            kActionID,
            };

            /// <summary>
            /// Thinkの更新を行う
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                // Local state 0 starts the move act once; state 1 steers every frame until the act
                // ends or the goal is reached.
                switch (localStateActive)
                {
                    case 0:
                        RequestLocalState(1);
                        // The move act is only requested from idle shift. If it never starts,
                        // state 1 finds it inactive and returns to Wait.
                        if (ai.isIdleShift)
                        {
                            ai.actor.actPlayback.RequestAct(kActionID, false);
                        }
                        break;
                    case 1:
                    default:
                        {
                            // Any other act replacing MOVE, such as a hit reaction, ends the chase
                            // and falls back to Wait.
                            if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
                            {
                                ai.RequestThinkMode(ThinkMode.Wait);
                                return;
                            }

                            // 追跡モードはUpdateで検索されたターゲットを常に設定しなおす
                            if (this.targetActor != null)
                            {
                                // The destination follows the target's live position each frame,
                                // so a moving player is pursued rather than their old spot.
                                this.targetPos = (this.targetActor.transform.position);
                                ai.secondaryAnimation.aimTarget = this.targetActor.transform;
                            }

                            if (kActionID == ai.actor.actPlayback.activeActID)
                            {
                                ai.NavMeshSearch(ai.myPosition, this.targetPos);
                                UnityEngine.Vector3 nextPosition;

                                if (ai.NavMeshSearchNextPosition(out nextPosition))
                                {
                                    // The path direction is flattened to the horizontal plane, so
                                    // slopes do not tilt the facing.
                                    var v = UnityEngine.Vector3.ProjectOnPlane(nextPosition - ai.myPosition, UnityEngine.Vector3.up);

                                    var targetRotation = UnityEngine.Quaternion.LookRotation(v.normalized, UnityEngine.Vector3.up);

                                    // Turns at most 40 degrees per second toward the path
                                    // direction.
                                    ai.actor.gameObject.transform.rotation = UnityEngine.Quaternion.RotateTowards(
                                        ai.actor.gameObject.transform.rotation, targetRotation, kRotationAnglePerSeconds * deltaTime);

                                    // Converts the path direction into the actor's local right and
                                    // forward axes, the form the move act's parameter uses.
                                    var moveParameter = new UnityEngine.Vector3(
                                        UnityEngine.Vector3.Dot(v, ai.myRight), 0,
                                        UnityEngine.Vector3.Dot(v, ai.myForward));

                                    // A squared distance, so both targetLengthSlowDown and
                                    // targetLength are squared before comparing.
                                    var distanceOfHorizontal = (this.targetPos - ai.myPosition).sqrMagnitude;

                                    // Beyond the slow-down radius the input is full speed; inside
                                    // it, the previous parameter is blended toward the new one at
                                    // 5 times deltaTime per frame.
                                    if (distanceOfHorizontal > this.targetLengthSlowDown * this.targetLengthSlowDown)
                                    {
                                        // 減速開始まで最速のテンポで移動
                                        moveParameter = moveParameter.normalized;
                                    }
                                    else
                                    {
                                        // 減速位置まで到着したらゆっくり到達位置まで移動
                                        moveParameter = UnityEngine.Vector3.Lerp(ai.actor.actPlayback.actParameter, moveParameter, deltaTime * 5.0f);
                                    }

                                    ai.actor.actPlayback.SetActParameter(moveParameter);

                                    // 目的地に着いた
                                    if (ai.NavMeshSearchIsGoalTarget() && distanceOfHorizontal < this.targetLength * this.targetLength &&
                                        UnityEngine.Quaternion.Dot(ai.actor.gameObject.transform.rotation, targetRotation) > 0.95f)
                                    {
                                        ai.RequestThinkMode(ThinkMode.Wait);
                                        ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Thinkの終了（遷移）時のコールバック
            /// </summary>
            public override void OnExit()
            {
                // Navigation and aiming are turned off on every exit, so the next think mode
                // starts without them.
                ai.NavMeshSearchEnable(false);
                ai.secondaryAnimation.aimStart = false;
            }

            #endregion
        }

        /// <summary>
        /// AI別攻撃
        /// </summary>
        private class ThinkAttack04Summon : ThinkBase<AIEnemyChiefBase>
        {
            #region パブリックメンバ変数

            /// <summary>
            /// 攻撃モード脱出時の遷移先
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;

            #endregion

            #region プライベートメンバ変数

            /// <summary>
            /// 攻撃に使用するアクション
            /// </summary>
            private DataTableAct.ID[] actIDArray = new DataTableAct.ID[1];

            /// <summary>
            /// 攻撃のウェーブ数
            /// </summary>
            private int summonWave;

            #endregion

            #region ThinkBaseメソッド

            /// <summary>
            /// Thinkの開始（遷移）で渡されるコールバック
            /// </summary>
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // Loads the attack act from the level's Attack04 action. The three leader types
                // listed below use their Attack08 action instead.
                actIDArray[0] = (DataTableAct.ID)(ai.aiLevelAction.Attack04[0]);
                if (ai is AIEnemyChiefMartialArts || ai is AIEnemyChiefFujin || ai is AIEnemyChiefRaijin)
                {
                    // 体術初伝の場合は召喚専用モーション
                    actIDArray[0] = (DataTableAct.ID)(ai.aiLevelAction.Attack08[0]);
                }

                if (entryCallback != null)
                {
                    entryCallback(this);
                }
                // Takes the pending wave and clears the request, so each queued summon is consumed
                // by one attack entry.
                this.summonWave = ai.requestSummonWave;
                ai.ClearRequestSummon();
            }

            /// <summary>
            /// Thinkの更新を行う
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        {
                            // Starts the attack act, then moves to local state 1 on the next
                            // update.
                            ai.RequestAttackAct(actIDArray[0]);
                            RequestNextLocalState();
                        }
                        return;
                    case 1:
                        {
                            // The summon task is started only on the first frame of state 1, and
                            // only for a valid wave. The early return skips the act-end check for
                            // that frame.
                            if (isLocalStateFirst)
                            {
                                int summonWave = this.summonWave;
                                if (summonWave >= 0)
                                {
                                    ai.CallSummonTask(ai, summonWave, actIDArray);
                                    return;
                                }
                            }
                        }
                        break;
                }

                // Once the attack act is no longer active, the mode leaves to exitThinkMode, which
                // defaults to Wait. Any summon task already started keeps running on its own.
                if (ai.actor.actPlayback.isActiveAct(actIDArray) == false)
                {
                    ai.RequestThinkMode(exitThinkMode);
                }
            }


            /// <summary>
            /// Thinkの終了（遷移）時のコールバック
            /// </summary>
            public override void OnExit()
            {

            }

            #endregion
        }
    }
}
