/*
 * Drives a chief slime enemy through a think-mode state machine: Wait is the hub that, each
 * update, chooses between a summon attack, a distance-based "lots" behavior (confront movement or
 * Attack01/Attack02), tracing the player, or walking home to its spawn point. AIInitialize
 * installs the custom think objects, and AIUpdate advances summon state before the base update
 * runs. The move thinks (GoHome, Trace, Confront) share a navmesh-following base, and the attack
 * thinks share a base that plays a table-defined sequence of acts. Most thinks end by requesting
 * Wait, which then decides again. The isFoundPlayer flag and the aim settings of the actor's
 * secondary animation are shared state that several thinks read and reset.
 */
using App.AICore;
using App.ActorCartridge;
using App.AIEnemy.Utility;
using UnityEngine;


namespace App.AIEnemy
{
    /// <summary>
    /// The nested think classes reach this instance through ai and call its protected helpers, so
    /// the found flag, the range checks and the attack ticket are shared across every mode.
    /// </summary>
    [System.Serializable]
    public class AIEnemyChiefSlime : AIEnemyChiefBase
    {

        #region 設定値

        /// <summary>
        /// Default vertical aim offset. Move thinks raise it to 1.5 while active and restore this
        /// value on exit.
        /// </summary>
        private const float kAimOffsetY = 1.25f;

        #endregion 設定値

        #region ステート

        /// <summary>
        /// Backing field. Write it only through isFoundPlayer so the aim state stays in step with
        /// it.
        /// </summary>
        bool m_bIsFoundPlayer = false;
        protected bool isFoundPlayer
        {
            get => m_bIsFoundPlayer;
            // Setting the flag also starts or stops aiming. The aim target is the target's
            // transform only when the flag is true and a target exists; otherwise it is cleared.
            set
            {
                m_bIsFoundPlayer = value;
                actor.secondaryAnimation.aimStart = m_bIsFoundPlayer;
                actor.secondaryAnimation.aimTarget = (m_bIsFoundPlayer && (null != targetActor)) ? targetActor.transform : null;
            }
        }
        #endregion // ステート


        /// <summary>
        /// Overrides are installed only when the instance is not taken from the pool, so a reused
        /// instance keeps the think objects installed on its first initialization.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);

            if (!fromPool)
            {
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());
                OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
                OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());
                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack01Custom());
            }

            // Reset on every initialization, pooled or not, which also clears any aim left from a
            // previous life.
            isFoundPlayer = false;
            SearchUpdate(aiTableRecord.searchAngle, -20, 20, aiTableRecord.searchLength);
        }

        public override void AIUpdate(float deltaTime)
        {
            // Summon state is advanced before the base update for this frame, so checkEnableSummon
            // sees it already updated.
            summonUpdate(deltaTime);
            base.AIUpdate(deltaTime);
        }



        // 索敵範囲内かを判定
        public bool InSearchRange(float range)
        {
            // Inclusive bound: a range exactly equal to searchLength counts as inside.
            return (range <= aiTableRecord.searchLength);
        }
        /// <summary>
        /// Squared distances avoid a square root. For example, searchLength 10 and a target offset
        /// of (6, 0, 8) gives 100 &lt;= 100, which is inside. With no target the answer is false.
        /// </summary>
        public bool InSearchRangePlayer()
        {
            if (targetActor != null)
            {
                Vector3 offset = targetPosition - myPosition;
                return (offset.sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength);
            }
            return false;
        }

        // 行動範囲内かを判定（初期位置
        public bool InActiveRangeInit(float range)
        {
            // Inclusive comparison against the leash radius around the spawn point.
            return (range <= aiTableRecord.activeRangeInit);
        }
        public bool InActiveRangeInit()
        {
            // Measured from spawnPosition in full 3D, so height difference counts. This keeps the
            // slime leashed to where it spawned.
            Vector3 offset = spawnPosition - myPosition;
            return (offset.sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit);
        }

        // 行動範囲内かを判定（プレイヤー
        public bool InActiveRangePlayer(float range)
        {
            // Inclusive comparison against the radius allowed around the player.
            return (range <= aiTableRecord.activeRangePlayer);
        }
        public bool InActiveRangePlayer()
        {
            if (targetActor != null)
            {
                Vector3 offset = targetPosition - myPosition;
                // Same squared-distance test as the search check, but against activeRangePlayer.
                // It is false without a target.
                return (offset.sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer);
            }
            return false;
        }


        // 攻撃範囲内かを判定
        public bool InAttackRange(float range)
        {
            // longRange serves as the attack range. Trace stops at 80% of it, so a traced slime
            // ends well inside.
            return (range <= aiTableRecord.longRange);
        }
        public bool InAttackRange()
        {
            if (targetActor != null)
            {
                Vector3 offset = targetPosition - myPosition;
                return offset.sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange;
            }
            return false;
        }

        /// <summary>
        /// Confront's timeout passes false, so no IDLE act is requested on that switch. Every other
        /// caller also requests the IDLE act.
        /// </summary>
        protected void RequestThinkMode_Wait(bool b = true)
        {
            RequestThinkMode(ThinkMode.Wait, null);
            if (b) RequestIdleAct(DataTableAct.ID.IDLE, false);
        }

        /// <summary>
        /// Clearing the found flag first stops aiming even when no GoHome request is made below.
        /// </summary>
        protected void RequestThinkMode_TryGoHome()
        {
            isFoundPlayer = false;

            // When idle shifting is not allowed, Wait is requested instead of moving.
            if (isIdleShift == false)
            {
                RequestThinkMode_Wait();
                return;
            }

            // A squared threshold of 3 horizontal units.
            const float kResetSqrDistance = 3 * 3;
            Vector3 diff = Vector3.ProjectOnPlane(spawnPosition - myPosition, Vector3.up);
            // Close enough to home, so nothing is requested. For example, 2 units from spawn gives
            // 4 <= 9, which returns early, and the current think stays active.
            if (diff.sqrMagnitude <= kResetSqrDistance) return;

            // The callback runs on the GoHome think when it is entered and hands it the spawn
            // point as its destination.
            RequestThinkMode(ThinkMode.GoHome, (think) =>
            {
                (think as ThinkGoHomeCustom).targetPos = spawnPosition;
            });
        }

        protected void RequestThinkMode_Trace()
        {
            if (isIdleShift == false)
            {
                RequestThinkMode_Wait();
                return;
            }
            // With longRange 5 the slime arrives within 4 units and starts easing off inside 6
            // units, since targetLength is 0.8 × longRange and the slow-down radius is longRange +
            // 1.
            RequestThinkMode(ThinkMode.Trace, (think) =>
            {
                (think as ThinkTraceCustom).targetActor = targetActor;
                (think as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8f;
                (think as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1;
            });
        }

        protected void RequestThinkMode_LotsBehavior(float range)
        {
            AIRangeGroup rangeGroup;
            // The behavior is drawn for the given distance. The matching range group is kept for
            // the confront time and the Attack01 parameters.
            LotsBehavior behavior = CurrentAILotsBehavior(range, out rangeGroup);

            if (behavior == LotsBehavior.Attack04)
            {
                // An Attack04 (summon) draw is downgraded to Wait when summoning is not currently
                // allowed.
                if (checkEnableSummonForLotsBehavior() == false)
                {
                    behavior = LotsBehavior.Wait;
                }
            }

            switch (behavior)
            {
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                    // Forward and back moves become a side move when the slime is behind the
                    // camera. Otherwise the ticket check may rewrite the behavior through ref.
                    if (MoveStep.IsBehindCamera(this))
                    {
                        behavior = LotsBehavior.MoveSide;
                    }
                    else
                    {
                        TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
                    }
                    break;
                default:
                    // Any non-forward/back behavior gives back an attack ticket that is still
                    // held.
                    RecallActiveAttackTicket();
                    break;
            }

            // This switch uses the behavior as possibly rewritten above, not the original draw.
            switch (behavior)
            {
                case LotsBehavior.Wait:
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    if (isIdleShift)
                    {
                        // The time is read here, so the closure stores the value already computed
                        // for this behavior.
                        float behaviorTime = RangeParameterBehaviorTime(behavior, rangeGroup);
                        RequestThinkMode(ThinkMode.Confront, (think) =>
                        {
                            (think as ThinkConfrontCustom).actTime = behaviorTime;
                            (think as ThinkConfrontCustom).movetype = behavior; 
                        });
                    }
                    break;

                case LotsBehavior.Attack01:
                    if (isAttackShift)
                    {
                        // Attack01 needs the range group so that its OnEntry can read
                        // Attack01Params for this distance band.
                        RequestThinkMode(ThinkMode.Attack01, (t) => (t as ThinkBaseClass).rangeGroup = rangeGroup);
                    }
                    break;


                case LotsBehavior.Attack02:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack02, null);
                    }
                    break;
            }

            // 例外のときは待機
            if (thinkModeRequest == ThinkMode.None) RequestThinkMode_Wait();
        }


        private void SetAimOffset(float yOffset = kAimOffsetY)
        {
            // The offset is applied in world space, straight up from the aim target.
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
        }

        protected Quaternion RotateTo(Vector3 direction, float rotDegree)
        {
            // A zero direction leaves the rotation untouched and returns the current rotation.
            if (direction.sqrMagnitude <= 0) return actor.gameObject.transform.rotation;

            Quaternion rot = Quaternion.LookRotation(direction.normalized, Vector3.up);

            // The turn this call is capped at rotDegree degrees. The returned value is the full
            // target rotation, which callers compare with the actual rotation to see when turning
            // is done.
            actor.gameObject.transform.rotation = Quaternion.RotateTowards(actor.gameObject.transform.rotation, rot, rotDegree);
            return rot;
        }
        // ターゲットの方向に回転
        protected Quaternion RotateToPlayer(float rotDegree)
        {
            // Projecting onto the ground plane makes the slime yaw only. Without a target the
            // current rotation is returned.
            return (targetActor == null) ? actor.transform.rotation : RotateTo( Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
        }

        protected void MoveTo(Vector3 direction, float step)
        {
            // The world direction is turned into local act parameters: x along myRight and z along
            // myForward. For example, a direction equal to myForward gives (0, 0, 1).
            Vector3 tempParam = new Vector3(Vector3.Dot(direction, myRight), 0, Vector3.Dot(direction, myForward));
            // step is a lerp factor from the current parameter. 1 sets the parameter outright, and
            // smaller values ease toward it over several frames.
            tempParam = Vector3.Lerp(actor.actPlayback.actParameter, tempParam, step);
            actor.actPlayback.SetActParameter(tempParam);
        }

        // AI Base ＋　アクションを管理
        protected abstract class ThinkBaseClass : ThinkBase<AIEnemyChiefSlime>
        {
            /// <summary>
            /// Filled in by the request callback before OnEntry reads it. Only Attack01 is given
            /// one.
            /// </summary>
            public AIRangeGroup rangeGroup;

            /// <summary>
            /// True as soon as the playing act is none of the listed IDs, which ends the owning
            /// think.
            /// </summary>
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                // 管理対象のアクションでなくなった
                return !ai.actor.actPlayback.isActiveAct(managedActArray);
            }
        }

        /// <summary>
        /// The hub think. It requests no act itself and runs its decisions on every update while it
        /// is the active mode.
        /// </summary>
        protected class ThinkWaitCustom : ThinkBaseClass
        {
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
				// No decisions are made while idle shifting is not allowed, so the slime simply
				// stays in Wait.
				if (ai.isIdleShift == false) {
					return;                
				}
				// Both leashes must hold: near enough to spawn and within the player range.
				// Otherwise it heads home.
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{    
					// Once found, the player stays found until TryGoHome clears the flag, so the
					// search check only matters for the first sighting.
					if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList, 1))
					{
						ai.isFoundPlayer = true;
						// Summoning takes priority over attacking. If summoning is possible but
						// attack shifting is not, nothing is requested this frame and the check
						// repeats on the next.
						if (ai.checkEnableSummon())
						{
							if (ai.isAttackShift)
							{
								// The summon flag is cleared before switching, so the next Wait
								// does not summon again straight away.
								ai.clearSummonFlag();
								ai.RequestThinkMode(ThinkMode.Attack04, (think) =>
								{
									return;
								});								
							}
						}
						else if (ai.InAttackRange()) {
							// The real distance is needed because the lots draw depends on the
							// distance band.
							float range = (ai.targetPosition - ai.myPosition).magnitude;
							ai.RequestThinkMode_LotsBehavior(range);
						}
						else {
							ai.RequestThinkMode_Trace();
						}
					}
					else
					{	
						ai.RequestThinkMode_TryGoHome();
					}
				}
				else{
					ai.RequestThinkMode_TryGoHome();
				}
			}
            public override void OnExit()
            {

            }
        }

        // 移動
        protected abstract class ThinkMoveCustomBase : ThinkBaseClass
        {

            /// <summary>
            /// Destination for the path query. Trace overwrites it each frame with the target's
            /// position.
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero;
            public float targetLength { get; set; } = 1;
            public float targetLengthSlowDown { get; set; } = 1.5f;

            /// <summary>
            /// Sentinel far above the world, so the first real waypoint always counts as changed.
            /// </summary>
            public Vector3 lastNextPos = Vector3.up * float.MaxValue;
            /// <summary>
            /// Degrees per second. It is scaled by deltaTime at each call.
            /// </summary>
            protected readonly float kRotationAnglePerSeconds = 80;

            /// <summary>
            /// Squared reach radius of 0.25 units.
            /// </summary>
            public static readonly float SqrReachDistance = 0.25f * 0.25f;
            /// <summary>
            /// MOVE is the only act a move think manages, so any other act interrupts it.
            /// </summary>
            static protected readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] { DataTableAct.ID.MOVE };




            public ActorCartridge.Actor targetActor;

            public bool isSetSearch = false;
            protected abstract void TryNextThink(float deltaTime);

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
                // Navmesh search stays enabled only between this OnEntry and OnExit.
                ai.NavMeshSearchEnable(true);
                ai.SetAimOffset(1.5f);
                // These are reset on each entry because the same think instance is reused for
                // every request.
                lastNextPos = Vector3.up * float.MaxValue;
                isSetSearch = false;
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.isIdleShift == false) {
                    return;                
                }
                switch (localStateActive)
                {
                    // The first update requests the MOVE act and moves on to the next local state.
                    // Later updates check for interruption, then move.
                    case (int)ActState.Prepare:
                        UpdateFirstLocalState();
                        RequestNextLocalState();
                        break;

                    default:
                        if (IsActInterrupted(kManagedActIDArray))
                        {
                            ai.RequestThinkMode_Wait();
                            break;
                        }
                        // false means UpdateMove has already switched to Wait, so the follow-up
                        // decision is skipped.
                        if(UpdateMove(deltaTime))
                        {
                            TryNextThink(deltaTime);
                        }
                        break;
                }
            }

            protected virtual void UpdateFirstLocalState()
            {
                ai.RequestIdleAct(kManagedActIDArray[0], false);
            }

            protected virtual bool UpdateMove(float deltaTime)
            {
                // 目標地点をプレイヤーへ向ける
                if (targetActor != null)
                {
                    // Following an actor re-aims the destination at its current position on every
                    // update.
                    this.targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }

                // SetSearchメソッド
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.4f);

                // The query returns the next corner on the path. The move direction goes toward
                // that corner rather than straight at the goal.
                if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 wayPoint))
                {
                    Vector3 toPoint = Vector3.ProjectOnPlane(wayPoint - ai.myPosition, Vector3.up);

                    // 進む方向に回転
                    Quaternion targetRot = ai.RotateTo(toPoint, kRotationAnglePerSeconds * deltaTime);
                    // 目的地に近づいてきたらゆっくり止まるように
                    float sqrDistancePlayer = (targetPos - ai.myPosition).sqrMagnitude;
                    // Full step while outside the slow-down radius, then an eased step. At 60 fps
                    // deltaTime × 5 is about 0.083, so the parameter drifts toward the new
                    // direction.
                    ai.MoveTo(toPoint.normalized, sqrDistancePlayer > targetLengthSlowDown * targetLengthSlowDown ? 1 : deltaTime * 5);

                    if (ai.NavMeshSearchIsGoalTarget())
                    {
                        // もし目的地に到着したら、次の処理へ
                        bool b = sqrDistancePlayer < targetLength * targetLength;
                        // Arrival also needs the facing to be close to the path direction. A
                        // quaternion dot above 0.95 means the two rotations nearly agree.
                        b = b && Quaternion.Dot(ai.actor.gameObject.transform.rotation, targetRot) > 0.95f;
                        if (b)
                        {
                            ai.RequestThinkMode_Wait();
                            return false;
                        }
                    }
                    // 経由地点についてしまっている
                    else if (toPoint.sqrMagnitude < 0.25f)
                    {
                        // 考え直す
                        ai.navMeshCornerNum = 0;
                    }
                }
                else if (isSetSearch == false || ai.NavMeshSearchIsSearchComplete() == -1)
                {
                    // 次の処理へ
                    ai.RequestThinkMode_Wait();
                }

                return true;
            }

            public override void OnExit()
            {
                // Undoes what OnEntry set, including the raised aim offset.
                ai.NavMeshSearchEnable(false);
                ai.SetAimOffset(kAimOffsetY);
            }
        }

        // 自陣へ戻る
        protected class ThinkGoHomeCustom : ThinkMoveCustomBase
        {
            /// <summary>
            /// Walking home ends early only when the player is sighted within both leashes.
            /// Otherwise it continues until UpdateMove reports arrival.
            /// </summary>
            protected override void TryNextThink(float deltaTime)
            {
                // プレイヤーが索敵範囲に入った
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.InSearchRangePlayer() || ai.SearchIsWithIn(AIBase.info.targetList, 1))
                    {
                        ai.isFoundPlayer = true;
                        ai.RequestThinkMode_Wait();
                    }
                }
            }
        }

        // プレイヤーに近づく
        protected class ThinkTraceCustom : ThinkMoveCustomBase
        {
            protected override void TryNextThink(float deltaTime)
            {
                // Leaving either leash during a trace sends the slime home.
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    // プレイヤーに近づいた
                    if (ai.InAttackRange())
                    {
                        // Within attack range, Wait takes over and draws the next lots behavior.
                        ai.RequestThinkMode_Wait();
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }

        // プレイヤーに対して移動（前後左右
        class ThinkConfrontCustom : ThinkMoveCustomBase
        {
            /// <summary>
            /// Seconds to strafe before returning to Wait. The request callback sets it from the
            /// range group.
            /// </summary>
            public float actTime = 1.0f;
            /// <summary>
            /// Write-only setter. It stores the behavior converted to a direction, so it must be
            /// assigned in the request callback, before the first update reads dirType.
            /// </summary>
            public LotsBehavior movetype { set { dirType = MoveStep.CreateDirectionType(value, ai); } }


            #region ステート






            protected override void UpdateFirstLocalState()
            {
                base.UpdateFirstLocalState();
                
                DataTableAct.ID actID = ThinkMoveCustomBase.kManagedActIDArray[0];
                // The second argument is true when the current act is not already MOVE.
                moveStep.SetupMoveStep(dirType, !(ai.activeActID == actID));

                // The chosen direction is a local unit vector. UpdateMove places the target one
                // unit away along it.
                switch (dirType)
                {
                    case DirectionType.Forward: moveDirectionPow = Vector3.forward; break;
                    case DirectionType.Back: moveDirectionPow = Vector3.back; break;
                    case DirectionType.Left: moveDirectionPow = Vector3.left; break;
                    case DirectionType.Right: moveDirectionPow = Vector3.right; break;
                    default: moveDirectionPow = Vector3.zero; break;
                }
            }
            private DirectionType dirType;
            private float timer = 0;

            private Vector3 moveDirectionPow = Vector3.zero;
            private Vector3 moveDirection = Vector3.zero;

            private MoveStep moveStep = new MoveStep();

            #endregion // ステート

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // The base OnEntry invokes the request callback, so actTime and movetype are
                // already set when the lines below run.
                base.OnEntry(entryCallback);
                timer = 0;
                moveDirectionPow = Vector3.zero;
                moveDirection = Vector3.zero;

                // This reads targetActor.transform, so a target must exist when Confront is
                // entered.
                ai.AimStart(ai.targetActor.transform, kAimOffsetY);
            }


            protected override bool UpdateMove(float deltaTime)
            {
                // A Wait direction only eases the act parameter toward zero until the move step
                // reaches 1.
                if (DirectionType.Wait == dirType)
                {
                    // 処理なし
                    if (moveStep.Step < 1)
                    {
                        float step = moveStep.UpdateMoveStep(deltaTime);
                        ai.MoveTo(Vector3.zero, step);
                    }
                    return true;
                }

                // Recomputed every update from the current facing, so the goal keeps sliding one
                // unit ahead in the chosen local direction.
                targetPos = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;

                // SetSearchメソッド
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1);

                if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 wayPoint))
                {
                    // True when the waypoint moved more than 0.1 units (0.01 squared). Only then
                    // is the move step reset and the waypoint remembered.
                    bool isEquals = (lastNextPos - wayPoint).sqrMagnitude > 0.01f;
                    if (isEquals)
                    {
                        moveStep.MoveStepReset(0.5f);

                        lastNextPos = wayPoint;
                    }

                    moveDirection = Vector3.ProjectOnPlane(wayPoint - ai.myPosition, Vector3.up);

                    // Near the goal, the search is treated as finished.
                    if (ai.NavMeshSearchIsGoalTarget() && moveDirection.sqrMagnitude < SqrReachDistance)
                    {
                        isSetSearch = false;
                    }
                }

                // The slime moves only while the step has not reached 1 and the direction is not
                // negligible.
                if (moveStep.Step < 1 && moveDirection.sqrMagnitude > 0.01f)
                {
                    float step = moveStep.UpdateMoveStep(deltaTime);
                    ai.MoveTo(moveDirection.normalized, step);
                }

                // The slime turns toward the player every update, so the strafe keeps facing the
                // player.
                ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);

                return true;
            }

            protected override void TryNextThink(float deltaTime)
            {
                // Example: with actTime 2 the think switches to Wait after about 2 seconds of
                // updates, without requesting the IDLE act.
                timer += deltaTime;
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    // 一定時間経過したら待機へ
                    if (timer > actTime)
                    {
                        ai.RequestThinkMode_Wait(false);
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }

            public override void OnExit()
            {
                base.OnExit();
            }

        }



        // 攻撃
        protected abstract class ThinkAttackCustomBase : ThinkBaseClass
        {
            /// <summary>
            /// Holds the IDs of the sequence, indexed by each subclass's action enum.
            /// </summary>
            protected DataTableAct.ID[] actionIDs;
            public ThinkAttackCustomBase(ThinkMode mode, int numActions = 5)
            {
                atkMode = mode;
                actionIDs = new DataTableAct.ID[numActions];
            }

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // Picks the table row that matches this think's mode. A mode outside Attack01 to
                // Attack07 gives null.
                int[] atk = atkMode == ThinkMode.Attack01 ? ai.aiLevelAction.Attack01 :
                            atkMode == ThinkMode.Attack02 ? ai.aiLevelAction.Attack02 :
                            atkMode == ThinkMode.Attack03 ? ai.aiLevelAction.Attack03 :
                            atkMode == ThinkMode.Attack04 ? ai.aiLevelAction.Attack04 :
                            atkMode == ThinkMode.Attack05 ? ai.aiLevelAction.Attack05 :
                            atkMode == ThinkMode.Attack06 ? ai.aiLevelAction.Attack06 :
                            atkMode == ThinkMode.Attack07 ? ai.aiLevelAction.Attack07 : null;
                // Only the first numActions entries of the row are copied.
                for (int i = 0; i < actionIDs.Length; i++)
                {
                    actionIDs[i] = (DataTableAct.ID)atk[i];
                }

                // The callback runs after the IDs are filled in.
                entryCallback?.Invoke(this);
                // Reset so that the first act seen after entry counts as a trigger.
                lastActId = DataTableAct.ID.NONE;
            }

            public override void OnUpdate(float deltaTime)
            {
                if (localStateActive == (int)ActState.Prepare)
                {
                    // The first update starts the sequence with its first act.
                    ai.RequestAttackAct(actionIDs[0], false);
                    RequestNextLocalState();
                    return;
                }

                // The attack ends as soon as the playing act is no longer one of this sequence's
                // IDs.
                if (IsActInterrupted(actionIDs))
                {
                    ai.RequestThinkMode_Wait();
                    return;
                }

                UpdateInternal(deltaTime);
                // Recorded after UpdateInternal, so the next update's trigger checks compare
                // against this update's act.
                lastActId = ai.activeActID;
            }
            protected abstract void UpdateInternal(float deltatime);

            public override void OnExit()
            {
                // Any attack ticket still held is given back whenever the attack think ends.
                ai.RecallActiveAttackTicket();
            }


            public ThinkMode exitThinkMode = ThinkMode.Wait;

            protected ThinkMode atkMode = ThinkMode.None;
            protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;
            protected readonly float kRotationAnglePerSeconds = 120;


            #region アクション判定用
            protected bool IsTriggerAct()
            {
                // True on the first update after the active act changed.
                return ai.activeActID != lastActId;
            }
            protected bool IsTriggerAct<T>(T type) where T : System.Enum
            {
                return (ai.activeActID != lastActId) && IsActiveAct<T>(type);
            }
            protected bool IsActiveAct<T>(T type) where T : System.Enum
            {
                return (ai.activeActID == ActID<T>(type));
            }
            protected DataTableAct.ID ActID<T>(T type) where T : System.Enum
            {
                // The enum's integer value indexes actionIDs. For example, Ready = 0 maps to
                // actionIDs[0].
                return actionIDs[EnumUtils.EnumToInt(type)];
            }
            protected bool IsFinishedTurningToPlayer(float innderPrd = 0.5f)
            {
                return Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < innderPrd;
            }

            protected bool IsReady(ActorCartridge.Actor actor)
            {
                // Both the actor's brain and its act playback must be ready.
                return actor.brain.isReady && actor.actPlayback.isPlaybackStart;
            }
            #endregion
        }
        /// <summary>
        /// エアダスシュ
        /// </summary>
        protected class ThinkAttack01Custom : ThinkAttackCustomBase
        {
            #region パラメータ

            /// <summary>
            /// Both values are overwritten from the range group's Attack01Params on entry.
            /// </summary>
            public float JumpVelocity { get; set; } = 30;
            public float TargetOffsetY { get; set; } = 0.75f;

            #endregion

            #region ステート管理

            /// <summary>
            /// Each value is an index into actionIDs, in sequence order.
            /// </summary>
            private enum ActionType
            {
                Ready = 0,
                Jump = 1,
                JumpAttack = 2,
                Attack = 3,
                Landing = 4,
            }

            /// <summary>
            /// Landing point, fixed once when the jump starts.
            /// </summary>
            private Vector3 target = Vector3.zero;

            #endregion

            public ThinkAttack01Custom() : base(ThinkMode.Attack01, 5) { }

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);
                // rangeGroup was set by the callback inside base.OnEntry, so it is valid here.
                JumpVelocity = ai.RangeParameter(rangeGroup).Attack01Params[0];
                TargetOffsetY = ai.RangeParameter(rangeGroup).Attack01Params[1];

                bJumped = false;
            }

            public override void OnExit()
            {
                base.OnExit();

                // Clears any velocity left over so it does not carry into the next mode.
                ai.actor.actPlayback.actVelocity = Vector3.zero;
            }

            /// <summary>
            /// True from launch until the Attack act is requested.
            /// </summary>
            private bool bJumped = false;


            private Vector3 aiActVelocity
            {
                get => ai.actor.actPlayback.actVelocity;
                set => ai.actor.actPlayback.actVelocity = value;
            }

            private Vector3 LerpToZeroVelocity(float step)
            {
                // Moves a fraction of the way to zero on each call. With step 0.2, a speed of 10
                // becomes 8.
                Vector3 v = Vector3.Lerp(aiActVelocity, Vector3.zero, step);
                aiActVelocity = v;
                return v;
            }

            protected override void UpdateInternal(float deltatime)
            {
                // Velocity is zeroed once, on the first update of Ready, before the jump direction
                // is taken.
                if (IsActiveAct(ActionType.Ready) && IsTriggerAct())
                {
                    // ジャンプ位置を正しい角度に向けるため速度を0にする
                    ai.actor.actPlayback.actVelocity = Vector3.zero;
                }

                if (IsActiveAct(ActionType.Jump) || IsActiveAct(ActionType.JumpAttack))
                {
                    Vector3 diff = ai.targetPosition - ai.myPosition;

                    // The launch is computed once, when playback reaches InnerState00.
                    if (bJumped == false && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
                    {
                        // ジャンプモーション開始時点で目標地点を計算
                        target = ai.myForward * diff.magnitude + ai.myPosition;
                        // The landing point lies straight ahead at the full 3D distance to the
                        // target, lifted to the target's height plus TargetOffsetY.
                        target.y = ai.targetPosition.y + TargetOffsetY;

                        // ジャンプするベクトル
                        Vector3 force = Vector3Utils.CalcFiringDirectionForce(ai.myPosition, target, JumpVelocity, ai.actor.controller.mulGravity);

                        // 停止する前に攻撃
                        Vector3 forceHorizontal = Vector3.ProjectOnPlane(force, Vector3.up);
                        Vector3 distanceHorizontal = Vector3.ProjectOnPlane(target - ai.myPosition, Vector3.up);
                        // The horizontal distance is compared with the distance the launch would
                        // cover in ten physics steps. For example, distance 3, horizontal speed 20
                        // and fixedDeltaTime 0.02 give 3 / 4 = 0.75, which scales the force to
                        // 75%.
                        float execute = distanceHorizontal.magnitude / (forceHorizontal.magnitude * Time.fixedDeltaTime * 10f);
                        if (execute < 1)
                        {
                            force *= execute;
                        }

                        aiActVelocity = force;
                        bJumped = true;
                    }

                    if (bJumped)
                    {
                        // ジャンプ後のループ処理

                        // 水平距離
                        Vector3 myPosHorizontal = Vector3.ProjectOnPlane(ai.myPosition, Vector3.up);
                        Vector3 targetHorizontal = Vector3.ProjectOnPlane(target, Vector3.up);

                        // 単位時間に進む距離
                        Vector3 velocityHorizontal = Vector3.ProjectOnPlane(aiActVelocity, Vector3.up);

                        float distanceSqr = (targetHorizontal - myPosHorizontal).sqrMagnitude;
                        // Looks ahead 24 physics steps. For example, speed 10 at 0.02 gives 4.8
                        // units, so the Attack act is requested once the remaining horizontal
                        // distance is within that.
                        float nextDistanceSqr = (velocityHorizontal * Time.fixedDeltaTime * 24).sqrMagnitude;

                        if (distanceSqr <= nextDistanceSqr)
                        {
                            ai.RequestAttackAct(actionIDs[(int)ActionType.Attack], false);
                            bJumped = false;
                        }
                    }
                    else
                    {
                        // ジャンプ力が小さくて高さが足りないときなど
                        if (diff.sqrMagnitude < 1.2f * 1.2f)
                        {
                            ai.RequestAttackAct(actionIDs[(int)ActionType.Attack], false);
                        }
                    }
                }

                if (IsActiveAct(ActionType.Attack))
                {
                    // 減速
                    if (aiActVelocity.sqrMagnitude > 1)
                    {
                        // Deceleration runs only while the squared speed is above 1, and only when
                        // a condition below holds.
                        bool bCondition = false;
                        float lerpStep = 0.1f;

                        // 攻撃モーションに入ったとき、減速してキャンセルできるようにする
                        if (bJumped)
                        {
                            // 減速が遅いと直前まで高速回転するので、入力をキャンセルして減速しきるまで待つ
                            bCondition = true;
                            lerpStep = 0.2f;
                        }
                        else
                        {
                            // The dot product is unnormalized. A value below 0.1 means the landing
                            // point is beside or behind the slime.
                            Vector3 diffHorizontal = Vector3.ProjectOnPlane(target - ai.myPosition, Vector3.up);
                            Vector3 directionHorizontal = Vector3.ProjectOnPlane(ai.myForward, Vector3.up);

                            // 目的地点が前方から外れたら減速する
                            if (Vector3.Dot(diffHorizontal, directionHorizontal) < 0.1f)
                            {
                                bCondition = true;
                            }
                            else
                            {
                                // 動いた距離が目的地点までより長くなった
                                Vector3 velocityHorizontal = Vector3.ProjectOnPlane(aiActVelocity, Vector3.up);
                                // Brakes when the remaining distance is shorter than four physics
                                // steps of travel.
                                if (diffHorizontal.sqrMagnitude < (velocityHorizontal * Time.fixedDeltaTime * 4).sqrMagnitude)
                                {
                                    bCondition = true;
                                }
                            }
                        }

                        if (bCondition)
                        {
                            LerpToZeroVelocity(lerpStep);
                        }
                    }
                }

                if (IsActiveAct(ActionType.Landing))
                {
                    // 減速
                    if (aiActVelocity.sqrMagnitude > 0)
                    {
                        // Strong braking on landing. For example, a speed of 10 becomes 2, then
                        // 0.4, on successive updates.
                        LerpToZeroVelocity(0.8f);
                    }
                }

            }


        }
    }
}
