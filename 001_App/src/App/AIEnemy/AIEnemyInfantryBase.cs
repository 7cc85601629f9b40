/*
 * Drives infantry enemies: it registers think-mode handlers on first initialization, picks
 * behaviors from rate tables, and reads per-level weapon parameters from a data table. The
 * handlers pass control by requesting one another: Entrance hands off to Wait, Wait sends the
 * enemy to walk (Trace) or attack, and Trace and the run mode (Attack16) return to Wait when they
 * finish. A run that ends through RequestThinkModeAfterMoveRun sets a one-shot flag, so the next
 * CurrentAILotsBehavior call draws from the run rate table and then clears it. Threat parameters
 * are arrays chosen by actor ID and the formation's current threat level, indexed by the weapon
 * enums at the end. AIInitialize must run with isAIReady true before any threat parameter is read,
 * since the table field stays null until then.
 */
using Rensaren.GameFrame;
using System;
using UnityEngine;
using UnityEngine.AI;
using App.AICore;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Random = UnityEngine.Random;
using static App.LayoutParameterEnemy.FormationAttack;

namespace App.AIEnemy
{
    /// <summary>
    /// 歩兵カテゴリの基幹クラス
    /// </summary>
    [System.Serializable]
    public abstract class AIEnemyInfantryBase : AIEnemyBase
    {
        /// <summary>
        /// Distance at which a Trace started from ThinkWait stops steering at full input and begins
        /// blending its movement parameter. Trace compares it squared, so 2.5 becomes 6.25 against
        /// the squared distance to the target.
        /// </summary>
        protected const float SwordTargetLengthSlowDown = 2.5f;

        /// <summary>
        /// 脅威レベル対応パラメーターのテーブル
        /// </summary>
        DataTableEnemyAIThreatLevelParameter m_threatParameterTable = null;

        //================================================================================
        //・public
        //================================================================================
        /// <summary>
        /// AIの初期化
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            // The base initializes first; the overrides below then replace handlers for the listed
            // modes.
            base.AIInitialize(fromPool);
            // Handler objects are created only when fromPool is false; a reinitialization from a
            // pool skips these calls. Attack08 is mapped to ThinkNop, which sends control straight
            // back to Wait.
            if (fromPool == false)
            {
                // Entrance
                OverrideThinkMode(ThinkMode.Entrance, new ThinkInfantryEntrance());
                // 待機
                OverrideThinkMode(ThinkMode.Wait, new ThinkWait());
                // 追跡
                OverrideThinkMode(ThinkMode.Trace, new ThinkTrace());
                // 目標へ向けて攻撃
                OverrideThinkMode(ThinkMode.Attack08, new ThinkNop());
                // 移動しながら攻撃
                OverrideThinkMode(ThinkMode.Attack16, new ThinkMoveRun());
            }

            // The table is fetched on every initialization where isAIReady holds; when it does
            // not, the field keeps its earlier value, which is null on first use.
            if (isAIReady)
            {
                m_threatParameterTable = CartridgeBase<DataTable>.Instance.GetTable<
                    DataTableEnemyAIThreatLevelParameter>();
            }
        }

        //================================================================================
        //・CurrentAILotsBehavior
        //================================================================================
        /// <summary>
        /// メインAI行動を計算して取得する
        /// </summary>
        /// <param name="range">目標との距離（割合）</param>
        /// <param name="rangeGroup">散布表に渡した距離カテゴリ</param>
        public override LotsBehavior CurrentAILotsBehavior(float range,
                                                           out AIRangeGroup rangeGroup)
        {
            // One-shot switch: after a run ends through RequestThinkModeAfterMoveRun, the next
            // draw uses the run rates instead of the base class table.
            LotsBehavior result = isRequestLotsBehaviourTableMoveRun ?
                                  CurrentAILotsBehaviorMoveRun(range, out rangeGroup) :
                                  base.CurrentAILotsBehavior(range, out rangeGroup);
            // Cleared after every call, whichever table was used, so only the first draw after a
            // run sees the run table.
            isRequestLotsBehaviourTableMoveRun = false;
            return result;
        }

        /// <summary>
        /// メインAI行動を計算して取得する
        /// </summary>
        /// <param name="range">目標との距離（割合）</param>
        /// <param name="rangeGroup">散布表に渡した距離カテゴリ</param>
        LotsBehavior CurrentAILotsBehaviorMoveRun(float range, out AIRangeGroup rangeGroup)
        {
            // Buckets the range with strict less-than against the record's limits. With shortRange
            // 0.3 and middleRange 0.6, a range of 0.45 is Middle and a range of exactly 0.6 is
            // Long.
            if (range < aiTableRecord.shortRange)
            {
                rangeGroup = AIRangeGroup.Short;
            }
            else if (range < aiTableRecord.middleRange)
            {
                rangeGroup = AIRangeGroup.Middle;
            }
            else
            {
                rangeGroup = AIRangeGroup.Long;
            }
            // 移動しながら行動
            float[] sprayTable = aiTableRecord.rateMoveRun;
            // The run rate table is paired with slot 3 of rateDenominator, the shared lottery
            // helper draws against it.
            float denominator = aiTableRecord.rateDenominator[3];
            LotsBehavior result;
            // A failed lottery yields LotsBehavior.None rather than an undefined result.
            if (LotteryBehaviour(out result, denominator, sprayTable) == false) { return LotsBehavior.None; }
            return result;
        }

        /// <summary>
        /// Set only by RequestThinkModeAfterMoveRun and consumed by CurrentAILotsBehavior.
        /// </summary>
        bool isRequestLotsBehaviourTableMoveRun { get; set; } = false;

        /// <summary>
        /// 行動後に Wait に遷移するリクエスト（移動や走りなどの戦術行動の後に行う）
        /// </summary>
        protected void RequestThinkModeAfterMoveRun()
        {
            // 戦術行動終了後、走り行動リクエストがあった場合用
            isRequestLotsBehaviourTableMoveRun = true;
            // ThinkWait runs the behavior lottery while in local state 0, which is where the flag
            // set just above is consumed.
            RequestThinkMode(ThinkMode.Wait);
        }

        //================================================================================
        //・脅威対応ダメージ補正
        //================================================================================
        /// <summary>
        /// 歩兵に関する脅威関連のデータ群
        /// </summary>
        public LayoutParameterEnemy layoutParameter => actor.layoutParameter as LayoutParameterEnemy;

        /// <summary>
        /// 脅威対応ダメージ補正を取得する
        /// </summary>
        public override float ThreatLevelDamageMagnification => layoutParameter != null ? GetThreatLevelParam(0) : base.ThreatLevelDamageMagnification;

        /// <summary>
        /// 脅威対応パラメーターを取得する（脅威レベルの変更で上書き更新される）
        /// スピアなどはここにアクセス -> 現在の強さのパラメーターを取得
        /// </summary>
        protected ref float[] ThreatLevelParams(ThreatLevel level)
        {
            // The actor ID is cast straight to the table's ID enum, so both must use the same
            // numbering for the right row to be found.
            DataTableEnemyAIThreatLevelParameter.ID id =
                                                  (DataTableEnemyAIThreatLevelParameter.ID)actor.actorID;

            // Levels Lv1 to Lv5 select that row's matching array; any other level falls back to
            // the NONE row's level 1 array and ignores the actor's ID.
            switch (level)
            {
                case ThreatLevel.Lv1:
                    return ref m_threatParameterTable.Data(id).threatLevel1Params;
                case ThreatLevel.Lv2:
                    return ref m_threatParameterTable.Data(id).threatLevel2Params;
                case ThreatLevel.Lv3:
                    return ref m_threatParameterTable.Data(id).threatLevel3Params;
                case ThreatLevel.Lv4:
                    return ref m_threatParameterTable.Data(id).threatLevel4Params;
                case ThreatLevel.Lv5:
                    return ref m_threatParameterTable.Data(id).threatLevel5Params;
                default:
                    return ref m_threatParameterTable.Data(
                           DataTableEnemyAIThreatLevelParameter.ID.NONE).threatLevel1Params;
            }
        }

        /// <summary>
        /// 脅威対応パラメーターを取得する（脅威レベルの変更で上書き更新される）
        /// </summary>
        public float GetThreatLevelParam(int index)
        {
            // Reads the formation's threat level on every call, so a level change takes effect at
            // once. layoutParameter must not be null here, and an index beyond the array's length
            // throws. ThreatLevelDamageMagnification reads slot 0, which is Damage in all three
            // weapon enums.
            return ThreatLevelParams(layoutParameter.formationAttack.threatLevel)[index];
        }

        /// <summary>
        /// 脅威対応パラメーターを取得する（脅威レベルの変更で上書き更新される）
        /// </summary>
        public float GetThreatLevelParam<T>(T type) where T : Enum
        {
            // The enum goes through EnumUtils.EnumToInt to become the array index, so each enum
            // below acts as the list of slot names for one weapon's parameter array.
            return GetThreatLevelParam(EnumUtils.EnumToInt(type));
        }

        //================================================================================
        //・行動
        //================================================================================
        /// <summary>
        /// Entrance -> Idle
        /// </summary>
        public class ThinkInfantryEntrance : ThinkBase<AIEnemyInfantryBase>
        {
            /// <summary>
            /// Mode taken after the entrance delay. It is reset to Wait after each use, so a value
            /// set from outside applies to one entrance only.
            /// </summary>
            public ThinkMode NextThinkMode { get; set; } = ThinkMode.Wait;

            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="entryCallback">前思考処理の終了通知に呼ぶコールバック</param>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
            }

            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            /// <summary>
            /// 更新
            /// </summary>
            /// <param name="deltaTime">Deltatime.</param>
            public override void OnUpdate(float deltaTime)
            {
                // Holds the entrance for just over one second of local state 0 before moving on.
                if (localStateActive == 0 && localStateTime > 1.0f)
                {
                    ai.RequestThinkMode(NextThinkMode);

                    NextThinkMode = ThinkMode.Wait;
                }
            }
        }

        /// <summary>
        /// 待機
        /// </summary>
        protected class ThinkWait : ThinkBase<AIEnemyInfantryBase>
        {
            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="entryCallback">前思考処理の終了通知に呼ぶコールバック</param>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
            }

            /// <summary>
            /// 更新
            /// </summary>
            /// <param name="deltaTime">Deltatime.</param>
            public override void OnUpdate(float deltaTime)
            {
                // In local state 0 each update runs the behavior lottery with the raw world
                // distance to the target. This draw is also what consumes the run flag.
                if (localStateActive == 0)
                {
                    // ランダムな行動を決定する
                    float range = (ai.targetPosition - ai.myPosition).magnitude;
                    AIEnemyBase.AIRangeGroup rangeGroup;
                    LotsBehavior lotsBehavior = ai.CurrentAILotsBehavior(range, out rangeGroup);
                }

                // Nothing below happens until the AI is allowed to leave idle.
                if (ai.isIdleShift == false) { return; }

                // 25 is the square of 5: a target more than 5 units away starts a Trace, and a
                // nearer one may trigger an attack.
                if ((ai.targetPosition - ai.myPosition).sqrMagnitude > 25.0f)
                {
                    // The callback gets the new handler and sets it up before it starts steering:
                    // follow the current target, stop within 2 units, and slow down inside 2.5. A
                    // handler that is not a ThinkTrace is left as it is.
                    ai.RequestThinkMode(ThinkMode.Trace, (IThinkBase think) =>
                    {
                        ThinkTrace thinkTrace = think as ThinkTrace;
                        if (thinkTrace != null)
                        {
                            thinkTrace.targetActor = thinkTrace.ai.targetActor;
                            thinkTrace.targetLength = 2.0f;
                            thinkTrace.targetLengthSlowDown = SwordTargetLengthSlowDown;
                        }
                    });
                }
                else if (ai.isAttackShift == true || ai.isIdleShift == true)
                {
                    // 攻撃０１
                    if (Random.Range(0, 100) < 50)
                    {
                        // Random.Range with ints excludes the upper bound, giving 0 to 99, so each
                        // qualifying update has a 50 in 100 chance. Attack01 is not registered in
                        // AIInitialize here.
                        ai.RequestThinkMode(ThinkMode.Attack01, (IThinkBase think) =>
                        {
                        });
                    }
                }
            }

            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// 何もしない
        /// </summary>
        class ThinkNop : ThinkBase<AIEnemyInfantryBase>
        {
            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="entryCallback">前思考処理の終了通知に呼ぶコールバック</param>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Returns to Wait on entry without calling entryCallback, so any setup callback
                // sent with the request never runs for this handler.
                ai.RequestThinkMode(ThinkMode.Wait);
            }

            /// <summary>
            /// 更新
            /// </summary>
            /// <param name="deltaTime">Deltatime.</param>
            public override void OnUpdate(float deltaTime)
            {
            }

            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// 追跡（歩く）
        /// </summary>
        protected class ThinkTrace : ThinkBase<AIEnemyInfantryBase>
        {
            static readonly DataTableAct.ID kActionID = DataTableAct.ID.MOVE;
            /// <summary>
            /// Used to detect that the walk act has ended or been replaced.
            /// </summary>
            static readonly DataTableAct.ID[] kManagedActIDArray = new [] { kActionID };

            /// <summary>
            /// 目標地点
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;

            /// <summary>
            /// 到達したと判断する目標地点との距離
            /// </summary>
            public float targetLength { get; set; } = 1.0f;

            /// <summary>
            /// 減速「さ」せる目標地点との距離
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// 目標地点（キャラ）
            /// </summary>
            public App.ActorCartridge.Actor targetActor = null;

            /// <summary>
            /// 回転可能な角度（秒あたり）
            /// </summary>
            readonly float kRotationAnglePerSeconds = 40.0f;

            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="entryCallback">前思考処理の終了通知に呼ぶコールバック</param>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // Called with no null check, so a request to Trace must pass a callback. It runs
                // first so the requester's target and distances are in place before the aim and
                // path search start.
                entryCallback.Invoke(this);
                // Path searching stays enabled for as long as this mode is active and is turned
                // off in OnExit.
                ai.NavMeshSearchEnable(true);
                var secondary = ai.secondaryAnimation;
                // Aims 1.5 units above the target's base.
                secondary.aimTargetWorldOffset = Vector3.up * 1.5f;
                secondary.aimStart = true;
            }

            /// <summary>
            /// 更新
            /// </summary>
            /// <param name="deltaTime">Deltatime.</param>
            public override void OnUpdate(float deltaTime)
            {
                // Local state 0 requests the walk act once and moves to state 1; every later
                // update steers along the path.
                switch (localStateActive)
                {
                    case 0:
                        RequestLocalState(1);
                        ai.actor.actPlayback.RequestAct(kActionID);
                        break;

                    default:
                        // If the walk act is no longer active, for example because it was
                        // replaced, the mode gives up and returns to Wait.
                        if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                            break;
                        }
                        // With a target actor, the goal follows it each frame; without one, the
                        // targetPos set from outside stays fixed.
                        if (targetActor != null)
                        {
                            targetPos = targetActor.transform.position;
                            ai.secondaryAnimation.aimTarget = targetActor.transform;
                        }
                        // Steering runs only while MOVE itself is the active act, not during other
                        // managed states.
                        if (kActionID == ai.actor.actPlayback.activeActID)
                        {
                            // The path is searched again every update from the current position,
                            // so a moving target is followed.
                            ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 0f, false);
                            if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition))
                            {
                                // The step to the next path point is flattened onto the ground
                                // plane, so the character turns only around the vertical axis.
                                Vector3 moveVec = Vector3.ProjectOnPlane(nextPosition - ai.myPosition,
                                                                         Vector3.up);
                                float moveLength2 = moveVec.sqrMagnitude;
                                Vector3 targetVec = nextPosition - ai.myPosition;
                                float targetLength2 = targetVec.sqrMagnitude;
                                Quaternion _targetRotation = Quaternion.LookRotation(moveVec.normalized,
                                                                                     Vector3.up);

                                // Turning is capped at 40 degrees per second, for example about
                                // 0.67 degrees in a 60 fps frame.
                                ai.actor.gameObject.transform.rotation = Quaternion.
                                    RotateTowards(ai.actor.gameObject.transform.rotation,
                                    _targetRotation, kRotationAnglePerSeconds * deltaTime);

                                // ローカル座標系の移動で向きを補正
                                Vector3 moveVecLocal = new Vector3(Vector3.Dot(moveVec, ai.myRight), 0f,
                                                                   Vector3.Dot(moveVec, ai.myForward));
                                // Squared distance to the final goal, compared with the squared
                                // slow-down distance to avoid a square root.
                                float target = (targetPos - ai.myPosition).sqrMagnitude;
                                if (target > targetLengthSlowDown * targetLengthSlowDown)
                                {
                                    // Far from the goal, the parameter is a unit direction in the
                                    // character's local frame, giving full movement input.
                                    moveVecLocal = moveVecLocal.normalized;
                                }
                                else
                                {
                                    // Near the goal, the parameter moves toward the raw local
                                    // vector, whose length shrinks with the distance to the next
                                    // point. At 60 fps t is about 0.083 per frame, and
                                    // Vector3.Lerp clamps t to 1 on long frames.
                                    moveVecLocal = Vector3.Lerp(ai.actor.actPlayback.actParameter,
                                                                moveVecLocal,
                                                                deltaTime * 5f);
                                }

                                // The act reads this as a local x/z input: x is the sideways part,
                                // z the forward part.
                                ai.actor.actPlayback.SetActParameter(moveVecLocal);
                                // Arrival needs all three: the path ends at the target, the goal
                                // lies within targetLength, and the facing is close. A quaternion
                                // dot above 0.95 means the two rotations differ by less than about
                                // 36 degrees.
                                if (ai.NavMeshSearchIsGoalTarget() &&
                                ( target < targetLength * targetLength) &&
                                    Quaternion.Dot(ai.actor.gameObject.transform.rotation, _targetRotation) > 0.95f)
                                {
                                    ai.RequestThinkMode(ThinkMode.Wait);
                                    ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
                                }
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
                // Matches the enable in OnEntry, so path searching stops whenever this mode is
                // left.
                ai.NavMeshSearchEnable(false);
            }
        }

        /// <summary>
        /// 走る（ゲームの暫定仕様）
        /// </summary>
        protected class ThinkMoveRun : ThinkBase<AIEnemyInfantryBase>
        {
            static readonly DataTableAct.ID kActionID = DataTableAct.ID.MOVE_RUN;
            static readonly DataTableAct.ID[] kManagedActIDArray = new [] { kActionID };

            /// <summary>
            /// Captured once at entry, unlike Trace, where the requester sets it.
            /// </summary>
            private App.ActorCartridge.Actor targetActor;

            /// <summary>
            /// Distance left before the run ends. It starts at runLengthMax and falls by the
            /// distance moved each update.
            /// </summary>
            private float runLengthRemain;
            /// <summary>
            /// Result of the latest path search. False ends the run.
            /// </summary>
            private bool isSetSearch;

            /// <summary>
            /// 目標地点
            /// </summary>
            Vector3 targetPos { get; set; } = Vector3.zero;

            /// <summary>
            /// 到達したと判断する目標地点との距離
            /// </summary>
            float targetLength { get; set; } = 1.0f;

            /// <summary>
            /// 減速「さ」せる目標地点との距離
            /// </summary>
            float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// 回転可能な角度（秒あたり）
            /// </summary>
            readonly float kRotationAnglePerSeconds = 120.0f;

            /// <summary>
            /// Position at the previous update, used to measure the distance moved.
            /// </summary>
            private Vector3 lastPos = Vector3.zero;

            /// <summary>
            /// 開始
            /// </summary>
            /// <param name="entryCallback">前思考処理の終了通知に呼ぶコールバック</param>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                // A null callback is allowed here.
                entryCallback?.Invoke(this);

                // A record with no positive run length skips the run and returns straight to Wait.
                if (ai.aiTableRecord.runLengthMax > 0.0f)
                {
                    ai.NavMeshSearchEnable(true);
                    ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
                    targetActor = ai.targetActor;
                    // The run counts as arrived when it gets within the record's runReachedRange,
                    // not the default 1.0.
                    targetLength = ai.aiTableRecord.runReachedRange;
                    runLengthRemain = ai.aiTableRecord.runLengthMax;
                }
                else
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
                // Starting from the entry position keeps the first update from counting distance
                // moved before the run began.
                lastPos = ai.myPosition;
                isSetSearch = false;
            }

            /// <summary>
            /// 更新
            /// </summary>
            /// <param name="deltaTime">Deltatime.</param>
            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        RequestLocalState(1);
                        ai.actor.actPlayback.RequestAct(kActionID);
                        break;

                    default:
                        if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                            break;
                        }

                        // With runLengthMax 10 and a step of 0.1 units per update, the budget runs
                        // out after 100 updates.
                        runLengthRemain -= (ai.myPosition - lastPos).magnitude;
                        if (runLengthRemain <= 0.0f)
                        {
                            // Slowing down: while the parameter is longer than 0.5 (squared 0.25),
                            // it is pulled toward zero by 5 times deltaTime per frame. From length
                            // 1 at 60 fps that takes about 8 frames, after which the run ends
                            // through the one-shot request.
                            if (ai.actor.actPlayback.actParameter.sqrMagnitude > 0.25f)
                            {
                                float t = Mathf.Clamp01(deltaTime * 5.0f);
                                ai.actor.actPlayback.SetActParameter(
                                    Vector3.Lerp(ai.actor.actPlayback.actParameter, Vector3.zero, t));
                            }
                            else
                            {
                                ai.RequestThinkModeAfterMoveRun();
                            }
                            break;
                        }
                        // Updated only while running, so the distance moved during the slow-down
                        // is never counted.
                        lastPos = ai.myPosition;

                        if (targetActor != null)
                        {
                            targetPos = targetActor.transform.position;
                            ai.secondaryAnimation.aimTarget = targetActor.transform;
                        }

                        if (kActionID == ai.actor.actPlayback.activeActID)
                        {
                            // Unlike Trace, the search result is kept, and a failed search ends
                            // the run at once.
                            isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1f, false);
                            if (isSetSearch)
                            {
                                if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition))
                                {
                                    Vector3 moveVec = Vector3.ProjectOnPlane(nextPosition - ai.myPosition,
                                                                             Vector3.up);
                                    Vector3 targetVec = nextPosition - ai.myPosition;
                                    Quaternion _targetRotation = 
                                        Quaternion.LookRotation(moveVec.normalized, Vector3.up);
                                    ai.actor.gameObject.transform.rotation = 
                                        Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation,
                                                                 _targetRotation,
                                                                 kRotationAnglePerSeconds * deltaTime);

                                    // ローカル座標系の移動で向きを補正
                                    Vector3 moveVecLocal = new Vector3(Vector3.Dot(moveVec, ai.myRight), 0f,
                                                                       Vector3.Dot(moveVec, ai.myForward));
                                    // Same far and near split as Trace: full unit input beyond 1.5
                                    // units, then a blend inside that distance.
                                    float target = (targetPos - ai.myPosition).sqrMagnitude;
                                    if (target > targetLengthSlowDown * targetLengthSlowDown)
                                    {
                                        moveVecLocal = moveVecLocal.normalized;
                                    }
                                    else
                                    {
                                        moveVecLocal = Vector3.Lerp(ai.actor.actPlayback.actParameter,
                                                                    moveVecLocal, deltaTime * 5f);
                                    }
                                    ai.actor.actPlayback.SetActParameter(moveVecLocal);
                                    // Arrival is checked only when the path really ends at the
                                    // target; otherwise the run continues.
                                    if (ai.NavMeshSearchIsGoalTarget())
                                    {
                                        if (target < targetLength * targetLength &&
                                            Quaternion.Dot(ai.actor.gameObject.transform.rotation,
                                                           _targetRotation) > 0.95f)
                                        {
                                            ai.RequestThinkModeAfterMoveRun();
                                        }
                                    }
                                    else
                                    {
                                        // On a path that does not reach the target, a next point
                                        // closer than 0.5 units horizontally resets the AI's
                                        // corner count to 0.
                                        if (moveVec.sqrMagnitude < 0.25f)
                                        {
                                            ai.navMeshCornerNum = 0;
                                        }
                                    }
                                }
                                else if (ai.NavMeshSearchIsSearchComplete() == -1)
                                {
                                    // When no next point is given and the search state reads -1,
                                    // the run ends as if completed.
                                    ai.RequestThinkModeAfterMoveRun();
                                }
                            }
                            else
                            {
                                ai.RequestThinkModeAfterMoveRun();
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
                // Turns off the path search enabled in OnEntry, including the case where the run
                // was skipped.
                ai.NavMeshSearchEnable(false);
            }
        }

        /// <summary>
        /// 歩兵 弓 前提
        /// </summary>
        public enum ThreatLevelParamBow
        {
            /// <summary>
            /// ダメージ量
            /// </summary>
            Damage,

            /// <summary>
            /// 射撃判定半径
            /// </summary>
            TargetRadius,

            /// <summary>
            /// 1回での射撃本数
            /// </summary>
            NumArrows,

            /// <summary>
            /// 弾速
            /// </summary>
            Velocity,
        }

        /// <summary>
        /// 歩兵 槍 前提
        /// </summary>
        public enum ThreatLevelParamSpear
        {
            /// <summary>
            /// ダメージ量
            /// </summary>
            Damage,

            /// <summary>
            /// 槍のスピード
            /// </summary>
            Velocity,

            /// <summary>
            /// 槍が伸びている時間
            /// </summary>
            MoveDistance,
        }

        /// <summary>
        /// 歩兵 剣 前提
        /// </summary>
        public enum ThreatLevelParamSword
        {
            /// <summary>
            /// ダメージ量
            /// </summary>
            Damage,

            /// <summary>
            /// 跳ねる時の高さ
            /// </summary>
            JumpHeight,
        }
    }
}
