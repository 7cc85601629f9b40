/*
 * Drives an actor's AI each frame: a request/active state machine swaps IThinkBase instances
 * looked up by ThinkMode, while two path layers query the actor's NavMeshAgent without letting it
 * move the transform. PreFixedUpdate refreshes the shared static AIInformation snapshot once per
 * frame, steps the Nav helper, then runs the active think, so thinks read current world and path
 * data. Nothing runs until FirstInitializeTask has awaited GameFrame.AllReadyWaitTask; Initialize
 * then binds the actor, resets pooled state, calls the subclass AIInitialize and hooks death and
 * removal events that send deadSendMessageId at most once. The protected NavMesh* methods fill one
 * corner array on demand, and Nav keeps a front/back pair of corner buffers so a finished path is
 * swapped in only after the agent has calculated it.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using App.Core;
using UnityEngine;
using UnityEngine.AI;
using App.ActorCartridge;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Debug = UnityEngine.Debug;

namespace App.AICore
{
    /// <summary>
    /// Subclasses supply AIInitialize and AIGeType and register their thinks through
    /// SetThinkModeDictionary; the base class owns mode transitions and the navigation state.
    /// </summary>
    public abstract class AIBase : IActorBrain, IAIBase
    {

        /// <summary>
        /// Callback given with the latest request; it is handed to the new think's OnEntry and then
        /// dropped, so it serves one entry only.
        /// </summary>
        private System.Action<IThinkBase> m_requestEntryCallback;

        /// <summary>
        /// m_requestThink is a pending change applied at the next UpdateThink, with None meaning no
        /// change; m_oldThink keeps the mode that was active before the latest switch.
        /// </summary>
        private ThinkMode m_requestThink = ThinkMode.None;
        private ThinkMode m_activeThink = ThinkMode.None;
        private ThinkMode m_oldThink = ThinkMode.None;

        /// <summary>
        /// Instance for m_activeThink taken from the dictionary; it stays null when the mode has no
        /// entry, which stops think updates until another mode is requested.
        /// </summary>
        private IThinkBase m_activeThinkInstance;
        private Dictionary<ThinkMode, IThinkBase> m_thinkDictionary;

        /// <summary>
        /// Number of valid entries in navMeshCorners; 0 means the path is fetched again by the next
        /// NavMeshSearchNextPosition or NavMeshSearchGoalPosition call.
        /// </summary>
        protected int navMeshCornerNum = 0;
        /// <summary>
        /// Fixed buffer filled by GetCornersNonAlloc, so at most 64 corners are stored.
        /// </summary>
        protected Vector3[] navMeshCorners = new Vector3[64];
        protected NavMeshPath navMeshPath = null;
        /// <summary>
        /// Starts far above any real goal so the first NavMeshSearch with resetGoalLength 0 counts
        /// as a new destination.
        /// </summary>
        protected Vector3 navMeshSearchLastDestination = Vector3.up * float.MaxValue;
        /// <summary>
        /// Goal of the current search; returned in place of path corners when the actor is off the
        /// NavMesh or the path failed.
        /// </summary>
        private Vector3 m_searchGoalPosition;

        /// <summary>
        /// Second navigation layer exposed through the public Nav* methods and stepped by NavUpdate
        /// from PreFixedUpdate.
        /// </summary>
        protected Nav nav = new Nav();

        public abstract void AIInitialize(bool fromPool);

        public abstract AIType AIGeType();

        public Actor actor { get; internal set; }
        public Actor targetActor { get; internal set; }

        public ThinkMode thinkModeActive => m_activeThink;
        public ThinkMode thinkModeOld => m_oldThink;
        public ThinkMode thinkModeRequest => m_requestThink;
        public IThinkBase thinkModeActiveInstance => m_activeThinkInstance;

        // 死亡時にメッセージを送る場合にメッセージ ID を設定。
        // 同じ ID が 2 回以上発行されると問題があるため、一度送った ID はダミーを設定する。
        public DataTableMessage.ID deadSendMessageId { get; internal set; }

        /// <summary>
        /// Shared by all AIs; each AI calls InternalUpdate from PreFixedUpdate, but the frame guard
        /// inside makes the refresh happen once per frame.
        /// </summary>
        public static AIInformation info { get; } = new AIInformation();

        public virtual float IsBehindCameraDistanceLeeway => 0f;

        protected AIBase()
        {
        }

        /// <summary>
        /// Only records the request; the switch happens in the next UpdateThink. A second call
        /// before then replaces both mode and callback, and ThinkMode.None is ignored there, so
        /// leaving a think needs ForceExitThink. Requesting the active mode exits and re-enters it.
        /// </summary>
        public void RequestThinkMode(ThinkMode thinkModeRequest, System.Action<IThinkBase> entryCallback = null)
        {
            m_requestThink = thinkModeRequest;
            m_requestEntryCallback = entryCallback;
        }

        /// <summary>
        /// Stores the dictionary reference itself, so OverrideThinkMode edits the caller's
        /// dictionary; OverrideThinkMode and IsThinkModeEntry need this call first.
        /// </summary>
        protected void SetThinkModeDictionary(Dictionary<ThinkMode, IThinkBase> thinkDictionary)
        {
            m_thinkDictionary = thinkDictionary;
        }

        /// <summary>
        /// Adds or replaces the think for a mode; a running instance is not swapped until that mode
        /// is requested again.
        /// </summary>
        protected void OverrideThinkMode(ThinkMode thinkMode, IThinkBase thinkClass)
        {
            if (m_thinkDictionary.ContainsKey(thinkMode))
            {
                m_thinkDictionary[thinkMode] = thinkClass;
            }
            else
            {
                m_thinkDictionary.Add(thinkMode, thinkClass);
            }
        }

        /// <summary>
        /// Takes effect at once instead of at the next update, and leaves no active think and no
        /// pending request.
        /// </summary>
        public void ForceExitThink()
        {
            if (m_activeThinkInstance != null)
            {
                m_activeThinkInstance.OnExit();
                m_activeThinkInstance.InternalExit();
            }

            m_oldThink = ThinkMode.None;
            m_activeThink = ThinkMode.None;
            m_requestThink = ThinkMode.None;
            m_activeThinkInstance = null;
        }

        /// <summary>
        /// A pending request is applied before updating: OnExit then InternalExit on the old
        /// instance, then InternalEntry then OnEntry on the new one, so the new think is also
        /// updated in the same call it entered. On update, InternalUpdate runs before OnUpdate.
        /// </summary>
        private void UpdateThink(float deltaTime)
        {
            if (m_requestThink != ThinkMode.None)
            {
                if (m_activeThinkInstance != null)
                {
                    m_activeThinkInstance.OnExit();
                    m_activeThinkInstance.InternalExit();
                }

                // m_activeThink changes even when no instance is found, so thinkModeActive can
                // name a mode with no think running.
                m_oldThink = m_activeThink;
                m_activeThink = m_requestThink;
                m_requestThink = ThinkMode.None;
                m_activeThinkInstance = null;

                if (m_thinkDictionary != null)
                {
                    m_thinkDictionary.TryGetValue(m_activeThink, out m_activeThinkInstance);
                }

                if (m_activeThinkInstance != null)
                {
                    m_activeThinkInstance.InternalEntry(this);
                    m_activeThinkInstance.OnEntry(m_requestEntryCallback);
                    // Cleared only when an instance entered; if the mode had no instance, the
                    // callback stays stored until the next request replaces it.
                    m_requestEntryCallback = null;
                }
            }

            if (m_activeThinkInstance != null)
            {
                m_activeThinkInstance.InternalUpdate(deltaTime);
                m_activeThinkInstance.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// The dictionary is used directly, so SetThinkModeDictionary must have been called.
        /// </summary>
        public bool IsThinkModeEntry(ThinkMode thinkMode) => m_thinkDictionary.ContainsKey(thinkMode);

        /// <summary>
        /// Set by FirstInitializeTask; until then Initialize and AIUpdate return without doing
        /// anything.
        /// </summary>
        public bool isAIReady { get; private set; }

        /// <summary>
        /// Thinks are stepped from the fixed-step path through PreFixedUpdate, not from Update.
        /// </summary>
        public virtual void AIUpdate(float deltaTime)
        {
            if (isAIReady == false)
            {
                return;
            }
            UpdateThink(deltaTime);
        }

        /// <summary>
        /// Render-rate hook called from Update; empty here for subclasses to override.
        /// </summary>
        public virtual void AINormalUpdate(float deltaTime)
        {

        }

        /// <summary>
        /// The actor argument is not used; the method waits for the frame-wide ready signal and
        /// then enables the AI.
        /// </summary>
        public async UniTask FirstInitializeTask(Actor actor)
        {
            await GameFrame.AllReadyWaitTask();
            isAIReady = true;
        }

        /// <summary>
        /// Binds the actor, resets both path layers, and for pooled reuse clears think state
        /// without calling OnExit on the old instance; then the subclass initializes and the dead
        /// message is hooked. Called before isAIReady it does nothing, not even setting actor.
        /// </summary>
        public void Initialize(Actor actor, bool fromPool)
        {
            if (isAIReady)
            {
                this.actor = actor;

                targetActor = null;
                // Must follow the actor assignment, because Nav.Initialize reads
                // actor.navMeshAgent.
                NavMeshInitialize();

                // 敵が初期化された時の状態をリセットする。
                if (fromPool)
                {
                    m_requestThink = ThinkMode.None;
                    m_activeThink = ThinkMode.None;
                    m_oldThink = ThinkMode.None;
                    m_requestEntryCallback = null;
                    m_activeThinkInstance = null;
                }

                // AIInitialize runs after the pooled reset, so a think it requests here is not
                // cleared.
                AIInitialize(fromPool);
                AddSendDeadMessage();
            }
        }

        /// <summary>
        /// The shared snapshot and Nav state are updated before AIUpdate, so thinks see this
        /// frame's player, camera and path data. The actor argument is unused; the bound actor is
        /// used.
        /// </summary>
        public void PreFixedUpdate(Actor actor, float deltaTime)
        {
            info.InternalUpdate();
            NavUpdate();

            AIUpdate(deltaTime);
        }

        public void FixedUpdateLast(Actor actor, float deltaTime)
        {
        }

        public void Update(Actor actor, float deltaTime)
        {
            AINormalUpdate(deltaTime);
        }

        /// <summary>
        /// Hooks the actor's death and removal; whichever fires first sends deadSendMessageId, and
        /// replacing the id with Mission_EventDummy makes later calls skip sending. NONE,
        /// Mission_EventDummy and NoLoad_EventAssembly are never sent.
        /// </summary>
        private void AddSendDeadMessage()
        {
            void SendDeadRemoveMessageCommon(Actor actor, bool isSystemRemove)
            {
                // The AI is looked up through the actor's brain, so the id read is the one on the
                // actor's current brain.
                var aiBase = actor.brain.brainClass as AIBase;
                if (aiBase != null)
                {
                    if (aiBase.deadSendMessageId != DataTableMessage.ID.NONE
                        && aiBase.deadSendMessageId != DataTableMessage.ID.Mission_EventDummy
                        && aiBase.deadSendMessageId != DataTableMessage.ID.NoLoad_EventAssembly)
                    {
                        GameManager.Instance.Send(new GameManagerMessage.Packet(aiBase.deadSendMessageId, 0));
                        aiBase.deadSendMessageId = DataTableMessage.ID.Mission_EventDummy;
                    }
                }
            }

            void SendRemoveMessage(Actor actor, bool isSystemRemove)
            {
                // 他のことがしたくなったら変更してください。
                SendDeadRemoveMessageCommon(actor, isSystemRemove);
                // Removal unsubscribes only the removal handler; the death handler stays attached.
                actor.onRemoveActor -= SendRemoveMessage;
            }

            void SendDeadMessage(Actor actor)
            {
                // 他のことがしたくなったら変更してください。
                SendDeadRemoveMessageCommon(actor, false);
                // Death unsubscribes both handlers, so a later removal sends nothing through them.
                actor.onActorBeginDeath -= SendDeadMessage;
                actor.onRemoveActor -= SendRemoveMessage;
            }

            actor.onRemoveActor += SendRemoveMessage;
            actor.onActorBeginDeath += SendDeadMessage;
        }

        /// <summary>
        /// Unlike RequestIdleAct and RequestAttackAct, this requests the act without checking the
        /// playback state.
        /// </summary>
        private void AIRequestAct(DataTableAct.ID actid)
        {
            actor.actPlayback.RequestAct(actid);
        }

        public Vector3 myPosition
            => actor.gameObject.transform.position;

        protected Vector3 myForward
            => actor.gameObject.transform.forward;

        protected Vector3 myRight
            => actor.gameObject.transform.right;

        /// <summary>
        /// These dereference targetActor, which Initialize sets to null, so a target must be
        /// assigned before they are read.
        /// </summary>
        protected Vector3 targetPosition
            => targetActor.gameObject.transform.position;

        protected Vector3 targetForward
            => targetActor.gameObject.transform.forward;

        protected Vector3 targetRight
            => targetActor.gameObject.transform.right;

        protected bool isIdleShift
            => actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift);

        protected bool isAttackShift
            => actor.actPlayback.isState(ActPlaybackState.State.Attack_Shift);

        protected DataTableAct.ID activeActID
            => actor.actPlayback.activeActID;

        protected void SetPosition(in Vector3 value)
        {
            actor.gameObject.transform.position = value;
        }

        protected void SetRotation(in Vector3 forward)
        {
            // Faces along forward with world up as the up axis.
            actor.gameObject.transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        protected void SetRotation(in Quaternion rotation)
        {
            actor.gameObject.transform.rotation = rotation;
        }

        private void NavMeshInitialize()
        {
            NavInitialize();
        }

        /// <summary>
        /// Per-AI path request on the actor's own agent; returns false only when off the NavMesh,
        /// where corners are cleared and the goal is kept for fallback. A new destination is sent
        /// when the goal moved: at all if resetGoalLength is 0, else by more than resetGoalLength,
        /// optionally ignoring height. Example: resetGoalLength 1 and a goal moved 0.5 gives 0.25,
        /// not above 1, so the old destination stays.
        /// </summary>
        protected bool NavMeshSearch(Vector3 startPosition, Vector3 goalPosition, float searchLength = 0.2f, float resetGoalLength = 0.0f, bool onPlaneXZ = false)
        {
            if (IsOnNavMesh() == false)
            {
                navMeshCornerNum = 0;
                m_searchGoalPosition = goalPosition;
                return false;
            }

            // 探索開始
            actor.navMeshAgent.isStopped = true;

            // The agent has just been stopped so it only answers path queries instead of steering;
            // isNeedSearch decides whether the destination is sent again.
            bool isNeedSearch;
            if (resetGoalLength == 0.0f)
            {
                isNeedSearch = navMeshSearchLastDestination != goalPosition;
            }
            else
            {
                float sqrLength = resetGoalLength * resetGoalLength;
                var diff = navMeshSearchLastDestination - goalPosition;
                if (onPlaneXZ)
                {
                    isNeedSearch = Vector3.ProjectOnPlane(diff, Vector3.up).sqrMagnitude > sqrLength;
                }
                else
                {
                    isNeedSearch = diff.sqrMagnitude > sqrLength;
                }
            }

            if (isNeedSearch)
            {
                // 探索地を記憶し探索開始
                actor.navMeshAgent.SetDestination(goalPosition);
                // nextPosition is the agent's simulated position; setting it to the start makes
                // the path begin where the actor is, since the agent does not move the transform.
                actor.navMeshAgent.nextPosition = startPosition;
                m_searchGoalPosition = goalPosition;
                // Dropping the cached path and corner count makes the next
                // NavMeshSearchNextPosition fetch a fresh path.
                navMeshPath = null;
                navMeshSearchLastDestination = goalPosition;
                navMeshCornerNum = 0;
            }
            else
            {
                // Same goal: recompute when the simulated position has drifted more than
                // searchLength from the start, or when the start has come within searchLength of
                // the current waypoint. Example with searchLength 0.2: a waypoint 0.15 away gives
                // 0.0225, within 0.04, so corners are rebuilt and the next waypoint is chosen.
                bool isRecalculate = (actor.navMeshAgent.nextPosition - startPosition).sqrMagnitude > searchLength * searchLength;

                // 次へ向かうポジションで再探索必要ならリセット
                if (isRecalculate == false)
                {
                    isRecalculate = (NavMeshGetCurrentNextPosition() - startPosition).sqrMagnitude <= searchLength * searchLength;
                }

                // 始点から対象地点まで移動していた場合再探索リセット
                if (isRecalculate)
                {
                    actor.navMeshAgent.nextPosition = startPosition;
                    m_searchGoalPosition = goalPosition;
                    // Only the corner count is reset; the path object is reused by CalculatePath
                    // on the next query.
                    navMeshCornerNum = 0;
                }
            }

            return true;
        }

        /// <summary>
        /// ゴールを地面に合わせてから探索する：ゴールの offset 上から下へ地面を探し、
        /// 当たった所をゴールにする（当たらなければそのまま）。radius は再探索の距離。
        /// </summary>
        protected bool NavMeshSearchRaycast(Vector3 startPosition, Vector3 goalPosition, float radius, float offset)
        {
            if (offset > 0.0f)
            {
                Rensaren.Core.RayCast3D.HitInfo hitInfo;
                // The ray starts offset above the goal and is given a downward vector twice offset
                // long, against the ground layer only; with offset 0 or less no ray is cast.
                Rensaren.Core.RayCast3D.Raycast(out hitInfo, goalPosition + Vector3.up * offset, Vector3.down * (offset * 2.0f), CharacterControllerManager.kGroundLayerMaskBit);
                if (hitInfo.isHit)
                {
                    goalPosition = hitInfo.point;
                }
            }

            // radius becomes searchLength and resetGoalLength stays 0, so any change of the
            // grounded goal starts a new search.
            return NavMeshSearch(startPosition, goalPosition, radius);
        }

        /// <summary>
        /// Returns 1 when the agent holds a complete path, 0 while it is still calculating, and -1
        /// when off the NavMesh or the path is partial or invalid.
        /// </summary>
        protected int NavMeshSearchIsSearchComplete()
        {
            if (IsOnNavMesh() == false)
            {
                return -1;
            }

            if (actor.navMeshAgent.pathPending)
            {
                return 0;
            }

            if (actor.navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Corner 0 of an agent path is its start, so corner 1 is the first target; fewer than 2
        /// corners leave only the goal. If corners 0 and 1 are closer than 0.25 m (0.0625 is 0.25
        /// squared) and a third exists, corner 2 is used. Example: corners 0.1 m apart give 0.01,
        /// below 0.0625, so corner 2 is returned.
        /// </summary>
        private Vector3 NavMeshGetCurrentNextPosition()
        {
            Vector3 next;

            if (navMeshCornerNum < 2)
            {
                next = m_searchGoalPosition;
            }
            else
            {
                next = navMeshCorners[1];

                // 0.25m以内であれば次の次へ
                if (navMeshCornerNum > 2)
                {
                    var diff = navMeshCorners[0] - navMeshCorners[1];
                    if (diff.sqrMagnitude < 0.0625f)
                        next = navMeshCorners[2];
                }
            }

            return next;
        }

        /// <summary>
        /// Returns false with a fallback while the path is pending (the simulated position) or
        /// failed (the search goal); off the NavMesh it returns true with the goal. Otherwise it
        /// fills the corner array once per search and returns the current waypoint.
        /// </summary>
        protected bool NavMeshSearchNextPosition(out Vector3 next)
        {
            if (IsOnNavMesh())
            {
                // 探索中で完了していないなら返却するデータがない
                int isComplete = NavMeshSearchIsSearchComplete();
                if (isComplete == 0)
                {
                    next = actor.navMeshAgent.nextPosition;
                    return false;
                }

                // パス探索に失敗した（パスなし、不整合）なら目的地へ
                if (isComplete == -1)
                {
                    next = m_searchGoalPosition;
                    return false;
                }

                // パスが無ければ計算する（次フレームもらうまで待っても良いだが）
                if (navMeshCornerNum <= 0)
                {
                    if (navMeshPath == null)
                    {
                        // The first fetch takes the agent's own path; later fetches recompute into
                        // that same object toward m_searchGoalPosition.
                        navMeshPath = actor.navMeshAgent.path;
                    }
                    else
                    {
                        actor.navMeshAgent.CalculatePath(m_searchGoalPosition, navMeshPath);
                    }
                    // The count is kept until NavMeshSearch, NavMeshSearchEnable(false) or an
                    // off-mesh NavMeshSearch sets it back to 0.
                    navMeshCornerNum = navMeshPath.GetCornersNonAlloc(navMeshCorners);
                }

                next = NavMeshGetCurrentNextPosition();
            }
            else
            {
                next = m_searchGoalPosition;    // NavMeshに乗っていないなら目的地なし
            }

            return true;
        }

        /// <summary>
        /// Gives the last corner, where the path actually ends. On failure it returns true with the
        /// requested goal, and with no corners it returns false with the goal. Off the NavMesh it
        /// reads whatever corners are already stored, without fetching.
        /// </summary>
        protected bool NavMeshSearchGoalPosition(out Vector3 goal)
        {
            if (IsOnNavMesh())
            {
                // 探索中で完了していないなら返却するデータがない
                int isComplete = NavMeshSearchIsSearchComplete();
                if (isComplete == 0)
                {
                    goal = actor.navMeshAgent.nextPosition;
                    return false;
                }

                // パス探索に失敗した（パスなし、不整合）なら目的地へ
                if (isComplete == -1)
                {
                    goal = m_searchGoalPosition;
                    return true;
                }
            }

            // パスが無ければ計算する（次フレームもらうまで待っても良いだが）
            if (navMeshCornerNum <= 0 && IsOnNavMesh())
            {
                if (navMeshPath == null)
                {
                    navMeshPath = actor.navMeshAgent.path;
                }
                else
                {
                    actor.navMeshAgent.CalculatePath(m_searchGoalPosition, navMeshPath);
                }

                navMeshCornerNum = navMeshPath.GetCornersNonAlloc(navMeshCorners);
            }

            if (navMeshCornerNum != 0)
            {
                goal = navMeshCorners[navMeshCornerNum - 1];
            }
            else
            {
                goal = m_searchGoalPosition;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Count from the last fetch; 0 until a query fills the corners after a search or reset.
        /// </summary>
        protected int NavMeshPathPointCount()
        {
            return navMeshCornerNum;
        }

        /// <summary>
        /// Warps the agent to the transform first so the cleared agent sits where the actor is; the
        /// stored corner count is left as is.
        /// </summary>
        protected void NavMeshSearchResetPath()
        {
            if (actor.navMeshAgent != null)
            {
                NavMeshWarp(actor.transform.position);
                if (actor.navMeshAgent.isOnNavMesh)
                {
                    actor.navMeshAgent.ResetPath();
                }
            }
        }

        /// <summary>
        /// Two or fewer corners means start plus end, so the current waypoint is the path's end;
        /// also true when no corners are stored.
        /// </summary>
        protected bool NavMeshSearchIsGoalTarget()
        {
            return navMeshCornerNum <= 2;
        }

        /// <summary>
        /// Enabling re-syncs the agent to the transform; disabling only forces the corners to be
        /// fetched again.
        /// </summary>
        protected void NavMeshSearchEnable(bool enable = true)
        {
            if (enable)
            {
                NavMeshWarp(actor.transform.position);
            }
            else
            {
                navMeshCornerNum = 0;
            }
        }

        /// <summary>
        /// A missing agent counts as off the NavMesh, so such actors take the goal fallbacks.
        /// </summary>
        protected bool IsOnNavMesh()
        {
            if (actor.navMeshAgent == null)
            {
                return false;
            }

            return actor.navMeshAgent.isOnNavMesh;
        }

        /// <summary>
        /// Does nothing without an agent.
        /// </summary>
        protected void NavMeshWarp(Vector3 position)
        {
            if (actor.navMeshAgent == null)
            {
                return;
            }
            actor.navMeshAgent.Warp(position);
        }

        /// <summary>
        /// Hands aiming to secondary animation, aiming yoffset above the target in world space.
        /// </summary>
        protected void AimStart(Transform target, float yoffset)
        {
            actor.secondaryAnimation.aimTarget = target;
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yoffset;
            actor.secondaryAnimation.aimStart = true;
        }

        protected void AimEnd()
        {
            actor.secondaryAnimation.aimTarget = null;
            actor.secondaryAnimation.aimStart = false;
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.zero;
        }

        /// <summary>
        /// The act is requested only while playback is in the idle shift state; otherwise
        /// RequestAct is skipped and false is returned. force is passed on to RequestAct.
        /// </summary>
        protected bool RequestIdleAct(DataTableAct.ID actid, bool force = false)
        {
            return isIdleShift && actor.actPlayback.RequestAct(actid, force);
        }

        /// <summary>
        /// Same as RequestIdleAct but gated on the attack shift state.
        /// </summary>
        protected bool RequestAttackAct(DataTableAct.ID actid, bool force = false)
        {
            return isAttackShift && actor.actPlayback.RequestAct(actid, force);
        }


        //=================================================================
        // 外部参照用ナビゲーター
        //=================================================================
        public void NavInitialize()
        {
            // Called through NavMeshInitialize during Initialize, so nav binds the current actor
            // on each reuse.
            nav.Initialize(actor);
        }

        /// <summary>
        /// nav's Search, Warp, ResetPath and Update are skipped unless this was set to true.
        /// </summary>
        public void NavUse(bool use)
        {
            nav.useNav = use;
        }

        public void NavUpdate()
        {
            if (nav.useNav)
            {
                nav.Update();
            }
        }

        public void NavSearch(Vector3 startPosition, Vector3 goalPosition)
        {
            if (nav.useNav)
            {
                nav.Search(startPosition, goalPosition);
            }
        }

        public void NavWarp(Vector3 position)
        {
            if (nav.useNav)
            {
                nav.Warp(position);
            }
        }

        public void NavResetPath()
        {
            if (nav.useNav)
            {
                nav.ResetPath();
            }
        }

        public bool navIsToGoal
            => nav.isToGoal;

        public bool navHasPath
            => nav.hasPath;

        public bool navIsSearching
            => nav.isSearching;

        /// <summary>
        /// With nav off, goal is still filled from nav's stored state but the result is reported as
        /// false.
        /// </summary>
        public bool NavGoal(out Vector3 goal)
        {
            if (nav.useNav == false)
            {
                nav.Goal(out goal);
                return false;
            }
            return nav.Goal(out goal);
        }

        /// <summary>
        /// Same rule as NavGoal: nav off gives a position but returns false.
        /// </summary>
        public bool NavNext(out Vector3 next)
        {
            if (nav.useNav == false)
            {
                nav.Next(out next);
                return false;
            }
            return nav.Next(out next);
        }

        //   note: 目的地への経路が視線上にあっても、角にぶつかると回避行動が始まるという問題が出たため、
        //   次の次への情報を閲覧できるようにして周囲の壁などから影響を受けないようにしました。
        public bool NavAfterNext(out Vector3 afterNext)
        {
            // Not gated by NavUse; reads whatever path nav holds.
            return nav.AfterNext(out afterNext);
        }

        /// <summary>
        /// Double-buffered path helper: Search writes the request into the back buffer and asks the
        /// agent for a path; Update copies the finished corners into that buffer and flips it to
        /// the front. Next, AfterNext, Goal and isToGoal read only the front, so a path stays
        /// usable while the next is calculated.
        /// </summary>
        protected class Nav
        {
            private const int kConnerBufferNum = 2;
            private const int kConnerPathBufferNum = 16;
            /// <summary>
            /// Squared forms are compared with SqrMagnitude to avoid square roots; 0.2 m squared is
            /// 0.04.
            /// </summary>
            private const float kNavMeshCompalteLength = 0.2f;
            private const float kSqrNavMeshCompalteLength = kNavMeshCompalteLength * kNavMeshCompalteLength;
            private const float kSearchStartLength = 0.2f;
            private const float kSqrSearchStartLength = kSearchStartLength * kSearchStartLength;

            /// <summary>
            /// One search result: its request start and goal, up to 16 corners with their count,
            /// the path status, and isSearch set while the result is awaited.
            /// </summary>
            private class CornerBuffer
            {
                public int count;
                public NavMeshPathStatus status;
                public Vector3[] corners = new Vector3[kConnerPathBufferNum];
                public Vector3 startPosition;
                public Vector3 goalPosition;
                public bool isSearch;
            }

            /// <summary>
            /// Bit flags combined in navInternalStatus.
            /// </summary>
            [Flags]
            private enum InternalStatus
            {
                Initialize = (1 << 0),
                OnNavMesh = (1 << 1),
                Searching = (1 << 2),
                HasPath = (1 << 3),

                /// <summary>
                /// Goal and UseNav share 1 &lt;&lt; 7, so setting or clearing either sets or clears
                /// the other, and useNav reads that bit.
                /// </summary>
                Goal = (1 << 7),
                UseNav = (1 << 7),
            }

            private Actor actor { get; set; }

            /// <summary>
            /// Index of the front buffer, 0 or 1; the back buffer is the other one.
            /// </summary>
            private int currentCorner;

            private CornerBuffer[] cornerBuffer = new CornerBuffer[] { new CornerBuffer(), new CornerBuffer() };
            private InternalStatus navInternalStatus { get; set; }

            private bool IsInternalStatus(InternalStatus s)
            {
                return (navInternalStatus & s) != 0;
            }

            private void SetInternalStatus(InternalStatus s)
            {
                navInternalStatus |= s;
            }

            private void ClearInternalStatus(InternalStatus s)
            {
                navInternalStatus = (navInternalStatus & ~s);
            }

            /// <summary>
            /// The agent is enabled but kept from moving or rotating the transform, so it serves
            /// path queries, with its simulated position starting at the actor. Existing flags and
            /// buffers are kept; only the Initialize bit is added, and only when an agent exists.
            /// </summary>
            public void Initialize(Actor _actor)
            {
                actor = _actor;
                if (actor.navMeshAgent != null)
                {
                    actor.navMeshAgent.enabled = true;
                    actor.navMeshAgent.nextPosition = actor.transform.position;
                    actor.navMeshAgent.updatePosition = false;
                    actor.navMeshAgent.updateRotation = false;
                    navInternalStatus |= InternalStatus.Initialize;
                }
            }

            public bool useNav
            {
                get => IsInternalStatus(InternalStatus.Goal);
                set
                {
                    if (value)
                    {
                        SetInternalStatus(InternalStatus.Goal);
                    }
                    else
                    {
                        ClearInternalStatus(InternalStatus.Goal);
                    }
                }
            }

            /// <summary>
            /// Skips the request when start and goal are within 0.2 m, setting the Goal bit
            /// instead, and when both ends match the pending search (back buffer) or, with none
            /// pending, the current path (front buffer) within 0.2 m. Example: goal moved 0.1 m
            /// with the same start gives 0.01, below 0.04, so no new search.
            /// </summary>
            public void Search(Vector3 start, Vector3 goal)
            {
                // ゴールに着いているか、目標地点が探索開始距離以内であれば探索しなくていい
                if (Vector3.SqrMagnitude(goal - start) < kSqrSearchStartLength)
                {
                    SetInternalStatus(InternalStatus.Goal);
                }
                else
                {
                    // 現状探索中なら可能なら次探索はやめておく
                    if (IsInternalStatus(InternalStatus.Searching))
                    {
                        var back = GeBackCornerBuffer();
                        if (Vector3.SqrMagnitude(goal - back.goalPosition) < kSqrSearchStartLength
                         && Vector3.SqrMagnitude(start - back.startPosition) < kSqrSearchStartLength)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (Vector3.SqrMagnitude(goal - goalPosition) < kSqrSearchStartLength
                         && Vector3.SqrMagnitude(start - startPosition) < kSqrSearchStartLength)
                        {
                            return;
                        }
                    }

                    // 探索開始
                    if (CornerBufferBackgroundSearch(start, goal) == false)
                    {
                        // ロバストネス処理
                        // 本来だめなケースだが、地形が切り替わるタイミングで発生することがあるため一回問い合わせパスを回避させて回避する。
                        CornerBufferBackgroundSetSearch(true);
                        // The OnNavMesh bit is clear here, so HasPath is clear too; flipping the
                        // request to the front with no corners makes Next and Goal return this new
                        // goal.
                        FlipCornerBuffer();
                        ClearInternalStatus(InternalStatus.Searching);
                    }
                }
            }

            /// <summary>
            /// While on the NavMesh, a pending search finishes once the agent stops calculating:
            /// corners and status go into the back buffer, which becomes the front, HasPath is set
            /// and Searching cleared. Leaving the NavMesh clears the path flags so readers fall
            /// back to the goal.
            /// </summary>
            public void Update()
            {
                CornerBufferBackgroundIsSearch();

                if (actor.navMeshAgent.isOnNavMesh)
                {
                    SetInternalStatus(InternalStatus.OnNavMesh);
                    if (IsInternalStatus(InternalStatus.Searching))
                    {
                        if (CornerBufferBackgroundIsSearch() && actor.navMeshAgent.pathPending == false)
                        {
                            var back = GeBackCornerBuffer();
                            var path = actor.navMeshAgent.path;

                            // At most 16 corners fit in the buffer; longer paths keep their first
                            // 16.
                            back.count = path.GetCornersNonAlloc(back.corners);
                            back.status = path.status;
                            back.isSearch = false;

                            FlipCornerBuffer();
                            SetInternalStatus(InternalStatus.HasPath);
                            ClearInternalStatus(InternalStatus.Searching);
                        }
                    }
                }
                else
                {
                    ClearInternalStatus(InternalStatus.OnNavMesh);
                    ClearInternalStatus(InternalStatus.HasPath);
                    ClearInternalStatus(InternalStatus.Searching);
                }

                // Sets the Goal bit when the transform is within 0.2 m of the front buffer's goal.
                if (Vector3.SqrMagnitude(goalPosition - actor.transform.position) < kSqrNavMeshCompalteLength)
                {
                    SetInternalStatus(InternalStatus.Goal);
                }
            }

            /// <summary>
            /// Index of the corner Next returns: 2 for three or more corners, 1 for two, 0
            /// otherwise. Example: 4 corners give 2, so AfterNext reads corner 3.
            /// </summary>
            private int nextIndex
            {
                get
                {
                    if (cornerCount >= 3)
                    {
                        return 2;
                    }

                    if (cornerCount >= 2)
                    {
                        return 1;
                    }

                    return 0;
                }
            }

            /// <summary>
            /// Always returns true; without a path it gives the front buffer's goal.
            /// </summary>
            public bool Next(out Vector3 next)
            {
                if (IsInternalStatus(InternalStatus.HasPath))
                {
                    next = corners[nextIndex];
                }
                else
                {
                    next = goalPosition;
                }
                return true;
            }

            /// <summary>
            /// Returns the corner after Next's and true when the path has one, else the goal and
            /// false. Example: 2 corners give nextIndex 1, and index 2 is not below 2, so the goal
            /// comes back with false.
            /// </summary>
            public bool AfterNext(out Vector3 afterNext)
            {
                // 次の区間が続くかを確認
                if (IsInternalStatus(InternalStatus.HasPath))
                {
                    int nextAfterIndex = nextIndex + 1;
                    if (nextAfterIndex < cornerCount)
                    {
                        afterNext = corners[nextAfterIndex];
                        return true;
                    }
                }

                afterNext = goalPosition;
                return false;
            }

            /// <summary>
            /// Always returns true, so the result does not tell a path end from the requested goal.
            /// </summary>
            public bool Goal(out Vector3 goal)
            {
                // The last corner is the end of the path; a path without corners falls back to
                // the requested goal.
                if (IsInternalStatus(InternalStatus.HasPath) && cornerCount > 0)
                {
                    goal = corners[cornerCount - 1];
                }
                else
                {
                    goal = goalPosition;
                }
                return true;
            }

            /// <summary>
            /// Moves the simulated position and drops the path flags; off the NavMesh only the
            /// simulated position changes and the OnNavMesh bit is cleared as well. Front corners
            /// stay stored, but Next, AfterNext and Goal ignore them without HasPath.
            /// </summary>
            public void Warp(Vector3 position)
            {
                if (actor.navMeshAgent != null)
                {
                    actor.navMeshAgent.nextPosition = position;
                    if (actor.navMeshAgent.isOnNavMesh)
                    {
                        actor.navMeshAgent.Warp(position);

                        ClearInternalStatus(InternalStatus.HasPath);
                        ClearInternalStatus(InternalStatus.Searching);
                    }
                    else
                    {
                        ClearInternalStatus(InternalStatus.OnNavMesh);
                        ClearInternalStatus(InternalStatus.HasPath);
                        ClearInternalStatus(InternalStatus.Searching);
                    }
                }
            }

            /// <summary>
            /// Off the NavMesh or without an agent nothing changes.
            /// </summary>
            public void ResetPath()
            {
                if (actor.navMeshAgent != null)
                {
                    if (actor.navMeshAgent.isOnNavMesh)
                    {
                        actor.navMeshAgent.ResetPath();

                        ClearInternalStatus(InternalStatus.HasPath);
                        ClearInternalStatus(InternalStatus.Searching);
                    }
                }
            }

            // コーナーバッファの背後探索に可能ならリクエストする
            // 探索開始まで行われたかどうか
            private bool CornerBufferBackgroundSearch(Vector3 start, Vector3 goal)
            {
                // The request is written into the back buffer even when the search cannot start,
                // so Search can flip it forward.
                var back = GeBackCornerBuffer();

                back.isSearch = true;
                back.count = 0;
                back.startPosition = start;
                back.goalPosition = goal;

                // The OnNavMesh bit comes from the last Update or Warp, not from the agent's live
                // state.
                if (IsInternalStatus(InternalStatus.OnNavMesh) == false)
                {
                    return false;
                }

                SetInternalStatus(InternalStatus.Searching);

                // The Searching bit is set even if the agent has left the NavMesh since Update;
                // the next Update then clears it.
                if (actor.navMeshAgent.isOnNavMesh)
                {
                    actor.navMeshAgent.isStopped = true;
                    actor.navMeshAgent.SetDestination(back.goalPosition);
                    actor.navMeshAgent.nextPosition = back.startPosition;
                }

                return true;
            }

            private void CornerBufferBackgroundSetSearch(bool isSearch)
            {
                GeBackCornerBuffer().isSearch = isSearch;
            }

            private bool CornerBufferBackgroundIsSearch()
            {
                return GeBackCornerBuffer().isSearch;
            }

            // 背後コーナーバッファの参照を取る
            private CornerBuffer GeBackCornerBuffer()
            {
                // With two buffers, (current + 1) % 2 is the other index: 0 gives 1, 1 gives 0.
                return cornerBuffer[(currentCorner + 1) % kConnerBufferNum];
            }

            // コーナーバッファの表裏を入れ替えるのに使われます。
            private void FlipCornerBuffer()
            {
                // The back buffer becomes the front; the old front becomes the next back and is
                // overwritten by the next search.
                currentCorner = (currentCorner + 1) % kConnerBufferNum;
            }

            // 表面コーナーバッファへのアクセス。
            private NavMeshPathStatus cornerStatus
            {
                get => cornerBuffer[currentCorner].status;
                set => cornerBuffer[currentCorner].status = value;
            }
            private int currentCornerIndex => currentCorner;
            private int cornerCount
            {
                get => cornerBuffer[currentCorner].count;
                set => cornerBuffer[currentCorner].count = value;
            }
            private Vector3[] corners => cornerBuffer[currentCorner].corners;
            private Vector3 startPosition => cornerBuffer[currentCorner].startPosition;
            private Vector3 goalPosition => cornerBuffer[currentCorner].goalPosition;

            /// <summary>
            /// True when the front path is complete and its last corner lies within 2 m of the
            /// requested goal on the horizontal plane (4 is 2 squared). Example: an end corner 3 m
            /// away gives 9, above 4, so false. A complete path with no corners also counts as
            /// reaching the goal.
            /// </summary>
            public bool isToGoal
            {
                get
                {
                    // パス取得失敗結果があるなら無視
                    if(cornerBuffer[currentCorner].status == NavMeshPathStatus.PathComplete)
                    {
                        if (cornerCount > 0)
                        {
                            if (Vector3.ProjectOnPlane(corners[cornerCount - 1] - goalPosition, Vector3.up).sqrMagnitude > 4.0f)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    return false;
                }
            }

            public bool hasPath
            {
                get => IsInternalStatus(InternalStatus.HasPath);
            }

            public bool isSearching
            {
                get => IsInternalStatus(InternalStatus.Searching);
            }
        }

        /// <summary>
        /// Static form of the send logic in AddSendDeadMessage, with the same skipped ids and the
        /// same replacement by Mission_EventDummy after sending.
        /// </summary>
        internal static void SendDeadRemoveMessage(Actor actor, bool isSystemRemove)
        {
            var aiBase = actor.brain.brainClass as AIBase;
            if (aiBase != null)
            {
                if (aiBase.deadSendMessageId != DataTableMessage.ID.NONE
                    && aiBase.deadSendMessageId != DataTableMessage.ID.Mission_EventDummy
                    && aiBase.deadSendMessageId != DataTableMessage.ID.NoLoad_EventAssembly)
                {
                    GameManager.Instance.Send(new GameManagerMessage.Packet(aiBase.deadSendMessageId, 0));
                    aiBase.deadSendMessageId = DataTableMessage.ID.Mission_EventDummy;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame snapshot of world objects shared by all AIs through AIBase.info.
    /// </summary>
    public class AIInformation
    {
        /// <summary>
        /// -1 until a refresh completes; isReady reads this.
        /// </summary>
        private int lastFrameCount = -1;
        private WorldObjects m_worldObjects;

        internal void InternalUpdate()
        {
            // Refreshes at most once per frame, although many AIs call this in the same frame.
            if (lastFrameCount == Time.frameCount) return;
            // A game frame booted again brings a new WorldObjects cartridge, so the cached one is
            // replaced when it is no longer the current instance.
            if (m_worldObjects == null || m_worldObjects != CartridgeBase<WorldObjects>.Instance)
            {
                m_worldObjects = CartridgeBase<WorldObjects>.Instance;
                // Without a WorldObjects instance the frame is not marked, so the next call tries
                // again and earlier values stay.
                if (m_worldObjects == null) return;
            }
            lastFrameCount = Time.frameCount;

            // The lists are stored by reference, so they reflect later changes made to the world's
            // lists.
            targetList = m_worldObjects.enemyTargetList;

            player = m_worldObjects.player;
            // Without a player the player position, axes and aim target keep their last values.
            if (player != null)
            {
                playerPosition = player.transform.position;
                playerFoward = player.transform.forward;
                playerRight = player.transform.right;
                playerAimTarget = player.boneCollection.GetBone(DataTableBoneCollection.ID.HEAD);
            }

            enemyList = m_worldObjects.enemyList;
            playerSpawnList = m_worldObjects.playerSpawnList;

            // Without a camera the XZ axes fall back to world forward and right, while camraFoward
            // and camraRight keep their last values.
            if (m_worldObjects.camera != null)
            {
                camraFoward = m_worldObjects.camera.transform.forward;
                camraRight = m_worldObjects.camera.transform.right;
                camraXZPlaneFoward = Vector3.ProjectOnPlane(camraFoward, Vector3.up).normalized;
                camraXZPlaneRight = Vector3.ProjectOnPlane(camraRight, Vector3.up).normalized;
            }
            else
            {
                camraXZPlaneFoward = Vector3.forward;
                camraXZPlaneRight = Vector3.right;
            }
        }

        public bool isReady => lastFrameCount != -1;
        public Actor player { get; internal set; }
        public Vector3 playerPosition { get; internal set; }
        public Vector3 playerFoward { get; internal set; }
        public Vector3 playerRight { get; internal set; }
        public Transform playerAimTarget { get; internal set; }
        public LinkedList<Actor> targetList { get; internal set; }
        public Vector3 camraXZPlaneFoward { get; internal set; }
        public Vector3 camraXZPlaneRight { get; internal set; }
        public Vector3 camraFoward { get; internal set; }
        public Vector3 camraRight { get; internal set; }
        public LinkedList<Actor> enemyList { get; internal set; }
        public LinkedList<Actor> playerSpawnList { get; internal set; }
    }
}
