/*
 * Base AI for enemy actors: it chooses a target each frame, runs a think-mode state machine, and
 * picks its next behaviour by a weighted lottery read from data tables. AIInitialize installs the
 * think modes and loads the enemy's parameter row, search shape and level actions, then requests
 * Entrance. AIUpdate runs each frame and refreshes the search pose and target before the base
 * update. After the base update it starts cooldowns and velocity damping when Wait is requested.
 * It also hooks death and removal events, which send a layout message and hand back any midboss
 * attack ticket. Actors that fall below the stage floor are either respawned or removed.
 */
using System;
using System.Collections.Generic;
using App.ActorCartridge;
using App.AICore;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.AIEnemy
{
    /// <summary>
    /// 敵のAI動作の基底クラス
    /// </summary>
    [Serializable]
    public abstract class AIEnemyBase : AIBase
    {
        /// <summary>
        /// Vertical search limits passed to every SearchUpdate call made in this class, both the
        /// default one in AIInitialize and the table-driven one in SetupAITable.
        /// </summary>
        protected const float MaxSearchHeight = 20f;
        protected const float MinSearchHeight = -20f;
        /// <summary>
        /// Y position below which AIUpdate treats the enemy as fallen out of the stage and calls
        /// AIEnemyFall.
        /// </summary>
        private readonly float StageYLimiit = -50;
        /// <summary>
        /// When non-null, AIUpdate ticks it each frame, and the mode being left starts its cooldown
        /// when Wait is requested. GetLotteryTable then removes attacks still cooling down from the
        /// lottery.
        /// </summary>
        protected Utility.CoolTimeProcList m_coolTimeProcList;
        /// <summary>
        /// Row loaded by SetupAITable. It holds the range thresholds, the per-range rate arrays and
        /// denominators, the search shape and the think parameter IDs indexed by AIRangeGroup.
        /// </summary>
        private DataTableEnemyAIParameter.DataPack m_aiTableRecord;
        private DataTableEnemyAIThinkParameter m_thinkParameterTable;
        /// <summary>
        /// Think modes handed to SetThinkModeDictionary on first initialization: Entrance plus the
        /// sixteen default attack modes.
        /// </summary>
        private readonly Dictionary<ThinkMode, IThinkBase> baseDictionary;
        /// <summary>
        /// Reusable scratch buffer for GetLotteryTable, so that cooldown filtering does not
        /// allocate or alter the table's own rate arrays.
        /// </summary>
        private float[] _lotteryWorkArray;
        /// <summary>
        /// Order matters: LotteryBehaviour casts an index in a rate array straight to this enum, so
        /// rate arrays must list weights in this order. None marks a failed draw.
        /// </summary>
        public enum LotsBehavior
        {
            Wait,
            MoveForward,
            MoveBack,
            MoveSide,
            Attack01,
            Attack02,
            Attack03,
            Attack04,
            Attack05,
            Attack06,
            Attack07,
            Attack08,
            Attack09,
            Attack10,
            Attack11,
            Attack12,
            Attack13,
            Attack14,
            Attack15,
            Attack16,
            Attack17,
            Attack18,
            Attack19,
            None = -1,
        }

        /// <summary>
        /// Indexed by offset from LotsBehavior.Attack01, so Attack01..Attack16 map to their
        /// ThinkMode for cooldown lookup. Attack17..Attack19 have no entry and are never filtered
        /// by cooldown.
        /// </summary>
        public static readonly ThinkMode[] AttackModeList =
        {
            ThinkMode.Attack01,
            ThinkMode.Attack02,
            ThinkMode.Attack03,
            ThinkMode.Attack04,
            ThinkMode.Attack05,
            ThinkMode.Attack06,
            ThinkMode.Attack07,
            ThinkMode.Attack08,
            ThinkMode.Attack09,
            ThinkMode.Attack10,
            ThinkMode.Attack11,
            ThinkMode.Attack12,
            ThinkMode.Attack13,
            ThinkMode.Attack14,
            ThinkMode.Attack15,
            ThinkMode.Attack16,
        };

        protected AIEnemyBase()
        {
            baseDictionary = new Dictionary<ThinkMode, IThinkBase>(16)
            {
                { ThinkMode.Entrance, new ThinkEntrance() },
                { ThinkMode.Attack01, new ThinkDefaultAttack01() },
                { ThinkMode.Attack02, new ThinkDefaultAttack02() },
                { ThinkMode.Attack03, new ThinkDefaultAttack03() },
                { ThinkMode.Attack04, new ThinkDefaultAttack04() },
                { ThinkMode.Attack05, new ThinkDefaultAttack05() },
                { ThinkMode.Attack06, new ThinkDefaultAttack06() },
                { ThinkMode.Attack07, new ThinkDefaultAttack07() },
                { ThinkMode.Attack08, new ThinkDefaultAttack08() },
                { ThinkMode.Attack09, new ThinkDefaultAttack09() },
                { ThinkMode.Attack10, new ThinkDefaultAttack10() },
                { ThinkMode.Attack11, new ThinkDefaultAttack11() },
                { ThinkMode.Attack12, new ThinkDefaultAttack12() },
                { ThinkMode.Attack13, new ThinkDefaultAttack13() },
                { ThinkMode.Attack14, new ThinkDefaultAttack14() },
                { ThinkMode.Attack15, new ThinkDefaultAttack15() },
                { ThinkMode.Attack16, new ThinkDefaultAttack16() },
            };
            // Enum.GetValues includes None, so the buffer has 24 slots (23 behaviours plus None).
            // Any rate array copied into it must be no longer than that.
            _lotteryWorkArray = new float[Enum.GetValues(typeof(LotsBehavior)).Length];
            // Created once per instance. It is reset on removal and on each new
            // StartActVelocityZero.
            m_zeroVelocityInterpolator = new Utility.ActVelocityLinearInterpolater();
        }
        
        public override AIType AIGeType()
        {
            return AIType.Enemy;
        }

        /// <summary>
        /// Opening think mode: it stays idle for the first second of its first local state, then
        /// hands over to Wait.
        /// </summary>
        private class ThinkEntrance : ThinkBase<AIEnemyBase>
        {
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
            }

            public override void OnExit()
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                // Only local state 0 is checked, so the switch happens on the first update after
                // more than 1.0 of local state time has passed.
                if (localStateActive == 0 && localStateTime > 1.0f) {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
            }
        }

        /// <summary>
        /// Set to EASY in AIInitialize. It selects which level action row supplies the attack
        /// action lists.
        /// </summary>
        protected DataTableEnemyAILevelAction.ID aiLevel { get; private set; }

        protected DataTableEnemyAILevelAction.DataPack aiLevelAction { get; private set; }

        /// <summary>
        /// Shared two-step attack flow. On its first update it requests actions[0] (only while
        /// isAttackShift holds) and advances the local state. On later updates it returns to Wait
        /// once none of the five listed actions is playing.
        /// </summary>
        private abstract class ThinkAttackDefaultBase : ThinkBase<AIEnemyBase>
        {
            /// <summary>
            /// Filled by each subclass's OnEntry from the level action row. Only actions[0] is
            /// requested, but all five are checked to detect when the attack sequence has ended.
            /// </summary>
            protected DataTableAct.ID[] actions = new DataTableAct.ID[5];

            public override void OnUpdate(float deltaTime)
            {
                if (localStateActive == 0) {
                    if (ai.isAttackShift) {
                        ai.actor.actPlayback.RequestAct(actions[0]);
                    }

                    RequestNextLocalState();
                } else {
                    if (!ai.actor.actPlayback.isActiveAct(in actions)) {
                        ai.RequestThinkMode(ThinkMode.Wait);
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Each numbered subclass differs only in which AttackNN column it copies, casting the
        /// stored values to act IDs. The array is refilled on every entry, so a changed
        /// aiLevelAction takes effect on the next attack.
        /// </summary>
        private class ThinkDefaultAttack01 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack01[i];
                }
            }
        }

        private class ThinkDefaultAttack02 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack02[i];
                }
            }
        }

        private class ThinkDefaultAttack03 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack03[i];
                }
            }
        }

        private class ThinkDefaultAttack04 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack04[i];
                }
            }
        }

        private class ThinkDefaultAttack05 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack05[i];
                }
            }
        }

        private class ThinkDefaultAttack06 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack06[i];
                }
            }
        }

        private class ThinkDefaultAttack07 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack07[i];
                }
            }
        }

        private class ThinkDefaultAttack08 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack08[i];
                }
            }
        }

        private class ThinkDefaultAttack09 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack09[i];
                }
            }
        }

        private class ThinkDefaultAttack10 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack10[i];
                }
            }
        }

        private class ThinkDefaultAttack11 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack11[i];
                }
            }
        }

        private class ThinkDefaultAttack12 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack12[i];
                }
            }
        }

        private class ThinkDefaultAttack13 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack13[i];
                }
            }
        }

        private class ThinkDefaultAttack14 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack14[i];
                }
            }
        }

        private class ThinkDefaultAttack15 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack15[i];
                }
            }
        }

        private class ThinkDefaultAttack16 : ThinkAttackDefaultBase
        {

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                for (int i = 0; i < actions.Length; ++i) {
                    actions[i] = (DataTableAct.ID)ai.aiLevelAction.Attack16[i];
                }
            }
        }

        /// <summary>
        /// Cached from the actor on first, non-pooled initialization and exposed through the
        /// secondaryAnimation property.
        /// </summary>
        protected SecondaryAnimation m_secondaryAnimation;
        private SearchRange m_searchRange;
        /// <summary>
        /// Fallback spawn point, used when no positioning is assigned. It is captured by
        /// ResetSpawnPosition during AIInitialize.
        /// </summary>
        private Vector3 m_spawnPosition;
        private Utility.ActVelocityLinearInterpolater m_zeroVelocityInterpolator;
        /// <summary>
        /// When true, AIUpdate cancels a playing attack act into IDLE while the actor is stunned.
        /// Subclasses override it to let attacks continue through stun.
        /// </summary>
        protected virtual bool AllowInterruptActionStun => true;

        /// <summary>
        /// Midboss attack ticket currently held. It is set by
        /// TryToCheckOutMidbossAttackTicketForBehaviour and returned by RecallActiveAttackTicket,
        /// including on death or removal.
        /// </summary>
        protected MissionAttackTicketManager.Ticket m_activeAttackTicket;

        public DataTableEnemyAIParameter.DataPack aiTableRecord
        {
            get { return m_aiTableRecord; }
        }

        /// <summary>
        /// The fromPool flag separates one-time setup from per-spawn setup. The table load and
        /// Entrance request run only when isAIReady is set. The event hooks and spawn capture run
        /// on every call, pooled or not.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            if (!fromPool) {
                SetThinkModeDictionary(baseDictionary);
                m_secondaryAnimation = actor.secondaryAnimation;
                // Default search shape (fov 60, range 10) that stays in use until SetupAITable
                // replaces it with table values.
                SearchUpdate(60f, MinSearchHeight, MaxSearchHeight, 10f);
            }

            if (isAIReady) {
                // The actor ID is cast directly to the AI parameter ID, so the two tables share
                // numbering. Unknown IDs fall back to the DUMMY row inside SetupAITable.
                SetupAITable((DataTableEnemyAIParameter.ID)actor.actorID);

                aiLevel = DataTableEnemyAILevelAction.ID.EASY;
                var eve = CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAILevelAction>();
                aiLevelAction = eve.Data(aiLevel);
                RequestThinkMode(ThinkMode.Entrance);
            }

            // OnRemoveActor unsubscribes itself, so each spawn adds it only once even when the
            // actor is reused from a pool.
            actor.onRemoveActor += OnRemoveActor;
            AddSendDeadMessage();
            ResetSpawnPosition();
        }

        /// <summary>
        /// Clears the positioning so that spawnPosition falls back to the stored point, and resets
        /// velocity damping for the next use of this instance.
        /// </summary>
        private void OnRemoveActor(Actor actor, bool isSystemRemove)
        {
            m_zeroVelocityInterpolator?.Reset();
            positioning = null;
            actor.onRemoveActor -= OnRemoveActor;
        }

        /// <summary>
        /// Looks up the think parameter row for a range group. The group is used as an index into
        /// thinkParameterID (Short 0, Middle 1, Long 2), and the row is returned by reference, not
        /// copied.
        /// </summary>
        public ref DataTableEnemyAIThinkParameter.DataPack RangeParameter(AIRangeGroup rangeGroup)
        {
            return ref m_thinkParameterTable.Data((DataTableEnemyAIThinkParameter.ID)m_aiTableRecord.thinkParameterID[(int)rangeGroup]);
        }

        /// <summary>
        /// Only Wait and the three move behaviours have durations. Any attack or None yields 0.
        /// </summary>
        public float RangeParameterBehaviorTime(LotsBehavior _eBehavior, AIRangeGroup rangeGroup)
        {
            switch (_eBehavior) {
                case LotsBehavior.Wait:
                    return AIThinkParameterConvertFrameToBehaviorTime(RangeParameter(rangeGroup).WaitFrame);
                case LotsBehavior.MoveForward:
                    return AIThinkParameterConvertFrameToBehaviorTime(RangeParameter(rangeGroup).ForwardFrame);
                case LotsBehavior.MoveBack:
                    return AIThinkParameterConvertFrameToBehaviorTime(RangeParameter(rangeGroup).BackFrame);
                case LotsBehavior.MoveSide:
                    return AIThinkParameterConvertFrameToBehaviorTime(RangeParameter(rangeGroup).SideFrame);
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// The result is frames[0] plus a random integer in [0, frames[1]), converted to seconds.
        /// For example, with frames {30, 20} and a unit frame rate of 60, the result is 30..49
        /// frames, or 0.5 to about 0.82. The 1.0f factor forces float division.
        /// </summary>
        public static float AIThinkParameterConvertFrameToBehaviorTime(int[] frames)
        {
            return (frames[0] + UnityEngine.Random.Range(0, frames[1])) * 1.0f / ConstSettings.UnitFrameRate;
        }

        /// <summary>
        /// These values double as indices into rateDenominator and thinkParameterID.
        /// </summary>
        public enum AIRangeGroup
        {
            Short,
            Middle,
            Long
        }

        /// <summary>
        /// Combines table selection and the draw. A draw that runs past every weight yields None,
        /// and the caller must handle that.
        /// </summary>
        public virtual LotsBehavior CurrentAILotsBehavior(float range, out AIRangeGroup rangeGroup)
        {
            GetLotteryTable(range, out float[] rates, out float total, out rangeGroup);
            if (!LotteryBehaviour(out LotsBehavior lostBehaviour, total, rates)) return LotsBehavior.None;
            return lostBehaviour;
        }

        /// <summary>
        /// Chooses rates by distance using strict less-than tests. With shortRange 5 and
        /// middleRange 15, a range of 4.9 is Short, 5 is Middle and 15 is Long.
        /// </summary>
        protected virtual void GetLotteryTable(float range, out float[] array, out float total, out AIRangeGroup rangeGroup)
        {
            if (range < aiTableRecord.shortRange) {
                total = aiTableRecord.rateDenominator[0];
                array = aiTableRecord.rateShort;
                rangeGroup = AIRangeGroup.Short;
            }
            else if (range < aiTableRecord.middleRange) {
                total = aiTableRecord.rateDenominator[1];
                array = aiTableRecord.rateMiddle;
                rangeGroup = AIRangeGroup.Middle;
            }
            else {
                total = aiTableRecord.rateDenominator[2];
                array = aiTableRecord.rateLong;
                rangeGroup = AIRangeGroup.Long;
            }

            // With a cooldown list, the rates are copied into the scratch buffer. Each
            // Attack01..Attack16 still cooling down gets weight 0 and its weight is subtracted
            // from total. For example, Wait 40 and Attack01 60 with total 100 becomes total 40
            // while Attack01 cools, so Wait is always drawn.
            if (m_coolTimeProcList != null) {
                array.CopyTo(_lotteryWorkArray, 0);
                for (LotsBehavior li = LotsBehavior.Attack01; li <= LotsBehavior.Attack16; li++) {
                    int index = li - LotsBehavior.Attack01;
                    ThinkMode mode = AttackModeList[index];
                    if (!m_coolTimeProcList.IsElapsed(mode)) {
                        total -= _lotteryWorkArray[(int)li];
                        _lotteryWorkArray[(int)li] = 0;
                    }
                }

                // Clamped so that Random.Range never receives a negative maximum.
                if (total < 0) total = 0f;

                // The returned array is the shared buffer, which the next call overwrites, so
                // callers must not keep it.
                array = _lotteryWorkArray;
            }
        }

        /// <summary>
        /// Cumulative-weight draw: it picks the first index whose running sum reaches the random
        /// value. For example, weights {20, 30, 50} with total 100 and a draw of 35 give sums 20
        /// and then 50, selecting index 1 (MoveForward). It returns false only when total exceeds
        /// the sum of all weights and the draw lands above that sum.
        /// </summary>
        protected bool LotteryBehaviour(out LotsBehavior behavior, float total, float[] array)
        {
            float random = UnityEngine.Random.Range(0f, total);
            float work = 0f;
            int behaviorIndex = 0;
            foreach (var f in array) {
                work += f;
                if (random <= work) {
                    behavior = (LotsBehavior)behaviorIndex;
                    return true;
                }

                behaviorIndex += 1;
            }

            // On failure, behaviour holds the array length cast to the enum, which is not a
            // meaningful choice. Callers should rely on the return value.
            behavior = (LotsBehavior)behaviorIndex;

            return false;
        }

        protected SecondaryAnimation secondaryAnimation
        {
            get { return m_secondaryAnimation; }
        }

        /// <summary>
        /// Assigned externally, and cleared in OnRemoveActor. When present, it also supplies the
        /// group, the wave list and the spawn point.
        /// </summary>
        public MissionActorPositioning positioning { get; set; }

        public MissionActorGroup group
        {
            // The getters chain through positioning and return null when any link is missing.
            get { return (positioning == null) ? null : positioning.Group; }
        }

        public List<MissionActorWave> wave
        {
            get { return (group == null) ? null : group.Wave; }
        }
        
        /// <summary>
        /// Base multiplier of 1. Subclasses override it to scale damage by threat level.
        /// </summary>
        public virtual float ThreatLevelDamageMagnification => 1f;

        /// <summary>
        /// Replaces the whole search shape and pose at once.
        /// </summary>
        public void SearchUpdate(in Vector3 position, in Vector3 forward, float fov, float minHeight, float maxHeight,
            float range)
        {
            m_searchRange = new SearchRange(position, forward, fov, minHeight, maxHeight, range);
        }

        /// <summary>
        /// Per-frame overload: moves the search origin and facing but keeps the fov, heights and
        /// range.
        /// </summary>
        public void SearchUpdate(in Vector3 position, in Vector3 forward)
        {
            m_searchRange.position = position;
            m_searchRange.forward = forward;
        }

        /// <summary>
        /// Shape-only overload used with default or table values. The position and forward are left
        /// for the per-frame overload.
        /// </summary>
        public void SearchUpdate(float fov, float minHeight, float maxHeight, float range)
        {
            m_searchRange.fov = fov;
            m_searchRange.minHeight = minHeight;
            m_searchRange.maxHeight = maxHeight;
            m_searchRange.range = range;
        }

        private bool SearchIsWithIn(Actor target, float mulRadius = 1f)
        {
            return m_searchRange.SearchTarget(target, mulRadius);
        }

        /// <summary>
        /// Succeeds when SearchTargetDecoy finds any actor in the list. It is the boolean form of
        /// SearchList.
        /// </summary>
        public virtual bool SearchIsWithIn(LinkedList<Actor> targetActorList, float mulRadius = 1f)
        {
            return m_searchRange.SearchTargetDecoy(targetActorList, mulRadius, actor) != null;
        }

        public Actor SearchList(LinkedList<Actor> targetActorList, float mulRadius = 1f)
        {
            return m_searchRange.SearchTargetDecoy(targetActorList, mulRadius, actor);
        }

        public Vector3 spawnPosition
        {
            get
            {
                return (positioning != null) ? positioning.transform.position : m_spawnPosition;
            }
            private set { m_spawnPosition = value; }
        }

        /// <summary>
        /// Stores the current position as the respawn point. Called at the end of AIInitialize.
        /// </summary>
        public void ResetSpawnPosition()
        {
            m_spawnPosition = myPosition;
        }

        /// <summary>
        /// Runs only while aiming has started. It aims at the target, or at the main camera when
        /// there is no target, and ends aiming when neither exists. The transform is reassigned
        /// only when it has changed.
        /// </summary>
        private void UpdateAimTarget()
        {
            if (actor.secondaryAnimation != null && actor.secondaryAnimation.aimStart) {
                if (targetActor != null) {
                    if (actor.secondaryAnimation.aimTarget != targetActor.transform) {
                        actor.secondaryAnimation.aimTarget = targetActor.transform;
                    }
                }
                else {
                    if (Camera.main != null) {
                        actor.secondaryAnimation.aimTarget = Camera.main.transform;
                    }
                    else {
                        AimEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the search pose is refreshed before the target is chosen, and the target
        /// before aiming. Cooldowns and damping advance before base.AIUpdate, and the post-update
        /// checks read its think mode request.
        /// </summary>
        public override void AIUpdate(float deltaTime)
        {
            if (actor == null) {
                return;
            }
            
            SearchUpdate(myPosition, myForward);
            targetActor = SearchList(info.targetList);

            // An actor is chosen from info.targetList first. When the search finds nothing in
            // range, the player becomes the target.
            if (targetActor == null) {
                targetActor = info.player;
            }

            UpdateAimTarget();

            m_coolTimeProcList?.UpdateCoolTime(deltaTime);
            UpdateActVelocityZero(deltaTime);
            
            base.AIUpdate(deltaTime);

            // On a request for Wait, the cooldown starts for the active mode. When leaving a
            // non-Wait mode, damping of act velocity also starts.
            if (thinkModeRequest == ThinkMode.Wait) {
                m_coolTimeProcList?.StartCoolTime(thinkModeActive);

                if (thinkModeActive != ThinkMode.Wait) {
                    StartActVelocityZero();
                }
            }

            if (AllowInterruptActionStun) {
                if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeAttack) && actor.parameter.isConditionStun) {
                    actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
                }
            }

            // Fall handling runs only while an ActorManager instance exists, because both outcomes
            // may remove the actor through it.
            if (myPosition.y < StageYLimiit && CartridgeBase<ActorManager>.isInstancing) {
                AIEnemyFall();
            }
        }
        
        /// <summary>
        /// Loads the AI parameter and think parameter tables. An ID missing from the parameter
        /// table falls back to the DUMMY row, and the search fov and range are then replaced by
        /// that row's values.
        /// </summary>
        protected void SetupAITable(DataTableEnemyAIParameter.ID id)
        {
            var eps = CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAIParameter>();
            m_thinkParameterTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAIThinkParameter>();
        
            if (!eps.TryGetData(id, out m_aiTableRecord)) {
                m_aiTableRecord = eps.Data(DataTableEnemyAIParameter.ID.DUMMY);
            }

            SearchUpdate(m_aiTableRecord.searchAngle, MinSearchHeight, MaxSearchHeight,
                m_aiTableRecord.searchLength);
        }

        /// <summary>
        /// The listed chief and boss actors are put back at their spawn point. Every other enemy is
        /// removed from the manager.
        /// </summary>
        public void AIEnemyFall()
        {
            switch (actor.actorID)
            {
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0005_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0004_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0006_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0006_A_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0005_A_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0002_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV3:
                case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0005_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV1:
                case DataTableActor.ID.ENEMY_BOSS_0002_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0001_A_LV3:
                case DataTableActor.ID.ENEMY_BOSS_0001_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0002_A_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0006_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0004_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV3:
                case DataTableActor.ID.ENEMY_CHIEF_0007_B_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0004_A_LV3:
                case DataTableActor.ID.ENEMY_BOSS_0002_B_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0002_A_LV2:
                case DataTableActor.ID.ENEMY_CHIEF_0003_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0001_A_LV2:
                case DataTableActor.ID.ENEMY_BOSS_0002_C_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_C_LV2:
                case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
                case DataTableActor.ID.ENEMY_CHIEF_0007_A_LV3:
                {
                    AIEnemyRespawn();
                    Debug.Log($"落下復帰 {actor}");
                    break;
                }
                default:
                {
                    CartridgeBase<ActorManager>.Instance.RemoveActor(actor);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the spawn point of the actor's own AI brain. An actor that is already dead, has
        /// zero HP or has a brain of another type is removed instead. Otherwise both the rigidbody
        /// and act velocities are zeroed so that no fall momentum carries over.
        /// </summary>
        private void AIEnemyRespawn()
        {
            bool needRemove = false;
            if (actor.brain.brainClass is AIEnemyBase ai)
            {
                if (actor.parameter.actorParameter.hp.IsZero() || actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                    needRemove = true;
                else
                {
                    actor.transform.position = ai.spawnPosition;
                    actor.unityRigidbody.velocity = Vector3.zero;
                    actor.actPlayback.actVelocity = Vector3.zero;
                    actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
                }
            }
            else
                needRemove = true;

            if (needRemove) CartridgeBase<ActorManager>.Instance.RemoveActor(actor);
        }

        /// <summary>
        /// Hooks death and removal. Each hook recalls the actor's attack ticket and may send its
        /// layout message. The death hook also drops the removal hook, so a death followed by
        /// removal sends only once.
        /// </summary>
        private void AddSendDeadMessage()
        {
            void SendDeadRemoveMessageCommon(Actor actor, bool isSystemRemove)
            {
                // A message is sent only when the actor has a layout with a real message ID: not
                // NONE, not Mission_EventDummy and not 0. Removals made by the system are skipped.
                if ((actor.layoutParameter != null)
                    && actor.layoutParameter.sendMessageID != DataTableMessage.ID.NONE
                    && actor.layoutParameter.sendMessageID != DataTableMessage.ID.Mission_EventDummy
                    && (int)actor.layoutParameter.sendMessageID != 0
                    && !isSystemRemove)
                {
                    CartridgeBase<GameManager>.Instance
                        .Send(new GameManagerMessage.Packet(actor.layoutParameter.sendMessageID));
                }
            }

            void SendRemoveMessage(Actor actor, bool isSystemRemove)
            {
                TryToRecallActorActiveAttackTicket(actor);
                SendDeadRemoveMessageCommon(actor, isSystemRemove);
                actor.onRemoveActor -= SendRemoveMessage;
            }

            void SendDeadMessage(Actor actor)
            {
                TryToRecallActorActiveAttackTicket(actor);
                SendDeadRemoveMessageCommon(actor, false);
                actor.onActorBeginDeath -= SendDeadMessage;
                actor.onRemoveActor -= SendRemoveMessage;
            }

            this.actor.onRemoveActor += SendRemoveMessage;
            this.actor.onActorBeginDeath += SendDeadMessage;
        }

        /// <summary>
        /// Always resets first. The interpolator then drives act velocity to zero over 0.5 only
        /// while the actor is down, damaged, stunned or dead.
        /// </summary>
        private void StartActVelocityZero()
        {
            m_zeroVelocityInterpolator?.Reset();
            var conditions = ActPlaybackState.State.ActTypeDown
                             | ActPlaybackState.State.ActTypeDamage
                             | ActPlaybackState.State.ActTypeStun
                             | ActPlaybackState.State.ActTypeDead;
            if (actor.actPlayback.isState(conditions)) {
                m_zeroVelocityInterpolator?.Start(this, 0.5f, Vector3.zero);
            }
        }

        /// <summary>
        /// The damping advances only while Wait is the active mode, so leaving Wait pauses it.
        /// </summary>
        private void UpdateActVelocityZero(float deltaTime)
        {
            if (thinkModeActive == ThinkMode.Wait) {
                m_zeroVelocityInterpolator?.Update(deltaTime);
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to react to script-driven activation.
        /// </summary>
        public virtual void NotifySetActiveFromScript(bool b)
        {
        }
        
        public bool CheckDead()
        {
            return actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead);
        }

        /// <summary>
        /// Applies only while attacks are allowed and a mission ticket manager exists. It takes a
        /// midboss ticket when one is free, otherwise it rewrites the chosen behaviour to MoveSide.
        /// It does not check which behaviour was passed in.
        /// </summary>
        protected void TryToCheckOutMidbossAttackTicketForBehaviour(ref LotsBehavior _refLostBehaviour)
        {
            if (!isAttackShift) {
                return;
            }

            var ticketManager = CartridgeBase<MissionSystem>.Instance?.MissionAttackTicketManager;
            if (ticketManager == null) {
                return;
            }

            if (ticketManager.CanCheckOutMidbossAttackTicket) {
                m_activeAttackTicket = ticketManager.RequestCheckOutMidbossAttackTicket();
            }
            else {
                _refLostBehaviour = LotsBehavior.MoveSide;
            }
        }

        /// <summary>
        /// Returns the held ticket to the manager and clears the field, so repeated calls do
        /// nothing.
        /// </summary>
        protected void RecallActiveAttackTicket()
        {
            if (m_activeAttackTicket == null) {
                return;
            }

            var ticketManager = CartridgeBase<MissionSystem>.Instance?.MissionAttackTicketManager;
            ticketManager?.RecallMidbossAttackTicket(m_activeAttackTicket);
            m_activeAttackTicket = null;
        }

        /// <summary>
        /// Static so the event hooks can recall the ticket for the actor they receive. It does
        /// nothing when that actor's brain is not an enemy AI.
        /// </summary>
        private static void TryToRecallActorActiveAttackTicket(Actor _actor)
        {
            if (_actor?.brain?.brainClass is not AIEnemyBase aiEnemyBase) {
                return;
            }
            
            aiEnemyBase.RecallActiveAttackTicket();
        }
    }
}
