/*
 * Controls a chief enemy that navigates on a nav mesh, strafes, and fires projectile or drill
 * gimmicks at its target, built on AIEnemyChiefBase. AIInitialize swaps in nested think-mode
 * classes and starts a gimmick cache, and each mode runs through OnEntry, OnUpdate and OnExit.
 * ThinkWaitCustom is the hub: it picks between a summon attack, an attack chosen by
 * RequestThinkMode_LotsBehavior, tracing the target, or going home. The move modes and attack
 * modes hand control back to Wait when they finish or are interrupted. Gimmick-spawn messages
 * reach the active mode through ReceiveMessage and are queued until the mode's update spawns them.
 * isFoundPlayer and the aim offset are shared state: the flag drives secondary-animation aiming,
 * and modes that change the offset restore kAimOffsetY on exit.
 */
using App.AICore;
using App.AIEnemy.Utility;
using App.Core;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace App.AIEnemy
{
    [System.Serializable]
    public class AIEnemyChiefBowGun : AIEnemyChiefBase
    {
        /// <summary>
        /// Default height above the target's transform used for aiming; modes that raise or lower
        /// it put this value back in OnExit.
        /// </summary>
        private const float kAimOffsetY = 1.25F;
        private bool _isFoundPlayer = false;
        /// <summary>
        /// The setter keeps the secondary animation in step with the flag. Setting true starts
        /// aiming at targetActor's transform, or at null when there is no target yet. Setting false
        /// stops aiming and clears the aim target.
        /// </summary>
        protected bool isFoundPlayer
        {
            get => _isFoundPlayer;
            set
            {
                _isFoundPlayer = value;
                actor.secondaryAnimation.aimStart = _isFoundPlayer;
                actor.secondaryAnimation.aimTarget = (_isFoundPlayer && targetActor != null) ? targetActor.transform : null;
            }
        }
        /// <summary>
        /// Think-mode overrides and the gimmick cache are only set up when fromPool is false. A
        /// pooled instance that is reused only resets the found flag and the search cone.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);

            if (!fromPool)
            {
                GimmickCacheCreator creator = new GimmickCacheCreator(3);
                creator.AddCreateTarget(DataTableActor.ID.GIMMICK_ENMY_001, 15);
                creator.AddCreateTarget(DataTableActor.ID.GIMMICK_ENMY_002, 1);
                creator.AddCreateTarget(DataTableActor.ID.GIMMICK_ENMY_003, 30);

                // Forget starts the cache creation without awaiting it, so initialization
                // continues while the cache is still being filled.
                creator.CreateCache(actor).Forget();

                // Attack04, Attack07, Attack08 and Attack10 to Attack16 are not overridden here,
                // so requests for them run whatever mode the base class has registered.
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());
                OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
                OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());

                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack01Custom());
                OverrideThinkMode(ThinkMode.Attack02, new ThinkAttack02Custom());
                OverrideThinkMode(ThinkMode.Attack03, new ThinkAttack03Custom());
                OverrideThinkMode(ThinkMode.Attack05, new ThinkAttack05Custom());
                OverrideThinkMode(ThinkMode.Attack06, new ThinkAttack06Custom());
                // Attack09 reuses the Attack01 class with a different mode. That makes it read the
                // Attack09 action IDs and take the second Attack01 parameter as its launch
                // velocity.
                OverrideThinkMode(ThinkMode.Attack09, new ThinkAttack01Custom(ThinkMode.Attack09));
            }
            // Going through the property also clears any aim target left over from before the
            // instance was pooled.
            isFoundPlayer = false;
            SearchUpdate(aiTableRecord.searchAngle, -20.0F, 20.0F, aiTableRecord.searchLength);
        }

        /// <summary>
        /// Only packets whose argReference0 is this actor are forwarded, and only to an active mode
        /// derived from ThinkBaseClass. This is how gimmick-spawn events reach the attack modes'
        /// queues.
        /// </summary>
        protected override void ReceiveMessage(GameManagerMessage.Packet packet)
        {
            base.ReceiveMessage(packet);
            if (packet.argReference0 == actor)
            {
                if (thinkModeActiveInstance is ThinkBaseClass mode)
                {
                    mode.ReceiveMessage(in packet);
                }
            }
        }

        /// <summary>
        /// Each float overload compares a distance the caller already measured. Each parameterless
        /// overload compares squared distances to avoid a square root: with searchLength 10, any
        /// sqrMagnitude up to 100 counts as in range.
        /// </summary>
        public bool InSearchRange(float range) => range <= aiTableRecord.searchLength;
        public bool InSearchRangeTarget()
        {
            // With no target this returns false, so callers treat a missing target as out of
            // range.
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <=
                (aiTableRecord.searchLength * aiTableRecord.searchLength);
            }
            return false;
        }
        public bool InActiveRangeInit(float range) => range <= aiTableRecord.activeRangeInit;
        /// <summary>
        /// Measured from the spawn position rather than from the target, so it works even when
        /// targetActor is null.
        /// </summary>
        public bool InActiveRangeInit()
        {
            return (spawnPosition - myPosition).sqrMagnitude <=
                (aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit);
        }
        public bool InActiveRangePlayer(float range) => range <= aiTableRecord.activeRangePlayer;
        public bool InActiveRangePlayer()
        {
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <=
                        (aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer);
            }
            return false;
        }
        public bool InAttackRange(float range) => range <= aiTableRecord.longRange;
        public bool InAttackRange()
        {
            if (targetActor != null)
            {
                return (targetPosition - myPosition).sqrMagnitude <=
                        (aiTableRecord.longRange * aiTableRecord.longRange);
            }
            return false;
        }

        /// <summary>
        /// Requests Wait, and unless reqIdle is false also asks for the IDLE act. Confront passes
        /// false so that the current move act is not replaced straight away.
        /// </summary>
        protected void RequestThinkMode_Wait(bool reqIdle = true)
        {
            RequestThinkMode(ThinkMode.Wait);
            if (reqIdle)
            {
                RequestIdleAct(DataTableAct.ID.IDLE, false);
            }
        }
        /// <summary>
        /// Always clears the found flag first. When idle shift is not allowed, it falls back to
        /// Wait with the idle act.
        /// </summary>
        protected void RequestThinkMode_TryGoHome()
        {
            isFoundPlayer = false;
            if (!isIdleShift)
            {
                RequestThinkMode_Wait(true);
                return;
            }
            // The home radius is 3 units, compared squared. For example, standing 2.5 units from
            // spawn gives 6.25, which is within 9, so nothing is requested. In that case Wait
            // stays active and re-evaluates on its next update.
            float len = 3 * 3;
            if ((spawnPosition - myPosition).sqrMagnitude <= len)
            {
                return;
            }
            RequestThinkMode(
                ThinkMode.GoHome, (IThinkBase t) => (t as ThinkGoHomeCustom).targetPos = spawnPosition
            );
        }
        /// <summary>
        /// The trace stops inside 80% of longRange and eases speed inside longRange plus one. For
        /// example, longRange 10 stops under 8 units and starts slowing under 11.
        /// </summary>
        protected void RequestThinkMode_Trace()
        {
            if (!isIdleShift)
            {
                RequestThinkMode_Wait(true);
                return;
            }
            RequestThinkMode(
                ThinkMode.Trace,
                (IThinkBase t) =>
                {
                    (t as ThinkTraceCustom).targetActor = targetActor;
                    (t as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8F;
                    (t as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1;
                }
            );
        }

        /// <summary>
        /// Picks a behavior for the measured target distance. It then adjusts the choice, turns it
        /// into a think-mode request, and falls back to Wait if no request was made.
        /// </summary>
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            LotsBehavior lostBehavior = CurrentAILotsBehavior(range, out AIRangeGroup rangeGroup);
            // Attack04 is the summon behavior. When summoning is not currently allowed it is
            // downgraded to Wait, which then becomes a Confront below.
            if (lostBehavior == LotsBehavior.Attack04)
            {
                if (!checkEnableSummonForLotsBehavior())
                {
                    lostBehavior = LotsBehavior.Wait;
                }
            }
            switch (lostBehavior)
            {
                case LotsBehavior.Attack01:
                case LotsBehavior.Attack02:
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack04:
                case LotsBehavior.Attack05:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack09:
                    {
                        // An attack chosen while the enemy is behind the camera becomes a sidestep
                        // instead. Otherwise the attack ticket check runs; it takes the behavior
                        // by ref and can replace it.
                        if (MoveStep.IsBehindCamera(this))
                        {
                            lostBehavior = LotsBehavior.MoveSide;
                        }
                        else
                        {
                            TryToCheckOutMidbossAttackTicketForBehaviour(ref lostBehavior);
                        }
                        break;
                    }
                default:
                    {
                        // Every behavior outside the listed attacks gives back any attack ticket
                        // still held.
                        RecallActiveAttackTicket();
                        break;
                    }
            }

            // Movement behaviors need idle shift and all attacks need attack shift. A behavior
            // whose gate is closed requests nothing and ends up in the Wait fallback at the end of
            // the method.
            switch (lostBehavior)
            {
                case LotsBehavior.Wait:
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    {
                        if (!isIdleShift)
                        {
                            break;
                        }
                        // Computed before the request and captured by the callback, which runs
                        // when the Confront mode is entered.
                        float behaviorTime = RangeParameterBehaviorTime(lostBehavior, rangeGroup);
                        RequestThinkMode(ThinkMode.Confront, (IThinkBase think) =>
                        {
                            (think as ThinkConfrontCustom).actTime = behaviorTime;
                            (think as ThinkConfrontCustom).movetype = lostBehavior;
                        });
                    }
                    break;
                case LotsBehavior.Attack01:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack01, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.Attack02:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack02, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.Attack03:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        // Attack03 reads its drill speed from slot 0 and its travel distance from
                        // slot 1 of the range group's parameters, captured here for the mode's
                        // spawns.
                        float drillVelocity = RangeParameter(rangeGroup).Attack03Params[0];
                        float movingDistance = RangeParameter(rangeGroup).Attack03Params[1];
                        RequestThinkMode(ThinkMode.Attack03, (IThinkBase think) =>
                        {
                            (think as ThinkAttack03Custom).DrillVelocity = drillVelocity;
                            (think as ThinkAttack03Custom).MovingDistance = movingDistance;
                        });
                    }
                    break;
                case LotsBehavior.Attack04:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack04, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.Attack05:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack05, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.Attack06:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack06, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.Attack09:
                    {
                        if (!isAttackShift)
                        {
                            break;
                        }
                        RequestThinkMode(ThinkMode.Attack09, (IThinkBase think) =>
                        {
                            (think as ThinkAttackCustomBase).rangeGroup = rangeGroup;
                        });
                    }
                    break;
                case LotsBehavior.None:
                    break;
                case LotsBehavior.Attack07:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack07, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack08:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack08, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack10:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack10, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack11:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack11, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack12:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack12, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack13:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack13, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack14:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack14, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack15:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack15, (IThinkBase think) => { });
                    }
                    break;
                case LotsBehavior.Attack16:
                    if (isAttackShift)
                    {
                        RequestThinkMode(ThinkMode.Attack16, (IThinkBase think) => { });
                    }
                    break;
            }

			// Covers every case where nothing was requested: None, a closed shift gate, or an
			// unhandled behavior.
			if (thinkModeRequest == ThinkMode.None)
			{
				RequestThinkMode_Wait(true);
			}
		}
		/// <summary>
		/// Turns the actor at most rotDegree toward the direction, while returning the full look
		/// rotation. Callers compare the two with Quaternion.Dot to judge how close the turn is.
		/// </summary>
		protected Quaternion RotateTo(Vector3 direction, float rotDegree)
		{
			Quaternion lookRotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
			actor.gameObject.transform.rotation =
				Quaternion.RotateTowards(actor.gameObject.transform.rotation, lookRotation, rotDegree);
			return lookRotation;
		}
		/// <summary>
		/// Flattening onto the ground plane keeps the turn to yaw only. Without a target the
		/// current rotation is returned unchanged.
		/// </summary>
		protected Quaternion RotateToPlayer(float rotDegree)
		{
			if (targetActor != null)
			{
				return RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
			}
			return actor.transform.rotation;
		}
		/// <summary>
		/// Expresses the world direction in the actor's right and forward axes as the act
		/// parameter. Passing myRight gives (1, 0, 0).
		/// </summary>
		protected void MoveTo(Vector3 direction, float step)
		{
			Vector3 inputLocalDirection = new Vector3(Vector3.Dot(direction, myRight), 0F, Vector3.Dot(direction, myForward));
			// Blends from the current parameter by step: a step of 1 applies the new input at
			// once, and smaller steps ease toward it.
			inputLocalDirection = Vector3.Lerp(actor.actPlayback.actParameter, inputLocalDirection, step);
			actor.actPlayback.SetActParameter(in inputLocalDirection);
		}

		private void SetAimOffset(float yOffset = kAimOffsetY)
		{
			actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
		}

		/// <summary>
		/// Shared base for the custom modes. It holds the queue of gimmick-spawn events collected
		/// from messages while the mode is active.
		/// </summary>
		private abstract class ThinkBaseClass : ThinkBase<AIEnemyChiefBowGun>
		{
			protected Queue<SpawnGimmickData> spawnDataArray =
				new Queue<SpawnGimmickData>(20);
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				entryCallback?.Invoke(this);
				// Cleared after the entry callback, so events queued during an earlier activation
				// are never spawned by this one.
				spawnDataArray.Clear();
			}
			/// <summary>
			/// Reports true when isActiveAct says the managed acts are not playing. Modes treat
			/// this as their act having been cut off or finished, and return to Wait.
			/// </summary>
			protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
			{
				return !ai.actor.actPlayback.isActiveAct(managedActArray);
			}

			public virtual void ReceiveMessage(in GameManagerMessage.Packet packet)
			{
				if (packet.id == DataTableMessage.ID.ActEventGimmickSpawn)
				{
					spawnDataArray.Enqueue(new SpawnGimmickData(in packet));
				}
			}

			/// <summary>
			/// Keeps the packet's parameter array and index rather than a copy of the parameter, so
			/// Param reads the array's current entry. argReference1 must hold an
			/// ActPlaybackGimmickSpwan.Parameter[], or the cast throws InvalidCastException.
			/// </summary>
			public struct SpawnGimmickData
			{
				private int actArrayIndex;
				private ActPlaybackGimmickSpwan.Parameter[] paramArray;
				public ref ActPlaybackGimmickSpwan.Parameter Param => ref paramArray[actArrayIndex];
				public SpawnGimmickData(in GameManagerMessage.Packet packet)
				{
					actArrayIndex = packet.argInt;
					paramArray = (ActPlaybackGimmickSpwan.Parameter[])packet.argReference1;
				}
			}
		}
		/// <summary>
		/// Decision hub. Inside both active ranges with the target found or newly seen, it sets the
		/// flag and then checks summon, attack range and tracing in that order. Anything else tries
		/// to go home.
		/// </summary>
		private class ThinkWaitCustom : ThinkBaseClass
		{
			public override void OnUpdate(float deltaTime)
			{
				if (!ai.isIdleShift)
				{
					return;
				}
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList, 1.0F))
					{
						ai.isFoundPlayer = true;
						// While summoning is allowed but attack shift is not, the method returns
						// without requesting anything. Wait then stays active and retries on the
						// next update, so the summon is not lost.
						if (ai.checkEnableSummon())
						{
							if (ai.isAttackShift)
							{
								ai.clearSummonFlag();
								ai.RequestThinkMode(ThinkMode.Attack04, (IThinkBase think) => { });
							}
							return;
						}
						else if (ai.InAttackRange()) {
							// The actual distance is passed in, so the behavior table uses the
							// same range the attack check above just accepted.
							float len = (ai.targetPosition - ai.myPosition).magnitude;
							ai.RequestThinkMode_LotsBehavior(len);
						} else {
							ai.RequestThinkMode_Trace();
						}
					}
					else {
						ai.RequestThinkMode_TryGoHome();
					}
				}
				else {
					ai.RequestThinkMode_TryGoHome();
				}
			}
			public override void OnExit()
			{
			}
		}

		/// <summary>
		/// Shared nav-mesh movement. Local state 0 requests the MOVE act and advances. After that,
		/// each update checks for interruption, moves, and calls TryNextThink only while UpdateMove
		/// returns true.
		/// </summary>
		private abstract class ThinkMoveCustomBase : ThinkBaseClass
		{
			/// <summary>
			/// A reach tolerance of 0.25 units, kept squared (0.0625).
			/// </summary>
			public static readonly float SqrReachDistance = 0.25F * 0.25F;
			protected static readonly DataTableAct.ID[] kManagedActIDArray = {
				DataTableAct.ID.MOVE,
			};
			public App.ActorCartridge.Actor targetActor = null;
			public Vector3 targetPos { get; set; } = Vector3.zero;
			public float targetLength { get; set; } = 1.0F;
			public float targetLengthSlowDown { get; set; } = 1.5F;

			/// <summary>
			/// Starts far above the map, so the first path point found always counts as new.
			/// </summary>
			public Vector3 lastNextPos = Vector3.up * float.MaxValue;
			public bool isSetSearch = false;
			protected readonly float kRotationAnglePerSeconds = 80F;
			protected abstract void TryNextThink(float deltaTime);
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				entryCallback?.Invoke(this);
				ai.NavMeshSearchEnable(true);
				// Movement raises the aim point to 1.5 units; OnExit puts it back to kAimOffsetY.
				ai.SetAimOffset(1.5F);
				lastNextPos = Vector3.up * float.MaxValue;
				isSetSearch = false;
			}
			public override void OnUpdate(float deltaTime)
			{
				if (!ai.isIdleShift)
				{
					return;
				}
				switch (localStateActive)
				{
					case 0:
						UpdateFirstLocalState();
						RequestNextLocalState();
						break;
					case 1:
					default:
						if (IsActInterrupted(kManagedActIDArray))
						{
							ai.RequestThinkMode_Wait(true);
						}
						else if (UpdateMove(deltaTime))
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
			/// <summary>
			/// Follows targetActor's current position when one is set, and otherwise heads for
			/// targetPos as given.
			/// </summary>
			protected virtual bool UpdateMove(float deltaTime)
			{
				if (targetActor != null)
				{
					targetPos = targetActor.transform.position;
					ai.secondaryAnimation.aimTarget = targetActor.transform;
				}
				isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2F, 1.4F);
				if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
				{
					Vector3 moveDir = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
					Quaternion q = ai.RotateTo(moveDir, kRotationAnglePerSeconds * deltaTime);
					float qSqrMagnitude = (targetPos - ai.myPosition).sqrMagnitude;
					// Beyond the slow-down distance the input is applied in full. Inside it, the
					// input blends by deltaTime times 5, which is about 0.083 per update at 60
					// updates per second.
					ai.MoveTo(moveDir.normalized, qSqrMagnitude >
						(targetLengthSlowDown * targetLengthSlowDown) ? 1F : deltaTime * 5F);
					if (ai.NavMeshSearchIsGoalTarget())
					{
						float tmpQDot = Quaternion.Dot(ai.actor.gameObject.transform.rotation, q);
						// Stops only when the path has reached its goal, the target is within
						// targetLength, and the turn is nearly done. Quaternion.Dot above 0.95 is
						// roughly within 36 degrees, since the dot is the cosine of half the
						// angle.
						if (qSqrMagnitude < (targetLength * targetLength))
						{
							if (tmpQDot > 0.95F)
							{
								ai.RequestThinkMode_Wait(true);
								// Returning false skips TryNextThink, so nothing in the same
								// update overrides this Wait request.
								return false;
							}
						}
					}
					else
					{
						if (moveDir.sqrMagnitude < 0.5F * 0.5F)
						{
							ai.navMeshCornerNum = 0;
						}
					}
				}
				else if (!isSetSearch || ai.NavMeshSearchIsSearchComplete() == -1)
				{
					ai.RequestThinkMode_Wait(true);
				}
				return true;
			}

			public override void OnExit()
			{
				ai.NavMeshSearchEnable(false);
				ai.SetAimOffset(kAimOffsetY);
			}
		}
		/// <summary>
		/// Arrival at home is handled by the base UpdateMove. This mode only watches for the target
		/// being seen again.
		/// </summary>
		private class ThinkGoHomeCustom : ThinkMoveCustomBase
		{
			protected override void TryNextThink(float deltaTime)
			{
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer() && ai.InSearchRangeTarget()
					&& ai.SearchIsWithIn(AIBase.info.targetList, 1.0F))
				{
					// Marks the target as found before handing over to Wait, so Wait goes straight
					// into the attack or trace checks.
					ai.isFoundPlayer = true;
					ai.RequestThinkMode_Wait(true);
				}
			}
		}
		private class ThinkTraceCustom : ThinkMoveCustomBase
		{
			/// <summary>
			/// Once the target is inside attack range, Wait chooses the attack. Leaving either
			/// active range turns the trace into a return home.
			/// </summary>
			protected override void TryNextThink(float deltaTime)
			{
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (ai.InAttackRange())
					{
						ai.RequestThinkMode_Wait(true);
					}
				}
				else
				{
					ai.RequestThinkMode_TryGoHome();
				}
			}
		}
		/// <summary>
		/// Steps forward, back or sideways for actTime seconds while turning to face the target.
		/// dirType Wait holds position instead.
		/// </summary>
		private class ThinkConfrontCustom : ThinkMoveCustomBase
		{
			public float actTime = 1.0F;
			private Vector3 moveDirectionPow = Vector3.zero;
			private Vector3 moveDirection = Vector3.zero;
			private DirectionType dirType;
			private MoveStep moveStep = new MoveStep();
			private float timer;

			/// <summary>
			/// The setter converts the behavior through MoveStep.CreateDirectionType. It is
			/// assigned by the entry callback inside base.OnEntry, before the fields below are
			/// reset.
			/// </summary>
			public AIEnemyBase.LotsBehavior movetype
			{
				set => dirType = MoveStep.CreateDirectionType(value, ai);
			}
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				timer = 0F;
				moveDirectionPow = Vector3.zero;
				moveDirection = Vector3.zero;
				// Needs a non-null targetActor here, because its transform is read directly.
				ai.AimStart(ai.targetActor.transform, kAimOffsetY);
			}
			protected override void UpdateFirstLocalState()
			{
				base.UpdateFirstLocalState();
				// The second argument is true when the MOVE act was not already playing when this
				// mode started.
				moveStep.SetupMoveStep(dirType, !(ai.activeActID == kManagedActIDArray[0]));
				switch (dirType)
				{
					case DirectionType.Forward:
						{
							moveDirectionPow = Vector3.forward;
						}
						break;
					case DirectionType.Back:
						{
							moveDirectionPow = Vector3.back;
						}
						break;
					case DirectionType.Left:
						{
							moveDirectionPow = Vector3.left;
						}
						break;
					case DirectionType.Right:
						{
							moveDirectionPow = Vector3.right;
						}
						break;
					default:
						moveDirectionPow = Vector3.zero;
						break;
				}
			}
			protected override bool UpdateMove(float deltaTime)
			{
				if (dirType == DirectionType.Wait)
				{
					if (moveStep.Step < 1.0F)
					{
						float step = moveStep.UpdateMoveStep(deltaTime);
						ai.MoveTo(Vector3.zero, step);
					}
				}
				else
				{
					// Aims one unit along the chosen local direction. It is recomputed every
					// update, so the goal keeps moving ahead of the enemy.
					targetPos = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
					isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2F, 1);
					if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
					{
						// A new path point more than 0.1 units from the last one restarts the
						// blend at 0.5 instead of at 0.
						if ((lastNextPos - nextPos).sqrMagnitude > 0.1F * 0.1F)
						{
							moveStep.MoveStepReset(0.5F);
							lastNextPos = nextPos;
						}
						moveDirection = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
						if (ai.NavMeshSearchIsGoalTarget())
						{
							// Once the next point is within 0.25 units of the goal, the search
							// flag is cleared; the stored moveDirection is still used by the blend
							// below.
							if (moveDirection.sqrMagnitude < SqrReachDistance)
							{
								isSetSearch = false;
							}
						}
					}
					// Blends only while the step is below 1 and the direction is longer than 0.1
					// units, which avoids normalizing a near-zero vector.
					if (moveStep.Step < 1.0F && moveDirection.sqrMagnitude > 0.1F * 0.1F)
					{
						float step = moveStep.UpdateMoveStep(deltaTime);
						ai.MoveTo(moveDirection.normalized, step);
					}
				}
				// Turns toward the target on every update, whatever the stepping direction, so
				// sidesteps keep facing the target.
				ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);
				return true;
			}
			/// <summary>
			/// The timer only advances when UpdateMove returns true, which it always does here.
			/// With actTime 1.5 at 60 updates per second, Wait is requested on the 91st update.
			/// </summary>
			protected override void TryNextThink(float deltaTime)
			{
				timer += deltaTime;

				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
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

		/// <summary>
		/// Base for attack modes. It loads its act IDs from the level action table and plays them
		/// in sequence, starting with slot 0 and stopping when none of them is playing.
		/// </summary>
		private abstract class ThinkAttackCustomBase : ThinkBaseClass
		{
			public AIEnemyBase.AIRangeGroup rangeGroup;
			protected DataTableAct.ID[] actionIDs;
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;
			protected App.AICore.ThinkMode atkMode = App.AICore.ThinkMode.None;
			protected abstract void UpdateInternal(float deltatime);

			protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;

			/// <summary>
			/// numActions fixes how many IDs are read. The table array for the mode must hold at
			/// least that many entries.
			/// </summary>
			public ThinkAttackCustomBase(ThinkMode mode, int numActions = 4)
			{
				atkMode = mode;
				actionIDs = new DataTableAct.ID[numActions];
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// A mode outside Attack01 to Attack16 yields null, and the copy loop below then
				// throws NullReferenceException.
				int[] attackDataIds = (atkMode == App.AICore.ThinkMode.Attack01) ? ai.aiLevelAction.Attack01 :
					(atkMode == App.AICore.ThinkMode.Attack02) ? ai.aiLevelAction.Attack02 :
					(atkMode == App.AICore.ThinkMode.Attack03) ? ai.aiLevelAction.Attack03 :
					(atkMode == App.AICore.ThinkMode.Attack04) ? ai.aiLevelAction.Attack04 :
					(atkMode == App.AICore.ThinkMode.Attack05) ? ai.aiLevelAction.Attack05 :
					(atkMode == App.AICore.ThinkMode.Attack06) ? ai.aiLevelAction.Attack06 :
					(atkMode == App.AICore.ThinkMode.Attack07) ? ai.aiLevelAction.Attack07 :
					(atkMode == App.AICore.ThinkMode.Attack08) ? ai.aiLevelAction.Attack08 :
					(atkMode == App.AICore.ThinkMode.Attack09) ? ai.aiLevelAction.Attack09 :
					(atkMode == App.AICore.ThinkMode.Attack10) ? ai.aiLevelAction.Attack10 :
					(atkMode == App.AICore.ThinkMode.Attack11) ? ai.aiLevelAction.Attack11 :
					(atkMode == App.AICore.ThinkMode.Attack12) ? ai.aiLevelAction.Attack12 :
					(atkMode == App.AICore.ThinkMode.Attack13) ? ai.aiLevelAction.Attack13 :
					(atkMode == App.AICore.ThinkMode.Attack14) ? ai.aiLevelAction.Attack14 :
					(atkMode == App.AICore.ThinkMode.Attack15) ? ai.aiLevelAction.Attack15 :
					(atkMode == App.AICore.ThinkMode.Attack16) ? ai.aiLevelAction.Attack16 : null;
				for (int i = 0; i < actionIDs.Length; i++)
				{
					actionIDs[i] = (DataTableAct.ID)attackDataIds[i];
				}
				// The callback runs after the IDs are loaded, so fields such as rangeGroup are
				// already set when derived OnEntry code uses them.
				entryCallback?.Invoke(this);
				lastActId = DataTableAct.ID.NONE;
			}

			public override void OnUpdate(float deltaTime)
			{
				if (localStateActive == 0)
				{
					ai.RequestAttackAct(actionIDs[0], false);
					RequestNextLocalState();
				}
				else
				{
					if (IsActInterrupted(actionIDs))
					{
						ai.RequestThinkMode_Wait(true);
					}
					else
					{
						UpdateInternal(deltaTime);
						// Recorded after UpdateInternal, so IsTriggerAct sees the change on the
						// first update after a new act starts.
						lastActId = ai.activeActID;
					}
				}
			}

			public override void OnExit()
			{
				// Gives back the attack ticket taken in RequestThinkMode_LotsBehavior, whatever
				// the way the attack ended.
				ai.RecallActiveAttackTicket();
			}

			protected bool IsTriggerAct()
			{
				return ai.activeActID != lastActId;
			}

			/// <summary>
			/// True only on the first update in which the act in the given slot became active.
			/// </summary>
			protected bool IsTriggerAct<T>(T type) where T : System.Enum
			{
				return ai.activeActID != lastActId && IsActiveAct(type);
			}

			protected bool IsActiveAct<T>(T type) where T : System.Enum
			{
				return ai.activeActID == ActID(type);
			}

			/// <summary>
			/// Maps an enum value to its slot: ActionType.Attack, with value 1, returns
			/// actionIDs[1].
			/// </summary>
			protected DataTableAct.ID ActID<T>(T type) where T : System.Enum
			{
				return actionIDs[EnumUtils.EnumToInt(type)];
			}

			/// <summary>
			/// True when the cosine between forward and the direction to the target is below the
			/// threshold. With 0.5, that means more than 60 degrees off.
			/// </summary>
			protected bool IsFinishedTurningToPlayer(float innderPrd = 0.5F)
			{
				return Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < innderPrd;
			}
			/// <summary>
			/// A spawned gimmick needs both its brain ready and its act playback started before
			/// velocity and rotation are set.
			/// </summary>
			protected bool IsReady(App.ActorCartridge.Actor actor)
			{
				return actor.brain.isReady && actor.actPlayback.isPlaybackStart;
			}
		}

		private class ThinkAttack01Custom : ThinkAttackCustomBase
		{
			public ThinkAttack01Custom(ThinkMode mode = ThinkMode.Attack01): base(mode)

			{

			}
			private float arrowVelocity = 20F;
			/// <summary>
			/// Attack01 uses parameter slot 0 and Attack09 uses slot 1. Any other mode falls back
			/// to 20. The aim point is lowered to 1.0 for the attack.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				var dataPack = ai.RangeParameter(rangeGroup);
				if (atkMode == ThinkMode.Attack01)
				{
					arrowVelocity = dataPack.Attack01Params[0];
				}
				else if (atkMode == ThinkMode.Attack09)
				{
					arrowVelocity = dataPack.Attack01Params[1];
				}
				else
				{
					arrowVelocity = 20F;
				}
				ai.SetAimOffset(1.0F);
			}

			public override void OnExit()
			{
				base.OnExit();
				ai.SetAimOffset(kAimOffsetY);
			}

			private enum ActionType
			{
				Start = 0,
				Attack
			}

			/// <summary>
			/// Spawns one projectile per queued event in this update. Spawns are not awaited, so
			/// several can be in flight at once.
			/// </summary>
			protected override void UpdateInternal(float deltatime)
			{
				while (spawnDataArray.Count > 0)
				{
					SpawnArrowGimmick(spawnDataArray.Dequeue(), arrowVelocity).Forget();
				}
			}
			/// <summary>
			/// Waits one frame at a time until the gimmick is ready, then aims and launches it
			/// under gravity.
			/// </summary>
			protected async virtual UniTaskVoid SpawnArrowGimmick(SpawnGimmickData spawnData, float velocity = 15.0F)
			{
				var actor = await ActPlaybackGimmickSpwan.Create(ai.actor, spawnData.Param.gimmickSpwanParameter);

				while (!IsReady(actor))
				{
					await UniTask.DelayFrame(1);
				}
				Vector3 playerPos = ai.targetPosition - ai.myPosition;
				float playerPosY = playerPos.y;
				playerPos.y = 0;
				// Swings the flat offset 80% of the way toward the enemy's forward, keeping its
				// length. For example, a target 90 degrees to the side is aimed at about 18
				// degrees off forward.
				playerPos = Vector3.Slerp(playerPos, ai.myForward * playerPos.magnitude, 0.8F);
				playerPos.y = playerPosY;
				// The height difference to the target is kept, and the aim point is lifted one
				// unit.
				Vector3 targetNext = ai.myPosition + playerPos + Vector3.up * 1.0F;

				Vector3 dirLook = targetNext - actor.transform.position;
				// The bone's euler offset is applied on top of the look rotation. The target is
				// then recomputed along the rotated forward at the same distance, so the launch
				// follows that offset.
				actor.transform.rotation = Quaternion.LookRotation(dirLook.normalized, Vector3.up) *
					Quaternion.Euler(spawnData.Param.gimmickSpwanParameter.boneEulerAngle);
				targetNext = actor.transform.rotation * Vector3.forward * dirLook.magnitude + actor.transform.position;
				// Gravity is switched on and kinematic mode off before the velocity is set, so the
				// rigidbody flies the computed arc.
				actor.SetUnityUseGravity(true);
				actor.SetRigidbodyIsKinematic(false);

				var firing = Vector3Utils.CalcFiringDirection(actor.transform.position, targetNext, velocity, 1.0F, false);
				actor.unityRigidbody.velocity = firing;
			}
		}

		/// <summary>
		/// Has no per-update logic, so the shared act sequencing and interruption check alone drive
		/// this attack. Queued spawn events are left until the next entry clears them.
		/// </summary>
		private class ThinkAttack02Custom : ThinkAttackCustomBase
		{
			public ThinkAttack02Custom(): base(App.AICore.ThinkMode.Attack02, 4)
			{

			}
			private enum ActionType
			{
				Start = 0,
				Attack
			}

			protected override void UpdateInternal(float deltatime)
			{

			}

		}

		/// <summary>
		/// Drill attack. Speed and travel distance are set by RequestThinkMode_LotsBehavior from
		/// the range-group parameters before entry.
		/// </summary>
		private class ThinkAttack03Custom : ThinkAttackCustomBase
		{
			public float DrillVelocity { get; set; } = 30F;
			public float MovingDistance { get; set; } = 60F;

			public ThinkAttack03Custom(): base(App.AICore.ThinkMode.Attack03, 4)
			{

			}

			private enum ActionType
			{
				Start = 0,
				Attack
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				ai.AimStart(ai.targetActor.transform, kAimOffsetY);
			}

			protected override void UpdateInternal(float deltatime)
			{
				// Spawns only while the Attack act plays. Spawn events arriving during any other
				// act are dropped.
				if (IsActiveAct(ActionType.Attack))
				{
					while (spawnDataArray.Count > 0)
					{
						SpawnGimmick(spawnDataArray.Dequeue()).Forget();
					}
				}
				else
				{
					if (spawnDataArray.Count > 0)
					{
						spawnDataArray.Clear();
					}
				}
			}

			/// <summary>
			/// Launches the drill straight along its forward with gravity off, after passing the
			/// travel distance to a drill brain if the gimmick has one.
			/// </summary>
			protected async virtual UniTaskVoid SpawnGimmick(SpawnGimmickData spawnData)
			{
				App.ActorCartridge.Actor actor = await ActPlaybackGimmickSpwan.Create(ai.actor, spawnData.Param.gimmickSpwanParameter);

				while (!IsReady(actor))
				{
					await UniTask.DelayFrame(0);
				}
				actor.SetUnityUseGravity(false);
				actor.SetRigidbodyIsKinematic(false);

				(actor.brain.brainClass as ActorBrainGimmickDrill)?.SetMovingDistnce(MovingDistance);

				Vector3 aimDirection = ai.targetPosition + Vector3.up * kAimOffsetY - actor.transform.position;
				aimDirection = aimDirection.normalized;
				// The forward is snapped exactly onto the aim only when it is already within about
				// 8 degrees (dot above 0.99). Otherwise the spawned orientation is kept.
				if (Vector3.Dot(actor.transform.forward, aimDirection) > 0.99F)
				{
					actor.transform.rotation = Quaternion.FromToRotation(actor.transform.forward, aimDirection)
						*
						actor.transform.rotation;
				}

				actor.unityRigidbody.velocity = actor.transform.forward * DrillVelocity;
			}

		}

		/// <summary>
		/// Forward charge that is ended early through the End act. Nav-mesh search is switched on
		/// only for this mode's lifetime.
		/// </summary>
		private class ThinkAttack05Custom : ThinkAttackCustomBase
		{
			public ThinkAttack05Custom(): base(App.AICore.ThinkMode.Attack05, 4)
			{

			}
			private enum ActionType
			{
				Start = 0,
				Attack,
				End
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				ai.AimStart(ai.targetActor.transform, kAimOffsetY);
				ai.NavMeshSearchEnable(true);
			}
			public override void OnExit()
			{
				base.OnExit();
				ai.NavMeshSearchEnable(false);
			}
			protected override void UpdateInternal(float deltatime)
			{
				if (ai.activeActID == this.ActID(ActionType.Attack))
				{
					var dir = ai.targetPosition - ai.myPosition;
					// During the Attack act, a target behind the enemy and farther than about 1.41
					// units (squared 2) triggers End. If that request is accepted, the update
					// stops here.
					if (Vector3.Dot(dir.normalized, ai.myForward) < 0 &&
						dir.sqrMagnitude > 2F
						)
					{
						if (ai.RequestAttackAct(this.ActID(ActionType.End), false))
						{
							return;
						}
					}
				}

				// Probes the path 8.5 units straight ahead on every update, including the Start
				// act.
				float len = 8F;
				Vector3 target = ai.myPosition + ai.myForward * (len + 0.5F);

				ai.NavMeshSearch(ai.myPosition, target, 0.2F, 0, false);

				if (ai.NavMeshSearchNextPosition(out Vector3 nextPos))
				{
					Vector3 dir = nextPos - ai.myPosition;

					// Ends the charge when the next path point is less than 8 units ahead, or more
					// than 60 degrees off forward. This stops the charge at obstacles or sharp
					// bends.
					if (Vector3.Dot(dir, ai.myForward) < len ||
						Vector3.Dot(dir.normalized, ai.myForward) < 0.5F)
					{
						ai.RequestAttackAct(this.ActID(ActionType.End), false);
					}
				}
			}
		}

		private class ThinkAttack06Custom : ThinkAttackCustomBase
		{
			/// <summary>
			/// Reset to zero whenever the active act changes and counted up otherwise.
			/// </summary>
			private float actionTime = 0;
			private Vector3 lastTargetPos;
			public ThinkAttack06Custom(): base(App.AICore.ThinkMode.Attack06, 4)
			{

			}
			private enum ActionType
			{
				Start = 0,
				Attack,
				AttackMove,
				End
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				ai.NavMeshSearchEnable(true);
				actionTime = 0F;
				// The far-away sentinel makes the first AttackMove update always run a path
				// search.
				lastTargetPos = Vector3.up * float.MaxValue;
			}
			public override void OnExit()
			{
				base.OnExit();
				ai.NavMeshSearchEnable(false);
			}
			protected override void UpdateInternal(float deltatime)
			{
				actionTime += deltatime;
				if (IsTriggerAct())
				{
					actionTime = 0;
				}
				if (IsActiveAct(ActionType.AttackMove))
				{
					// Turns up to 60 degrees per second toward the target while moving.
					ai.RotateToPlayer(60 * deltatime);
					bool isRigidbodyMove = true;
					// The probe distance grows with speed. At a speed of 10 it is 11 units, and it
					// never drops below 5.
					float len = Mathf.Max(5F, ai.actor.unityRigidbody.velocity.magnitude * 1.1F);
					Vector3 target = ai.myPosition + ai.myForward * len;
					// A new search runs only when the probe point has moved more than len times
					// the square root of 0.5, or when the last point is more than about 18 degrees
					// off forward.
					if ((lastTargetPos - target).sqrMagnitude > len * len * 0.5F ||
						Vector3.Dot((lastTargetPos - ai.myPosition).normalized, ai.myForward) < 0.95F)
					{
						ai.NavMeshSearch(ai.myPosition, target, 0.2F, 0, false);
						lastTargetPos = target;
					}
					if (ai.NavMeshSearchNextPosition(out Vector3 nextPos))
					{
						// A next path point more than about 26 degrees off forward (dot below 0.9)
						// disables rigidbody movement for this update.
						if (Vector3.Dot((nextPos - ai.myPosition).normalized, ai.myForward) < 0.9F)
						{
							isRigidbodyMove = false;
						}
					}

					if (isRigidbodyMove)
					{
						// State is only written when it differs from the wanted value.
						// IgnoreMotionVelocity is set while the path bends away and cleared while
						// it runs straight ahead.
						if (ai.actor.actPlayback.isState(ActPlaybackState.State.IgnoreMotionVelocity))
						{
							ai.actor.actPlayback.setState(false, ActPlaybackState.State.IgnoreMotionVelocity);
						}
					}
					else
					{
						if (!ai.actor.actPlayback.isState(ActPlaybackState.State.IgnoreMotionVelocity))
						{
							ai.actor.actPlayback.setState(true, ActPlaybackState.State.IgnoreMotionVelocity);
						}
					}
				}
			}
		}
	}
}
