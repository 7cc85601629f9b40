/*
 * Drives a four-legged infantry enemy by swapping its base AI's Wait, GoHome, Trace, Confront and
 * Attack01 think modes for custom states on first initialization. Wait acts as the hub: each frame
 * it checks the spawn leash, the player activation range and search, then requests GoHome, Trace
 * or a lottery-chosen behavior. The move states steer along a nav-mesh path by blending the
 * actor's act parameter toward a local direction. Attack01 plays a jump attack by writing the act
 * playback velocity directly. The exits all lead back to Wait through RequestThinkMode_Wait, and
 * the isFoundPlayer flag is shared across states and also drives the secondary-animation aim.
 */
using UnityEngine;
using App.AICore;

namespace App.AIEnemy
{
	[System.Serializable]
	public class AIEnemyInfantryQuadrupedal : AIEnemyInfantryBase
	{
		/// <summary>
		/// Shared base for the custom states; rangeGroup is filled in by
		/// RequestThinkMode_LotsBehavior before Attack01 enters, so its range parameters can be
		/// picked.
		/// </summary>
		private abstract class ThinkBaseClass : ThinkBase<AIEnemyInfantryQuadrupedal>
		{
			public AIRangeGroup rangeGroup;

			/// <summary>
			/// True when the actor's playback is no longer running any of the listed acts; states
			/// use this to fall back to Wait instead of driving an act that was replaced.
			/// </summary>
			protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
			{
				return ai.actor.actPlayback.isActiveAct(managedActArray) == false;
			}
		}

		/// <summary> 待機 </summary>
		private class ThinkWaitCustom : ThinkBaseClass
		{
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			public override void OnUpdate(float deltaTime)
			{
				// While idle shifting is off, nothing is decided and the AI simply stays in Wait.
				if (ai.isIdleShift == false)
				{
					return;
				}

				// Both the spawn leash and the player activation range must hold; failing either
				// sends the AI home.
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					// 索敵はしたままにしないと、範囲外に出る度に判定がうまくいかない？
					if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList, 1f))
					{
						// Once set, the flag short-circuits SearchIsWithIn on later frames, and
						// the property setter also starts aiming at the target.
						ai.isFoundPlayer = true;
						if (ai.InAttackRange())
						{
							// The raw distance is what CurrentAILotsBehavior uses to choose the
							// range group and behavior.
							float dist = (ai.targetPosition - ai.myPosition).magnitude;
							ai.RequestThinkMode_LotsBehavior(dist);
						}
						else
						{
							ai.RequestThinkMode_Trace();
						}
					}
					else
					{
						// プレイヤーが索敵範囲外にいるかつ初期位置にいない時は、初期位置に移動
						ai.RequestThinkMode_TryGoHome();
					}
				}
				else
				{
					// プレイヤーが活性範囲外にいるかつ初期位置にいない時は、初期位置に移動
					ai.RequestThinkMode_TryGoHome();
				}
			}

			public override void OnExit()
			{
				/* NOP */
			}
		}

		/// <summary>
		/// Shared movement state: GET_READY requests the MOVE idle act, then RUNNING steers each
		/// frame, and the subclass's TryNextThink runs only when UpdateMove returns true, i.e. no
		/// transition was already requested.
		/// </summary>
		private abstract class ThinkMoveCustomBase : ThinkBaseClass
		{
			public float targetLength { get; set; } = 1f;
			public float targetLengthSlowDown { get; set; } = 1.5f;
			public Vector3 targetPos { get; set; } = Vector3.zero;
			public App.ActorCartridge.Actor targetActor = null;

			/// <summary>
			/// Squared 0.25 m (0.0625), so the comparisons can use sqrMagnitude without a square
			/// root.
			/// </summary>
			protected static readonly float SqrReachDistance = 0.25f * 0.25f;
			protected static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] {
				DataTableAct.ID.MOVE,
			};

			/// <summary>
			/// Far-off sentinel so the first nav point found after entry always counts as a change
			/// in Confront and resets the step animation.
			/// </summary>
			protected Vector3 lastNextPos = Vector3.up * float.MaxValue;
			protected readonly float kRotationAnglePerSeconds = 40;

			protected bool isSetSearch = false;
			protected abstract void TryNextThink(float deltaTime);

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				if (entryCallback != null)
				{
					entryCallback(this);
				}
				// Nav search is switched on only while a move state is active; OnExit switches it
				// off and restores the aim offset to kAimOffsetY.
				ai.NavMeshSearchEnable(true);
				ai.SetAimOffset(1.5f);
				lastNextPos = Vector3.up * float.MaxValue;
				isSetSearch = false;
			}

			public override void OnUpdate(float deltaTime)
			{
				if (ai.isIdleShift == false)
				{
					return;
				}

				switch (localStateActive)
				{
				case (int)LocalStateID.GET_READY:
					UpdateFirstLocalState();

					RequestNextLocalState();
					break;

				case (int)LocalStateID.RUNNING:
				default:
					// If the MOVE act has been replaced, movement is abandoned for Wait.
					if (IsActInterrupted(kManagedActIDArray))
					{
						ai.RequestThinkMode_Wait();
						break;
					}

					if (UpdateMove(deltaTime))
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
				// A tracked actor overrides targetPos every frame; GoHome leaves targetActor null
				// and keeps the spawn position it was given.
				if (targetActor != null)
				{
					targetPos = targetActor.transform.position;
					ai.secondaryAnimation.aimTarget = targetActor.transform;
				}

				isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.4f);
				if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
				{
					// Direction to the next path corner flattened onto the ground, used both for
					// facing and for the move input.
					Vector3 tmp_v3 = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);

					Quaternion rot = ai.RotateTo(tmp_v3, kRotationAnglePerSeconds * deltaTime);

					float sqrMagToTarget = (targetPos - ai.myPosition).sqrMagnitude;
					// Outside the slow-down radius the act parameter snaps fully to the direction
					// (step 1); inside it blends by deltaTime*5, e.g. about 0.083 per frame at 60
					// fps, so the approach eases in.
					ai.MoveTo(tmp_v3.normalized, (sqrMagToTarget > targetLengthSlowDown * targetLengthSlowDown) ? 1.0f : deltaTime * 5.0f);	//速めに追い付く

					if (ai.NavMeshSearchIsGoalTarget())
					{
						// 目的地(プレイヤーの位置) と 回転角が十分小さい
						if ((sqrMagToTarget < targetLength * targetLength) && (Quaternion.Dot(ai.actor.gameObject.transform.rotation, rot) > 0.95f))
						{
							ai.RequestThinkMode_Wait();
							// Returning false keeps TryNextThink from running after Wait was
							// already requested.
							return false;
						}
					}
					else
					{
						// When an intermediate corner is under 0.5 m away, ai.navMeshCornerNum is
						// set back to 0.
						if (tmp_v3.sqrMagnitude < 0.25f)
						{
							ai.navMeshCornerNum = 0;
						}
					}
				}
				else
				{
					// No usable search, or a search result of -1, ends movement in Wait.
					if (isSetSearch == false || ai.NavMeshSearchIsSearchComplete() == -1)
					{
						ai.RequestThinkMode_Wait();
					}
				}

				return true;
			}

			public override void OnExit()
			{
				ai.NavMeshSearchEnable(false);
				ai.SetAimOffset(kAimOffsetY);
			}
		}

		/// <summary>初期位置まで移動</summary>
		private class ThinkGoHomeCustom : ThinkMoveCustomBase
		{
			protected override void TryNextThink(float deltaTime)
			{
				// Going home is cut short only when the player is back inside every range and seen
				// again; otherwise it continues until UpdateMove detects arrival.
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer() && ai.InSearchRangePlayer() && ai.SearchIsWithIn(AIBase.info.targetList, 1f))
				{
					ai.isFoundPlayer = true;
					ai.RequestThinkMode_Wait();
				}
			}
		}

		/// <summary>プレイヤーに向かって移動</summary>
		private class ThinkTraceCustom : ThinkMoveCustomBase
		{
			protected override void TryNextThink(float deltaTime)
			{
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					// targetLength here is the 80% stop distance set by RequestThinkMode_Trace, so
					// tracing stops once the player is that close.
					if (ai.InAttackRange(targetLength))
					{
						ai.RequestThinkMode_Wait();
					}
				}
				else
				{
					// プレイヤーが活性範囲外にいるかつ初期位置にいない時は、初期位置に移動
					ai.RequestThinkMode_TryGoHome();
				}
			}
		}

		/// <summary>プレイヤーと一定のポジションを取る</summary>
		private class ThinkConfrontCustom : ThinkMoveCustomBase
		{
			private App.AIEnemy.Utility.MoveStep moveStep = new App.AIEnemy.Utility.MoveStep();
			private App.AIEnemy.Utility.DirectionType dirType;

			private Vector3 moveDirectionPow = Vector3.zero;
			private Vector3 moveDirection = Vector3.zero;

			public float actTime = 1f;
			private float timer = 0;

			/// <summary>
			/// Turns a lottery behavior into a direction; it must be set in the request callback,
			/// before GET_READY runs UpdateFirstLocalState.
			/// </summary>
			public AIEnemyBase.LotsBehavior movetype {
				set
				{
					this.dirType = App.AIEnemy.Utility.MoveStep.CreateDirectionType(value, this.ai);
				}
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				this.timer = 0;
				this.moveDirectionPow = Vector3.zero;
				this.moveDirection = Vector3.zero;

				ai.AimStart(ai.targetActor.transform, kAimOffsetY);
			}

			protected override void UpdateFirstLocalState()
			{
				base.UpdateFirstLocalState();

				// The second argument is true when the current act is not already MOVE.
				this.moveStep.SetupMoveStep(this.dirType, ai.activeActID != kManagedActIDArray[0]);

				// Local-space unit direction (x = right, z = forward); Wait and unknown types give
				// zero.
				switch (dirType)
				{
					case App.AIEnemy.Utility.DirectionType.Forward:
						this.moveDirectionPow = Vector3.forward;
						break;
					case App.AIEnemy.Utility.DirectionType.Back:
						this.moveDirectionPow = Vector3.back;
						break;
					case App.AIEnemy.Utility.DirectionType.Left:
						this.moveDirectionPow = Vector3.left;
						break;
					case App.AIEnemy.Utility.DirectionType.Right:
						this.moveDirectionPow = Vector3.right;
						break;
					default:
					case Utility.DirectionType.Wait:
						moveDirectionPow = Vector3.zero;
						break;
				}
			}

			protected override bool UpdateMove(float deltaTime)
			{
				// その場待機中
				if (this.dirType == Utility.DirectionType.Wait)
				{
					// Standing still only advances the step curve toward a zero move input until
					// Step reaches 1.
					if (moveStep.Step < 1)
					{
						float sp = this.moveStep.UpdateMoveStep(deltaTime);
						ai.MoveTo(Vector3.zero, sp);
					}
					return true;
				}

				// Turns the local direction into a 1 m world offset from the current facing;
				// recomputed every frame, so the goal keeps moving ahead of the actor.
				Vector3 v3 = ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;

				targetPos = ai.myPosition + v3;

				isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.0f);

				if (isSetSearch && ai.NavMeshSearchNextPosition(out Vector3 nextPos))
				{
					// A next point more than 0.1 m from the last one restarts the step animation,
					// so each new path segment gets its own step.
					if ((this.lastNextPos - nextPos).sqrMagnitude > 0.01f)
					{
						this.moveStep.MoveStepReset(0.5f);		// ステップアニメーション時間をリセット
						this.lastNextPos = nextPos;
					}

					moveDirection = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);

					if (ai.NavMeshSearchIsGoalTarget() && moveDirection.sqrMagnitude < SqrReachDistance)
					{
						isSetSearch = false;
					}
				}

				// If the search fails this frame, moveDirection keeps last frame's value, so
				// stepping continues along it.
				if (moveStep.Step < 1 && moveDirection.sqrMagnitude > 0.01f)
				{
					float sp = this.moveStep.UpdateMoveStep(deltaTime);
					ai.MoveTo(moveDirection.normalized, sp);
				}

				float sqrM = moveDirection.sqrMagnitude;
				if (sqrM > 0)
				{
					// Turn speed scales with half the step distance, e.g. 1 m away gives 40 * 0.5
					// = 20 degrees per second.
					float mag = (Mathf.Sqrt(sqrM) * 0.5f);
					float degree = kRotationAnglePerSeconds * deltaTime * mag;
					ai.RotateToPlayer(degree);
				}
				else
				{
					float polifier = 0.5f;
					// When not moving and more than 60 degrees off the target (dot under 0.5),
					// Confront restarts as MoveSide and false stops this frame's timer update.
					if (Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < polifier)
					{
						// 向きが対象を向いていない場合、再度移動
						ai.RequestThinkMode(ThinkMode.Confront, (think) => (think as ThinkConfrontCustom).movetype = AIEnemyBase.LotsBehavior.MoveSide);
						return false;
					}
				}

				return true;
			}

			protected override void TryNextThink(float deltaTime)
			{
				// The timer only advances on frames where UpdateMove returned true; after actTime
				// seconds the AI re-decides from Wait.
				timer += deltaTime;
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (timer > actTime)
					{
						ai.RequestThinkMode_Wait();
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
		/// Base for attack states: the mode selects a row of act IDs from aiLevelAction, and the
		/// subclass's ActionType values index into actionIDs.
		/// </summary>
		private abstract class ThinkAttackCustomBase : ThinkBaseClass
		{
			protected DataTableAct.ID[] actionIDs;
			public ThinkMode exitThinkMode = ThinkMode.Wait;
			protected ThinkMode atkMode = ThinkMode.None;
			protected DataTableAct.ID lastActId = DataTableAct.ID.NONE;

			protected readonly float kRotationAnglePerSeconds = 120f;

			protected abstract void UpdateInternal(float deltatime);

			public ThinkAttackCustomBase(ThinkMode mode, int numActions = 4)
			{
				this.atkMode = mode;
				this.actionIDs = new DataTableAct.ID[numActions];
			}

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// The chosen table must hold at least numActions entries, since the loop below
				// reads that many.
				int[] actTableArray =
					atkMode == ThinkMode.Attack01 ? ai.aiLevelAction.Attack01 :
					atkMode == ThinkMode.Attack02 ? ai.aiLevelAction.Attack02 :
					atkMode == ThinkMode.Attack03 ? ai.aiLevelAction.Attack03 :
					atkMode == ThinkMode.Attack04 ? ai.aiLevelAction.Attack04 :
					atkMode == ThinkMode.Attack05 ? ai.aiLevelAction.Attack05 :
					atkMode == ThinkMode.Attack06 ? ai.aiLevelAction.Attack06 :
					atkMode == ThinkMode.Attack07 ? ai.aiLevelAction.Attack07 :
					null;

				for (int i = 0; i < actionIDs.Length; i++)
				{
					actionIDs[i] = (DataTableAct.ID)actTableArray[i];
				}
				if (entryCallback != null)
				{
					entryCallback(this);
				}
				// Reset so the act active on the first update counts as newly triggered.
				this.lastActId = DataTableAct.ID.NONE;
			}

			public override void OnUpdate(float deltaTime)
			{
				// GET_READY starts the first act of the sequence and returns, leaving the
				// interruption check to later frames.
				if (localStateActive == (int)LocalStateID.GET_READY)
				{
					ai.RequestAttackAct(actionIDs[0]);
					RequestNextLocalState();
					return;
				}

				if (IsActInterrupted(actionIDs))
				{
					ai.RequestThinkMode_Wait();
					return;
				}

				UpdateInternal(deltaTime);

				// Recorded after UpdateInternal, so IsTriggerAct is true only on the first frame a
				// new act becomes active.
				lastActId = ai.activeActID;
			}

			public override void OnExit()
			{
				/* NOP */
			}

			protected bool IsTriggerAct()
			{
				return (ai.activeActID != lastActId);
			}

			protected bool IsTriggerAct<T>(T type) where T : System.Enum
			{
				if (ai.activeActID == lastActId)
				{
					return false;
				}

				return IsActiveAct(type);
			}

			protected bool IsActiveAct<T>(T type) where T : System.Enum
			{
				return ai.activeActID == ActID(type);
			}

			protected DataTableAct.ID ActID<T>(T type) where T : System.Enum
			{
				return actionIDs[EnumUtils.EnumToInt(type)];
			}

			/// <summary>
			/// Returns true when the angle between forward and the target direction exceeds the one
			/// whose cosine is innderPrd (60 degrees by default).
			/// </summary>
			protected bool IsFinishedTurningToPlayer(float innderPrd = 0.5f)
			{
				return Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < innderPrd;
			}

			protected bool IsReady(App.ActorCartridge.Actor actor)
			{
				return (actor.brain.isReady && actor.actPlayback.isPlaybackStart);
			}
		}

		private class ThinkAttack01Custom : ThinkAttackCustomBase
		{
			/// <summary>
			/// Indexes into actionIDs: the four Attack01 table entries in order Ready, Jump,
			/// Attack, Landing.
			/// </summary>
			private enum ActionType
			{
				Ready = 0,
				Jump = 1,
				Attack = 2,
				Landing = 3,
			}

			public float JumpVelocity { get; set; } = 30f;
			public float TargetOffsetY { get; set; } = 0.75f;

			public ThinkAttack01Custom() : base(ThinkMode.Attack01) { }

			/** <summary> 入口: 1回のみ呼ばれる </summary> */
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				// Range-group parameters replace the property defaults each time the attack
				// starts: index 0 is the launch speed, index 1 the height offset added to the
				// player's y.
				JumpVelocity = ai.RangeParameter(rangeGroup).Attack01Params[0];
				TargetOffsetY = ai.RangeParameter(rangeGroup).Attack01Params[1];
				this.bJumped = false;
			}

			/** <summary> 出口: 1回のみ呼ばれる </summary> */
			public override void OnExit()
			{
				base.OnExit();

				// The velocity written during the jump would otherwise keep moving the actor after
				// the state ends.
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}

			Vector3 target = Vector3.zero;
			bool bJumped = false;

			protected override void UpdateInternal(float deltaTime)
			{
				// Entering Ready clears any leftover velocity.
				if (IsActiveAct(ActionType.Ready) && IsTriggerAct())
				{
					ai.actor.actPlayback.actVelocity = Vector3.zero;
				}

				// ジャンプ中
				if (IsActiveAct(ActionType.Jump))
				{
					// プレイヤー中心の横方向ベクトル
					Vector3 dir = (ai.targetPosition - ai.myPosition);

					// The launch happens once, on the first frame the playback reaches
					// NoFall_Shift.
					if (!bJumped && ai.actor.actPlayback.isState(ActPlaybackState.State.NoFall_Shift))
					{
						// 跳躍
						target = ai.myForward * dir.magnitude + ai.myPosition;	// 横方向に m 進んだ座標
						target.y = ai.targetPosition.y + TargetOffsetY;	// 地上（足元）の地面の高さ

						// Vector3Utils.CalcFiringDirection supplies a launch velocity toward the
						// target at JumpVelocity, using the controller's gravity multiplier.
						Vector3 vel = Vector3Utils.CalcFiringDirection(ai.myPosition, target, JumpVelocity, ai.actor.controller.mulGravity, false);

						Vector3 h = Vector3.ProjectOnPlane(vel, Vector3.up);
						Vector3 d = Vector3.ProjectOnPlane(target - ai.myPosition, Vector3.up);

						// Ratio of the horizontal distance to the horizontal travel of ten fixed
						// steps; e.g. 3 m, 30 m/s and a 0.02 s step give 3 / 6 = 0.5, so the whole
						// velocity is halved for short hops.
						var mag = (d.magnitude / (h.magnitude * Time.fixedDeltaTime * 10f));
						if (mag < 1.0f)
						{
							vel *= mag;
						}

						this.aiActVelocity = vel;
						bJumped = true;
					}

					if (this.bJumped)
					{
						Vector3 me = Vector3.ProjectOnPlane(ai.myPosition, Vector3.up);
						Vector3 tg = Vector3.ProjectOnPlane(target, Vector3.up);
						Vector3 v1 = Vector3.ProjectOnPlane(this.aiActVelocity, Vector3.up);

						// Attack starts once the remaining horizontal distance is within 24 fixed
						// steps of travel, e.g. 15 m/s * 0.02 * 24 = 7.2 m.
						float sqrD = (tg - me).sqrMagnitude;
						float v = (v1 * Time.fixedDeltaTime * 24f).sqrMagnitude;
						if (sqrD <= v)
						{
							// 角度 0delayで着地状態に入る
							ai.RequestAttackAct(actionIDs[(int)ActionType.Attack], false);
							bJumped = false;
						}
					}
					else
					{
						// Without a launch, being within 1.2 m of the player goes straight to
						// Attack.
						if (dir.sqrMagnitude < 1.2f * 1.2f)
						{
							// 角度 0delayで着地状態に入る
							ai.RequestAttackAct(actionIDs[(int)ActionType.Attack], false);
						}
					}
				}

				// 攻撃中
				if (IsActiveAct(ActionType.Attack))
				{
					// プレイヤーが移動したらシーケンスのからだの向きベクトルと、プレイヤーと自分を結ぶ線分のベクトルを計算
					if (this.aiActVelocity.sqrMagnitude > 1.0f)
					{
						bool bLerpStart = false;
						float polifier = 0.1f;

						// Still marked as jumped: brake 20% per frame right away; otherwise brake
						// 10% per frame once the landing point is beside or behind, or within four
						// fixed steps of travel.
						if (bJumped)
						{
							polifier = 0.2f;
							bLerpStart = true;
						}
						else
						{
							Vector3 dir = Vector3.ProjectOnPlane(target - ai.myPosition, Vector3.up);							// ジャンプ開始時のプレイヤー方向ベクトル
							Vector3 forward = Vector3.ProjectOnPlane(ai.myForward, Vector3.up);

							// プレイヤーが動く場合は、while boolの値に応じて、姿勢のみ更新
							if (Vector3.Dot(dir, forward) < 0.1f)
							{
								bLerpStart = true;
							}

							Vector3 h = Vector3.ProjectOnPlane(this.aiActVelocity, Vector3.up);
							if (dir.sqrMagnitude < (h * Time.fixedDeltaTime * 4f).sqrMagnitude)
							{
								bLerpStart = true;
							}
						}

						if (bLerpStart)
						{
							LerpToZeroVelocity(polifier);
						}
					}
				}

				// 着陸中
				if (IsActiveAct(ActionType.Landing))
				{
					// Landing bleeds off 80% of the remaining velocity each frame.
					if (this.aiActVelocity.sqrMagnitude > 0)
					{
						LerpToZeroVelocity(0.8f);
					}
				}
			}

			/// <summary>
			/// Reads and writes go straight to the actor's playback velocity.
			/// </summary>
			Vector3 aiActVelocity
			{
				get { return ai.actor.actPlayback.actVelocity; }
				set { ai.actor.actPlayback.actVelocity = value; }
			}

			/** <summary>加速度をゼロに向かって線形補完する</summary> */
			Vector3 LerpToZeroVelocity(float step)
			{
				var vel = Vector3.Lerp(this.aiActVelocity, Vector3.zero, step);
				this.aiActVelocity = vel;
				return vel;
			}
		}


		/// <summary>
		/// The custom states are installed only on first creation, since pooled reuse keeps them;
		/// the found flag and search cone are reset on every spawn.
		/// </summary>
		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);

			if (fromPool == false)
			{
				OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());
				OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());
				OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());
				OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());
				OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack01Custom());
			}
			isFoundPlayer = false;
			SearchUpdate(aiTableRecord.searchAngle, -20f, 20f, aiTableRecord.searchLength);
		}

		// ------------------------------------------------------------
		// 判定・行動
		// ------------------------------------------------------------

		const float kAimOffsetY = 1.25f;
		bool m_bIsFoundPlayer;
		/// <summary>
		/// The setter also starts or stops the secondary-animation aim, so assigning it has visible
		/// side effects.
		/// </summary>
		protected bool isFoundPlayer
		{
			get
			{
				return this.m_bIsFoundPlayer;
			}
			set
			{
				this.m_bIsFoundPlayer = value;
				// 援護機体で検知範囲に入った時にプレイヤー機体の方向にスコープを向ける処理
				this.actor.secondaryAnimation.aimStart = this.m_bIsFoundPlayer;
				this.actor.secondaryAnimation.aimTarget = (this.m_bIsFoundPlayer && this.targetActor != null) ? this.targetActor.transform : null;
			}
		}

		/// <summary>
		/// The overloads taking a value compare a given range to the table; the parameterless ones
		/// measure squared distances and return false without a target.
		/// </summary>
		public bool InSearchRange(float range)
		{
			return range <= aiTableRecord.searchLength;
		}

		public bool InSearchRangePlayer()
		{
			if (this.targetActor != null)
			{
				return (this.targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength;
			}
			return false;
		}

		public bool InActiveRangeInit(float range)
		{
			return range <= aiTableRecord.activeRangeInit;
		}

		public bool InActiveRangeInit()
		{
			// Spawn leash: how far the actor has wandered from where it spawned.
			return (this.spawnPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit;
		}

		public bool InActiveRangePlayer(float range)
		{
			return range <= aiTableRecord.activeRangePlayer;
		}

		public bool InActiveRangePlayer()
		{
			if (this.targetActor != null)
			{
				return (this.targetPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
			}
			return false;
		}

		/// <summary>
		/// A negative argument means use longRange; Trace passes its own stop distance instead.
		/// </summary>
		public bool InAttackRange(float rangeMax = -1)
		{
			if (rangeMax < 0)
			{
				rangeMax = aiTableRecord.longRange;
			}
			if (this.targetActor != null)
			{
				return (this.targetPosition - myPosition).sqrMagnitude <= rangeMax * rangeMax;
			}
			return false;
		}

		// ------------------------------------------------------------
		// 思考要求
		// ------------------------------------------------------------

		protected void RequestThinkMode_Wait()
		{
			
			// Every return to Wait also requests the IDLE act.
			RequestThinkMode(ThinkMode.Wait);
			RequestIdleAct(DataTableAct.ID.IDLE, false);
		}

		protected void RequestThinkMode_TryGoHome()
		{
			// Clearing the flag here also stops aiming, before any other check.
			this.isFoundPlayer = false;

			if (isIdleShift == false)
			{
				RequestThinkMode_Wait();
				return;
			}

			float squareBuffer = 3.0f * 3.0f;        // 帰宅buffer距離
			// Within 3 m of spawn no request is made, e.g. 2.5 m gives 6.25 <= 9, so Wait stays
			// active without re-entering GoHome each frame.
			if (((this.spawnPosition - myPosition).sqrMagnitude <= squareBuffer) == false)
			{
				// ホームにいるなら思考切替えスキップ
				RequestThinkMode(ThinkMode.GoHome, (t) => (t as ThinkGoHomeCustom).targetPos = this.spawnPosition);
			}
		}

		protected void RequestThinkMode_Trace(AIRangeGroup rangegroup = AIRangeGroup.Long)
		{
			if (isIdleShift == false)
			{
				RequestThinkMode_Wait();
				return;
			}

			// Each group traces into the next one's range: Long to middleRange, Middle to
			// shortRange, Short to half shortRange. The trace stops at 80% and slows within dist +
			// 1, e.g. a middleRange of 10 gives a stop at 8 and slowing from 11.
			RequestThinkMode(ThinkMode.Trace, (t) =>
			{
				float dist = rangegroup == AIRangeGroup.Long ? aiTableRecord.middleRange :
			        rangegroup == AIRangeGroup.Middle ? aiTableRecord.shortRange :
			        aiTableRecord.shortRange * 0.5f;

				(t as ThinkTraceCustom).targetActor = this.targetActor;
				(t as ThinkTraceCustom).targetLength = dist * 0.8f;
				(t as ThinkTraceCustom).targetLengthSlowDown = dist + 1f;
			});
		}

		protected void RequestThinkMode_LotsBehavior(float range)
		{
			AIRangeGroup rangeGroup;
			// CurrentAILotsBehavior picks the behavior and its range group from the distance.
			LotsBehavior behavior = CurrentAILotsBehavior(range, out rangeGroup);

			// Attack01 is swapped for a side move when MoveStep.IsBehindCamera holds.
			if (behavior == LotsBehavior.Attack01 && Utility.MoveStep.IsBehindCamera(this))
			{
				behavior = LotsBehavior.MoveSide;
			}

			switch (behavior)
			{
				case LotsBehavior.Wait:
				case LotsBehavior.MoveForward:
				case LotsBehavior.MoveBack:
				case LotsBehavior.MoveSide:
					if (isIdleShift == false)
					{
						break;
					}

					// Only the Short group confronts in place; farther groups close the distance
					// first.
					if (rangeGroup == AIRangeGroup.Short)
					{
						float actTimeTmp = RangeParameterBehaviorTime(behavior, rangeGroup);
						RequestThinkMode(ThinkMode.Confront, (think) =>
						{
							(think as ThinkConfrontCustom).actTime = actTimeTmp;
							(think as ThinkConfrontCustom).movetype = behavior;
						});
					}
					else
					{
						RequestThinkMode_Trace(rangeGroup);
					}
					break;

				case LotsBehavior.Attack01:
					if (isAttackShift == false)
					{
						break;
					}
					RequestThinkMode(ThinkMode.Attack01, (t) =>
					{
						(t as ThinkBaseClass).rangeGroup = rangeGroup;
					});
					break;
			}

			// If nothing was requested (shift flags off or an unhandled behavior), fall back to
			// Wait.
			if (thinkModeRequest == ThinkMode.None)
			{
				RequestThinkMode_Wait();
			}
		}


		// ------------------------------------------------------------
		// ユーティリティ
		// ------------------------------------------------------------

		protected Quaternion RotateTo(Vector3 direction, float rotDegree)
		{
			// A zero direction leaves the rotation unchanged and returns it.
			if (direction.sqrMagnitude <= 0)
			{
				return this.actor.gameObject.transform.rotation;
			}
			Quaternion rot = Quaternion.LookRotation(direction.normalized, Vector3.up);
			// The turn is capped at rotDegree per call, but the desired rotation is returned,
			// which lets callers check how closely the actor faces it.
			this.actor.gameObject.transform.rotation = Quaternion.RotateTowards(this.actor.gameObject.transform.rotation, rot, rotDegree);
			return rot;
		}

		protected Quaternion RotateToPlayer(float rotDegree)
		{
			if (this.targetActor != null)
			{
				return RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
			}
			return this.actor.transform.rotation;
		}

		protected void MoveTo(Vector3 direction, float step)
		{
			// Converts a world direction into a local (right, 0, forward) act parameter and blends
			// toward it; a step of 1 sets it exactly.
			Vector3 p = new Vector3(Vector3.Dot(direction, this.myRight), 0f, Vector3.Dot(direction, this.myForward));
			p = Vector3.Lerp(this.actor.actPlayback.actParameter, p, step); // 速めに追い付く
			this.actor.actPlayback.SetActParameter(p);
		}

		/// <summary>
		/// Sets the vertical offset of the aim marker above the target; 1.5 is used while moving.
		/// </summary>
		void SetAimOffset(float yOffset = kAimOffsetY)
		{
			// スコープのマーカーが対角に持ってくるためのオフセット数値を指定
			this.actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
		}

	}
}
