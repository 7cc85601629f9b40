/*
 * Runs the combat AI for one staged boss: an ActionLevel value selects which AI parameter table
 * and which boss-action set are active, and each level change swaps both in together. Every
 * AIUpdate first sorts the player into a direction relative to the boss and then checks whether
 * health has fallen past a threshold. It then applies any level change before the base update runs
 * the active think mode. A joint-struggle controller calls back on its battle steps to hide,
 * reposition and re-level the boss. Nested think classes pick the next move while waiting,
 * travelling or strafing, and combo players set up each shared action before it plays. The two
 * Initialize…List methods register every action and combo by table ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.ActorCartridge;
using App.AICore;
using App.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.AI;
using static App.AIEnemy.AIEnemyBase;

namespace App.AIEnemy
{
	/// <summary>
	/// The level state lives in three fields: ThHpRatio, CurrentActionLevel and lastActionLevel.
	/// Writing CurrentActionLevel only takes effect on the next UpdateActionLevel call, which
	/// compares it with lastActionLevel.
	/// </summary>
	[Serializable]
	public class AIEnemyBossKenshin : AIEnemyBossBase2
	{
		/// <summary>
		/// The integer value of each level indexes ActionLevelIDList, kAITableID and the
		/// elecEnabledList in StartAuraEffect, and each of those has 8 entries. Max (8) has no
		/// entry, so adding a level means extending all three arrays in the same order.
		/// </summary>
		public enum ActionLevel : int
		{
			LevelA = 0,

			LevelB_1,
			LevelB_2,

			LevelC_1,
			LevelC_2,

			LevelD_1,
			LevelD_2,
			LevelD_3,

			Max,
		}

		/// <summary>
		/// Indexed by (int)CurrentActionLevel, this gives the boss-action set whose think modes
		/// UpdateActionLevel installs. LevelD_2 and LevelD_3 both map to the D2 set, so moving from
		/// D_2 to D_3 changes only the parameter table picked from kAITableID.
		/// </summary>
		readonly DataTableEnemyAIBossAction.ID[] ActionLevelIDList = new DataTableEnemyAIBossAction.ID[]
		{
			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_A1,

			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_B1,
			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_B2,

			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_C1,
			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_C2,

			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_D1,
			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_D2,

			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0003_A_LV1_D2,
		};
		/// <summary>
		/// Runs parallel to ActionLevelIDList. For example, LevelB_1 (index 1) uses the LV1 table
		/// and LevelB_2 (index 2) uses LV2, so the step after half health also brings in the next
		/// parameter table.
		/// </summary>
		readonly DataTableEnemyAIParameter.ID[] kAITableID = new DataTableEnemyAIParameter.ID[]
		{
			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV1,

			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV1,
			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV2,

			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV2,
			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV3,

			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV3,
			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV4,

			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0003_A_LV3,
		};

		/// <summary>
		/// The health ratio at which B_1 and C_1 advance. The 0.5 is overwritten by the layout's
		/// bossParameter.hpRatio in LayoutParameterInitialize, and the same value is handed to
		/// jointStruggleController.Start.
		/// </summary>
		float ThHpRatio = 0.5f;

		public ActionLevel CurrentActionLevel { get; set; }
		/// <summary>
		/// The level most recently applied by UpdateActionLevel. It is seeded with an out-of-range
		/// value so the first comparison always differs from CurrentActionLevel.
		/// </summary>
		ActionLevel lastActionLevel;
		/// <summary>
		/// Held so RegistActionLevelChangeEvent can hand the wait think a callback. It is only
		/// created when AIInitialize runs with fromPool false.
		/// </summary>
		ThinkKenshinWait thinkWait;

		/// <summary>
		/// Cos 45° is about 0.707. An absolute dot with the boss's up axis above this means the
		/// player lies within 45° of straight up or straight down.
		/// </summary>
		readonly float ThDpUD = Mathf.Cos(45f * Mathf.Deg2Rad);
		/// <summary>
		/// The same 45° cone, tested on the horizontal plane against the boss's forward axis to
		/// separate Forward/Back from Left/Right.
		/// </summary>
		readonly float ThDpFB = Mathf.Cos(45f * Mathf.Deg2Rad);

		/// <summary>
		/// Set by UpdatePlayerDirection each frame. The wait think reads it to choose a side attack
		/// at short range, and GetActInstance reads it to pick the mow variant.
		/// </summary>
		public enum TargetDirectionType : int
		{
			Left, Right, Forward, Back, Up, Down,
		}
		TargetDirectionType m_playerDirectionType = TargetDirectionType.Forward;
		Vector3 m_playerDirVector = Vector3.forward;
		float m_playerDistance;
		public Vector3 PlayerDirVector => m_playerDirVector;
		public float PlayerDistance => m_playerDistance;
		public TargetDirectionType PlayerDirectionType => m_playerDirectionType;

		/// <summary>
		/// The base initialization runs first. Drama actors then return before any think overrides
		/// or aim setup, so they keep the base behaviour.
		/// </summary>
		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);

			if (actor.dramaActor)
			{
				return;
			}

			// The think instances and the joint-struggle step callbacks are registered only when
			// fromPool is false; a pooled reinitialization skips this block.
			if (!fromPool)
			{
				// The wait think is kept in a field because its ChangeActionLevelCallback is the
				// hook through which half-health events fire later.
				thinkWait = new ThinkKenshinWait();
				OverrideThinkMode(ThinkMode.Wait, thinkWait);

				OverrideThinkMode(ThinkMode.GoHome,     new ThinkGoHomeCustom());
				OverrideThinkMode(ThinkMode.Trace,      new ThinkTraceCustom());
				OverrideThinkMode(ThinkMode.Confront,   new ThinkConfrontCustom());

				InitializeAfterAttackHitActionList(DataTableEnemyAIBossAction.ID.KENSHIN_AFTER_ATTACK_HIT);

				// Battle2nd sends the boss off with the leave combo, Battle3rd brings it back at a
				// mission point at LevelD_2, and Battle4th raises it to LevelD_3.
				jointStruggleController.SetStepTriggerFunc(JointStruggleController.Step.Battle2nd, OnJointStruggleEventBattle2nd);
				jointStruggleController.SetStepTriggerFunc(JointStruggleController.Step.Battle3rd, OnJointStruggleEventBattle3rd);
				jointStruggleController.SetStepTriggerFunc(JointStruggleController.Step.Battle4th, OnJointStruggleEventBattle4th);
			}

			// Head aim follows the target actor 1.25 units above its origin. With no target the
			// aim target is cleared.
			actor.secondaryAnimation.aimTarget = targetActor != null ? targetActor.transform : null;
			actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.25f;
			actor.secondaryAnimation.aimStart = true;

			// Visibility is set here and set again once on the next AIUpdate through this flag.
			isInitializeVisibleRequest = true;
			actor.secondaryAnimation.isVisible = true;
		}

		bool isInitializeVisibleRequest;

		/// <summary>
		/// The order matters. The direction is refreshed before any think reads it, and a level
		/// change is applied before base.AIUpdate so the active think already runs with the new
		/// table and action set.
		/// </summary>
		public override void AIUpdate(float deltaTime)
		{
			if (isInitializeVisibleRequest)
			{
				actor.secondaryAnimation.isVisible = true;
				isInitializeVisibleRequest = false;
			}

			UpdatePlayerDirection();

			if (IsNeedToChangeEventActionLevel())
			{
				var prevActionLevel = CurrentActionLevel;
				// IsNeedToChangeEventActionLevel only fires at B_1 or C_1, so this increment
				// yields B_2 or C_2. For example, at LevelB_1 with ThHpRatio 0.5 and health ratio
				// 0.48, the level becomes LevelB_2.
				CurrentActionLevel = (ActionLevel)((int)prevActionLevel + 1);
				// The attack and mission message for the new level are not sent here. They are
				// deferred to the wait think, which runs them once the boss is idle.
				RegistActionLevelChangeEvent(prevActionLevel, CurrentActionLevel);
			}

			UpdateActionLevel();

			base.AIUpdate(deltaTime);
		}

		/// <summary>
		/// Reads the summon layout's boss parameters. The cast assumes the layout is a
		/// LayoutParameterEnemySummon, and formLevel is cast straight to ActionLevel, so a
		/// formLevel of 5 starts the fight at LevelD_1.
		/// </summary>
		protected override void LayoutParameterInitialize()
		{
			LayoutParameterEnemySummon layoutParameter = actor.layoutParameter as LayoutParameterEnemySummon;

			ThHpRatio           = layoutParameter.bossParameter.hpRatio;
			// Enum.GetValues gives 9 members including Max, so this stores 9, a value no real
			// level has, which forces the UpdateActionLevel call below to apply the starting
			// level.
			lastActionLevel     = (ActionLevel)Enum.GetValues(typeof(ActionLevel)).Length;
			CurrentActionLevel  = (ActionLevel)layoutParameter.bossParameter.formLevel;
			UpdateActionLevel();

			// Only a fight that starts at LevelD_1 starts the joint-struggle sequence, using the
			// same health ratio threshold.
			if (CurrentActionLevel == ActionLevel.LevelD_1)
			{
				jointStruggleController.Start(ThHpRatio);
			}
		}

		/// <summary>
		/// Returns true only at B_1 or C_1 while the health ratio is at or below ThHpRatio. Once
		/// the level has advanced to B_2 or C_2 it returns false again, so each threshold causes a
		/// single step.
		/// </summary>
		bool IsNeedToChangeEventActionLevel()
		{
			if (CurrentActionLevel == ActionLevel.LevelB_1 || CurrentActionLevel == ActionLevel.LevelC_1)
			{
				if (actorParameter.hp.ratio <= ThHpRatio)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Does nothing unless the level changed since the last call. Otherwise it loads the
		/// parameter table, installs the level's think set without awaiting it, and points the
		/// forced-evacuation and comb-avoid helpers at the same set. A and B_1 get Light defence
		/// and every other level gets SuperMiddle.
		/// </summary>
		void UpdateActionLevel()
		{
			if (lastActionLevel != CurrentActionLevel)
			{
				lastActionLevel = CurrentActionLevel;
				int actionLevelIndex = EnumUtils.EnumToInt(CurrentActionLevel);

				SetupAITable(kAITableID[actionLevelIndex]);

				DataTableEnemyAIBossAction.ID nextThinkID = ActionLevelIDList[actionLevelIndex];
				OverrideThinkMode(nextThinkID).Forget();
				forceEvacuatedProc.ResettingEvacuateThinkMode(nextThinkID);
				avoidCombProc.ResettingThinkMode(nextThinkID);

				if (CurrentActionLevel == ActionLevel.LevelA || CurrentActionLevel == ActionLevel.LevelB_1)
				{
					actor.parameter.deffenceType = DamageProcessing.DeffenceType.Light;
				}
				else
				{
					actor.parameter.deffenceType = DamageProcessing.DeffenceType.SuperMiddle;
				}
			}
		}

		/// <summary>
		/// Only a step away from B_1 or C_1 queues a callback. The curr argument does not affect
		/// which callback is chosen.
		/// </summary>
		private void RegistActionLevelChangeEvent(ActionLevel prev, ActionLevel curr)
		{
			switch (prev)
			{
				case ActionLevel.LevelB_1:
					thinkWait.ChangeActionLevelCallback = ActionLevelChanged_LevelB;
					break;
				case ActionLevel.LevelC_1:
					thinkWait.ChangeActionLevelCallback = ActionLevelChanged_LevelC;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Runs from the wait think once the boss is idle. It switches to Attack15 and posts the
		/// half-health mission event from the boss's position.
		/// </summary>
		void ActionLevelChanged_LevelB()
		{
			base.RequestThinkMode(ThinkMode.Attack15, null);		// ここで攻撃15に移行
			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.Mission_BossEvent_HalfHP, 0, myPosition, actor, null));
		}
		/// <summary>
		/// Same as the B handler, but switches to Attack16 after the C threshold.
		/// </summary>
		void ActionLevelChanged_LevelC()
		{
			base.RequestThinkMode(ThinkMode.Attack16, null);		// ここで攻撃16に移行
			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.Mission_BossEvent_HalfHP, 0, myPosition, actor, null));
		}

		/// <summary>
		/// Only packets whose first reference is this actor or a joint-struggle data object are
		/// handled. They are forwarded to the active combo player, if one is running, and to the
		/// joint-struggle controller.
		/// </summary>
		protected override void ReceiveMessage(GameManagerMessage.Packet packet)
		{
			base.ReceiveMessage(packet);

			if (packet.argReference0 == actor || packet.argReference0 is JointStruggleController.Data)
			{
				ThinkAIActPlayer thinkPlayer = thinkModeActiveInstance as ThinkAIActPlayer;

				if (packet.id == DataTableMessage.ID.ActEventTrigger00)
				{
					// ActEventTrigger00 stops the aura when no combo player is active or when the
					// active one has reached its last act.
					if (thinkPlayer == null || thinkPlayer.IsLastActiveAct)
					{
						StopAuraEffect();
					}
				}

				thinkPlayer?.ReceiveMessage(packet);
				jointStruggleController.ReceiveMessage(packet);
			}
		}

		/// <summary>
		/// Fills the electric, fire, ice and stun condition gauges, then requests the current
		/// level's leave combo. The wait think later hides the boss once that combo has played.
		/// </summary>
		void OnJointStruggleEventBattle2nd()
		{
			var battleDefenseParameter = actor.parameter.battleDefenseParameter;
			battleDefenseParameter.conditionElectric.Full();
			battleDefenseParameter.conditionFire.Full();
			battleDefenseParameter.conditionIce.Full();
			battleDefenseParameter.conditionStun.Full();

			var thinkMode = FindThinkMode(ActionLevelIDList[EnumUtils.EnumToInt(CurrentActionLevel)], DataTableEnemyAIBossAction.ID.KENSHIN_COMB_LEAVE);
			base.RequestThinkMode(thinkMode, null);
		}

		/// <summary>
		/// Reactivates the boss, moves it to MissionPointPosition1 (the origin if that point is
		/// missing) and plays the enter combo. Setting LevelD_2 afterwards and applying it at once
		/// swaps in the D2 set and the LV4 table.
		/// </summary>
		void OnJointStruggleEventBattle3rd()
		{
			SetInactive(false);

			var pos = GameManager.Instance.MissionPointPosition1;
			actor.transform.localPosition = pos != null ? pos.transform.position : Vector3.zero;

			var thinkMode = FindThinkMode(ActionLevelIDList[EnumUtils.EnumToInt(CurrentActionLevel)], DataTableEnemyAIBossAction.ID.KENSHIN_COMB_ENTER);
			base.RequestThinkMode(thinkMode, null);

			CurrentActionLevel = ActionLevel.LevelD_2;
			UpdateActionLevel();
		}

		/// <summary>
		/// A boss with zero health stays at its current level. Otherwise it moves to LevelD_3 right
		/// away.
		/// </summary>
		void OnJointStruggleEventBattle4th()
		{
			if (actor.parameter.actorParameter.hp.IsZero())
			{
				return;
			}

			CurrentActionLevel = ActionLevel.LevelD_3;
			UpdateActionLevel();
		}

		/// <summary>
		/// Classifies the player as Up/Down first, then Forward/Back, then Left/Right. Example:
		/// player straight overhead gives dotUp 1, which is above 0.707, so Up. Player 30° above
		/// ahead gives dotUp 0.5, then dotForward 1, so Forward. Player level and 60° to the right
		/// gives dotForward 0.5 and dotRight about 0.87, so Right.
		/// </summary>
		void UpdatePlayerDirection()
		{
			// Uses the target actor's position when one is set, otherwise the shared player
			// position, so distance and direction are filled even with no target.
			var toPlayer = (targetActor != null ? targetPosition : AIBase.info.playerPosition) - myPosition;
			m_playerDistance = toPlayer.magnitude;
			m_playerDirVector = toPlayer / m_playerDistance;

			// The vertical test uses the boss's own up axis, while the horizontal tests project
			// onto world up.
			float dotUp = Vector3.Dot(m_playerDirVector, actor.transform.up);
			var dirOnPlane = Vector3.ProjectOnPlane(m_playerDirVector, Vector3.up).normalized;
			float dotForward = Vector3.Dot(dirOnPlane, Vector3.ProjectOnPlane(myForward, Vector3.up));
			float dotRight = Vector3.Dot(dirOnPlane, Vector3.ProjectOnPlane(myRight, Vector3.up));

			m_playerDirectionType = TargetDirectionType.Forward;
			if (Mathf.Abs(dotUp) > ThDpUD)
			{
				m_playerDirectionType = dotUp > 0f ? TargetDirectionType.Up : TargetDirectionType.Down;
				return;
			}
			if (Mathf.Abs(dotForward) > ThDpFB)
			{
				m_playerDirectionType = dotForward > 0f ? TargetDirectionType.Forward : TargetDirectionType.Back;
				return;
			}
			m_playerDirectionType = dotRight > 0f ? TargetDirectionType.Right : TargetDirectionType.Left;
		}

		/// <summary>
		/// Casts the private ThinkModeAct value (2051 or 2052) straight to ThinkMode, so these
		/// modes are addressed by number rather than by a named ThinkMode member.
		/// </summary>
		private void RequestThinkMode(ThinkModeAct mode, Action<IThinkBase> entryCallbac = null)
		{
			base.RequestThinkMode((ThinkMode)mode, entryCallbac);
		}

		private void RequestThinkModeForceEvacuated(ThinkModeAct mode, Action<IThinkBase> entryCallbac = null)
		{
			base.RequestThinkModeForceEvacuated((ThinkMode)mode, entryCallbac);
		}

		/// <summary>
		/// Maps a lottery result to a think request. Wait is requested only if not already active.
		/// Moves become a timed Confront, and only while idle shift is allowed. Attack01–16 map to
		/// the matching Attack think with the range group attached, and any other behaviour is
		/// ignored.
		/// </summary>
		private void RequestThinkMode(LotsBehavior behavior, AIRangeGroup group)
		{
			if (IsInGankBattle)
			{
				// During gank battles, an attack drawn while the boss is behind the camera is
				// turned into a sideways move.
				if (behavior >= LotsBehavior.Attack01 && behavior <= LotsBehavior.Attack16 && Utility.MoveStep.IsBehindCamera(this))
				{
					behavior = LotsBehavior.MoveSide;
				}
			}

			ThinkMode attackMode;
			switch (behavior)
			{
				case LotsBehavior.Wait:
					if (thinkModeActive != ThinkMode.Wait)
					{
						base.RequestThinkMode(ThinkMode.Wait, null);
					}
					return;

				case LotsBehavior.MoveForward:
				case LotsBehavior.MoveBack:
				case LotsBehavior.MoveSide:
					if (isIdleShift)
					{
						float behaviorTime = RangeParameterBehaviorTime(behavior, group);
						// ThinkMoveBase.OnEntry runs the callback before its navmesh search, so
						// actTime and movetype are already set when the strafe starts.
						base.RequestThinkMode(ThinkMode.Confront, think =>
						{
							var confront = think as ThinkConfrontCustom;
							confront.actTime = behaviorTime;
							confront.movetype = behavior;
						});
					}
					return;

				case LotsBehavior.Attack01: attackMode = ThinkMode.Attack01; break;
				case LotsBehavior.Attack02: attackMode = ThinkMode.Attack02; break;
				case LotsBehavior.Attack03: attackMode = ThinkMode.Attack03; break;
				case LotsBehavior.Attack04: attackMode = ThinkMode.Attack04; break;
				case LotsBehavior.Attack05: attackMode = ThinkMode.Attack05; break;
				case LotsBehavior.Attack06: attackMode = ThinkMode.Attack06; break;
				case LotsBehavior.Attack07: attackMode = ThinkMode.Attack07; break;
				case LotsBehavior.Attack08: attackMode = ThinkMode.Attack08; break;
				case LotsBehavior.Attack09: attackMode = ThinkMode.Attack09; break;
				case LotsBehavior.Attack10: attackMode = ThinkMode.Attack10; break;
				case LotsBehavior.Attack11: attackMode = ThinkMode.Attack11; break;
				case LotsBehavior.Attack12: attackMode = ThinkMode.Attack12; break;
				case LotsBehavior.Attack13: attackMode = ThinkMode.Attack13; break;
				case LotsBehavior.Attack14: attackMode = ThinkMode.Attack14; break;
				case LotsBehavior.Attack15: attackMode = ThinkMode.Attack15; break;
				case LotsBehavior.Attack16: attackMode = ThinkMode.Attack16; break;

				default:
					return;
			}

			// The range group is stored on the combo player, where OnAIActionEntry overrides and
			// actions such as AIActAttackStabAir read their range parameters.
			base.RequestThinkMode(attackMode, think => (think as ThinkAIActPlayer).rangeGroup = group);
		}

		/// <summary>
		/// Clears target detection. If idle shift is not allowed, the boss drops to Wait with an
		/// idle act. Otherwise it heads home unless it is already within 1 unit of spawn; for
		/// example, 0.8 units away gives a squared distance of 0.64, which is at most 1, so nothing
		/// happens.
		/// </summary>
		private void RequestThinkMode_TryGoHome()
		{
			IsFindTarget = false;
			if (!isIdleShift)
			{
				base.RequestThinkMode(ThinkMode.Wait, null);
				RequestIdleAct(DataTableAct.ID.IDLE, false);
				return;
			}

			float thHomeSqrDistance = 1f;
			if ((spawnPosition - myPosition).sqrMagnitude <= thHomeSqrDistance)
			{
				return;
			}

			base.RequestThinkMode(ThinkMode.GoHome, think => (think as ThinkGoHomeCustom).targetPosition = spawnPosition);
		}

		/// <summary>
		/// True after recovering from stun or ice. At short range this sends the boss to the centre
		/// instead of attacking.
		/// </summary>
		private bool IsRecoveredCondition => actor.parameter.isConditionRecoveredStun || actor.parameter.isConditionRecoveredIce;

		/// <summary>
		/// Blends the act-driven velocity toward newVelocity. Step 1 sets it outright, and callers
		/// often pass deltaTime times a rate, so a large frame time clamps to 1 instead of
		/// overshooting.
		/// </summary>
		private void SetActVelocity(Vector3 newVelocity, float step)
		{
			step = Mathf.Clamp01(step);
			actor.actPlayback.actVelocity = Vector3.Lerp(actor.actPlayback.actVelocity, newVelocity, step);
		}

		/// <summary>
		/// Vector3.Lerp clamps step to 0..1, so this blends the physics velocity the same way.
		/// </summary>
		private void SetRigidVelocity(Vector3 newVelocity, float step)
		{
			actor.unityRigidbody.velocity = Vector3.Lerp(actor.unityRigidbody.velocity, newVelocity, step);
		}

		private Vector3 actVelocity => actor.actPlayback.actVelocity;

		/// <summary>
		/// The mission's central point, or the world origin when none is set. Used as the high-jump
		/// landing spot and as the warp-to-centre target.
		/// </summary>
		private Vector3 FieldCentralPosition
		{
			get
			{
				var central = GameManager.Instance.MissionPointCentral;
				return central != null ? central.transform.position : Vector3.zero;
			}
		}

		/// <summary>
		/// Does nothing while the boss is hidden. Otherwise it plays or stops the electric aura
		/// according to the current level.
		/// </summary>
		protected override void StartAuraEffect()
		{
			if (!actor.secondaryAnimation.isVisible)
			{
				return;
			}

			// Indexed by level. B_2, C_2 and all three D levels play the effect, while A, B_1 and
			// C_1 stop it.
			bool[] elecEnabledList = new bool[] { false, false, true, false, true, true, true, true };
			var effect = actor.effect.effectClass as ActorEffectEnemyKenshin;
			if (effect != null)
			{
				if (elecEnabledList[EnumUtils.EnumToInt(CurrentActionLevel)])
				{
					effect.PlayElec();
				}
				else
				{
					effect.StopElec();
				}
			}
		}

		/// <summary>
		/// Passes whether the boss is in its dead act, but StopAuraEffectInternal only stops the
		/// electric effect.
		/// </summary>
		protected override void StopAuraEffect()
		{
			StopAuraEffectInternal(actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead));
		}

		private void StopAuraEffectInternal(bool bStopDark = false)
		{
			(actor.effect.effectClass as ActorEffectEnemyKenshin)?.StopElec();
		}

		/// <summary>
		/// Turns the boss at most rotDegree per call toward an upright look at the direction, but
		/// returns the full target rotation rather than the one applied. For example, 45°/s at a
		/// 0.016 s frame turns 0.72°.
		/// </summary>
		protected Quaternion RotateTo(Vector3 direction, float rotDegree)
		{
			var targetRotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
			actor.gameObject.transform.rotation = Quaternion.RotateTowards(actor.gameObject.transform.rotation, targetRotation, rotDegree);
			return targetRotation;
		}

		/// <summary>
		/// With no target actor this returns the current rotation and leaves the boss as it is.
		/// Otherwise it turns only around the vertical axis.
		/// </summary>
		protected Quaternion RotateToPlayer(float rotDegree)
		{
			if (targetActor == null)
			{
				return actor.transform.rotation;
			}
			return RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
		}

		/// <summary>
		/// Expresses a world direction in the boss's local frame (x = right, z = forward) and
		/// blends the animation parameter toward it. For example, a direction equal to myRight
		/// gives (1, 0, 0), and a step of 0.3 moves 30% of the way.
		/// </summary>
		protected void MoveTo(Vector3 direction, float step)
		{
			var actParameter = new Vector3(Vector3.Dot(direction, myRight), 0f, Vector3.Dot(direction, myForward));
			actParameter = Vector3.Lerp(actor.actPlayback.actParameter, actParameter, step);
			actor.actPlayback.SetActParameter(actParameter);
		}

		/// <summary>
		/// Plays one boss-action combo act by act. It also collects spear gimmicks that acts spawn
		/// and fires or removes them at launch events and at exit.
		/// </summary>
		public class ThinkAIActPlayer : ThinkAIActPlayerBase<AIEnemyBossKenshin>
		{
			/// <summary>
			/// Spawn requests arrive as messages and are started one per OnUpdate, so a burst of
			/// requests is spread over frames.
			/// </summary>
			protected Queue<SpawnGimmickData>   spawnDataArray          = new Queue<SpawnGimmickData>(20);
			/// <summary>
			/// Spears whose setup has finished, in spawn order. A launch event fires the oldest
			/// one, and OnExit empties the queue.
			/// </summary>
			protected Queue<Actor>              spearArray              = new Queue<Actor>(20);
			/// <summary>
			/// Written by the RequestThinkMode entry callback. It stays default when a combo is
			/// entered some other way.
			/// </summary>
			public    AIRangeGroup              rangeGroup;

			public ThinkAIActPlayer(DataTableEnemyAIBossAction.ID id) : base(id) {}

			/// <summary>
			/// Index of the last non-NONE entry in the act list. For example, [A, B, NONE] gives 1.
			/// Compared with the current index to detect the final act.
			/// </summary>
			int lastActIndex            = -1;
			int firstAtkIndex           = -1;

			public bool IsLastActiveAct => AiActIdListIndex == lastActIndex;

			/// <summary>
			/// Returns null for an index past the list, for NONE, or for an ID not registered in
			/// AIActionList. The instances returned come from the boss's shared AIActionList.
			/// </summary>
			protected override IAIAction GetActInstance(int index)
			{
				if (index < AiActIdList.Length)
				{
					var aiActionID = AiActIdList[index];
					if (aiActionID != DataTableEnemyAIBossAction.ID.NONE)
					{
						// MOW_FLR is a placeholder resolved at play time: Forward, Left and Right
						// use their own mows.
						if (aiActionID == DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_FLR)
						{
							switch (ai.PlayerDirectionType)
							{
								case TargetDirectionType.Forward:
									aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F;
									break;
								case TargetDirectionType.Left:
									aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L;
									break;
								case TargetDirectionType.Right:
									aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R;
									break;
								default:
									// For Back, Up and Down a second test decides. A dot with
									// forward above 0.71 gives F, otherwise a player on the left
									// side (negative dot with right) gives L and anything else
									// gives R.
									if (Vector3.Dot(ai.PlayerDirVector, ai.myForward) > 0.71f)
									{
										aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F;
									}
									else if (Vector3.Dot(ai.PlayerDirVector, ai.myRight) < 0f)
									{
										aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L;
									}
									else
									{
										aiActionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R;
									}
									break;
							}
						}

						if (ai.AIActionList.TryGetValue(aiActionID, out IAIAction aiAction))
						{
							return aiAction;
						}
					}
				}

				return null;
			}

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				// Both indices are recomputed on each entry because the act list is read fresh for
				// each run of the combo.
				lastActIndex    = Array.FindLastIndex(AiActIdList, id => id != DataTableEnemyAIBossAction.ID.NONE);
				firstAtkIndex   = Array.FindIndex(AiActIdList,    id => ai.AIActionList.TryGetValue(id, out IAIAction act) && act.ActType == IAIAction.ActionType.Attack);
			}

			public override void OnUpdate(float deltaTime)
			{
				base.OnUpdate(deltaTime);

				// At most one spawn starts per frame. SpawnGimmick runs on without being awaited
				// and adds the spear to spearArray when it is ready.
				if (spawnDataArray.Count > 0)
				{
					SpawnGimmick(spawnDataArray.Dequeue()).Forget();
				}
			}

			public override void OnExit()
			{
				// If the boss leaves the combo dead, damaged, stunned or down, the waiting spears
				// are vanished. Otherwise each is fired with a random offset (x from -3 to 3, y
				// from 0.5 to 2, z 0).
				bool bDeadState = ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) ||
								  ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeStun) || ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown);
				while (spearArray.Count > 0)
				{
					var spear = spearArray.Dequeue();
					if (bDeadState)
					{
						VanishSpearGimmick(spear);
						continue;
					}

					var offset = new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(0.5f, 2f));
					FireSpearGimmick(spear, offset);
				}

				base.OnExit();
			}

			/// <summary>
			/// Launch events fire the oldest ready spear, and only during the combo's last act.
			/// Spawn events are queued only when they carry a parameter array, name the
			/// GIMMICK_ENMY_004 actor, arrive during the first act, and the level is C_2 or later.
			/// </summary>
			public virtual void ReceiveMessage(in GameManagerMessage.Packet packet)
			{
				switch (packet.id)
				{
					case DataTableMessage.ID.ActEventGimmickLaunch:
					{
						if (IsLastActiveAct)
						{
							if (spearArray.Count > 0)
							{
								var actor = spearArray.Dequeue();
								FireSpearGimmick(actor, packet.argVector3);
							}
						}
						break;
					}
					case DataTableMessage.ID.ActEventGimmickSpawn:
					{
						if (packet.argReference1 != null)
						{
							var spawnData = new SpawnGimmickData(packet);
							var gimmickActorID = spawnData.Param.gimmickActorID;
							if (gimmickActorID == DataTableActor.ID.GIMMICK_ENMY_004 && AiActIdListIndex == 0 && ai.CurrentActionLevel >= ActionLevel.LevelC_2)
							{
								spawnDataArray.Enqueue(spawnData);	// キューに投げる（自動のキューシステムでUpdateから呼ばれて読まれる。）
							}
						}
						break;
					}
				}
			}

			/// <summary>
			/// Creates the gimmick, forces it to idle, then polls each Update until its brain
			/// reports ready. Only gimmicks with a spear brain get their move type set and join
			/// spearArray, after one more frame if playback has not started.
			/// </summary>
			protected virtual async UniTaskVoid SpawnGimmick(SpawnGimmickData spawnData)
			{
				var actor = await ActPlaybackGimmickSpwan.Create(ai.actor, spawnData.Param);
				if (actor.actPlayback != null)
				{
					actor.actPlayback.RequestAct(DataTableAct.ID.IDLE, force: true);
				}
				while (actor.brain.isReady == false)
				{
					await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
				}

				var brainClass = actor.brain.brainClass as ActorBrainGimmickSpear;
				if(brainClass != null)
				{
					brainClass.InitializeMoveType(spawnData.Param.initializeActID);
					if (actor.actPlayback.isPlaybackStart == false)
					{
						await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
					}

					spearArray.Enqueue(actor);
				}
			}

			/// <summary>
			/// 槍を動かす
			/// </summary>
			private void FireSpearGimmick(Actor actor, Vector3 offset)
			{
				// A destroyed or null actor is skipped through Unity's object truth test. Only a
				// spear still in its idle act is fired, so one that is already moving is not fired
				// twice.
				if (actor)
				{
					if (actor.brain.brainClass is ActorBrainGimmickSpear brainClass)
					{
						var id = actor.actPlayback.activeActID;
						if (id == DataTableAct.ID.IDLE)
						{
							brainClass.Fire(offset);
						}
					}
				}
			}

			/// <summary>
			/// Uses the same idle-only rule as FireSpearGimmick, but removes the spear instead of
			/// launching it.
			/// </summary>
			private void VanishSpearGimmick(Actor actor)
			{
				if (actor)
				{
					if (actor.brain.brainClass is ActorBrainGimmickSpear brainClass)
					{
						var id = actor.actPlayback.activeActID;
						if (id == DataTableAct.ID.IDLE)
						{
							brainClass.VanishForce();
						}
					}
				}
			}

			/// <summary>
			/// Keeps the message's parameter array and index instead of copying the element. Param
			/// returns a ref into that array, so reads go to the array's own element.
			/// </summary>
			public struct SpawnGimmickData
			{
				int actArrayIndex;
				ActPlaybackGimmickSpwan.Parameter[] paramArray;
				public ref ActPlaybackGimmickSpwan.GimmickSpwanParameter Param => ref paramArray[actArrayIndex].gimmickSpwanParameter;

				public SpawnGimmickData(in GameManagerMessage.Packet packet)
				{
					actArrayIndex   = packet.argInt;
					paramArray      = (ActPlaybackGimmickSpwan.Parameter[])packet.argReference1;
				}
			}
		}

		/// <summary>
		/// The warp action is one shared instance in AIActionList, so every combo that uses it
		/// rewrites its target first. This one sends it to the field centre.
		/// </summary>
		public class ThinkAIActPlayer_CombWarp : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombWarp(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_WARP) : base(actionID) {}

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				if (ai.AIActionList.TryGetValue(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP, out IAIAction aiAction))
				{
					var instance = aiAction as AIEnemyBossKenshin.AIActMoveWarp;
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
					instance.TargetLocation = ai.FieldCentralPosition;
				}
			}
		}

		/// <summary>
		/// Set as each act starts, so the warp gets this combo's target even if another combo used
		/// it before. It lands above the player; for example, Attack06Params[0] = 8 gives the
		/// player position plus (0, 8, 0).
		/// </summary>
		public class ThinkAIActPlayer_CombMowLRWrpPL : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombMowLRWrpPL(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL) : base(actionID) {}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActMoveWarp instance)
				{
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.PlayerOffset;
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.TargetLocation = Vector3.up * rangeData.Attack06Params[0];
				}
			}
		}

		/// <summary>
		/// Same setup as the MOWLR_WRP_PL combo: the warp lands above the player by
		/// Attack06Params[0].
		/// </summary>
		public class ThinkAIActPlayer_CombMowLR_WrpPL3 : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombMowLR_WrpPL3(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL3) : base(actionID){}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActMoveWarp instance)
				{
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.PlayerOffset;
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.TargetLocation = Vector3.up * rangeData.Attack06Params[0];
				}
			}
		}

		/// <summary>
		/// Sets the shared warp when the combo is entered rather than when the warp act starts. The
		/// offset above the player is fixed then, while the player position is read when the warp
		/// begins.
		/// </summary>
		public class ThinkAIActPlayer_CombStbMowWrpPL : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombStbMowWrpPL(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_MOW_WRP_PL) : base(actionID) {}
			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				if (ai.AIActionList.TryGetValue(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP, out IAIAction aiAction))
				{
					var instance = aiAction as AIEnemyBossKenshin.AIActMoveWarp;
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.PlayerOffset;
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.TargetLocation = Vector3.up * rangeData.Attack06Params[0];
				}
			}
		}

		/// <summary>
		/// Warps sideways toward whichever side the target is on, by SideParams[1]. For example,
		/// target on the left and SideParams[1] = 6 puts the landing 6 units along -myRight from
		/// the boss.
		/// </summary>
		public class ThinkAIActPlayer_CombMowWrp : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombMowWrp(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOW_WRP) : base(actionID) {}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActMoveWarp instance)
				{
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
					var atkDir = Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myRight) < 0f ? -ai.myRight : ai.myRight;
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.TargetLocation = ai.myPosition + atkDir * rangeData.SideParams[1];
				}
			}
		}

		/// <summary>
		/// Each air stab in this combo rises by the range's Attack05Params[0] before diving.
		/// </summary>
		public class ThinkAIActPlayer_CombStba : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombStba(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA) : base(actionID) {}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActAttackStabAir instance)
				{
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.RiseHeight = rangeData.Attack05Params[0];
				}
			}
		}

		/// <summary>
		/// Like the StbMowWrpPL combo, this sets the warp above the player when the combo is
		/// entered.
		/// </summary>
		public class ThinkAIActPlayer_CombPL : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombPL(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_PL) : base(actionID) {}

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);

				if (ai.AIActionList.TryGetValue(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP, out IAIAction aiAction))
				{
					var instance = aiAction as AIEnemyBossKenshin.AIActMoveWarp;
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.PlayerOffset;
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.TargetLocation = Vector3.up * rangeData.Attack06Params[0];
				}
			}
		}

		/// <summary>
		/// The act index selects the setup, so the combo's act list must match this order: air
		/// stab, warp, air stab. The first stab rises by Attack05Params[0], the warp lands the same
		/// height above the current position, and the second stab dives with no extra rise.
		/// </summary>
		public class ThinkAIActPlayer_CombStbaWrpStba : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombStbaWrpStba(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_WRP_STBA) : base(actionID) {}

			enum ActIndex
			{
				StbAir1 = 0,
				Wrp,
				StbAir2,
			}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				var rangeData = ai.RangeParameter(rangeGroup);
				switch ((ActIndex)index)
				{
					case ActIndex.StbAir1:
					{
						var instance = aiAction as AIEnemyBossKenshin.AIActAttackStabAir;
						instance.RiseHeight = rangeData.Attack05Params[0];
						break;
					}
					case ActIndex.Wrp:
					{
						var instance = aiAction as AIEnemyBossKenshin.AIActMoveWarp;
						instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
						instance.TargetLocation = ai.myPosition + Vector3.up * rangeData.Attack05Params[0];
						break;
					}
					case ActIndex.StbAir2:
					{
						var instance = aiAction as AIEnemyBossKenshin.AIActAttackStabAir;
						instance.RiseHeight = 0f;
						break;
					}
				}
			}
		}

		public class ThinkAIActPlayer_CombStbaMow : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombStbaMow(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_MOWLR) : base(actionID) {}

			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActAttackStabAir instance)
				{
					var rangeData = ai.RangeParameter(rangeGroup);
					instance.RiseHeight = rangeData.Attack05Params[0];
				}
			}
		}

		public class ThinkAIActPlayer_CombStbWrp3PL : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombStbWrp3PL(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBWRP3_PL) : base(actionID) {}

			enum ActIndex
			{
				Stb1 = 0,
				Wrp1,
				Stb2,
				Wrp2,
				Stb3,
				Wrp3,
				Plunge,
			}

			/// <summary>
			/// Recorded at combo entry so the first two warps return to where the sequence began,
			/// whatever the stabs moved in between.
			/// </summary>
			Vector3 startPos = Vector3.zero;

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				startPos = ai.myPosition;
			}
			/// <summary>
			/// Only warp acts are touched; the stab acts at indices 0, 2 and 4 keep their own
			/// setup. The third warp lands above the target by Attack06Params[0] for the final
			/// plunge.
			/// </summary>
			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActMoveWarp instance)
				{
					switch ((ActIndex)index)
					{
						case ActIndex.Wrp1:
						{
							instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
							instance.TargetLocation = startPos;
							break;
						}
						case ActIndex.Wrp2:
						{
							instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
							instance.TargetLocation = startPos;
							break;
						}
						case ActIndex.Wrp3:
						{
							instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;
							var rangeData = ai.RangeParameter(rangeGroup);
							instance.TargetLocation = ai.targetPosition + Vector3.up * rangeData.Attack06Params[0];
							break;
						}
					}
				}
			}
		}

		public class ThinkAIActPlayer_CombMowLRWrpMowF : ThinkAIActPlayer
		{
			public ThinkAIActPlayer_CombMowLRWrpMowF(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_HARD) : base(actionID) {}

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
			}

			enum ActIndex
			{
				MowL = 0,
				MowR,
				Wrp,
				MowF,
			}

			/// <summary>
			/// Only the warp at index 2 is set up. The landing starts from the target and goes 80%
			/// of min(distance, shortRange) along a direction built from the camera's horizontal
			/// forward; for example, shortRange 5 and distance 3 give 2.4 units. With no target,
			/// the length is from the boss along the camera forward.
			/// </summary>
			protected override void OnAIActionEntry(int index, IAIAction aiAction)
			{
				if (aiAction is AIEnemyBossKenshin.AIActMoveWarp instance && index == (int)ActIndex.Wrp)
				{
					instance.LocationType = AIEnemyBossKenshin.AIActMoveWarp.TargetLocationType.World;

					var startPosition   = ai.myPosition;
					var targetLength    = ai.aiTableRecord.shortRange;
					var dirPlayer       = Vector3.ProjectOnPlane(WorldObjects.Instance.camera.transform.forward, Vector3.up).normalized;

					if (ai.targetActor != null)
					{
						startPosition       = ai.targetPosition;
						targetLength        = Mathf.Min(ai.PlayerDistance, ai.aiTableRecord.shortRange);

						// For a player target the camera forward is tilted toward one side of the
						// boss. Any other target uses that target's forward.
						if (ai.targetActor.actorType == DataTableActorType.ID.PLAYER)
						{
							var atkDir = Vector3.Dot(ai.PlayerDirVector, ai.targetRight) < 0f ? -ai.myRight : ai.myRight;
							dirPlayer = (dirPlayer + atkDir).normalized;
						}
						else
						{
							dirPlayer = ai.targetForward;
						}
					}

					instance.TargetLocation = startPosition + dirPlayer.normalized * targetLength * 0.8f;
				}
			}
		}

		/// <summary>
		/// The first local state requests the first act and moves on. After that, the think exits
		/// to ThinkModeExit as soon as the playing act is not in actIdArray, and only while it is
		/// does UpdateInternal run.
		/// </summary>
		private abstract class ThinkBaseClass : ThinkBase<AIEnemyBossKenshin>
		{
			protected DataTableAct.ID[] actIdArray;

			protected virtual ThinkMode ThinkModeExit => ThinkMode.Wait;

			public override void OnUpdate(float deltaTime)
			{
				if (localStateActive == 0)
				{
					ai.RequestIdleAct(actIdArray[0], false);
					RequestNextLocalState();
					return;
				}

				if (!ai.actor.actPlayback.isActiveAct(actIdArray))
				{
					ai.RequestThinkMode(ThinkModeExit, null);
					return;
				}

				UpdateInternal(deltaTime);
			}

			protected virtual void UpdateInternal(float deltaTime) {}
		}

		/// <summary>
		/// The boss's idle state and main decision point. Besides choosing the next move, it
		/// delivers the queued level-change event and drives the joint-struggle steps.
		/// </summary>
		private class ThinkKenshinWait : ThinkWait
		{
			public Action ChangeActionLevelCallback = null;

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				if (ai is AIEnemyBossKenshin instance)
				{
					// The aura is not restarted during Battle2nd, when this state only plays the
					// leave combo and hides the boss.
					if (instance.jointStruggleController.currentStep != JointStruggleController.Step.Battle2nd)
					{
						instance.StartAuraEffect();
					}
				}
			}

			public override void OnExit()
			{
				// A pending level-change callback is dropped when the wait think exits, so it runs
				// only if the boss reaches it during this stay.
				ChangeActionLevelCallback = null;
			}

			/// <summary>
			/// Checks run in priority order, and each one that acts returns: idle shift allowed,
			/// not in an after-hit act, queued level change, joint-struggle progress, Battle2nd
			/// leave, active range, target detection, then the lottery.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				base.OnUpdate(deltaTime);

				AIEnemyBossKenshin instance = ai as AIEnemyBossKenshin;
				if (instance.isIdleShift == false)
				{
					return;
				}

				if (instance.IsInAfterAttackHitAct())
				{
					return;
				}

				if (ChangeActionLevelCallback != null)
				{
					ChangeActionLevelCallback.Invoke();
					ChangeActionLevelCallback = null;
					return;
				}

				if (instance.jointStruggleController.DoProgress())
				{
					return;
				}

				// 第二形態の行動
				if (instance.jointStruggleController.currentStep == AIEnemyBossKenshin.JointStruggleController.Step.Battle2nd)
				{
					// The leave combo is requested once. When Wait is entered again after it has
					// played, the aura stops, the boss is hidden and made inactive, and it stays
					// so until Battle3rd.
					var nextThink = instance.FindThinkMode(instance.ActionLevelIDList[EnumUtils.EnumToInt(instance.CurrentActionLevel)], DataTableEnemyAIBossAction.ID.KENSHIN_COMB_LEAVE);
					if (instance.thinkModeOld != nextThink)
					{
						instance.RequestThinkMode(nextThink, null);
					}
					else
					{
						instance.StopAuraEffectInternal(true);

						if (instance.actor.secondaryAnimation.isVisible)
						{
							instance.actor.secondaryAnimation.isVisible = false;
						}

						instance.SetInactive(true);
					}
					return;
				}

				// 行動範囲外にいるとき
				if (!instance.IsValidActiveRange())
				{
					instance.RequestThinkMode_TryGoHome();
					return;
				}

				// プレイヤー未検出時に検出チェック
				if (instance.IsFindTarget == false)
				{
					// Until a target has been found, the boss keeps waiting here each frame.
					// Finding one sets IsFindTarget, and that skips this check later.
					if (instance.SearchIsWithIn(AIBase.info.targetList, 1f))
					{
						instance.IsFindTarget = true;
					}
					else
					{
						return;
					}
				}

				// 行動抽選
				LotsBehavior thinkTarget = instance.CurrentAILotsBehavior(instance.m_playerDistance, out AIRangeGroup eragegroup);
				switch (eragegroup)
				{
					case AIRangeGroup.Short:
						// At short range, a boss just recovered from a condition retreats to the
						// centre. A player to the left or right gets the side attack, and only
						// otherwise does the lottery result apply.
						if (instance.IsRecoveredCondition)
						{
							instance.RequestThinkModeForceEvacuated(ThinkModeAct.Short_MoveCenter);
						}
						else if (instance.PlayerDirectionType == TargetDirectionType.Left || instance.PlayerDirectionType == TargetDirectionType.Right)
						{
							instance.RequestThinkMode(ThinkModeAct.Short_AttackSide, null);
						}
						else
						{
							instance.RequestThinkMode(thinkTarget, eragegroup);
						}
						break;

					case AIRangeGroup.Middle:
						instance.RequestThinkMode(thinkTarget, eragegroup);
						break;

					case AIRangeGroup.Long:
						instance.RequestThinkMode(thinkTarget, eragegroup);
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Walks the navmesh path toward targetPosition, or toward targetActor if set. The MOVE act
		/// drives the animation, and the think ends when the goal is within thDistance.
		/// </summary>
		private abstract class ThinkMoveBase : ThinkBaseClass
		{
			public Vector3 targetPosition { get; set; } = Vector3.zero;
			public float targetLength { get; set; } = 1f;
			public float targetLengthSlowDown { get; set; } = 1.5f;
			public Actor targetActor = null;

			/// <summary>
			/// Serves both as the arrival radius and as the blend step for direction and speed in
			/// UpdateMove.
			/// </summary>
			protected const float thDistance = 0.3f;

			protected const float kRotationAnglePerSeconds = 45f;
			public const float MoveVelocityVal = 5f;

			protected abstract void TryNextThink(float deltaTime);

			public ThinkMoveBase()
			{
				actIdArray = new[]
				{
					DataTableAct.ID.MOVE,
				};
			}
			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// The entry callback runs first so a caller such as GoHome can set targetPosition
				// before the navmesh search starts.
				entryCallback?.Invoke(this);

				ai.NavMeshSearchEnable();
				ai.NavMeshSearch(ai.myPosition, targetPosition, 0.2f, 0f);
				ai.StartAuraEffect();
			}

			public override void OnExit()
			{
				ai.NavMeshSearchEnable(false);
			}

			protected override void UpdateInternal(float deltaTime)
			{
				if (UpdateMove(deltaTime))
				{
					TryNextThink(deltaTime);
				}
				else // ゴール到着
				{
					ai.RequestThinkMode(ThinkModeExit, null);
				}
			}

			/// <summary>
			/// Re-plans each frame and heads for the next path point at 5 units/s. Returns false,
			/// so the think ends, only when that point is the goal and closer than 0.3; for
			/// example, a goal 0.2 away stops the move. With no next point it keeps returning true.
			/// </summary>
			protected virtual bool UpdateMove(float deltaTime)
			{
				if (targetActor != null)
				{
					targetPosition = targetActor.transform.position;
				}

				bool increment = true;

				ai.NavMeshSearch(ai.myPosition, targetPosition, 0.2f, 1f);

				// 次ポイントがあるかどうか
				if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition))
				{
					var selfToNextvec = nextPosition - ai.myPosition;
					var dist = selfToNextvec.magnitude;

					var dir = selfToNextvec / dist;

					if (ai.NavMeshSearchIsGoalTarget() && dist < thDistance)
					{
						increment = false;
					}
					else
					{
						var smoothness = thDistance;
						ai.MoveTo(dir,                              smoothness);
						ai.SetActVelocity(dir * MoveVelocityVal,    smoothness);
					}
				}
				return increment;
			}
		}

		private class ThinkGoHomeCustom : ThinkMoveBase
		{
			/// <summary>
			/// While walking home, the boss stops and goes back to Wait once it is inside both
			/// active ranges and finds a target within its search range.
			/// </summary>
			protected override void TryNextThink(float deltaTime)
			{
				//  行動範囲チェック
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (ai.InSearchRangePlayer() && ai.SearchIsWithIn(AIBase.info.targetList, 1f))
					{
						ai.IsFindTarget = true;
						ai.RequestThinkMode(ThinkModeExit, null);
					}
				}
			}
		}

		private class ThinkTraceCustom : ThinkMoveBase
		{
			/// <summary>
			/// Leaving either active range turns the chase into a trip home, and reaching attack
			/// range ends it.
			/// </summary>
			protected override void TryNextThink(float deltaTime)
			{
				// 行動範囲チェック
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (ai.InAttackRange())
					{
						ai.RequestThinkMode(ThinkModeExit, null);
					}
				}
				else
				{
					ai.RequestThinkMode(ThinkMode.GoHome, null);
				}
			}
		}

		/// <summary>
		/// Strafes in the direction drawn by the lottery for actTime seconds while turning to face
		/// the player.
		/// </summary>
		private class ThinkConfrontCustom : ThinkMoveBase
		{
			public float actTime = 1f;
			private Vector3 moveDirectionPow = Vector3.zero;
			private Vector3 moveDirection = Vector3.zero;
			private Utility.MoveStep moveStep = new Utility.MoveStep();

			private Utility.DirectionType dirType;
			public LotsBehavior movetype
			{
				// Converts the drawn behaviour into a movement direction when the think is
				// requested, using the boss's current state.
				set { dirType = Utility.MoveStep.CreateDirectionType(value, ai); }
			}
			float timer = 0f;

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				base.OnEntry(entryCallback);
				timer = 0f;
				moveDirectionPow = Vector3.zero;
				moveDirection = Vector3.zero;
			}
			public override void OnExit()
			{
				ai.SetActVelocity(Vector3.zero, 1f);
				base.OnExit();
			}
			public override void OnUpdate(float deltaTime)
			{
				// On the first local state this starts the move act, prepares the step easing and
				// picks a unit direction in the boss's local frame. Then it falls through to the
				// base state handling.
				if (localStateActive == 0)
				{
					ai.RequestIdleAct(actIdArray[0]);
					moveStep.SetupMoveStep(dirType, ai.activeActID != actIdArray[0]);
					switch (dirType)
					{
						case Utility.DirectionType.Forward: moveDirectionPow = Vector3.forward; break;
						case Utility.DirectionType.Back:    moveDirectionPow = Vector3.back;    break;
						case Utility.DirectionType.Left:    moveDirectionPow = Vector3.left;    break;
						case Utility.DirectionType.Right:   moveDirectionPow = Vector3.right;   break;

						default: moveDirectionPow = Vector3.zero; break;
					}
				}

				base.OnUpdate(deltaTime);
			}

			/// <summary>
			/// Always returns true, so the strafe ends only through TryNextThink. A Wait direction
			/// just eases the move parameter to zero.
			/// </summary>
			protected override bool UpdateMove(float deltaTime)
			{
				// 停止
				if (dirType == Utility.DirectionType.Wait)
				{
					if (moveStep.Step < 1f)
					{
						float step = moveStep.UpdateMoveStep(deltaTime);
						ai.MoveTo(Vector3.zero, step);
					}
					return true;
				}

				// 移動方向決定
				targetPosition = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
				if (ai.NavMeshSearch(ai.myPosition, targetPosition, 0.2f, 1f))
				{
					if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition))
					{
						moveDirection = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);
						moveStep.MoveStepResetOnce();
					}
				}

				// 移動
				if (moveStep.Step < 1f && moveDirection.sqrMagnitude > 0.01f)
				{
					// 移動処理
					float step = moveStep.UpdateMoveStep(deltaTime);
					Vector3 nextMovePath = moveDirection.normalized;
					ai.MoveTo(nextMovePath, step);
					ai.SetActVelocity(nextMovePath * MoveVelocityVal, step);
				}

				// ターゲットローカルマトリクスを更新
				ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);

				return true;
			}

			/// <summary>
			/// For example, actTime 1.5 at 60 fps leaves after about 90 frames. Leaving either
			/// active range ends it at once.
			/// </summary>
			protected override void TryNextThink(float deltaTime)
			{
				timer += deltaTime;
				// 行動範囲チェック
				if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
				{
					if (timer > actTime)
					{
						ai.RequestThinkMode(ThinkModeExit, null);
					}
				}
				else
				{
					ai.RequestThinkMode(ThinkModeExit, null);
				}
			}
		}

		/// <summary>
		/// A do-nothing action used directly for attacks that need no code beyond their table acts.
		/// It is also the base for the scripted actions below.
		/// </summary>
		public class AIActBaseClass : AIActBase<AIEnemyBossKenshin>
		{
			public AIActBaseClass(DataTableEnemyAIBossAction.ID aiActionId, IAIAction.ActionType actionType = IAIAction.ActionType.Idle) : base(aiActionId, actionType) { }

			public override void OnEntry()  {}
			public override void OnExit()   {}
			public override void OnUpdate(float deltaTime) {}
		}

		private class AIActMoveSideStep : AIActBaseClass
		{
			public AIActMoveSideStep(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDESTEP) : base(actionID) {}

			/// <summary>
			/// Runs left when the player is on the target's left side and right otherwise, by
			/// replacing the first act ID.
			/// </summary>
			public override void OnEntry()
			{
				var RunDir = Vector3.Dot(ai.PlayerDirVector, ai.targetRight) < 0f;
				actIdArray[0] = RunDir ? DataTableAct.ID.MOVE_RUN_L_LOOP : DataTableAct.ID.MOVE_RUN_R_LOOP;
			}
			public override void OnUpdate(float deltaTime) {}
			public override void OnExit() {
				ai.SetActVelocity(Vector3.zero, 1f);
				base.OnExit();
			}
		}

		/// <summary>
		/// A two-phase sideways teleport: hide during WarpOut, then reappear at the chosen spot
		/// during WarpIn.
		/// </summary>
		private class AIActMoveSideWarp : AIActBaseClass
		{
			enum ActionState
			{
				WarpOut = 0,
				WarpIn,
			}

			private bool isTargeted = false;
			private float StepLength = 5f;
			private Vector3 TargetPos = Vector3.zero;
			
			public AIActMoveSideWarp(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDEWARP) : base(actionID) { }

			public override void OnEntry()
			{
				// The step length comes from the current range group's Attack12Params[0]. The
				// destination sits to the side of the boss on the player's side.
				var rangeData = ai.RangeParameter((think as ThinkAIActPlayer).rangeGroup);
				StepLength = rangeData.Attack12Params[0];

				var atkDir = Vector3.Dot(ai.PlayerDirVector, ai.targetRight) < 0f ? -ai.myRight : ai.myRight;
				TargetPos = ai.myPosition + atkDir * StepLength;

				ai.NavMeshSearchEnable();
				ai.NavMeshSearch(ai.myPosition, TargetPos);
				isTargeted = false;
			}

			public override void OnUpdate(float deltaTime)
			{
				// When WarpOut reaches its inner state the boss is hidden and the aura stops.
				// Until then the navmesh is polled, and the target snaps to the first path point
				// that is the goal, which keeps it on the walkable surface.
				if (IsActiveAct(this.ActID<ActionState>(ActionState.WarpOut)))
				{
					if (ai.actor.secondaryAnimation.isVisible && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
					{
						ai.actor.secondaryAnimation.isVisible = false;
						ai.StopAuraEffectInternal(true);
					}
					else if (isTargeted == false)
					{
						ai.NavMeshSearch(ai.myPosition, TargetPos);
						if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition) && ai.NavMeshSearchIsGoalTarget())
						{
							TargetPos = nextPosition;
							isTargeted = true;
						}
					}
				}

				if (IsActiveAct(this.ActID<ActionState>(ActionState.WarpIn)))
				{
					if (IsTriggerAct())
					{
						// ワープ先に壁があるか？
						var origin = ai.myPosition;
						origin.y += 1f;
						var goalPos = TargetPos;
						goalPos.y += 1f;
						var vec = goalPos - origin;

						var dir = vec.normalized;
						var length = vec.magnitude;
						LayerMask mask = 524801;
						if (RayCast3D.Raycast(out RayCast3D.HitInfo info, origin, dir, length, mask) > 0)
						{
							TargetPos = info.point - dir * 0.5f;
							TargetPos.y -= 1f;
						}

						ai.actor.transform.position = TargetPos;
					}

					// Shown again once WarpIn reaches its inner state, with the aura back and a
					// full 180° turn allowed, so it faces the player on appearing.
					if (ai.actor.secondaryAnimation.isVisible == false && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
					{
						ai.actor.secondaryAnimation.isVisible = true;
						ai.StartAuraEffect();
						ai.RotateToPlayer(180f);
					}
				}
			}
			public override void OnExit()
			{
				ai.NavMeshSearchEnable(false);
				base.OnExit();
			}
		}

		/// <summary>
		/// A ballistic jump that lands on the field centre. The apex height is taken from
		/// short-range BackParams[1].
		/// </summary>
		private class AIActMoveHiJump : AIActBaseClass
		{
			enum ActionState
			{
				Start = 0,
				Rise,
				Fall,
				Landing,
			}

			public Vector3 TargetPos = Vector3.zero;
			public float JumpHeight = 10f;
			private Vector3 velocity = Vector3.zero;

			public AIActMoveHiJump(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_HIGHJUMP) : base(actionID) { }

			public override void OnEntry()
			{
				TargetPos = ai.FieldCentralPosition;
				JumpHeight = ai.RangeParameter(AIRangeGroup.Short).BackParams[1];

				// Uses h = v²/2g for the launch speed and 2v/g for the flight time. Example: h =
				// 10 and g = 9.81 give v ≈ 14.0 and t ≈ 2.86 s, so a 20-unit horizontal gap needs
				// about 7.0 units/s.
				var gravity = Physics.gravity.magnitude * ai.actor.controller.mulGravity;
				var jumpVelocity = Mathf.Sqrt(2 * JumpHeight * gravity);
				var sec = 2 * (jumpVelocity / gravity);

				velocity = (TargetPos - ai.myPosition) / sec;
				velocity.y = jumpVelocity;
			}

			public override void OnUpdate(float deltaTime)
			{
				ai.RotateToPlayer(120f * deltaTime);

				if (IsActiveAct(this.ActID<ActionState>(ActionState.Rise)))
				{
					// The launch velocity is set on the Rise trigger. Once the rigidbody stops
					// climbing, the action switches to the Fall act.
					if (IsTriggerAct())
					{
						ai.SetActVelocity(velocity, 1f);
					}
					else if (ai.actor.unityRigidbody.velocity.y <= 0f)
					{
						ai.RequestIdleAct(this.ActID<ActionState>(ActionState.Fall));
					}
				}
				// On landing, horizontal speed decays at 5 × deltaTime per frame instead of
				// stopping dead.
				if (IsActiveAct(this.ActID<ActionState>(ActionState.Landing)))
				{
					ai.SetActVelocity(Vector3.zero, 5f * deltaTime);
				}
			}

			public override void OnExit()
			{
				ai.SetActVelocity(Vector3.zero, 1f);
			}
		}

		/// <summary>
		/// A teleport whose destination the combo players set beforehand. This one instance is
		/// shared by every combo that contains the warp act.
		/// </summary>
		private class AIActMoveWarp : AIActBaseClass
		{
			public enum TargetLocationType
			{
				World,
				PlayerOffset,
			}
			enum ActionState
			{
				WarpOut = 0,
				WarpIn,
			}

			public TargetLocationType LocationType;

			private bool isTargeted = false;
			public Vector3 TargetLocation = Vector3.zero;
			private Vector3 TargetPos = Vector3.zero;
			
			public AIActMoveWarp(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP) : base(actionID) { }

			/// <summary>
			/// PlayerOffset adds TargetLocation to the target's position when the warp starts.
			/// World uses it as an absolute point.
			/// </summary>
			public override void OnEntry()
			{
				if (LocationType == TargetLocationType.PlayerOffset)
				{
					TargetPos = ai.targetPosition + TargetLocation;
				}
				else
				{
					TargetPos = TargetLocation;
				}

				ai.NavMeshSearchEnable();
				ai.NavMeshSearch(ai.myPosition, TargetPos);
				isTargeted = false;
			}

			public override void OnUpdate(float deltaTime)
			{
				// Unlike the side warp, only x and z snap to the navmesh goal here. The height is
				// kept, so targets above the player or the boss survive as mid-air landings.
				if (IsActiveAct(this.ActID<ActionState>(ActionState.WarpOut)))
				{
					if (ai.actor.secondaryAnimation.isVisible && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
					{
						ai.actor.secondaryAnimation.isVisible = false;
						ai.StopAuraEffectInternal(true);
					}
					else if (isTargeted == false)
					{
						ai.NavMeshSearch(ai.myPosition, TargetPos);
						if (ai.NavMeshSearchNextPosition(out Vector3 nextPosition) && ai.NavMeshSearchIsGoalTarget())
						{
							TargetPos.x = nextPosition.x;
							TargetPos.z = nextPosition.z;
							isTargeted = true;
						}
					}
				}

				if (IsActiveAct(this.ActID<ActionState>(ActionState.WarpIn)))
				{
					// Uses the same ray test as the side warp: land 0.5 short of any hit, with the
					// 1-unit lift undone.
					if (IsTriggerAct())
					{
						// ワープ先に壁があるか？
						var origin = ai.myPosition;
						origin.y += 1f;
						var goalPos = TargetPos;
						goalPos.y += 1f;
						var vec = goalPos - origin;

						var dir = vec.normalized;
						var length = vec.magnitude;
						LayerMask mask = 524801;
						if (RayCast3D.Raycast(out RayCast3D.HitInfo info, origin, dir, length, mask) > 0)
						{
							TargetPos = info.point - dir * 0.5f;
							TargetPos.y -= 1f;
						}

						ai.actor.transform.position = TargetPos;
					}

					if (ai.actor.secondaryAnimation.isVisible == false && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
					{
						ai.actor.secondaryAnimation.isVisible = true;
						ai.StartAuraEffect();
					}
				}
			}
		}

		private class AIActMoveRot : AIActBaseClass
		{
			public AIActMoveRot() : base(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_ROT)
			{

			}

			public override void OnUpdate(float deltaTime)
			{
				// Ends the turning action once the player is close to straight ahead (a dot above
				// 0.93).
				if (Vector3.Dot(ai.PlayerDirVector, ai.myForward) > 0.93f)
				{
					RequestExit();
				}
			}
		}

		public class ThinkAIActPlayer_ActMoveEnter : AIActBaseClass
		{
			public ThinkAIActPlayer_ActMoveEnter(DataTableEnemyAIBossAction.ID id = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_ENTER) : base(id) { }

			/// <summary>
			/// Reactivates the boss but keeps it hidden until the enter act reaches its inner
			/// state.
			/// </summary>
			public override void OnEntry()
			{
				ai.SetInactive(false);
				ai.actor.secondaryAnimation.isVisible = false;
			}

			public override void OnUpdate(float deltaTime)
			{
				if (ai.actor.secondaryAnimation.isVisible == false && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
				{
					ai.actor.secondaryAnimation.isVisible = true;
					ai.StartAuraEffect();
				}
			}

			public override void OnExit()
			{
				// Shown again on exit, even if the act never reached its inner state.
				ai.actor.secondaryAnimation.isVisible = true;
			}
		}

		public class ThinkAIActPlayer_ActMoveLeave : AIActBaseClass
		{
			public ThinkAIActPlayer_ActMoveLeave(DataTableEnemyAIBossAction.ID id = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_LEAVE) : base(id) { }

			public override void OnUpdate(float deltaTime)
			{
				// Hides the boss and stops its aura once the leave act reaches its inner state.
				// Nothing is restored on exit.
				if (ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
				{
					ai.StopAuraEffectInternal(true);
					if (ai.actor.secondaryAnimation.isVisible)
					{
						ai.actor.secondaryAnimation.isVisible = false;
					}
				}
			}

			public override void OnExit()
			{
			}
		}

		/// <summary>
		/// Runs Start, then an optional Rush, then Attack. The rush ends after ThRushLength of
		/// travel or once the player is within 2 units, and outside the rush speed is brought back
		/// to zero.
		/// </summary>
		private abstract class AIActAttackRushBase : AIActBaseClass
		{
			enum ActState
			{
				Start = 0,
				Rush,
				Attack,
				End,
			}

			protected abstract void SetupRushValues(AIRangeGroup rangeGroup);

			protected const float ThDistance = 2f;

			protected float SpeedValue = 20f;
			protected float ThRushLength = 20f;
			protected Vector3 RushStartPos = Vector3.zero;
			protected bool bRushEnabled = true;

			public AIActAttackRushBase(DataTableEnemyAIBossAction.ID id) : base(id, IAIAction.ActionType.Attack) { }

			void UpdateRangeGroup()
			{
				ThinkAIActPlayer thinkAct = think as ThinkAIActPlayer;

				// Only the range band is kept from the lottery call. It overwrites the combo's
				// rangeGroup, so rush values follow how far away the player is now.
				this.ai.CurrentAILotsBehavior(ai.PlayerDistance, out thinkAct.rangeGroup);
				SetupRushValues(thinkAct.rangeGroup);
			}

			public override void OnEntry()
			{
				ThinkAIActPlayer thinkAct = think as ThinkAIActPlayer;
				SetupRushValues(thinkAct.rangeGroup);
			}

			public override void OnUpdate(float deltaTime)
			{
				// At Start's inner state the range is checked again. A short range goes straight
				// to the attack without rushing.
				if (IsActiveAct(this.ActID<ActState>(ActState.Start)) && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
				{
					UpdateRangeGroup();

					if (bRushEnabled)
					{
						ai.RequestAttackAct(this.ActID<ActState>(ActState.Rush));
					}
					else
					{
						ai.RequestAttackAct(this.ActID<ActState>(ActState.Attack));
					}
				}

				if (IsActiveAct(this.ActID<ActState>(ActState.Rush)))
				{
					if (IsTriggerAct())
					{
						// The rush start point is recorded on the trigger frame, and distance
						// travelled is measured from it.
						RushStartPos = ai.myPosition;
						UpdateRangeGroup();
					}
					else
					{
						// 一定以上の距離を移動して、終了
						if ((ai.myPosition - RushStartPos).magnitude > ThRushLength)
						{
							ai.RequestAttackAct(this.ActID<ActState>(ActState.Attack));
						}
					}

					// The blend rate 48 × deltaTime is 0.8 per frame at 60 fps, so speed reaches
					// the rush value within a few frames.
					ai.SetActVelocity(ai.myForward * SpeedValue, deltaTime * 48f);

					// プレイヤーが近づいたら、攻撃モーションに移行
					if (ai.PlayerDistance < ThDistance)
					{
						ai.RequestAttackAct(this.ActID<ActState>(ActState.Attack));
					}
				}
				else
				{
					ai.SetActVelocity(Vector3.zero, deltaTime * 30f);
				}
			}
		}

		private class AIActAttackStab : AIActAttackRushBase
		{
			public AIActAttackStab(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB) : base(actionID){}

			protected override void SetupRushValues(AIRangeGroup rangeGroup)
			{
				// Short range disables the rush. Speed and rush length come from Attack01Params[0]
				// and [1].
				bRushEnabled = rangeGroup != AIRangeGroup.Short;

				var rangeData = ai.RangeParameter(rangeGroup);
				SpeedValue = rangeData.Attack01Params[0];
				ThRushLength = rangeData.Attack01Params[1];
			}
		}

		private class AIActAttackMowF : AIActAttackRushBase
		{
			public AIActAttackMowF(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F) : base(actionID) { }

			protected override void SetupRushValues(AIRangeGroup rangeGroup)
			{
				// The mows follow the stab's pattern with their own columns. Forward uses
				// Attack02Params.
				bRushEnabled = rangeGroup != AIRangeGroup.Short;

				var rangeData = ai.RangeParameter(rangeGroup);
				SpeedValue = rangeData.Attack02Params[0];
				ThRushLength = rangeData.Attack02Params[1];
			}
		}

		private class AIActAttackMowL : AIActAttackRushBase
		{
			public AIActAttackMowL(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L) : base(actionID) { }

			protected override void SetupRushValues(AIRangeGroup rangeGroup)
			{
				// The left mow reads Attack03Params.
				bRushEnabled = rangeGroup != AIRangeGroup.Short;

				var rangeData = ai.RangeParameter(rangeGroup);
				SpeedValue = rangeData.Attack03Params[0];
				ThRushLength = rangeData.Attack03Params[1];
			}
		}

		private class AIActAttackMowR : AIActAttackRushBase
		{
			public AIActAttackMowR(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R) : base(actionID) { }

			protected override void SetupRushValues(AIRangeGroup rangeGroup)
			{
				// The right mow reads Attack04Params.
				bRushEnabled = rangeGroup != AIRangeGroup.Short;

				var rangeData = ai.RangeParameter(rangeGroup);
				SpeedValue = rangeData.Attack04Params[0];
				ThRushLength = rangeData.Attack04Params[1];
			}
		}

		/// <summary>
		/// Registered so the combos can list it. GetActInstance replaces this ID with the F, L or R
		/// mow before it is played.
		/// </summary>
		private class AIActAttackMowFLR : AIActBaseClass
		{
			public AIActAttackMowFLR(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_FLR) : base(actionID, IAIAction.ActionType.Attack) { }
		}

		/// <summary>
		/// Rises straight up by RiseHeight, then dives at the player with the dive angle clamped,
		/// and stops on the attack frame.
		/// </summary>
		private class AIActAttackStabAir : AIActBaseClass
		{
			enum ActState
			{
				Rise = 0,
				Start,
				Rush,
				Attack,
				End,
			}

			private const float ThDistance = 0.5f;
			private Vector3 startPos, topPos, targetPos, rushVector;
			/// <summary>
			/// The dive keeps between 45° and 75° below horizontal. A horizontal share under cos
			/// 75° (about 0.26) is raised to it, and one over cos 45° (about 0.71) is lowered to
			/// it.
			/// </summary>
			readonly float ThRushAngleDtMin = Mathf.Cos(75f * Mathf.Deg2Rad);
			readonly float ThRushAngleDtMax = Mathf.Cos(45f * Mathf.Deg2Rad);

			public float RiseHeight = 10f;
			private float RiseVelocityVal = 10f;
			public float RushVelocityVal = 50f;

			public AIActAttackStabAir(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR) : base(actionID, IAIAction.ActionType.Attack) { }

			public override void OnEntry()
			{
				var rangeData = ai.RangeParameter((think as ThinkAIActPlayer).rangeGroup);
				RushVelocityVal = rangeData.Attack05Params[1];

				// Rise speed is twice the rise height. For example, a 10-unit rise climbs at up to
				// 20 units/s.
				RiseVelocityVal = RiseHeight * 2f;
				startPos = ai.myPosition;
				topPos = startPos + Vector3.up * RiseHeight;
				targetPos = ai.targetPosition;
			}

			public override void OnUpdate(float deltaTime)
			{
				if (IsActiveAct(this.ActID<ActState>(ActState.Rise)))
				{
					var DirFromMe2TopPos = topPos - ai.myPosition;
					var length = DirFromMe2TopPos.magnitude;
					if (length < 0.1f)
					{
						ai.RequestAttackAct(this.ActID<ActState>(ActState.Start));
					}
					else
					{
						// Within the last 40% of the rise the speed fades with the remaining
						// distance. For example, RiseHeight 10 with 2 left gives a rate of 0.5, so
						// 10 units/s.
						var lengthRate = Mathf.Clamp01(length / (RiseHeight * 0.4f));

						var velocity = (DirFromMe2TopPos / length) * RiseVelocityVal * lengthRate;
						float moveRate = 1f;

						if (lengthRate >= 1f)
						{
							// 逆から何％のところか算出（0％なら1）
							var inverseRate = Mathf.Clamp((RiseHeight - length) / (RiseHeight * 0.1f), 0.05f, 1f);
							moveRate = deltaTime * ConstSettings.UnitFrameRate * Mathf.Pow(inverseRate, 1.3f);
						}
						ai.SetActVelocity(velocity, moveRate);
					}
				}
				if (IsActiveAct(this.ActID<ActState>(ActState.Start)) && ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
				{
					targetPos = ai.targetPosition;
					var dirFromMe2Player = targetPos - ai.myPosition;
					var length = dirFromMe2Player.magnitude;
					var dirFromMe2PlayerN = dirFromMe2Player / length;

					// プレイヤーの方向を参照
					var dt = Vector3.ProjectOnPlane(dirFromMe2PlayerN, Vector3.up);
					var dtLength = dt.magnitude;
					if (dtLength < ThRushAngleDtMin)
					{
						// Rebuilds a unit vector that keeps the horizontal heading but fixes the
						// tilt, so a player above the boss still gets a downward dive.
						dirFromMe2PlayerN = dt / dtLength * ThRushAngleDtMin + Vector3.down * Mathf.Sqrt(1f - ThRushAngleDtMin * ThRushAngleDtMin);
					}
					else if (dtLength > ThRushAngleDtMax)
					{
						dirFromMe2PlayerN = dt / dtLength * ThRushAngleDtMax + Vector3.down * Mathf.Sqrt(1f - ThRushAngleDtMax * ThRushAngleDtMax);
					}

					rushVector = dirFromMe2PlayerN * RushVelocityVal;
					ai.SetActVelocity(rushVector, deltaTime * ConstSettings.UnitFrameRate * 0.6f);
				}
				if (IsActiveAct(this.ActID<ActState>(ActState.Rush)))
				{
					ai.SetActVelocity(rushVector, deltaTime * ConstSettings.UnitFrameRate * 0.9f);
				}
				// Velocity is cleared on the first frame of the attack act.
				if (IsTriggerActiveAct(this.ActID<ActState>(ActState.Attack)))
				{
					ai.SetActVelocity(Vector3.zero, 1f);
				}
			}
		}

		private class AIActAttackPlunge : AIActBaseClass
		{
			enum ActionType
			{
				Start = 0,
				Rush,
				Attack,
				End,
			}

			public float RushVelocityVal = 30f;
			private float ThDistance = 2f;
			public AIActAttackPlunge(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE) : base(actionID, IAIAction.ActionType.Attack) { }

			/// <summary>
			/// Turns fully toward the player and sets the hit radius to 30% of the warp height,
			/// with a minimum of 2; for example, Attack06Params[0] = 10 gives 3.
			/// </summary>
			public override void OnEntry()
			{
				ai.RotateToPlayer(180f);

				var rangeData = ai.RangeParameter((think as ThinkAIActPlayer).rangeGroup);
				RushVelocityVal = rangeData.Attack06Params[1];
				ThDistance = Mathf.Max(rangeData.Attack06Params[0] * 0.3f, 2f);
			}

			public override void OnExit()
			{
				ai.SetActVelocity(Vector3.zero, 1f);
				base.OnExit();
			}

			public override void OnUpdate(float deltaTime)
			{
				if (IsActiveAct(this.ActID<ActionType>(ActionType.Rush)))
				{
					// The rush sets a straight-down velocity on its trigger frame. The attack
					// starts once the player is within the hit radius.
					if (IsTriggerAct())
					{
						ai.SetActVelocity(Vector3.down * RushVelocityVal, 1f);
					}

					if (ai.PlayerDistance < ThDistance)
					{
						ai.RequestAttackAct(this.ActID<ActionType>(ActionType.Attack));
					}
				}
			}
		}

		private class AIActAttackVaisravana : AIActBaseClass
		{
			public AIActAttackVaisravana(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA) : base(actionID, IAIAction.ActionType.Attack) { }
		}

		private class AIActAttackClone : AIActBaseClass
		{
			public AIActAttackClone(DataTableEnemyAIBossAction.ID actionID = DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE) : base(actionID, IAIAction.ActionType.Attack) { }
		}

		/// <summary>
		/// Private think-mode numbers. The ThinkModeAct overloads cast them to ThinkMode, and the
		/// wait think requests them at short range.
		/// </summary>
		private enum ThinkModeAct
		{
			Short_AttackSide = 2051,
			Short_MoveCenter,
		}

		private void RegistAIAction(DataTableEnemyAIBossAction.ID id, AIActBaseClass aiAct)
		{
			// Writing through the indexer replaces any earlier registration under the same ID.
			AIActionList[id] = aiAct;
		}
		/// <summary>
		/// IDs with no special code get a plain AIActBaseClass, counted as an attack unless a type
		/// is given.
		/// </summary>
		private void RegistAIAction(DataTableEnemyAIBossAction.ID id, IAIAction.ActionType actType = IAIAction.ActionType.Attack)
		{
			RegistAIAction(id, new AIActBaseClass(id, actType));
		}

		/// <summary>
		/// Each difficulty tier gets separate instances of the same classes. Fields like RiseHeight
		/// or TargetLocation are therefore set per tier and do not carry over between them.
		/// </summary>
		protected override void InitializeAIActionList()
		{
			// 移動
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDESTEP,  new AIActMoveSideStep(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDESTEP ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDEWARP,  new AIActMoveSideWarp(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_SIDEWARP ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_HIGHJUMP,  new AIActMoveHiJump(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_HIGHJUMP));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP,      new AIActMoveWarp(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_WARP));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_ROT,       new AIActMoveRot());
			// Recovery is registered as an idle action rather than an attack.
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_RECOVERY,  IAIAction.ActionType.Idle);

			// 通常攻撃
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB,        new AIActAttackStab     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F,       new AIActAttackMowF     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L,       new AIActAttackMowL     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R,       new AIActAttackMowR     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_FLR,     new AIActAttackMowFLR   (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_FLR   ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR,    new AIActAttackStabAir  (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR  ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE,      new AIActAttackPlunge   (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE    ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA,  new AIActAttackVaisravana(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE,       new AIActAttackClone    (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_9);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_10);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_11);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_12);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_13);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_14);

			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_NORMAL,         new AIActAttackStab     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_NORMAL      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F_NORMAL,        new AIActAttackMowF     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F_NORMAL     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L_NORMAL,        new AIActAttackMowL     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L_NORMAL     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R_NORMAL,        new AIActAttackMowR     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R_NORMAL     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR_NORMAL,     new AIActAttackStabAir  (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR_NORMAL  ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE_NORMAL,       new AIActAttackPlunge   (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE_NORMAL   ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA_NORMAL,   new AIActAttackVaisravana(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA_NORMAL));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE_NORMAL,        new AIActAttackClone    (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE_NORMAL     ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_9_NORMAL);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_10_NORMAL);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_11_NORMAL);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_12_NORMAL);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_13_NORMAL);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_14_NORMAL);

			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_HARD,          new AIActAttackStab     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_HARD       ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F_HARD,         new AIActAttackMowF     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_F_HARD      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L_HARD,         new AIActAttackMowL     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_L_HARD      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R_HARD,         new AIActAttackMowR     (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_MOW_R_HARD      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR_HARD,      new AIActAttackStabAir  (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_STAB_AIR_HARD   ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE_HARD,        new AIActAttackPlunge   (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_PLUNGE_HARD    ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA_HARD,    new AIActAttackVaisravana(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_VAISRAVANA_HARD ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE_HARD,         new AIActAttackClone    (DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_CLONE_HARD      ));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_9_HARD);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_10_HARD);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_11_HARD);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_12_HARD);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_13_HARD);
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_ATTACK_14_HARD);

			// The enter and leave actions show and hide the boss around the joint-struggle steps.
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_ENTER,
				new ThinkAIActPlayer_ActMoveEnter(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_ENTER));
			RegistAIAction(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_LEAVE,
				new ThinkAIActPlayer_ActMoveLeave(DataTableEnemyAIBossAction.ID.KENSHIN_ACT_MOVE_LEAVE));
		}

		private void RegistAICombination(DataTableEnemyAIBossAction.ID comb, ThinkBase<AIEnemyBossKenshin> think)
		{
			// Overwrites any combo already stored under the ID.
			AIComboList[comb] = think;
		}
		private void RegistAICombination(DataTableEnemyAIBossAction.ID comb)
		{
			// A combo with no special setup plays its table's act list through the plain
			// ThinkAIActPlayer.
			RegistAICombination(comb, new ThinkAIActPlayer(comb));
		}

		/// <summary>
		/// Combos that need warp targets or rise heights use the ThinkAIActPlayer subclasses above;
		/// the rest get a plain player. Each ID gets its own player instance, even when classes
		/// repeat across tiers.
		/// </summary>
		protected override void InitializeAICombinationList()
		{
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_SIDESTEP );
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_SIDEWARP );
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_HIJUMP   );
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_WARP ,  new ThinkAIActPlayer_CombWarp(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_WARP));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_RECOVERY);

			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_MOW);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB2);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_SIDESTEP_MOWF);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWL_STBA);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOW_ROTF);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB2_MOWF);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_STBA);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOW_WRP, new ThinkAIActPlayer_CombMowWrp(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOW_WRP));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOVE_SIDESTEP_MOWF);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWF);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA,       new ThinkAIActPlayer_CombStba(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_PL,         new ThinkAIActPlayer_CombPL(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_PL));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_MOWLR, new ThinkAIActPlayer_CombStbaMow(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_MOWLR));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWF_STBA);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWFL);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBWRP3_PL, new ThinkAIActPlayer_CombStbWrp3PL(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBWRP3_PL));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_MOW_WRP_PL, new ThinkAIActPlayer_CombStbMowWrpPL(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_MOW_WRP_PL));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL, new ThinkAIActPlayer_CombMowLRWrpPL(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL));

			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_NORMAL);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWF_NORMAL);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_NORMAL,    new ThinkAIActPlayer_CombStba(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_NORMAL));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_NORMAL);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_NORMAL);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_WRP_STBA, new ThinkAIActPlayer_CombStbaWrpStba(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_WRP_STBA));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL3, new ThinkAIActPlayer_CombMowLR_WrpPL3(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_WRP_PL3));

			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STB_HARD);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWF_HARD);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_HARD,               new ThinkAIActPlayer_CombStba(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_STBA_HARD));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_HARD,new ThinkAIActPlayer_CombMowLRWrpMowF(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_HARD));
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_MOWLR_HARD);

			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_VAISRAVANA);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_CLONE);
			// FindThinkMode reaches the enter and leave combos from the joint-struggle callbacks
			// and from the wait think.
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_ENTER);
			RegistAICombination(DataTableEnemyAIBossAction.ID.KENSHIN_COMB_LEAVE);
		}
	}
}
