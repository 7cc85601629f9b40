/*
 * Runs a bow-armed infantry enemy's AI by replacing its think-mode table entries with custom
 * states for waiting and detection, returning home, tracing, strafing, a single aimed shot and a
 * repeated formation volley. The Wait state checks ranges and detection each frame and requests
 * the next mode. The movement states follow NavMesh paths and blend the act parameter toward local
 * directions. The attack states queue gimmick-spawn messages that GameManager routes through the
 * active think mode, and launch arrow gimmicks at computed targets. Most states end by requesting
 * Wait, which decides again; isFoundPlayer is shared across states and also switches
 * secondary-animation aiming on or off.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AI;

using UniRx;
using Cysharp.Threading.Tasks;

using App.ActorCartridge;
using App.AICore;
using App.Core;

namespace App.AIEnemy
{
	/// <summary>
	/// AIInitialize must run before any think mode updates, because it installs the custom states,
	/// sets the search cone and resets detection and aim offset.
	/// </summary>
	[Serializable]
	public class AIEnemyInfantryBow : AIEnemyInfantryBase
	{
		/// <summary>
		/// Default height added above the aim target; it is also the base that the attack states
		/// add their distance-based lift to.
		/// </summary>
		private const float kAimOffsetY = 1.25f;

		private bool m_bIsFoundPlayer = false;
		/// <summary>
		/// Filled by ThinkAttack8.OnEntry from threat-level parameters; it is a field, so its
		/// members are written in place rather than on a copy.
		/// </summary>
		protected ArrowParam arrowParam;
		/// <summary>
		/// Writing this also starts or stops secondary-animation aiming; the aim target is the
		/// target's transform only when found and a target exists, so setting false clears it.
		/// </summary>
		protected bool isFoundPlayer
		{
			get => m_bIsFoundPlayer;
			set
			{
				m_bIsFoundPlayer = value;
				actor.secondaryAnimation.aimStart = m_bIsFoundPlayer;
				actor.secondaryAnimation.aimTarget = m_bIsFoundPlayer && targetActor != null ? targetActor.transform : null;
			}
		}

		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);

			// The overrides and the subscription are made only on first creation; a pooled reuse
			// keeps the existing ones, so no second subscription is added. AddTo ties the
			// subscription's lifetime to the actor.
			if (!fromPool)
			{
				// 思考モードテーブルの拡張
				OverrideThinkMode(ThinkMode.Wait, new ThinkWaitBow());
				OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
				OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
				OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());
				OverrideThinkMode(ThinkMode.Attack01, new ThinkAttackBow());
				OverrideThinkMode(ThinkMode.Attack08, new ThinkAttack8());

				// 主に Demon Sphere, Gimmick からきたメッセージをパススルーするもの
				GameManager.Instance.Reciver()
						.Where(packet => packet.argReference0 == actor)
						.Subscribe(packet =>
						{
							// Only packets whose first reference is this actor arrive here; only
							// the attack states override ReceiveMessage, so spawn messages that
							// arrive during other modes are ignored.
							if(thinkModeActiveInstance is ThinkBaseClass inst) inst.ReceiveMessage(in packet);
						})
						.AddTo(this.actor);
			}

			// 探知レンジ
			SearchUpdate(aiTableRecord.searchAngle, -20.0f, 20.0f, aiTableRecord.searchLength);

			// 状態
			isFoundPlayer = false;

			// Resets the aim offset because the attack and move states raise it and a pooled
			// instance could otherwise keep the raised value.
			SetAimOffset(kAimOffsetY);
		}

		/// <summary>
		/// Overloads that take a float compare an already known distance. The parameterless ones
		/// compare squared distances to avoid a square root, e.g. searchLength 10 and target 8 away
		/// gives 64 &lt;= 100, true; those that need a target return false without one.
		/// </summary>
		public bool InSearchRange(float range)
		{
			return range <= aiTableRecord.searchLength;
		}
		public bool InSearchRangePlayer()
		{
			if (targetActor != null)
			{
				return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength;
			}
			return false;
		}
		public bool InActiveRangeInit(float range)
		{
			return range <= aiTableRecord.activeRangeInit;
		}
		/// <summary>
		/// Measures the distance from the spawn point rather than from the player, so it acts as a
		/// leash around home.
		/// </summary>
		public bool InActiveRangeInit()
		{
			return (spawnPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit;
		}
		public bool InActiveRangePlayer(float range)
		{
			return range <= aiTableRecord.activeRangePlayer;
		}
		public bool InActiveRangePlayer()
		{
			if (targetActor != null)
			{
				return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
			}
			return false;
		}
		public bool InAttackRange(float range)
		{
			return range <= aiTableRecord.longRange;
		}
		public bool InAttackRange()
		{
			if (targetActor != null)
			{
				return (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange;
			}
			return false;
		}

		//======
		LayoutParameterEnemy.FormationAttackBow FormationAttack => layoutParameter?.formationAttackBow;

		//======
		protected void RequestThinkMode_Wait(bool reqIdle = true)
		{
			// Confront passes false so that no IDLE act is forced, leaving the current animation
			// to finish.
			RequestThinkMode(ThinkMode.Wait);
			if (reqIdle) RequestIdleAct(DataTableAct.ID.IDLE);
		}

		protected void RequestThinkMode_TryGoHome()
		{
			// Clears detection first, so aiming stops whether the result is Wait, no request or
			// GoHome.
			isFoundPlayer = false;

			if(!isIdleShift) { RequestThinkMode_Wait(); return; }

			float homeRadius = 3.0f;
			// Within 3 units of spawn (squared 9) nothing is requested, e.g. 2 units away gives 4
			// <= 9; the caller's fallback or current mode stays in effect.
			if ((spawnPosition - myPosition).sqrMagnitude <= (homeRadius * homeRadius)) return;

			RequestThinkMode(ThinkMode.GoHome, t => (t as ThinkGoHomeCustom).targetPos = spawnPosition);
		}
		protected void RequestThinkMode_Trace()
		{
			if(!isIdleShift) { RequestThinkMode_Wait(); return; }

			// Trace stops at 80% of longRange so the enemy ends inside attack range, and begins
			// slowing inside longRange + 1; e.g. longRange 20 stops at 16 and slows within 21.
			RequestThinkMode(ThinkMode.Trace, t =>
			{
				(t as ThinkTraceCustom).targetActor = targetActor;
				(t as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8f;
				(t as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1.0f;
			});
		}

		protected void RequestThinkMode_LotsBehavior(float range)
		{
			AIRangeGroup rangeGroup;
			// The range group picked for this distance also sets the Confront duration and is
			// handed to the attack state for its range parameters.
			var behavior = CurrentAILotsBehavior(range, out rangeGroup);

			// Attack results are changed into a sidestep when the camera check reports the enemy
			// behind the camera.
			if (behavior is LotsBehavior.Attack01 or LotsBehavior.Attack08)
			{
				//カメラの背後にいるなら側面に移動するアクションにする
				if (App.AIEnemy.Utility.MoveStep.IsBehindCamera(this))
				{
					behavior = LotsBehavior.MoveSide;
				}
			}

			switch (behavior)
			{
				case LotsBehavior.Wait:
				case LotsBehavior.MoveForward:
				case LotsBehavior.MoveBack:
				case LotsBehavior.MoveSide:
					// Movement behaviours need isIdleShift and attacks need isAttackShift; when a
					// gate fails, nothing is requested here.
					if (isIdleShift)
					{
						float behaviorTime = RangeParameterBehaviorTime(behavior, rangeGroup);
						RequestThinkMode(ThinkMode.Confront, think =>
						{
							(think as ThinkConfrontCustom).actTime = behaviorTime;
							(think as ThinkConfrontCustom).movetype = behavior;
						});
					}
					break;

				case LotsBehavior.Attack01:
					if (this.isAttackShift) RequestThinkMode(ThinkMode.Attack01, think =>
					{
						if (think is ThinkBaseClass thinkBase) thinkBase.aiRangeGroup = rangeGroup;
					});
					break;

				case LotsBehavior.Attack08:
					if (this.isAttackShift) RequestThinkMode(ThinkMode.Attack08, think =>
					{
						if (think is ThinkBaseClass thinkBase) thinkBase.aiRangeGroup = rangeGroup;
					});
					break;

				case LotsBehavior.None: break;
			}

			// If no mode was requested, because a gate failed or the result was None, the enemy
			// falls back to Wait with the IDLE act.
			if (thinkModeRequest == ThinkMode.None)
			{
				RequestThinkMode_Wait();
			}
		}

		//======
		protected Quaternion RotateTo(Vector3 direction, float rotDegree)
		{
			// A zero vector leaves the rotation unchanged. Otherwise the direction is normalized,
			// and the actor turns at most rotDegree degrees toward the look rotation. The full
			// desired rotation is returned, not the one applied, so callers can measure how far
			// off the facing still is.
			var magni = direction.sqrMagnitude;
			if (magni <= 0.0f) return actor.gameObject.transform.rotation;

			var directionNzd = Mathf.Abs(magni - 1.0f) < float.Epsilon
				? direction
				: direction * (1.0f / Mathf.Sqrt(magni))
				;

			var rotPow = Quaternion.LookRotation(directionNzd, Vector3.up);
			actor.gameObject.transform.rotation = Quaternion.RotateTowards(actor.gameObject.transform.rotation, rotPow, rotDegree);

			return rotPow;
		}
		protected Quaternion RotateToPlayer(float rotDegree)
		{
			// Without a target the current rotation is returned; the direction is flattened so the
			// enemy only yaws.
			if (targetActor == null) return actor.transform.rotation;

			var direction = targetPosition - myPosition;
			direction = Vector3.ProjectOnPlane(direction, Vector3.up);

			return RotateTo(direction, rotDegree);
		}

		protected void MoveTo(Vector3 direction, float step)
		{
			// Converts a world direction into local (right, forward) components and lerps the act
			// parameter toward it by step; step 1 snaps. E.g. a direction equal to myForward gives
			// (0, 0, 1).
			var direNzd = new Vector3(Vector3.Dot(direction, myRight), 0.0f, Vector3.Dot(direction, myForward));
			var moveStreng = Vector3.Lerp(actor.actPlayback.actParameter, direNzd, step);
			actor.actPlayback.SetActParameter(in moveStreng);
		}

		private void SetAimOffset(float yOffset = kAimOffsetY)
		{
			actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
		}

		//======
		private abstract class ThinkBaseClass : ThinkBase<AIEnemyInfantryBow>
		{
			public AIRangeGroup aiRangeGroup;

			/// <summary>
			/// True when the act playback does not report the managed acts as active, which the
			/// states treat as their animation having been cut off.
			/// </summary>
			protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
			{
				return !ai.actor.actPlayback.isActiveAct(managedActArray);
			}

			//　Message
			public virtual void ReceiveMessage(in GameManagerMessage.Packet packet) { }
		}

		private class ThinkWaitBow : ThinkBaseClass
		{
			/// <summary>
			/// A negative value lets the lottery run at once. After Attack01 or Attack02 it is 1
			/// second, which holds off a new behaviour while tracing and going home still work.
			/// Attack08 is not included, so no hold follows a volley.
			/// </summary>
			private float remainBehaviorWaitSec = -1.0f;

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				if (ai.thinkModeOld is ThinkMode.Attack01 or ThinkMode.Attack02)
				{
					remainBehaviorWaitSec = 1.0f;
				}
				else
				{
					remainBehaviorWaitSec = -1.0f;
				}
			}

			public override void OnUpdate(float deltaTime)
			{
				if (ai.isIdleShift == false) return;

				// Both the spawn leash and the player range must hold; otherwise the enemy heads
				// home.
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					// Once found, the player stays found without passing the search-cone test
					// again, until TryGoHome clears the flag.
					if (ai.isFoundPlayer || ai.SearchIsWithIn(info.targetList, 1.0f))
					{
						ai.isFoundPlayer = true;

						if (ai.InAttackRange())
						{
							if (remainBehaviorWaitSec < 0.0f)
							{
								// The real distance, not the squared one, is needed because the
								// behaviour lottery picks its range group by distance.
								var range = (ai.targetPosition - ai.myPosition).magnitude;
								ai.RequestThinkMode_LotsBehavior(range);
							}
						}
						else
						{
							ai.RequestThinkMode_Trace();
						}
					}
					else
					{
						ai.RequestThinkMode_TryGoHome();
					}
				}
				else
				{
					ai.RequestThinkMode_TryGoHome();
				}

				// Decremented every idle-allowed frame, even after another mode was requested; at
				// 60 fps a 1 second hold lasts about 60 frames.
				remainBehaviorWaitSec -= deltaTime;
			}

			public override void OnExit() { }
		}

		//======
		private abstract class ThinkMoveCustomBase : ThinkBaseClass
		{
			public Vector3 targetPos { get; set; } = Vector3.zero;
			public float targetLength { get; set; } = 1.0f;
			public float targetLengthSlowDown { get; set; } = 1.5f;

			public App.ActorCartridge.Actor targetActor = null;
			public bool isSetSearch = false;
			/// <summary>
			/// Sentinel far above the world, so the first waypoint in Confront always counts as
			/// changed and restarts the move step.
			/// </summary>
			public Vector3 lastNextPos = Vector3.up * float.MaxValue;

			/// <summary>
			/// 0.25 squared is 0.0625, the squared distance at which Confront treats its waypoint
			/// as reached.
			/// </summary>
			public static readonly float SqrReachDistance = Mathf.Pow(0.25f, 2);

			protected static readonly DataTableAct.ID[] kManagedActIDArray = { DataTableAct.ID.MOVE };
			/// <summary>
			/// Degrees per second, multiplied by deltaTime each frame.
			/// </summary>
			protected readonly float kRotationAnglePerSeconds = 80.0f;

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// Runs the requester's callback first so fields such as targetActor and
				// targetLength are set before movement starts.
				entryCallback?.Invoke(this);

				ai.NavMeshSearchEnable(true);

				ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;

				lastNextPos = Vector3.up * float.MaxValue;
				isSetSearch = false;
			}

			public override void OnUpdate(float deltaTime)
			{
				if (ai.isIdleShift == false) return;

				// Local state 0 starts the MOVE act once and advances. Later frames return to Wait
				// if MOVE was cut off, and call TryNextThink only when UpdateMove returns true.
				switch (localStateActive)
				{
					case 0:
						UpdateFirstLocalState();
						RequestNextLocalState();
						break;

					default:
						if (IsActInterrupted(in kManagedActIDArray))
						{
							ai.RequestThinkMode_Wait();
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
				ai.RequestIdleAct(kManagedActIDArray[0]);
			}

			protected virtual bool UpdateMove(float deltaTime)
			{
				// targetActor が null でなく，ターゲットのトランスフォームが変更される可能性があるなら
				// 探知角や探知距離を使って毎フレーム targetPosition を更新しなければならない。
				if (targetActor != null)
				{
					// The target's current position is copied every frame so the path follows a
					// moving target; GoHome never sets targetActor, so its targetPos stays fixed.
					targetPos = targetActor.transform.position;
					ai.secondaryAnimation.aimTarget = targetActor.transform;
				}

				// The path is requested again every frame from the current position.
				isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.4f, true);

				if (isSetSearch && ai.NavMeshSearchNextPosition(out var nextPos))
				{
					var dir = nextPos - ai.myPosition;
					dir = Vector3.ProjectOnPlane(dir, Vector3.up);

					var rotPow = ai.RotateTo(dir, kRotationAnglePerSeconds * deltaTime);

					var sqrDistance = (targetPos - ai.myPosition).sqrMagnitude;

					// Full step while outside the slowdown distance; inside it the parameter eases
					// by deltaTime * 5, about 0.083 per frame at 60 fps.
					ai.MoveTo(dir.normalized, sqrDistance > (targetLengthSlowDown * targetLengthSlowDown) ? 1.0f : deltaTime * 5.0f);

					if (ai.NavMeshSearchIsGoalTarget())
					{
						// Ends only at the final goal, inside targetLength, and facing nearly
						// right: a Quaternion.Dot above 0.95 is within about 36 degrees of the
						// desired rotation.
						if (sqrDistance < (targetLength * targetLength) && Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotPow) > 0.95f)
						{
							ai.RequestThinkMode_Wait();
							return false;
						}
					}
					else if (0.25f > dir.sqrMagnitude)
					{
						ai.navMeshCornerNum = 0;
					}
				}
				else if (!isSetSearch || ai.NavMeshSearchIsSearchComplete() == -1)
				{
					// A search that did not start or that reports -1 also sends the enemy back to
					// Wait.
					ai.RequestThinkMode_Wait(); // 経路探索が完了しない事象を避けてアイドルに戻す
				}

				return true;
			}

			protected abstract void TryNextThink(float deltaTime);

			public override void OnExit()
			{
				// Pairs with the NavMeshSearchEnable(true) call in OnEntry.
				ai.NavMeshSearchEnable(false);
			}
		}

		private class ThinkGoHomeCustom : ThinkMoveCustomBase
		{
			protected override void TryNextThink(float deltaTime)
			{
				// Going home is cut short when the player is inside the leash, the search range
				// and the search cone; the flag is set so that Wait does not need to pass the cone
				// test again.
				if(ai.InActiveRangeInit() && ai.InActiveRangePlayer() && ai.InSearchRangePlayer() && ai.SearchIsWithIn(info.targetList, 1.0f))
					{ ai.isFoundPlayer = true; ai.RequestThinkMode_Wait(); }
			}
		}

		private class ThinkTraceCustom : ThinkMoveCustomBase
		{
			protected override void TryNextThink(float deltaTime)
			{
				// Hands control back to Wait once in attack range, where the behaviour lottery
				// runs; leaving either leash turns the trace into a return home.
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (ai.InAttackRange()) ai.RequestThinkMode_Wait();
				}
				else
				{
					ai.RequestThinkMode_TryGoHome();
				}
			}
		}

		//======
		private class ThinkConfrontCustom : ThinkMoveCustomBase
		{
			/// <summary>
			/// Duration in seconds, given by the requester from RangeParameterBehaviorTime.
			/// </summary>
			public float actTime = 1.0f;
			public LotsBehavior movetype
			{
				// The behaviour becomes a direction type at the moment of assignment, using the
				// AI's state at that moment.
				set => dirType = App.AIEnemy.Utility.MoveStep.CreateDirectionType(value, ai);
			}

			private App.AIEnemy.Utility.DirectionType dirType;
			private float timer;
			private Vector3 moveDirectionPow = Vector3.zero;
			private Vector3 moveDirection = Vector3.zero;
			private App.AIEnemy.Utility.MoveStep moveStep = new App.AIEnemy.Utility.MoveStep();

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				timer = 0.0f;
				moveDirectionPow = Vector3.zero;
				moveDirection = Vector3.zero;
				// Requires targetActor to be set, because its transform is used directly.
				ai.AimStart(ai.targetActor.transform, kAimOffsetY);

				moveStep.MoveStepResetOnce();
			}

			protected override void UpdateFirstLocalState()
			{
				base.UpdateFirstLocalState();

				moveStep.SetupMoveStep(dirType, ai.activeActID != kManagedActIDArray[0]);

				// Maps the direction type to a local unit axis; Wait and any other type give zero.
				switch (dirType)
				{
					case App.AIEnemy.Utility.DirectionType.Forward: moveDirectionPow = Vector3.forward; break;
					case App.AIEnemy.Utility.DirectionType.Back: moveDirectionPow = Vector3.back; break;
					case App.AIEnemy.Utility.DirectionType.Left: moveDirectionPow = Vector3.left; break;
					case App.AIEnemy.Utility.DirectionType.Right: moveDirectionPow = Vector3.right; break;
					default: moveDirectionPow = Vector3.zero; break;
				}
			}

			protected override bool UpdateMove(float deltaTime)
			{
				// 移動方向の指定は「前方，後方」or「左右」の二軸のいずれか
				// ターゲットが移動方向と垂直方向にいる場合，このことに違反するので，運動方向の逆方向への移行が行われるようにする必要がある
				if (dirType == App.AIEnemy.Utility.DirectionType.Wait)
				{
					// In the Wait direction, no path is used; the act parameter only eases toward
					// zero until the step reaches 1.
					if (moveStep.Step < 1.0f)
					{
						var step = moveStep.UpdateMoveStep(deltaTime);
						ai.MoveTo(Vector3.zero, step);
					}

					return true;
				}

				// Aims one unit ahead along the chosen local axis, recomputed every frame so it
				// stays ahead; e.g. Left gives myPosition - myRight.
				targetPos = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
				isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.0f, true);

				if (isSetSearch && ai.NavMeshSearchNextPosition(out var nextPos))
				{
					// A waypoint that moved more than 0.1 units (squared 0.01) restarts the move
					// step from 0.5.
					if ((lastNextPos - nextPos).sqrMagnitude > 0.01f)
					{
						moveStep.MoveStepReset(0.5f);
						lastNextPos = nextPos;
					}

					moveDirection = nextPos - ai.myPosition;
					moveDirection = Vector3.ProjectOnPlane(moveDirection, Vector3.up);

					if (ai.NavMeshSearchIsGoalTarget())
					{
						if (moveDirection.sqrMagnitude < SqrReachDistance)
						{
							isSetSearch = false;
						}
					}
				}

				// Movement is applied only while the step is below 1 and there is a direction;
				// after that the act parameter keeps its last value.
				if (moveStep.Step < 1.0f && moveDirection.sqrMagnitude > 0.01f)
				{
					var step = moveStep.UpdateMoveStep(deltaTime);
					ai.MoveTo(moveDirection.normalized, step);
				}

				// Turning speed scales with half the direction's length; a 1-unit direction gives
				// 80 * 0.5 = 40 degrees per second.
				var sqrMagnitudeDir = moveDirection.sqrMagnitude;
				if (sqrMagnitudeDir > 0.0f)
				{
					var magnitudeDir = Mathf.Sqrt(sqrMagnitudeDir);
					var decayCoefficient = magnitudeDir * 0.5f;
					var maximumDegree = kRotationAnglePerSeconds * deltaTime * decayCoefficient;
					ai.RotateToPlayer(maximumDegree);
				}
				else
				{
					// A zero direction means no waypoint was obtained since entry. If the player
					// is more than 60 degrees off forward (dot below 0.5), Confront is requested
					// again as a sidestep.
					var angleThreshold = 0.5f;
					if (Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < angleThreshold)
					{
						ai.RequestThinkMode(ThinkMode.Confront, think =>
						{
							(think as ThinkConfrontCustom).movetype = LotsBehavior.MoveSide;
						});

						return false;
					}
				}

				return true;
			}

			protected override void TryNextThink(float deltaTime)
			{
				// The timer advances only while MOVE keeps playing and UpdateMove returned true.
				timer += deltaTime;
	
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (timer > actTime)
					{
						//攻撃の後摇動作が挟まる可能性が高いので、強制状態遷移させる 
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

		//======
		private abstract class ThinkAttackCustomBase : ThinkBaseClass
		{
			public ThinkMode exitThinkMode = ThinkMode.Wait;

			protected ThinkMode atkMode = ThinkMode.None;
			protected readonly float kRotationAnglePerSeconds = 80.0f;

			/// <summary>
			/// Filled on each entry from the level's action table; its length, set by the
			/// constructor, is how many entries are read.
			/// </summary>
			protected DataTableAct.ID[] actionIDs;

			/// <summary>
			/// Pending spawn requests, filled by ReceiveMessage and drained by UpdateInternal;
			/// cleared on entry so messages from an earlier attack do not fire.
			/// </summary>
			protected Queue<SpawnGimmickData> spawnDataArray = new Queue<SpawnGimmickData>(20);
			protected abstract void UpdateInternal(float deltatime);

			//======
			public ThinkAttackCustomBase(ThinkMode mode, int numActions = 4)
			{
				atkMode = mode;
				actionIDs = new DataTableAct.ID[numActions];
			}

			// Messageのパススループロセッサ (主に Demon Sphere, Gimmick からきたメッセージをパススルーするもの)
			public override void ReceiveMessage(in GameManagerMessage.Packet packet)
			{
				// Only gimmick-spawn packets are queued; any other message is ignored.
				if (packet.id == DataTableMessage.ID.ActEventGimmickSpawn)
				{
					spawnDataArray.Enqueue(new SpawnGimmickData(packet));
				}
			}

			/// <summary>
			/// Waits for the gimmick to be created, enables its extra move phase only for Attack08,
			/// then polls each Update until the brain is ready and playback has started. It then
			/// switches the gimmick to gravity-driven physics with the launch velocity from
			/// CalcFiringDirection.
			/// </summary>
			protected virtual async UniTaskVoid SpawnArrowGimmick(SpawnGimmickData spawnData, Vector3 target, float velocity = 15.0f)
			{
				var gimmickArrow = await ActPlaybackGimmickSpwan.Create(ai.actor, spawnData.Param.gimmickSpwanParameter);

				if (gimmickArrow.brain.brainClass is ActorBrainGimmickArrow arrowBrain)
				{
					arrowBrain.EnableMovePhaseEx = atkMode == ThinkMode.Attack08;
				}

				while (!gimmickArrow.brain.isReady || !gimmickArrow.actPlayback.isPlaybackStart)
				{
					await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
				}

				gimmickArrow.SetUnityUseGravity(true);
				gimmickArrow.SetRigidbodyIsKinematic(false);
				gimmickArrow.unityRigidbody.velocity =
						Vector3Utils.CalcFiringDirection(gimmickArrow.transform.position, target, velocity, 1.0f, false);
			}

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// Bow では Actlevel のアクションIDをそのまま使っている
				// あとで参照しやすいように 1対1対応に変換しているだけ
				var actID = atkMode == ThinkMode.Attack01 ? ai.aiLevelAction.Attack01
						: atkMode == ThinkMode.Attack02 ? ai.aiLevelAction.Attack02
						: atkMode == ThinkMode.Attack03 ? ai.aiLevelAction.Attack03
						: atkMode == ThinkMode.Attack04 ? ai.aiLevelAction.Attack04
						: atkMode == ThinkMode.Attack05 ? ai.aiLevelAction.Attack05
						: atkMode == ThinkMode.Attack06 ? ai.aiLevelAction.Attack06
						: atkMode == ThinkMode.Attack07 ? ai.aiLevelAction.Attack07
						: atkMode == ThinkMode.Attack08 ? ai.aiLevelAction.Attack08
						: null;

				// Reads the first actionIDs.Length entries of the level's action array, so that
				// array needs at least that many; Attack01 reads 4.
				for (int index = 0; index < actionIDs.Length; index++) actionIDs[index] = (DataTableAct.ID)actID[index];

				// Runs after the IDs are filled, so the requester can set aiRangeGroup.
				entryCallback?.Invoke(this);

				spawnDataArray.Clear();
			}

			public override void OnUpdate(float deltaTime)
			{
				// State 0 requests the first act once. Afterwards, if none of the action IDs is
				// active, the state returns to Wait; otherwise the subclass update runs.
				if (localStateActive == 0)
				{
					ai.RequestAttackAct(FirstActID);
					RequestNextLocalState();
				}
				else if (IsActInterrupted(actionIDs))
				{
					ai.RequestThinkMode_Wait();
				}
				else
				{
					UpdateInternal(deltaTime);
				}
			}

			public override void OnExit()
			{
				spawnDataArray.Clear();
			}

			protected virtual DataTableAct.ID FirstActID => actionIDs[0];

			/// <summary>
			/// Holds the packet's parameter array and index; Param returns a reference into that
			/// array rather than a copy.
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

		//======
		private class ThinkAttackBow : ThinkAttackCustomBase
		{
			/// <summary>
			/// Indexes into actionIDs in the same order as the level's action entries.
			/// </summary>
			private enum ActionType
			{
				ShootStart = 0,
				ShootAim,
				Shoot,
			}

			public ThinkAttackBow() : base(ThinkMode.Attack01) { }

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				ai.AimStart(ai.targetActor.transform, kAimOffsetY);
			}

			protected override void UpdateInternal(float deltatime)
			{
				//アニメーションに応じて、カメラの角度によって調節された発射ポイントを再設定
				if (ai.activeActID != actionIDs[(int)ActionType.Shoot])
				{
					// Before Shoot, the aim point rises with horizontal distance: angle = 45° *
					// clamp(dist / 30) and offset = dist * tan(angle) + 1.25. E.g. dist 15 gives
					// 22.5°, so 15 * 0.414 + 1.25 ≈ 7.46.
					var dist = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up).magnitude;
					var degree = Mathf.PI / 4.0f * Mathf.Clamp01(dist / 30.0f);
					var offsetY = dist * Mathf.Tan(degree) + kAimOffsetY;
					ai.SetAimOffset(offsetY);
				}

				if (spawnDataArray.Count > 0)
				{
					// The horizontal vector to the target is slerped 80% toward the enemy's
					// forward at the same length, and the height difference is kept. Arrows
					// therefore fly mostly where the body faces, then 1.25 is added on top.
					var frontTarget = ai.targetPosition - ai.myPosition;
					float frontTargetYPos = frontTarget.y;
					frontTarget.y = 0.0f;
					frontTarget = Vector3.Slerp(frontTarget, ai.myForward * frontTarget.magnitude, 0.8f);
					frontTarget.y = frontTargetYPos;

					var target = ai.myPosition + frontTarget + Vector3.up * kAimOffsetY;
					do
					{
						// Each queued message spawns one arrow, at the speed given by the first
						// Attack01 parameter of the chosen range group.
						var velocity = ai.RangeParameter(aiRangeGroup).Attack01Params[0];
						var spawnData = spawnDataArray.Dequeue();
						SpawnArrowGimmick(spawnData, target, velocity).Forget();
					} while (spawnDataArray.Count > 0);
				}
			}

			public override void OnExit()
			{
				// Restores the default aim height raised during the shot.
				ai.SetAimOffset(kAimOffsetY);
			}
		}

		//======
		private class ThinkAttack8 : ThinkAttackCustomBase
		{
			private enum ActionType
			{
				ShootStart = 0,
				ShootAim,
				Shoot,
				MoveLookAt,
				Wait
			}

			/// <summary>
			/// Seconds spent in the current act; reset whenever the act changes.
			/// </summary>
			float actElapsedSec = 0.0f;

			/// <summary>
			/// Not reset in OnEntry, so it counts volleys across the re-entries into Attack08 until
			/// the set is finished.
			/// </summary>
			int numRepetitions = 0;

			Vector3[] targetList;

			float maxShootLengthHrzn;

			DataTableAct.ID lastActId = DataTableAct.ID.NONE;

			protected override DataTableAct.ID FirstActID => actionIDs[(int)ActionType.MoveLookAt];

			/// <summary>
			/// Sized to the five ActionType values. Base OnEntry reads five level entries, then the
			/// last two are overwritten with MOVE_LOOKAT and IDLE.
			/// </summary>
			public ThinkAttack8() : base(ThinkMode.Attack08, Enum.GetValues(typeof(ActionType)).Length) { }

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				actionIDs[(int)ActionType.MoveLookAt] = DataTableAct.ID.MOVE_LOOKAT;
				actionIDs[(int)ActionType.Wait] = DataTableAct.ID.IDLE;

				// If there is no bow formation data, the state goes back to Wait when the enemy
				// has no layout, and otherwise wraps the existing formation data into a
				// FormationAttackBow.
				if (ai.FormationAttack == null)
				{
					if (ai.layoutParameter == null)
					{
						ai.RequestThinkMode(ThinkMode.Wait);
						return;
					}

					ai.layoutParameter.formationAttack = new LayoutParameterEnemy.FormationAttackBow(ai.layoutParameter.formationAttack);
				}

				ai.arrowParam.targetRadius = ai.GetThreatLevelParam<ThreatLevelParamBow>(ThreatLevelParamBow.TargetRadius);
				ai.arrowParam.numArrows = (int)ai.GetThreatLevelParam<ThreatLevelParamBow>(ThreatLevelParamBow.NumArrows);
				ai.arrowParam.velocity = ai.GetThreatLevelParam<ThreatLevelParamBow>(ThreatLevelParamBow.Velocity);

				actElapsedSec = 0.0f;

				ai.AimStart(ai.targetActor.transform, kAimOffsetY);

				// One target per arrow; CreateTarget fills this array when Shoot begins.
				targetList = new Vector3[ai.arrowParam.numArrows];

				// Horizontal range at a 45° launch: vy = v * sin 45°, flight time 2vy / g, range
				// vy * t. E.g. v 15 gives vy ≈ 10.61, t ≈ 2.16 s and range ≈ 22.9.
				float vcIniVert = ai.arrowParam.velocity * Mathf.Sin(Mathf.PI / 4.0f);
				float maxShootTime = 2.0f * vcIniVert / Math.Abs(Physics.gravity.y);
				maxShootLengthHrzn = vcIniVert * maxShootTime;
			}

			public override void OnExit()
			{
				base.OnExit();
			}

			public override void OnUpdate(float deltaTime)
			{
				switch (localStateActive)
				{
					case 0:
						{
							// Starts in the Wait act when the pattern waits for approach with a
							// positive startRange, otherwise in MoveLookAt. An attack request is
							// made if the idle request is refused, and the early return skips the
							// interruption check on that frame.
							var startAct = ai.FormationAttack.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.UntilApproaching &&
								ai.FormationAttack.startRange > 0.0f ? ActionType.Wait : ActionType.MoveLookAt;
							if (!ai.RequestIdleAct(actionIDs[(int)startAct]))
								ai.RequestAttackAct(actionIDs[(int)startAct]);
							RequestNextLocalState();
						}
						return;

					case 1:
						// State 1 moves to state 2 when Shoot begins, which enables the check for
						// the volley having finished.
						if (ai.activeActID == actionIDs[(int)ActionType.Shoot])
							RequestNextLocalState();
						break;
				}

				var isInterruptedAnAct = IsActInterrupted(actionIDs);
				// In state 2, a return to the Wait act counts as the volley being done.
				var isWaitActFinished = localStateActive == 2 && ai.activeActID == actionIDs[(int)ActionType.Wait];
				if (isInterruptedAnAct || isWaitActFinished)
				{
					if (ai.isIdleShift || ai.isAttackShift)
					{
						// E.g. numAttacks 3: the first two ends request Attack08 again, and the
						// third reaches 3, resets the count and goes to Wait; without a shift
						// allowance the count resets at once.
						if (++numRepetitions < ai.FormationAttack.numAttacks)
						{
							// AI思考はまだ続ける
							ai.RequestThinkMode(ThinkMode.Attack08);
							return;
						}
					}

					numRepetitions = 0;
					ai.RequestThinkMode_Wait();
				}
				else
				{
					UpdateInternal(deltaTime);
				}
			}

			protected override void UpdateInternal(float deltatime)
			{
				// A change of act resets the timer; entering Shoot builds the arrow targets once.
				if (lastActId != ai.activeActID)
				{
					actElapsedSec = 0.0f;

					//アニメーションに応じて、カメラの角度によって調節された発射ポイントを再設定
					if (ai.activeActID == actionIDs[(int)ActionType.Shoot])
					{
						// RangeOfForward shoots a fixed ShootRange straight ahead. Otherwise the
						// shot goes forward by the horizontal distance to the player (at least
						// 0.5), raised by the height difference plus 1.25.
						Vector3 target = ai.FormationAttack.Pattern == LayoutParameterEnemy.FormationAttackBow.ShootPattern.RangeOfForward
								? ai.myPosition + ai.myForward * ai.FormationAttack.ShootRange
								: ai.myPosition + ai.myForward * Mathf.Max(Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up).magnitude, 0.5f) +
										Vector3.up * (ai.targetPosition.y - ai.myPosition.y + kAimOffsetY);
						CreateTarget(target);
					}
				}
				else
				{
					actElapsedSec += deltatime;
				}

				if (ai.activeActID == actionIDs[(int)ActionType.Wait])
				{
					// The Wait act holds until the player is within startRange, compared squared;
					// the early return also leaves queued spawns for a later frame.
					var length = (ai.targetPosition - ai.myPosition).sqrMagnitude;
					if (length > ai.FormationAttack.startRange * ai.FormationAttack.startRange) return;
					ai.RequestIdleAct(actionIDs[(int)ActionType.MoveLookAt]);
				}

				if (ai.activeActID == actionIDs[(int)ActionType.MoveLookAt])
				{
					// For delayTime, the enemy strafes toward the side the target is on: the
					// sideways dot is scaled by 100/7 and clamped, so 0.035 gives 0.5 and 0.07 or
					// more gives a full step. It turns at up to 45° per second, then ShootStart is
					// requested.
					if (actElapsedSec < ai.FormationAttack.delayTime)
					{
						var toTargetDir1 = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
						var toTargetDir = toTargetDir1.normalized;
						var dot = Vector3.Dot(toTargetDir, ai.myRight);
						dot = Mathf.Clamp(dot * (100.0f / 7.0f), -1.0f, 1.0f);

						ai.MoveTo(ai.myRight * dot, 0.5f);
						ai.RotateTo(toTargetDir, 45.0f * deltatime);
					}
					else
					{
						ai.RequestAttackAct(actionIDs[(int)ActionType.ShootStart]);
					}
				}

				//プレビュー用のターゲットとは反対方向に銅像が向かないように、プレビュー中は回頭の角度を制限
				if ((ai.activeActID == actionIDs[(int)ActionType.ShootStart] || ai.activeActID == actionIDs[(int)ActionType.ShootAim]))
				{
					// The Diagonal pattern also turns toward the target at 90° per second. Every
					// pattern lifts the aim by distance against the maximum range, so a target at
					// that range gives tan 45° = 1 and an offset of dist + 0.75.
					var toTarget = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);

					if (ai.FormationAttack.Pattern == LayoutParameterEnemy.FormationAttackBow.ShootPattern.Diagonal)
						ai.RotateTo(toTarget, 90.0f * deltatime);

					var toTargetMag = toTarget.magnitude;
					var degree = Mathf.PI / 4.0f * Mathf.Clamp01(toTargetMag / maxShootLengthHrzn);
					var offsetY = toTargetMag * Mathf.Tan(degree) + 0.75f;
					ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * offsetY;
				}

				// Each queued message fires numArrows arrows, arrow i toward targetList[i], with
				// speed scaled randomly by 0.9 to 1.2.
				while (spawnDataArray.Count > 0)
				{
					var spawnData = spawnDataArray.Dequeue();
					for (int nArrow = 0; nArrow < ai.arrowParam.numArrows; nArrow++)
					{
						float deviateStrength = UnityEngine.Random.Range(0.9f, 1.2f);
						var velocity = ai.arrowParam.velocity * deviateStrength;
						SpawnArrowGimmick(spawnData, targetList[nArrow], velocity).Forget();
					}
				}

				// Stored so the next frame can detect an act change.
				lastActId = ai.activeActID;
			}

			private void CreateTarget(Vector3 target)
			{
				//矢印を発生させる座標を生成するための方向
				var toTarget = Vector3.ProjectOnPlane(target - ai.myPosition, Vector3.up);
				var toTargetLength = toTarget.magnitude;
				var toTargetDir = toTarget / toTargetLength;

				//あまりにも近すぎると、矢印の発生座標がプレイヤーに近すぎて矢印が真上に飛んでいくので、プレイヤーとの距離が一定以上になるようにする
				if (toTargetLength - 1.5f < 0.0f) target += toTargetDir * 1.5f;
				// The first arrow always goes to the target itself, after any push away from the
				// enemy.
				targetList[0] = target;

				//矢印を複数発射する場合は散布界を生成する
				if (targetList.Length > 1)
				{
					// The scatter starts at a random yaw and then steps by 150° or by 230° to
					// 259°. The third entry is replaced with the first, so the cycle, chosen by
					// frame count plus arrow index, picks 150° in two of its three slots.
					var rotAngleVerState = UnityEngine.Random.Range(-180.0f, 180.0f);
					var rotAngleHorzCcw = Quaternion.Euler(0.0f, rotAngleVerState, 0.0f);
					var rotAngleHorzCw = new Quaternion[]{ Quaternion.Euler(0.0f, 150.0f, 0.0f), Quaternion.Euler(0.0f, 230.0f + UnityEngine.Random.Range(0, 30), 0.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f) };
					rotAngleHorzCw[2] = rotAngleHorzCw[0];

					// Only the scatter centre is pushed out by targetRadius; targetList[0] has
					// already been stored.
					if (toTargetLength - 1.5f < ai.arrowParam.targetRadius)
						target += toTargetDir * ai.arrowParam.targetRadius;

					for (var nArrow = 1; nArrow < targetList.Length; nArrow++)
					{
						// The ring distance r * 3.3 / n * (i + 1) is wrapped into [0, r). E.g. r 2
						// and n 5: arrow 1 gives 2.64 → 0.64, arrow 2 gives 3.96 → 1.96, arrow 3
						// gives 5.28 → 1.28.
						float distance = ai.arrowParam.targetRadius * 3.3f / targetList.Length * (nArrow + 1);
						distance -= ai.arrowParam.targetRadius * Mathf.Floor(distance / ai.arrowParam.targetRadius);
				
						// The offset lies along the current yaw, which is advanced after each
						// arrow so the points spread around the centre.
						var arrowOffset = rotAngleHorzCcw * Vector3.forward * distance;
						targetList[nArrow] = target + arrowOffset;

						rotAngleHorzCcw *= rotAngleHorzCw[(Time.frameCount + nArrow) % rotAngleHorzCw.Length];
					}
				}
			}
		}

		//=====
		public struct ArrowParam
		{
			/// <summary>
			/// Scatter radius, arrow count and launch speed for the formation volley, loaded from
			/// threat-level parameters on each entry.
			/// </summary>
			public float targetRadius;
			public int numArrows;
			public float velocity;
		}
	}
}
