/*
 * Turns pad input into player actions on every fixed step. PreFixedUpdate runs in a fixed order.
 * First it caches the camera and world objects, then it updates the aim target and the fall check.
 * updateBasicData then refreshes the camera-flattened axes, the sticks and the lock-on direction.
 * After that, a short-circuit OR chain tries each action handler in priority order, and the first
 * one to return true ends the chain. applyVelocity runs last, whatever happened before it. Buddy
 * actions are handed to the nested executers through SetInBuddyAction. Buddy swaps load
 * asynchronously behind a busy flag that blocks further swaps and buddy attacks. Update handles
 * pause and feeds InputSupport, and FixedUpdateLast clears its per-step state.
 */
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;

using ButtonType = Rensaren.GameFrame.Cartridge.GFCInput.ButtonType;
using ActPlaybackComboShift = App.ActPlaybackComboShift;
using AIBuddy = App.AIBuddy;
using AICore = App.AICore;
using CommandBuffer = App.CommandBuffer;
using App.Core;

namespace App.ActorCartridge {
	public partial class ActorBrainPlayer : IActorBrain {

		/// <summary>
		/// Chosen in attackAction from the stick's component along the actor's forward axis and
		/// from whether an air act is running. Each opening-attack handler maps it to an act ID.
		/// </summary>
		enum FirstAttackMode {
			Neutral,
			Forward,
			Back,
			AirNeutral,
			AirForward,
			AirBack
		}
		enum FacialID {
			Best = 4,
			Normal = 6,
			Bad = 7,
		}

		/// <summary>
		/// A quick release of this button gives a Lv1 buddy attack. Holding it past
		/// kAttack2HoldTime gives Lv2, when Lv2 is available.
		/// </summary>
		static readonly GFCInput.ButtonType kBuddyAttackButton = ButtonType.Circle;
		/// <summary>
		/// Pressing this button enters buddy action mode through _firstAttackActionBuddyAction. The
		/// executers for buddies A and B leave that mode once the button is no longer held or has
		/// been released.
		/// </summary>
		static readonly GFCInput.ButtonType kBuddyActionButton = ButtonType.L3;
		static readonly GFCInput.ButtonType kBuddyActionCancel = ButtonType.Cross;
		static readonly GFCInput.ButtonType kBuddyActionSelectL = ButtonType.L1;
		static readonly GFCInput.ButtonType kBuddyActionSelectR = ButtonType.R1;
		/// <summary>
		/// Shared by dodgeParryAction and recoveryDownAction.
		/// </summary>
		static readonly GFCInput.ButtonType kButtonDodge = ButtonType.SELECT;
		/// <summary>
		/// Walk and run frame counts. Their ratio, 51/31 ≈ 1.645, is the top of the MOVE act's
		/// time-scale range.
		/// </summary>
		static readonly float kAnimationFrameWalk = 51f;
		static readonly float kAnimationFrameRun = 31f;
		/// <summary>
		/// With the stick at power 0.5 the MOVE act plays at scale 1, and at power 1 it plays at
		/// about 1.645. For example, power 0.75 remaps to about 1 + 0.5 × 0.645 ≈ 1.32.
		/// </summary>
		static readonly float kAnimationMoveRatio = kAnimationFrameWalk / kAnimationFrameRun;
		/// <summary>
		/// Used both as the start of the time-scale remap and as the split between gaining and
		/// losing run-stop time in moveAction.
		/// </summary>
		static readonly float kAnimationWalkRunThreshold = 0.5f;
		static readonly float kStickInputThreshold = 0.05f;
		/// <summary>
		/// Compared against the squared stick length, so it matches a stick tilt of about 0.224,
		/// not 0.05.
		/// </summary>
		static readonly float kStickInputParryThreshold = 0.05f;
		/// <summary>
		/// moveAction adds time to m_runStopTimer at 1× while stick power is above 0.5, removes
		/// time at 2× below that, and clamps it to [0, kRunEndRequestTimerMax]. When the stick is
		/// released with the timer at or above 0.8 s, RUN_END is requested instead of IDLE.
		/// </summary>
		static readonly float kRunEndRequestTimer = 0.8f;
		static readonly float kRunEndRequestTimerMax = 1f;
		/// <summary>
		/// LoadBuddy indexes this array with (int)BuddyType, so its order must follow that enum's
		/// numbering.
		/// </summary>
		static DataTableSESelectorLabel.ID[] buddySelector = new DataTableSESelectorLabel.ID[] {
			DataTableSESelectorLabel.ID.ActiveBuddy_Iyo,
			DataTableSESelectorLabel.ID.ActiveBuddy_Hagane,
			DataTableSESelectorLabel.ID.ActiveBuddy_Komimi,
		};

		/// <summary>
		/// When true, applyVelocity shrinks the act velocity by drag on every step in which it is
		/// applied.
		/// </summary>
		public bool actVelocityAutoDrag { get; set; } = true;
		/// <summary>
		/// These actor, lock-on and camera values are refreshed by updateBasicData near the start
		/// of each PreFixedUpdate. The handlers and the public accessors read them.
		/// </summary>
		Vector3 m_actorForword = Vector3.zero;
		Vector3 m_actorRight = Vector3.zero;
		Vector3 m_actorPosition = Vector3.zero;
		/// <summary>
		/// ロックオン対象の位置
		/// </summary>
		Vector3 m_lockOnTargetPosition = Vector3.zero;
		/// <summary>
		/// ロックオン対象の方向
		/// </summary>
		Vector3 m_lockOnTargetDirection = Vector3.forward;
		/// <summary>
		/// ロックオン対象の距離
		/// </summary>
		float m_lockOnTargetLength = 1;
		/// <summary>
		/// ロックオンパッドで入力する予想方向
		/// </summary>
		Vector3 m_lockOnStickDirection = Vector3.forward;
		Vector3 m_cameraProjectRight = Vector3.zero;
		Vector3 m_cameraProjectForward = Vector3.zero;
		Vector3 m_cameraForword = Vector3.zero;
		Vector3 m_cameraPosition = Vector3.zero;
		/// <summary>
		/// Lパッド入力(平面のみ。その場でカメラ方向を向く)
		/// </summary>
		Vector3 m_stickL = Vector3.zero;
		/// <summary>
		/// Rパッド入力(平面のみ。その場で世界方向を向く）
		/// </summary>
		Vector3 m_stickR = Vector3.zero;
		/// <summary>
		/// The previous step's left stick. IsRecoverInput compares it with the current one to
		/// detect stick mashing.
		/// </summary>
		Vector3 m_stickLLast = Vector3.zero;
		/// <summary>
		/// Per-axis camera strength taken from the options each step. It is only exposed through
		/// stickRWeight.
		/// </summary>
		Vector2 m_stickRWeight = new Vector2(1, 1);
		/// <summary>
		/// The left stick expressed on the camera's flattened axes, z × forward + x × right.
		/// Because both axes are unit length and perpendicular, its length equals the raw stick
		/// length. For example, stick (0, 0, 1) gives the camera's forward direction projected onto
		/// the ground plane.
		/// </summary>
		Vector3 m_stickLCameraAxisDirection = Vector3.zero;
		/// <summary>
		/// Buffered input. Update feeds it each frame and FixedUpdateLast clears it after each
		/// fixed step. The handlers query it, often passing kReserveFrame.
		/// </summary>
		InputSupport m_input = new InputSupport();
		Vector3 m_oldRight = Vector3.right;
		/// <summary>
		/// Holds timestamped inputs that _comboActionAttack matches against the combo windows of
		/// the current act.
		/// </summary>
		CommandBuffer m_commandBuffer = new CommandBuffer(300);
		/// <summary>
		/// Index order must match (int)GameManager.activeBuddy, because SetInBuddyAction picks the
		/// executer by that index.
		/// </summary>
		BuddyActionExecuterBase[] m_buddyActionExecuter = new BuddyActionExecuterBase[]
		{
			new BuddyActionExecuterA(),
			new BuddyActionExecuterB(),
			new BuddyActionExecuterC(),
		};
		/// <summary>
		/// Scratch array filled by the gimmick search in buddyActionPreGuid on every step.
		/// </summary>
		Actor[] m_actorBuffer = new Actor[32];
		/// <summary>
		/// Set to kButtonRepeat whenever L1 or R1 fires in buddyItemChange. A held button fires
		/// again only while this is below zero.
		/// </summary>
		float buttonRepeatTimer = 0;
		const float kButtonRepeat = 0.33333334f;
		const int kReserveFrame = 5;
		Actor m_actor;
		float m_stickLCameraAxisDirectionPower;
		float m_stickActorForwardPower;
		float m_stickActorRightPower;
		GameObject m_mainCamera;
		WorldObjects m_wos;
		Vector3 m_firstPosition;
		/// <summary>
		/// Lean value clamped to [-1, 1]. moveAction passes it as the x component of the MOVE act
		/// parameter.
		/// </summary>
		float m_katamuki;
		float m_runStopTimer;
		BuddyActionExecuterBase m_activeBuddyActionExecuter;
		/// <summary>
		/// Set while a buddy is being created, warped in or given a post-load attack.
		/// shortcutBuddy, changeBuddy and _firstAttackActionBuddyAttack all refuse to act while it
		/// is set.
		/// </summary>
		bool bBuddyLoadBusy;
		SearchRange m_buddyPreGuidSearch;
		/// <summary>
		/// The lock-on state last announced to the UI and camera. lockOn compares it with isLockOn
		/// so that the switch is sent only once per change.
		/// </summary>
		bool m_lockOnStarted;
		/// <summary>
		/// A world y coordinate; an actor below it counts as fallen in FallReset.
		/// </summary>
		private readonly float kFallLimit = -10;
		/// <summary>
		/// Cool-down in seconds that FallReset arms after reporting a fall, so the fall message is
		/// not sent on every step.
		/// </summary>
		private readonly float kFallTimer = 1.0f;
		
		public GFCInput.ButtonType BuddyActionButton => kBuddyActionButton;

		public async UniTask FirstInitializeTask(Actor actor) {
			await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
			return;
		}

		/// <summary>
		/// Records the spawn point returned by firstPosition and clears the parry and attack
		/// trackers. Because those trackers are cleared here, a pooled actor does not keep them
		/// from an earlier use.
		/// </summary>
		public void Initialize(Actor actor, bool fromPool) {
			m_firstPosition = actor.transform.position;

			this.aimEnable = true;

			lastParryActor = null;
			lastAttackActor = null;
		}
		bool aimEnable { get; set; }
		/// <summary>
		/// Called before updateBasicData, so it reads the actor position and camera forward cached
		/// on the previous step. Without lock-on, the aim point is 20 units along camera forward,
		/// kept at least 1 unit above the actor. For example, with the actor at y 0 and the camera
		/// pitched down so the point lands at y -5, it is lifted to y 1.
		/// </summary>
		void AimUpdate() {
			var secondaryAnim = actor.secondaryAnimation;
			var mainCameraTarget = CartridgeBase<WorldObjects>.Instance.aimTargetPlayer;

			if (mainCameraTarget != null) {
				// カメラ狙い
				secondaryAnim.aimTarget = mainCameraTarget.transform;
				secondaryAnim.aimTargetWorldOffset = Vector3.zero;
				secondaryAnim.aimStart = this.aimEnable;
			}

			// ロック中の狙い先
			if (isLockOn) {
				// lockOnTarget is m_wos.lockTarget, the same actor whose bone collection is read
				// next. The aim moves only when that bone exists.
				var lockMarkNode = lockOnTarget.lockMarkNode;

				if (lockMarkNode != DataTableBoneCollection.ID.NONE) {
					var lockMarkTransform = m_wos.lockTarget.boneCollection.GetBone(lockMarkNode);

					if (lockMarkTransform != null) {
						AimSetPosition(lockMarkTransform.position);
					}
				}
			}
			else {
				var targetPosition = m_actorPosition + m_cameraForword * 20f;
				if (targetPosition.y < m_actorPosition.y + 1f) {
					targetPosition.y = m_actorPosition.y + 1f;
				}
				AimSetPosition(targetPosition);
			}
		}
		void AimSetPosition(Vector3 position) {
			var target = CartridgeBase<WorldObjects>.Instance.aimTargetPlayer;

			if (target != null) {
				target.transform.position = position;
			}
		}
		
		/// <summary>
		/// initializeAndWait must succeed first, because it supplies m_actor, m_mainCamera and
		/// m_wos to everything after it. The OR chain below runs the handlers from shortcutBuddy
		/// down to moveAction and stops at the first that returns true. lockOn and buddyItemChange
		/// always return false, so they never stop it. The dodge-through-move group runs only while
		/// the actor is not stunned.
		/// </summary>
		public void PreFixedUpdate(Actor actor, float deltaTime) {
			if (initializeAndWait(actor) == false) { return; }
			AimUpdate();
			FallReset(deltaTime);
			updateBasicData(actor, deltaTime);
			// Runs before the action chain so that buddyCLiftTarget is current when attackAction
			// starts buddy action mode and BuddyActionExecuterC.OnInitialize reads it.
			buddyActionPreGuid();
			// 行動各種
			if (!(
			shortcutBuddy(actor, deltaTime) ||
			specialSkill(deltaTime) ||
			buddyAction(deltaTime) ||
			changeBuddy() ||
			lockOn() ||
			buddyItemChange() ||
			attackAction(deltaTime) ||
			this.actor.parameter.isConditionStun == false &&
			(
				dodgeParryAction(deltaTime) ||
				recoveryDownAction(deltaTime) ||
				recoveryAirAction(deltaTime) ||
				jumpAction(deltaTime) || 
				jumpAirAction(deltaTime)|| 
				moveAction(deltaTime))
			)) {
			}
			// Runs whichever handler won, so the act velocity is zeroed or damped on every step.
			applyVelocity(deltaTime);

		#region stun condition
			if (this.actor.parameter.isConditionRecoveredStun) {
				// 気絶判定完了
			}
			if (this.actor.parameter.isConditionRecoveredFire) {
				// 炎判定完了
			}
			if (this.actor.parameter.isConditionRecoveredElectric) {
				// 雷判定完了
			}
			if (this.actor.parameter.isConditionRecoveredIce) {
				// 氷判定完了
			}
		#endregion
		}

		/// <summary>
		/// Called after the fixed step, so the per-step input state read by PreFixedUpdate is reset
		/// before the next one.
		/// </summary>
		public void FixedUpdateLast(Actor actor, float deltaTime) {
			m_input.ClearFixedupdateFirstFrameLast();
		}

		/// <summary>
		/// While paused, the method returns before m_input.Update, so input is not advanced. START
		/// sets the pause only while pauseEnable is true.
		/// </summary>
		public void Update(Actor actor, float deltaTime) {
			if (CartridgeBase<TimeKeeper>.Instance.isPause) { return; }
			if (CartridgeBase<TimeKeeper>.Instance.pauseEnable) {
				if (CartridgeBase<GFCInput>.Instance.ButtonDown(ButtonType.START)) {
					CartridgeBase<TimeKeeper>.Instance.isPause = true;
				}
			}
			m_input.Update();
		}

		/// <summary>
		/// The timer doubles as a cool-down. A negative value is reset to 0 and the checks run,
		/// while a value of 0 or more is decremented and the method returns. Starting from 0, one
		/// step takes it to -deltaTime and the next step performs the check. After a fall is
		/// reported it is set to 1 s, so checks pause for roughly that long.
		/// </summary>
		void FallReset(float deltaTime) {
			bool isReset = false;


			if (fallResetTimer < 0) {
				fallResetTimer = 0;
			}
			else {
				fallResetTimer -= deltaTime;
				return;
			}
			
			// 奈落から下がりすぎたらリセット
			if (actor.transform.position.y < kFallLimit) {
				isReset = true;
			}
			// 落下するときのみ、落下判定が有効となる
			if (actor.controller.characterController.isFall && !actor.controller.IsState(ActorController.State.NoneGravity) && actor.actPlayback.actTime > 20) {
				isReset = true;
			}
			if (isReset) {
				// The fall message is sent only while the mission is updating, but the cool-down
				// is armed in either case.
				if (CartridgeBase<GameManager>.Instance.isMissionUpdate) {
					var packet = new GameManagerMessage.Packet(DataTableMessage.ID.InGame_PlayerFall, (int)0);
					CartridgeBase<GameManager>.Instance.Send(packet);
				}
				fallResetTimer = kFallTimer;
			}
		}
		/// <summary>
		/// Outside the ApplyActVelocity state the act velocity is cleared. Inside it, only the
		/// speed is damped by ExApplyDrag with 0.1, and the direction is kept. A zero velocity
		/// normalises to zero, so it stays zero.
		/// </summary>
		void applyVelocity(float deltaTime) {
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ApplyActVelocity) == false) {
				m_actor.actPlayback.actVelocity = Vector3.zero;
			}
			else {
				if (actVelocityAutoDrag) {
				float speed = m_actor.actPlayback.actVelocity.magnitude;
					Vector3 dir = m_actor.actPlayback.actVelocity.normalized;
					speed = speed.ExApplyDrag(0.1f, deltaTime);
					m_actor.actPlayback.actVelocity = dir * speed;
				}
			}
		}
		/// <summary>
		/// LハンドルでLockOn方向を基軸にした方向 
		/// Force=0,Back=90,Forward=180
		/// </summary>
		/// <param name="lockOnDirection"></param>
		/// <param name="stick"></param>
		/// <param name="angleThreshold"></param>
		/// <returns></returns>
		Vector3 LockOnStickDirection(Vector3 lockOnDirection, Vector3 stick, float angleThreshold = 45) {
			// -180~0~180
			float angle = Vector3.SignedAngle(Vector3.forward, stick, Vector3.up);
			// 0~180
			float angleAbs = Mathf.Abs(angle);
			// 0~180 -> 0~45~180
			float a = 0;
			// Warps the stick angle so that the front half of the stick covers only
			// ±angleThreshold around the target, and the back half covers the rest. With a
			// threshold of 45, a stick at 45° gives 22.5°, a stick fully right (90°) gives 45°,
			// and a stick fully back gives 180°. The sign is then restored, and the result is
			// rotated about the up axis from the flattened lock-on direction.
			if (angleAbs <= 90) {
				a = ReMap(angleAbs, 0, 90, 0, angleThreshold);
			}
			else {
				a = ReMap(angleAbs, 90, 180, angleThreshold, 180);
			}
			if (angle < 0) {
				a = -a;
			}
			// If the target is straight above or below, the flattened direction has zero length,
			// and the returned vector is zero.
			Vector3 projectDirection = Vector3.ProjectOnPlane(lockOnDirection, Vector3.up).normalized;
			return Quaternion.Euler(0, a, 0) * projectDirection;
		}
		/// <summary>
		/// 空中回避攻撃
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		bool recoveryAirAction(float deltaTime) {
			// Needs an air act inside the RecoveryAir_Shift window and a player who is not
			// stunned. The recovery uses up the air jump.
			if(m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir) == false) {
				return false;
			}
			if(m_actor.actPlayback.isState(ActPlaybackState.State.RecoveryAir_Shift) == false) {
				return false;
			}
			if (m_actor.parameter.isConditionStun) {
				return false;
			}
			if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Tonbogaeri) == false) {
				m_input.ButtonDown(ButtonType.Cross);	// 即座に解法できるよう入力バッファに残しておく
				return false;
			}

			// 派生攻撃
			if(m_input.ButtonDown(ButtonType.Cross, kReserveFrame)) {
				m_actor.actPlayback.RequestAct(DataTableAct.ID.RECOVERY_AIR);
				m_actor.controller.UseAirJump();
				return true;
			}
			return false;
		}
		/// <summary>
		/// ダウン回復行動
		/// </summary>
		/// <returns></returns>
		bool recoveryDownAction(float deltaTime) {

			// Only on the ground inside the RecoveryDown_Shift window, and only with the Sarugaeri
			// skill.
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
				return false;
			}
			if (m_actor.actPlayback.isState(ActPlaybackState.State.RecoveryDown_Shift) == false) {
				return false;
			}
			if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Sarugaeri) == false) {
				m_input.ButtonDown(kButtonDodge);	// 即座に解法できるよう入力バッファに残しておく
				return false;
			}
			if (m_actor.parameter.isConditionStun) {
				return false;
			}

			// 派生攻撃
			if(m_input.ButtonDown(kButtonDodge, kReserveFrame)) {
				var actID = DataTableAct.ID.RECOVERY_DOWN;
				if (isLockOn) {
					// The actor is turned to face opposite the chosen direction before
					// RECOVERY_DOWN is requested. That direction is the warped lock-on direction
					// under lock-on, and the camera-relative stick otherwise. Below the threshold
					// the current facing is kept.
					if (m_stickL.sqrMagnitude > kStickInputParryThreshold) {
						var q = Quaternion.LookRotation(-lockOnStickDirection, Vector3.up);
						m_actor.gameObject.transform.rotation = q;
					}
				}
				else {
					if (m_stickL.sqrMagnitude > kStickInputParryThreshold) {
						var q = Quaternion.LookRotation(-m_stickLCameraAxisDirection.normalized, Vector3.up);
						m_actor.gameObject.transform.rotation = q;
					}
				}

				m_actor.actPlayback.RequestAct(actID, true);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Works on the ground in the Idle or Dodge windows. A tilted stick gives DODGE_F, with the
		/// actor turned toward the stick first. A neutral stick gives PARRY. Skills then remap the
		/// choice: without Gonosaki a parry becomes DODGE_F, and any ElectricLv DodgeMoment skill
		/// turns DODGE_F into SPSKILL_STEP. So a neutral stick with no Gonosaki but an electric
		/// dodge skill still yields SPSKILL_STEP.
		/// </summary>
		bool dodgeParryAction(float deltaTime) {
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
				return false;
			}
			if (m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift) == false &&
				m_actor.actPlayback.isState(ActPlaybackState.State.Dodge_Shift) == false) {
				return false;
			}
			if (m_actor.parameter.isConditionStun) {
				return false;
			}

			if (m_input.ButtonDown(kButtonDodge, kReserveFrame)) {
				DataTableAct.ID actID = DataTableAct.ID.DODGE_F;

				// ロックオン中なら 入力方向でロックオン方向を基準に回避方向決定
				// 未ロックオンなら入力方向に回避動作

				if (isLockOn) {
					if (m_stickL.sqrMagnitude > kStickInputParryThreshold) {
						var q = Quaternion.LookRotation(lockOnStickDirection, Vector3.up);
						m_actor.gameObject.transform.rotation = q;

						actID = DataTableAct.ID.DODGE_F;
					}
					else {
						actID = DataTableAct.ID.PARRY;
					}
				}
				else {
					if (m_stickLCameraAxisDirection.sqrMagnitude > kStickInputParryThreshold) {
						var q = Quaternion.LookRotation(m_stickLCameraAxisDirection.normalized, Vector3.up);
						m_actor.gameObject.transform.rotation = q;

						actID = DataTableAct.ID.DODGE_F;
					}
					else {
						actID = DataTableAct.ID.PARRY;
					}
				}

				var optionData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;

				if(actID == DataTableAct.ID.PARRY) {
					if (optionData.IsSkillAvailable(DataTableSkill.ID.Gonosaki) == false) {
						actID = DataTableAct.ID.DODGE_F;
					}
				}

				if (actID == DataTableAct.ID.DODGE_F) {
					if (	optionData.IsSkillAvailable(DataTableSkill.ID.ElectricLv1_DodgeMoment) || 
							optionData.IsSkillAvailable(DataTableSkill.ID.ElectricLv2_DodgeMoment) ||
							optionData.IsSkillAvailable(DataTableSkill.ID.ElectricLv3_DodgeMoment)) {
						actID = DataTableAct.ID.SPSKILL_STEP;
					}
				}

				// Dodging while burning adds kConditionFireDodgeRecovery to the fire condition's
				// zeroKeepTimer.
				if (actor.parameter.isConditionFire) {
					actor.parameter.battleDefenseParameter.conditionFire.zeroKeepTimer += App.Constants.kConditionFireDodgeRecovery;
				}
				m_actor.actPlayback.RequestAct(actID, true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 空中ジャンプ
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		bool jumpAirAction(float deltaTime) {
			// Needs an air act in its Idle window, a remaining air jump and a buffered Cross
			// press. The actor snaps to the stick direction if the stick is tilted at all.
			if (!m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
				return false;
			}
			if (!m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift)) {
				return false;
			}
			if (m_actor.controller.isCanAirJump && m_input.ButtonDown(ButtonType.Cross, kReserveFrame)) {
				if(m_stickLCameraAxisDirectionPower > 0) {
					var rot = Quaternion.LookRotation(m_stickLCameraAxisDirection, Vector3.up);
					m_actor.gameObject.transform.rotation = rot;
				}

				m_actor.actPlayback.RequestAct(DataTableAct.ID.JUMP_RAISE2);
				// The air jump is used up here. With the Ryumai skill, RestAirAttack is also
				// called, which makes an air attack available again after the second jump.
				m_actor.controller.UseAirJump();

				// 龍舞：空中ジャンプ後空中攻撃可能な状態に
				if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Ryumai)) {
					m_actor.controller.RestAirAttack();
				}

				return true;
			}
			return false;
		}
		bool jumpAction(float deltaTime) {
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
				return false;
			}

			// A ground jump is accepted only inside the Attack_Shift window, not the Idle window.
			if (m_actor.actPlayback.isState(ActPlaybackState.State.Attack_Shift) && m_input.ButtonDown(ButtonType.Cross, kReserveFrame)) {
				if (m_stickLCameraAxisDirectionPower > 0) {
					var rot = Quaternion.LookRotation(m_stickLCameraAxisDirection, Vector3.up);
					m_actor.gameObject.transform.rotation = rot;
				}
				m_actor.actPlayback.RequestAct(DataTableAct.ID.JUMP_START);
				return true;
			}
			return false;
		}
		/// <summary>
		/// In the air or during JUMP_START it only steers. It adds the camera-relative stick × 40 ×
		/// deltaTime to the act velocity, for example 0.8 per step at full tilt with a 0.02 s step,
		/// and then returns false. Hanging acts skip this steering. On the ground it needs the Idle
		/// window. The buddy action executers also call this method so the player can move in that
		/// mode.
		/// </summary>
		bool moveAction(float deltaTime) {
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir) || m_actor.actPlayback.activeActID == DataTableAct.ID.JUMP_START) {
				switch (m_actor.actPlayback.activeActID) {
					case DataTableAct.ID.BUDDY_HANGING_START:
					case DataTableAct.ID.BUDDY_HANGING_END:
					case DataTableAct.ID.BUDDY_HANGING_MOVE: {
							return false;
						}
				}
				{
					var v = m_stickLCameraAxisDirection * 40 * deltaTime;
					m_actor.actPlayback.actVelocity += v;
				}
				return false;
			}
			else if (!m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift)) {
				return false;
			}
			float power = m_stickLCameraAxisDirectionPower;
			if (power > kStickInputThreshold) {
				m_actor.actPlayback.RequestAct(DataTableAct.ID.MOVE);
										// Turns at most 720°/s toward the stick. While the
										// remaining gap is over 45°, motion velocity is ignored,
										// so the actor turns before it travels.
										var q = Quaternion.LookRotation(m_stickLCameraAxisDirection.normalized, Vector3.up);
				m_actor.gameObject.transform.rotation = Quaternion.RotateTowards(m_actor.gameObject.transform.rotation, q, 720 * deltaTime);

				var angle = Vector3.Angle(m_stickLCameraAxisDirection, m_actor.gameObject.transform.forward);
				if (angle > 45f) {
					m_actor.actPlayback.setState(true, ActPlaybackState.State.IgnoreMotionVelocity);
				}
				else {
					m_actor.actPlayback.setState(false, ActPlaybackState.State.IgnoreMotionVelocity);
				}

				if (power > kAnimationWalkRunThreshold) {
					m_runStopTimer += deltaTime;
				}
				else {
					m_runStopTimer -= deltaTime * 2;
				}
				m_runStopTimer = Mathf.Clamp(m_runStopTimer, 0, kRunEndRequestTimerMax);
			}
			else {
				// Stick released: a MOVE that has run long enough ends with RUN_END, and a shorter
				// one goes straight to IDLE. The run timer is cleared either way.
				if (m_actor.actPlayback.activeActID == DataTableAct.ID.MOVE) {
					if (m_runStopTimer >= kRunEndRequestTimer) {
						m_actor.actPlayback.RequestAct(DataTableAct.ID.RUN_END);
					}
					else {
						if (m_actor.actPlayback.activeActID != DataTableAct.ID.RUN_END) {
							m_actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
						}
					}

				}
				m_runStopTimer = 0;
			}


			// 速度制御
			var right = m_actor.transform.right;
			if (m_actor.actPlayback.activeActID == DataTableAct.ID.MOVE) {
				power = Mathf.Clamp01(power);

				float actTimeScale = 1;
				if (power >= kAnimationWalkRunThreshold) {
					// Example: at power 0.75 the scale is about 1.32, and below power 0.5 it stays
					// at 1.
					actTimeScale = power.ExRemap(kAnimationWalkRunThreshold, 1, 1, kAnimationMoveRatio);
				}
				m_actor.actPlayback.actTimeScale = actTimeScale;

				// 傾き決定
				float angle = Vector3.SignedAngle(m_oldRight, right, Vector3.up);
				if (angle > 90 || angle < -90) {
					// 急角度の場合
					m_katamuki = 0;
					m_oldRight = right;
				}
				else {
					// 普通の角度の場合
					if (angle <= 2f && angle >= -2f) {
						// 傾き終了
						m_katamuki = m_katamuki.ExApplyDrag(Constants.kPlayerTiltDrag, deltaTime);
					}
					else if (angle < -2f) {
						// 右に傾く
						m_katamuki = m_katamuki - 3f * deltaTime;
					}
					else if (angle > 2f) {
						// 左に傾く
						m_katamuki = m_katamuki + 3f * deltaTime;
					}
					m_katamuki = Mathf.Clamp(m_katamuki, -1f, 1f);
				}
				// The MOVE act receives (lean, 0, power) as its blend parameter.
				m_actor.actPlayback.SetActParameter(new Vector3(m_katamuki, 0f, power));
			}
			else {
				m_katamuki = 0;
				m_oldRight = right;
			}
			// Lerps toward the current right axis by deltaTime × 20, which is 0.4 per step at a
			// 0.02 s step. m_oldRight therefore trails a turn by a few steps, and that lag is the
			// angle that drives the lean.
			m_oldRight = Vector3.Lerp(m_oldRight, right, deltaTime * 20);

			return true;
		}
		/// <summary>
		/// アクティブバディ呪物交換
		/// </summary>
		/// <returns></returns>
		bool buddyItemChange() {
			// Steps the active buddy item with L1 or R1 and always returns false. Because
			// changeBuddy runs earlier in the chain and uses the same buttons, a successful buddy
			// swap ends the chain before this runs. When fewer than two buddies are open, the same
			// press changes the item instead.
			if (!GameManager.isInstancing) { return false; }
			if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead)){
				return false;
			}
			if (input.ButtonDown(kBuddyActionSelectL) || ((input.Button(kBuddyActionSelectL) && buttonRepeatTimer < 0))) {
				// L1
				buttonRepeatTimer = kButtonRepeat;
				GameManager.Instance.TryToRegressActiveBuddyItemIndexInvertedSafe();
			}
			else if (input.ButtonDown(kBuddyActionSelectR) || (input.Button(kBuddyActionSelectR) && buttonRepeatTimer < 0)) {
				// R1
				buttonRepeatTimer = kButtonRepeat;
				GameManager.Instance.TryToAdvanceActiveBuddyItemIndexInvertedSafe();
			}
			return false;
		}
		/// <summary>
		/// Resolves the main camera once, and updates m_actor and the WorldObjects reference on
		/// every call. Returning false skips the whole PreFixedUpdate step.
		/// </summary>
		bool initializeAndWait(Actor actor) {
			if (m_mainCamera == null) {
				m_mainCamera = Camera.main.gameObject;
			}
			m_actor = actor;
			if (m_mainCamera == null) {
				return false;
			}
			if (m_input == null) {
				return false;
			}
			m_wos = CartridgeBase<WorldObjects>.Instance;
			return true;
		}

		/// <summary>
		/// Attaches the effect one unit above the actor. The start sound, with a selector label for
		/// the given buddy, plays only if the effect was spawned.
		/// </summary>
		void BuddyAttackEffect(Actor actor, BuddyType buddyType) {
			var eff = CartridgeBase<EffectPlayer>.Instance.Play(DataTableEffect.ID.EFF_PLAYER_HIGH_ATTACK);
			if (eff != null) {
				eff.transform.SetParent(actor.gameObject.transform);
				eff.transform.localPosition = Vector3.up;
				eff.transform.localRotation = Quaternion.identity;
				eff.transform.localScale = Vector3.one;

				eff.ExSafeAddComponent<EffectController>().StartupInitialize(ActPlaybackEffect.EffectParameter.LifeMode.EffectTime, actor, 2f, false);
				// アクティブ化
				eff.SetActive(true);

				var cueName = DataTableSESelectorLabel.ID.NONE;
				switch (buddyType) {
					case BuddyType.A: cueName = DataTableSESelectorLabel.ID.ActiveBuddy_Iyo; break;
					case BuddyType.B: cueName = DataTableSESelectorLabel.ID.ActiveBuddy_Hagane; break;
					case BuddyType.C: cueName = DataTableSESelectorLabel.ID.ActiveBuddy_Komimi; break;
				}

				var position = actor.unityRigidbody.position;
				var lipsyncID = DataTableSE.ID.SE_BUDDYATTACKSTART;
				CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(lipsyncID, position, default, 1, cueName);
			}
		}

		/// <summary>
		/// Holding L2 opens the action pane, where Square, Triangle and Circle pick buddy A, B or
		/// C. Holding R2 opens the swap pane with the same buttons. With neither held the pane is
		/// cancelled. If L2 or R2 is held but no face button was pressed, this returns false and
		/// the rest of the chain still runs.
		/// </summary>
		bool shortcutBuddy(Actor actor, float deltaTime) {
			if (!BattleUIManager.isInstancing) { return false; }
			// ショートカット攻撃、交代
			if (BattleUIManager.Instance.buddyActionShortcutPane == null) { return false; }

			// ショートカット攻撃要求
			var gm = GameManager.Instance;

			// ショートカット攻撃
			if(m_input.Button(ButtonType.L2) && !IsLoadingBuddy()) {
				BattleUIManager.Instance.buddyActionShortcutPane.BuddyOrActionMode = BuddyOrAction.Action;
				BattleUIManager.Instance.buddyActionShortcutPane.RequestShow();
				// 攻撃が有効なバディの取得
				// 自身のバディ番号
				var oldBuddy = (int)gm.activeBuddy;
				int newBuddy = -1;
				if(m_input.ButtonDown(ButtonType.Square) ) {
					newBuddy = (int)BuddyType.A;
				}
				else if (m_input.ButtonDown(ButtonType.Triangle)) {
					newBuddy = (int)BuddyType.B;
				}
				else if (m_input.ButtonDown(ButtonType.Circle)) {
					newBuddy = (int)BuddyType.C;
				}
				// Choosing a different open buddy swaps to it. The swap request, the new active
				// buddy and a load followed by an automatic Lv1 attack all happen this step.
				if (newBuddy != -1 && gm.IsBuddyOpen((BuddyType)newBuddy) && oldBuddy != newBuddy && !IsLoadingBuddy()) {
					// 今回選択された
					// 交換要求送る
					BattleUIManager.Instance.buddyActionShortcutPane.RequestBuddyChangeOrAction((BuddyType)newBuddy);
					gm.activeBuddy = (BuddyType)newBuddy;
					LoadBuddyWithAttack((BuddyType)newBuddy).Forget();
					return true;
				}
				else {
					if (oldBuddy == newBuddy) {
						// 同じバディを押すと攻撃停止
						Actor buddyActor = null;
						switch ((BuddyType)oldBuddy) {
							case BuddyType.A: buddyActor = WorldObjects.Instance.buddyA; break;
							case BuddyType.B: buddyActor = WorldObjects.Instance.buddyB; break;
							case BuddyType.C: buddyActor = WorldObjects.Instance.buddyC; break;
						}
						// Choosing the current buddy orders a Lv1 attack. If the buddy is missing,
						// already attacking, has no Lv1 available or already has a request
						// pending, nothing is sent, but the step is still consumed by returning
						// true.
						if (buddyActor == null || buddyActor.actPlayback.isState(ActPlaybackState.State.ActTypeAttack) || gm.IsBuddyAttackAvailable((BuddyType)oldBuddy, BuddyAttackType.Lv1) == false
							|| ((AIBuddy.AIBuddyBase)buddyActor.brain.brainClass).isBuddyAttackRequest) {
							// 攻撃している時
							return true;
						}
						else {
							// リクエスト送る
							BattleUIManager.Instance.buddyActionShortcutPane.RequestBuddyChangeOrAction((BuddyType)newBuddy);
							gm.UseBuddyAttack((BuddyType)oldBuddy, BuddyAttackType.Lv1);
							var value = (int)BuddyAttackType.Lv1;
							GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAttack, value));

							BuddyAttackEffect(m_actor, gm.activeBuddy);

							return true;
						}
					}
				}
			}
			// ショートカット交代
			else if (m_input.Button(ButtonType.R2) && !IsLoadingBuddy()) {
				BattleUIManager.Instance.buddyActionShortcutPane.BuddyOrActionMode = BuddyOrAction.Buddy;
				BattleUIManager.Instance.buddyActionShortcutPane.RequestShow();
				// 攻撃が有効なバディの取得
				// 自身のバディ番号
				var oldBuddy = (int)gm.activeBuddy;
				int newBuddy = -1;
				if(m_input.ButtonDown(ButtonType.Square)) {
					newBuddy = (int)BuddyType.A;
				}
				else if (m_input.ButtonDown(ButtonType.Triangle)) {
					newBuddy = (int)BuddyType.B;
				}
				else if (m_input.ButtonDown(ButtonType.Circle)) {
					newBuddy = (int)BuddyType.C;
				}
				// In swap mode, choosing the current buddy warps it beside the player, sets its AI
				// to wait and holds the busy flag for a short while. Choosing another open buddy
				// makes that buddy active and loads it.
				if (newBuddy != -1 && gm.IsBuddyOpen((BuddyType)newBuddy)) {
					if(oldBuddy == newBuddy && !IsLoadingBuddy()) {
						// 交換要求送る
						BattleUIManager.Instance.buddyActionShortcutPane.RequestBuddyChangeOrAction((BuddyType)newBuddy);

						var worldObject = WorldObjects.Instance;
						Actor buddyActor = null;
						switch ((BuddyType)oldBuddy) {
							case BuddyType.A: buddyActor = worldObject.buddyA; break;
							case BuddyType.B: buddyActor = worldObject.buddyB; break;
							case BuddyType.C: buddyActor = worldObject.buddyC; break;
						}
						WarpBuddy((BuddyType)oldBuddy);
						((AIBuddy.AIBuddyBase)buddyActor.brain.brainClass).RequestThinkMode(AICore.ThinkMode.Wait);

						// ハート表示
						BattleUIManager.Instance.partyStatusPane.RequestBuddyExpression(gm.activeBuddy, DataTableBattleBuddyExpression.ID.Joyful_Temporary);

						BuddyChangeWait().Forget();
						return true;
					}
					else {
						if (oldBuddy != newBuddy && !IsLoadingBuddy()) {
							// 今回選択された
							gm.activeBuddy = (BuddyType)newBuddy;

							// ハート表示
							BattleUIManager.Instance.partyStatusPane.RequestBuddyExpression(gm.activeBuddy, DataTableBattleBuddyExpression.ID.Joyful_Temporary);

							LoadBuddy((BuddyType)newBuddy).Forget();
							return true;
						}
					}
				}
			}
			else {
				BattleUIManager.Instance.buddyActionShortcutPane.RequestCancel();
			}
			return false;
		}
		/// <summary>
		/// 基本情報更新
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="deltaTime"></param>
		void updateBasicData(Actor actor, float deltaTime) {
			// 攻撃したに対するリセット処理
			if (lastAttackActor != null) {
				// The attacked-actor record lasts until the actor is back in its Idle window. The
				// parried-actor record lasts only through the parry follow-up acts listed below.
				if(m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift)) {
					lastAttackActor = null;
					lastAttackActorPriority = -1;
				}
			}
			// ガードしたに対するリセット処理
			if (lastParryActor != null) {
				switch (m_actor.actPlayback.activeActID) {
					case DataTableAct.ID.PARRY_SUCCESS:
					case DataTableAct.ID.PARRY_ATTACK_HIGH:
					case DataTableAct.ID.PARRY_ATTACK_LOW:
					case DataTableAct.ID.DODGE_ATTACK:
						break;
					default: {
							lastParryActor = null;
							lastAttackActorPriority = -1;
						}
						break;
				}
			}
			
			// カメラ系
			m_cameraProjectForward = Vector3.ProjectOnPlane(m_mainCamera.transform.forward, Vector3.up).normalized;
			m_cameraProjectRight = Vector3.ProjectOnPlane(m_mainCamera.transform.right, Vector3.up).normalized;
			m_cameraForword = m_mainCamera.transform.forward;
			m_cameraPosition = m_mainCamera.transform.position;


			// 入力系
			var stick1 = m_input.Axis(GFCInput.AxisType.LeftAxis);
			// The old value must be saved before overwriting, because IsRecoverInput compares the
			// two.
			m_stickLLast = m_stickL;
			m_stickL = new Vector3(stick1.x, 0, stick1.y);

			var stick2 = m_input.Axis(GFCInput.AxisType.RightAxis);

			var optionData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;
			// The inversion options flip only the camera (right) stick.
			if (optionData.IsCameraInvertedHorizontal) {
				stick2.x = -stick2.x;
			}
			if (optionData.IsCameraInvertedVertical) {
				stick2.y = -stick2.y;
			}
			m_stickRWeight.x = optionData.CameraHorizontalStrengthNormalized;
			m_stickRWeight.y = optionData.CameraVerticalStrengthNormalized;
			m_stickR = new Vector3(stick2.x, 0, stick2.y);

			m_stickLCameraAxisDirection
				= m_stickL.z * m_cameraProjectForward + m_stickL.x * m_cameraProjectRight;

			var objectTransform = m_actor.gameObject.transform;
			m_actorForword = objectTransform.forward;
			m_actorRight = objectTransform.right;
			m_actorPosition = objectTransform.position;
			// Length of the stick and its components along the actor's forward and right axes.
			// attackAction uses the forward component to choose forward, back or neutral. The
			// command buffer receives both components.
			m_stickLCameraAxisDirectionPower = m_stickLCameraAxisDirection.magnitude;
			m_stickActorForwardPower = Vector3.Dot(m_actorForword, m_stickLCameraAxisDirection);
			m_stickActorRightPower = Vector3.Dot(m_actorRight, m_stickLCameraAxisDirection);

			// ロックオン更新
			if (isLockOn) {
				m_lockOnTargetPosition = lockOnTarget.transform.position;
				var distancePosition = m_lockOnTargetPosition - m_actorPosition;
				m_lockOnTargetLength = distancePosition.magnitude;
				m_lockOnTargetDirection = distancePosition.normalized;

				var lockRight = Vector3.Cross(Vector3.up, m_lockOnTargetDirection);

				// Runs only under lock-on, so while unlocked m_lockOnStickDirection keeps its last
				// value.
				m_lockOnStickDirection = LockOnStickDirection(m_lockOnTargetDirection, m_stickL, 45f);
			}

			// Each step that counts as mashing while stunned adds to the stun zeroKeepTimer. The
			// amount is kConditionStunTimePlayerRecovery scaled by this step's deltaTime over the
			// unscaled fixed step, which is 1 at normal speed and 0.5 when the step is half as
			// long.
			if (IsRecoverInput()) {
				var depender = actor.parameter.battleDefenseParameter;
				if (actor.parameter.isConditionStun) {
					var time = ((App.Constants.kConditionStunTimePlayerRecovery 
						* (deltaTime / CartridgeBase<TimeKeeper>.Instance.fixedUnscaledDeltaTime)));
					depender.conditionStun.zeroKeepTimer += time;
				}
			}
		}
		bool IsRecoverInput() {
			// A stick jump of more than 0.4 on either axis in one step counts as a mash. Any
			// button below PadUp that was pressed this step also counts.
			if (Mathf.Abs(m_stickL.x - m_stickLLast.x) > 0.4f) {
				return true;
			}
			if (Mathf.Abs(m_stickL.z - m_stickLLast.z) > 0.4f) {
				return true;
			}
			for (int i = 0; i < (int)ButtonType.PadUp; i++) {
				var button = (ButtonType)i;
				if (m_input.ButtonDown(button)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when an executer is active, GuideManager exists, the actor is in the
		/// BuddyAction window, the active buddy exists, and the current act is in that buddy's
		/// allowed list. buddyAction calls this every step and shuts the executer down as soon as
		/// it returns false.
		/// </summary>
		public bool IsInBuddyAction() {
			if (m_activeBuddyActionExecuter == null) { return false; }
			if (!GuideManager.isInstancing) { return false; }

			var gm = GameManager.Instance;
			var wos = WorldObjects.Instance;
			if (m_actor.actPlayback.isState(ActPlaybackState.State.BuddyAction_Shift) == false) { return false; }

			switch (gm.activeBuddy) {
				case BuddyType.A:
					if (wos.buddyA == null) { return false; }
					return m_actor.actPlayback.isActiveAct(kBuddyAActionActs);
				case BuddyType.B:
					if (wos.buddyB == null) { return false; }
					return m_actor.actPlayback.isActiveAct(kBuddyBActionActs);
				case BuddyType.C:
					if (wos.buddyC == null) { return false; }
					return m_actor.actPlayback.isActiveAct(kBuddyCActionActs);
			}
			return false;
		}
		/// <summary>
		/// Does nothing on a repeated enable or disable. The executer is stored before OnInitialize
		/// runs, so an executer that calls SetInBuddyAction(false) from inside its own OnInitialize
		/// gets OnExit and is cleared straight away.
		/// </summary>
		public void SetInBuddyAction(bool enable) {
			if (m_activeBuddyActionExecuter == null && enable) {
				int index = (int)GameManager.Instance.activeBuddy;
				m_activeBuddyActionExecuter = m_buddyActionExecuter[index];
				m_activeBuddyActionExecuter.OnInitialize(this);
			}
			else if (m_activeBuddyActionExecuter != null && !enable) {
				m_activeBuddyActionExecuter.OnExit();
				m_activeBuddyActionExecuter = null;
			}
		}

		/// <summary>
		/// Acts during which each buddy's action mode may continue. Buddy B's list also allows jump
		/// and fall acts.
		/// </summary>
		readonly DataTableAct.ID[] kBuddyAActionActs = new[] {
			DataTableAct.ID.IDLE,
			DataTableAct.ID.MOVE,
			DataTableAct.ID.RUN_END,
		};

		readonly DataTableAct.ID[] kBuddyBActionActs = new[] {
			DataTableAct.ID.IDLE,
			DataTableAct.ID.MOVE,
			DataTableAct.ID.RUN_END,
			DataTableAct.ID.JUMP_START,
			DataTableAct.ID.JUMP_RAISE1,
			DataTableAct.ID.JUMP_RAISE2,
			DataTableAct.ID.JUMP_FALL,
			DataTableAct.ID.FALL,
		};

		readonly DataTableAct.ID[] kBuddyCActionActs = new[] {
			DataTableAct.ID.IDLE,
			DataTableAct.ID.MOVE,
			DataTableAct.ID.RUN_END,
		};

		public Vector3 actorForword => m_actorForword;
		public Vector3 actorRight => m_actorRight;
		public Vector3 actorPosition => m_actorPosition;
		/// <summary>
		/// カメラ右方向
		/// </summary>
		public Vector3 cameraProjectRight => m_cameraProjectRight;
		/// <summary>
		/// カメラ前方向
		/// </summary>
		public Vector3 cameraProjectForward => m_cameraProjectForward;
		/// <summary>
		/// カメラ前方向
		/// </summary>
		public Vector3 cameraForword => m_cameraForword;
		/// <summary>
		///  カメラ位置
		/// </summary>
		public Vector3 cameraPosition => m_cameraPosition;
		/// <summary>
		/// アクターの向きで取った　カメラ向き＊Lパッド方向
		/// </summary>
		public Vector3 stickLCameraAxisDirection => m_stickLCameraAxisDirection;
		/// <summary>
		///  視点移動Rスティックの方向重み
		/// </summary>
		public Vector2 stickRWeight => m_stickRWeight; 
		public float stickLCameraAxisDirectionPower => m_stickLCameraAxisDirectionPower;
		/// <summary>
		/// スティックを倒したとみなす強さ
		/// </summary>
		public float stickLCameraAxisDirectionThreshold => kStickInputThreshold;
		public InputSupport input => m_input;
		public Actor actor => m_actor;
		/// <summary>
		/// ロックオン中か
		/// </summary>
		public bool isLockOn => (lockOnTarget != null);
		/// <summary>
		/// Reads m_wos, which initializeAndWait sets, so this works only after the first successful
		/// PreFixedUpdate.
		/// </summary>
		public Actor lockOnTarget => m_wos.lockTarget;
		/// <summary>
		/// ロックオン対象までのベクトルの長さ
		/// </summary>
		public float lockOnTargetLength => m_lockOnTargetLength;
		/// <summary>
		/// ロックオン対象までの方向
		/// </summary>
		public Vector3 lockOnTargetDirection => m_lockOnTargetDirection;
		/// <summary>
		/// ロックオンパッドで入力する予想方向
		/// </summary>
		public Vector3 lockOnStickDirection => m_lockOnStickDirection;
		/// <summary>
		/// 一番最初にいた位置
		/// </summary>
		public Vector3 firstPosition => m_firstPosition;
		
		/// <summary>
		/// FallReset counts this down. Any positive value postpones the next fall check by that
		/// many seconds.
		/// </summary>
		public float fallResetTimer { get; set; }

		/// <summary>
		/// ガードした際の完了攻撃Actorを登録
		/// </summary>
		public Actor lastParryActor { get; set; } = null;
		/// <summary>
		/// ガードした際の完了攻撃Actorを登録
		/// </summary>
		public Actor lastAttackActor { get; set; } = null;
		/// <summary>
		/// 直前の攻撃優先度
		/// 同じ優先度や低い優先度は加算できない
		/// </summary>
		public int lastAttackActorPriority { get; set; }

		/// <summary>
		/// Linear remap with clamping. For example, ReMap(60, 0, 90, 0, 45) gives 30, and inputs
		/// outside [minA, maxB] stick to the ends.
		/// </summary>
		float ReMap(float value, float minA, float maxB, float minMapA, float maxMapB) {
			var rtn = (value - minA) / (maxB - minA);
			rtn = Mathf.Clamp01(rtn);
			return Mathf.Lerp(minMapA, maxMapB, rtn);
		}

		/// <summary>
		/// Passed to SpSkillCutInManager.Play and run when the cut-in finishes. It starts the skill
		/// for the active buddy, adds affection, sends the special-skill camera event, resets
		/// physics bones and turns the actor to the flattened camera forward.
		/// </summary>
		void onSpSkillEnd() {
			m_actor.parameter.StartSpecialSkill(CartridgeBase<GameManager>.Instance.activeBuddy);

			// フェードだけ掛けておきます
			if (!CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.IsPlayBattleCutInOn) {
				// With cut-ins turned off, the screen goes white at once and fades back in over
				// 0.5 s.
				CartridgeBase<Fader>.Instance.FadeOutWhite(0, null);
				CartridgeBase<Fader>.Instance.FadeInWhite(0.5f, null);
			}

			var playerBasic = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;
			var gm = CartridgeBase<GameManager>.Instance;
			playerBasic.AddAffection(gm.activeBuddy, Constants.kAffectionAddValueSpecial);


			// カメラリセットと強制下カメラ移動
			CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.ReplaceSpSkill, new Vector3(0, 0, 0)));

			m_actor.ResetPhysicsBone();

			m_actor.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(CartridgeBase<WorldObjects>.Instance.camera.transform.forward, Vector3.up));
		}

		/// <summary>
		/// 固有スキル使用行動
		/// </summary>
		/// <returns></returns>
		bool specialSkill(float deltaTime) {
			var isConfirm = true;

			// 現在のスキル使用可能状態
			// ボタン入力
			var isSpecialSkillCutInReady = (CartridgeBase<SpSkillCutInManager>.Instance.GetState() ==  SpSkillCutInManager.State.Ready);

			// The trigger is R2 held together with L3. Holding the GFC cancel button also sets
			// isInput.
			var isInput = (m_input.Button(GFCInput.ButtonType.R2) && m_input.Button(GFCInput.ButtonType.L3));
			if(m_input.Button(GFCInput.ButtonType.GFC_BTN_CANCEL)) {
				isInput |= isConfirm;
			}

			// 行動状態
			var isAction = (m_actor.actPlayback.isState(ActPlaybackState.State.Attack_Shift) || m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift));
			var isGround = !m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir);
			// スキルチャージ状態
			var isReady = m_actor.parameter.playerParameter.specialSkillCharge.IsFull();
			var canTrigger = m_actor.parameter.playerParameter.canTriggerLoyaltySkill;

			// All six conditions must hold in the same step. A skill level of NONE still returns
			// false, and no cut-in is played.
			if (isSpecialSkillCutInReady && isInput && isAction && isGround && isReady && canTrigger) {
				var specialSkill = m_actor.parameter.specialSkillLevel;
				if(specialSkill == SpecialSkillLevel.NONE) {
					return false;
				}

				CartridgeBase<SpSkillCutInManager>.Instance.Play(CartridgeBase<GameManager>.Instance.activeBuddy, specialSkill, onSpSkillEnd);

				DataTableBuddy.ID buddyID = DataTableBuddy.ID.NONE;
				switch (CartridgeBase<GameManager>.Instance.activeBuddy) {
					case BuddyType.A: buddyID = DataTableBuddy.ID.Iyo; break;
					case BuddyType.B: buddyID = DataTableBuddy.ID.Hagane; break;
					case BuddyType.C: buddyID = DataTableBuddy.ID.Komimi; break;
				}

				CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseLoyaltySkillForBuddyTrophy(buddyID);

				return true;
			}
			return false;
		}

		/// <summary>
		/// 最初の攻撃
		/// </summary>
		/// <returns></returns>
		bool attackAction(float deltaTime) {

			// 攻撃状態以外ならカウンターリセット
			if (!( this.m_actor.actPlayback.isState(ActPlaybackState.State.Attack_Shift) || this.m_actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift))) {
				// The Lv2 hold counter is cleared whenever the actor is outside the attack and
				// idle windows.
				m_attackButtonHoldCounter = 0;
			}

			// バディ攻撃は他の派生攻撃より優先される
			if (_firstAttackActionBuddyAttack(deltaTime)) {
				return true;
			}
			// 気絶時は行動不能
			if (actor.parameter.isConditionStun) {
				return false;
			}

			if (m_actor.actPlayback.activeActID == DataTableAct.ID.PARRY_SUCCESS && _parryAttackAction(deltaTime)) {
				return true;
			}

			// コンボ派生では、当たり判定キャンセルの為に次のボタンを無視する
			if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAttack)) {
				if (_chargeActionAttack(deltaTime)) {
					return true;
				}
				if (_comboActionAttack(deltaTime)) {
					return true;
				}
			}


			// 攻撃処理状態でなかったら、初手攻撃の受付終了
			if (m_actor.actPlayback.isState(ActPlaybackState.State.Attack_Shift) == false) {
				return false;
			}
			// The stick's forward component beyond ±kStickInputThreshold picks forward or back,
			// and anything in between is neutral. The air variants apply whenever an air act is
			// running.
			FirstAttackMode firstAttackMode = FirstAttackMode.Neutral;

			// 入力
			if (m_stickActorForwardPower > kStickInputThreshold) {
				// 前
				if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
					firstAttackMode = FirstAttackMode.AirForward;
				}
				else {
					firstAttackMode = FirstAttackMode.Forward;
				}
			}
			else if (m_stickActorForwardPower < -kStickInputThreshold) {
				// 後
				if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
					firstAttackMode = FirstAttackMode.AirBack;
				}
				else {
					firstAttackMode = FirstAttackMode.Back;
				}
			}
			else {
				// 中
				if (m_actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir)) {
					firstAttackMode = FirstAttackMode.AirNeutral;
				}
				else {
					firstAttackMode = FirstAttackMode.Neutral;
				}
			}

			// Square is tried before Triangle, and the buddy action entry is tried last, so one
			// press never yields two acts.
			if (_firstAttackActionSquare(firstAttackMode, deltaTime)) {
				return true;
			}
			if (_firstAttackActionTriangle(firstAttackMode, deltaTime)) {
				return true;
			}
			if(_firstAttackActionBuddyAction(firstAttackMode, deltaTime)) {
				return true;
			}
			return false;
		}

		float m_attackButtonHoldCounter = 0;
		/// <summary>
		/// Seconds the buddy attack button must be held for a Lv2 attack.
		/// </summary>
		const float kAttack2HoldTime = 0.3f;

		/// <summary>
		/// Reached only during PARRY_SUCCESS. It needs the Hazikinukido skill and reads Triangle
		/// without the reserve-frame buffer.
		/// </summary>
		bool _parryAttackAction(float deltaTime) {
			if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Hazikinukido) == false) {
				// 弾き抜き未所持
				return false;
			}
			if (m_input.ButtonDown(GFCInput.ButtonType.Triangle)) {
				m_actor.actPlayback.RequestAct(DataTableAct.ID.PARRY_ATTACK_HIGH, true);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Every ground mode maps to the same low attack. Air modes need an air attack remaining
		/// and use it up, and they return false without acting when none is left. RotateTowards
		/// with 180° covers any gap, so the actor snaps to the stick direction.
		/// </summary>
		bool _firstAttackActionSquare(FirstAttackMode firstAttackMode , float deltaTime) {
			if (m_input.ButtonDown(ButtonType.Square, kReserveFrame)) {
				// 攻撃
				DataTableAct.ID actID = DataTableAct.ID.NONE;
				bool isStickForce = false;
				switch (firstAttackMode) {
					case FirstAttackMode.Neutral:
						actID = DataTableAct.ID.ATTACK_LOW_00;
						isStickForce = true;
						break;
					case FirstAttackMode.Forward:
						actID = DataTableAct.ID.ATTACK_LOW_00;
						isStickForce = true;
						break;
					case FirstAttackMode.Back:
						actID = DataTableAct.ID.ATTACK_LOW_00;
						isStickForce = true;
						break;
					case FirstAttackMode.AirNeutral:
					case FirstAttackMode.AirForward:
					case FirstAttackMode.AirBack:
						if (!m_actor.controller.isCanAirAttack) { return false; }
						actID = DataTableAct.ID.ATTACK_AIR_LOW_00;
						m_actor.controller.UseAirAttack();
						isStickForce = true;
						break;
				}
				m_actor.actPlayback.RequestAct(actID, true);
				if(isStickForce) {
					if (m_stickLCameraAxisDirectionPower > 0) {
						var q = Quaternion.LookRotation(m_stickLCameraAxisDirection, Vector3.up);
						m_actor.gameObject.transform.rotation = Quaternion.RotateTowards(m_actor.gameObject.transform.rotation, q, 180);
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Back on the ground and the air-back variant keep the current facing, because
		/// isStickForce stays false. The air forward and air back variants fall back to the plain
		/// air high attack without the Ameugachi or Engetsu skill.
		/// </summary>
		bool _firstAttackActionTriangle(FirstAttackMode firstAttackMode, float deltaTime) {
			if (m_input.ButtonDown(ButtonType.Triangle, kReserveFrame)) {
				// 攻撃
				DataTableAct.ID actID = DataTableAct.ID.NONE;
				bool isStickForce = false;
				switch (firstAttackMode) {
					case FirstAttackMode.Neutral:
						actID = DataTableAct.ID.ATTACK_HIGH_00;
						isStickForce = true;
						break;
					case FirstAttackMode.Forward:
						actID = DataTableAct.ID.ATTACK_HIGH_F_00;
						isStickForce = true;
						break;
					case FirstAttackMode.Back:
						actID = DataTableAct.ID.ATTACK_HIGH_B_00;
						break;
					case FirstAttackMode.AirNeutral:
						if (!m_actor.controller.isCanAirAttack) { return false; }
						actID = DataTableAct.ID.ATTACK_AIR_HIGH_00;
						m_actor.controller.UseAirAttack();
						isStickForce = true;
						break;
					case FirstAttackMode.AirForward:
						if (!m_actor.controller.isCanAirAttack) { return false; }
						if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Ameugachi)) {
							actID = DataTableAct.ID.ATTACK_AIR_HIGH_F_00;
						}
						else {
							actID = DataTableAct.ID.ATTACK_AIR_HIGH_00;
						}
						m_actor.controller.UseAirAttack();
						isStickForce = true;
						break;
					case FirstAttackMode.AirBack:
						if (!m_actor.controller.isCanAirAttack) { return false; }
						if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillAvailable(DataTableSkill.ID.Engetsu)) {
							actID = DataTableAct.ID.ATTACK_AIR_HIGH_B_00;
						}
						else {
							actID = DataTableAct.ID.ATTACK_AIR_HIGH_00;
						}
						m_actor.controller.UseAirAttack();
						break;
				}
				m_actor.actPlayback.RequestAct(actID, true);
				if (isStickForce) {
					if (m_stickLCameraAxisDirectionPower > 0) {
						var q = Quaternion.LookRotation(m_stickLCameraAxisDirection, Vector3.up);
						m_actor.gameObject.transform.rotation = Quaternion.RotateTowards(m_actor.gameObject.transform.rotation, q, 180);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// バディから貰う攻撃
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		bool _firstAttackActionBuddyAttack(float deltaTime) {
			// Returns while L2 or R2 is held, so Circle in the shortcut panes selects buddy C and
			// does not fire an attack.
			if (m_input.Button(ButtonType.L2)) { return false; }
			if (m_input.Button(ButtonType.R2)) { return false; }

			var exeType = kBuddyAttackButton;
			var requestLevels = -1;
			var gm = GameManager.Instance;
			var wos = WorldObjects.Instance;
			Actor buddyActor = null;
			switch (gm.activeBuddy) {
				case BuddyType.A:
					if (wos.buddyA == null) { return false; }
					buddyActor = wos.buddyA;
					break;
				case BuddyType.B:
					if (wos.buddyB == null) { return false; }
					buddyActor = wos.buddyB;
					break;
				case BuddyType.C:
					if (wos.buddyC == null) { return false; }
					buddyActor = wos.buddyC;
					break;
			}
			if (buddyActor == null || IsLoadingBuddy() || buddyActor.actPlayback.isState(ActPlaybackState.State.ActTypeAttack) || ((AIBuddy.AIBuddyBase)buddyActor.brain.brainClass).isBuddyAttackRequest) {
				return false;
			}


			// Releasing the button fires Lv1. Holding it, while Lv2 is available, grows the
			// counter until it passes 0.3 s; at 0.02 s per step that is the 16th step, when Lv2
			// fires. If Lv2 is not available while holding, the counter is reset every step and
			// only the release gives Lv1.
			if (m_input.ButtonRelease(exeType) && gm.IsBuddyAttackAvailable(gm.activeBuddy, BuddyAttackType.Lv1)) {
				requestLevels = (int)BuddyAttackType.Lv1;
				gm.UseBuddyAttack(gm.activeBuddy, BuddyAttackType.Lv1);
			}
			else if (m_input.Button(exeType) && gm.IsBuddyAttackAvailable(gm.activeBuddy, BuddyAttackType.Lv2)) {
				m_attackButtonHoldCounter += deltaTime;

				if (m_attackButtonHoldCounter > kAttack2HoldTime) {
					requestLevels = (int)BuddyAttackType.Lv2;
					gm.UseBuddyAttack(gm.activeBuddy, BuddyAttackType.Lv2);
				}
			}
			else {
				m_attackButtonHoldCounter = 0;
			}

			if (requestLevels != -1) {

				GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAttack, requestLevels));
				m_attackButtonHoldCounter = 0;

				BuddyAttackEffect(m_actor, gm.activeBuddy);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Entry into buddy action mode is refused while the active buddy is attacking. After
		/// entry, buddyAction runs the executer from the next step on.
		/// </summary>
		bool _firstAttackActionBuddyAction(FirstAttackMode firstAttackMode, float deltaTime) {
			var gm = GameManager.Instance;
			var wos = WorldObjects.Instance;
			if (m_actor.actPlayback.isState(ActPlaybackState.State.BuddyAction_Shift) == false) { return false; }
			Actor buddyActor = null;
			switch (gm.activeBuddy) {
				case BuddyType.A:
					if (wos.buddyA == null) { return false; }
					buddyActor = wos.buddyA;
					break;
				case BuddyType.B:
					if (wos.buddyB == null) { return false; }
					buddyActor = wos.buddyB;
					break;
				case BuddyType.C:
					if (wos.buddyC == null) { return false; }
					buddyActor = wos.buddyC;
					break;
			}
			if (buddyActor.actPlayback.isState(ActPlaybackState.State.ActTypeAttack)) {
				return false;
			}

			if (m_input.ButtonDown(kBuddyActionButton)) {
				SetInBuddyAction(true);
				return true;
			}
			return false;
		}
		/// <summary>
		/// チャージ攻撃成功
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		bool _chargeActionAttack(float deltaTime) {
			// A release act that the current act has set is triggered as soon as its button is no
			// longer held.
			if(m_actor.actPlayback.releaseButtonTriangleActID != DataTableAct.ID.NONE && !m_input.Button(GFCInput.ButtonType.Triangle)) {
				m_actor.actPlayback.RequestAct(m_actor.actPlayback.releaseButtonTriangleActID);
				return true;
			}
			if (m_actor.actPlayback.releaseButtonSquareActID != DataTableAct.ID.NONE && !m_input.Button(GFCInput.ButtonType.Square)) {
				m_actor.actPlayback.RequestAct(m_actor.actPlayback.releaseButtonSquareActID);
				return true;
			}
			if (m_actor.actPlayback.releaseButtonCircleActID != DataTableAct.ID.NONE && !m_input.Button(GFCInput.ButtonType.Circle)) {
				m_actor.actPlayback.RequestAct(m_actor.actPlayback.releaseButtonCircleActID);
				return true;
			}
			if (m_actor.actPlayback.releaseButtonSquareActID != DataTableAct.ID.NONE && !m_input.Button(GFCInput.ButtonType.Square)) {
				m_actor.actPlayback.RequestAct(m_actor.actPlayback.releaseButtonSquareActID);
				return true;
			}
			return false;
		}
		/// <summary>
		/// コンボ中の派生
		/// </summary>
		/// <param name="deltaTime"></param>
		/// <returns></returns>
		bool _comboActionAttack(float deltaTime) {
			// 派生
			var poolItem = m_actor.actPlayback.comboShiftEventPool;
			// The buffer must be updated before matching, so this step's input is included. Tap
			// combos match a buffered command stamped within [generateTime - beforeTime,
			// generateTime + afterTime]. For example, an entry generated at 1.0 with before 0.2
			// and after 0.3 accepts commands stamped 0.8 to 1.3.
			m_commandBuffer.Update(deltaTime, m_input, poolItem.currentTime, m_stickActorForwardPower, m_stickActorRightPower);

			bool isInputLeverDirection = false;
			for (int i = 0; i < poolItem.length; i++) {
				ref var combo = ref poolItem.buffer[i].combo;

				if (poolItem.buffer[i].enable == false) { continue; }
				bool isMatch = false;
				var genTime = poolItem.buffer[i].generateTime;

				// Hold combos treat beforeTime as the required hold duration for the flagged
				// button. An entry that has not matched by generateTime + afterTime is disabled.
				if(combo.buttonHold == false) { 
					var commandBufferBeginTime = genTime - combo.beforeTime;
					var commandBufferEndTime = genTime + combo.afterTime;

					for (int z = 0; z < m_commandBuffer.length; z++) {
						ref var command = ref m_commandBuffer.buffer[z];
						if (command.time < commandBufferBeginTime || command.time > commandBufferEndTime) { continue; }

						// Combos with stick bits need exactly the same command. Button-only combos
						// need their flags to be contained in the command.
						if ((combo.input & ActPlaybackComboShift.ButtonFlag.StickMask) != 0) {
							var compareInput = combo.input;
							if (command.command != compareInput) { continue; }
							{
								// 派生
								isMatch = true;
								break;
							}
						}
						else {
							var compareInput = combo.input;
							if (ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(command.command, compareInput)) {
								// 派生
								isMatch = true;
								if (ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(command.command, ActPlaybackComboShift.ButtonFlag.Square)) {
									isInputLeverDirection = true;
								}
								break;
							}
						}

					}
				}
				else {
					// chargeAttack内で使用されるキー直接判定
					var afterTime = combo.afterTime;

					if(ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(combo.input, ActPlaybackComboShift.ButtonFlag.Triangle)) {
						if (m_commandBuffer.holdTimerTriangle >= combo.beforeTime) {
							isMatch = true;
						}
					}
					if (ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(combo.input, ActPlaybackComboShift.ButtonFlag.Circle)) {
						if (m_commandBuffer.holdTimerCircle >= combo.beforeTime) {
							isMatch = true;
						}
					}
					if (ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(combo.input, ActPlaybackComboShift.ButtonFlag.Square)) {
						if (m_commandBuffer.holdTimerSquare >= combo.beforeTime) {
							isMatch = true;
						}
					}
					if (ActPlaybackComboShift.ComboShiftParameter.IsInputFlag(combo.input, ActPlaybackComboShift.ButtonFlag.Cross)) {
						if (m_commandBuffer.holdTimerCross >= combo.beforeTime) {
							isMatch = true;
						}
					}

					if (isMatch == false) {
						if (poolItem.currentTime > genTime + afterTime) {
							poolItem.buffer[i].enable = false;
						}
					}
				}

				// 行動派生
				if (isMatch) {

					// Disabling entries for the current, previous and target acts stops the same
					// derivation from firing again before the new act takes over.
					poolItem.DisableByActID(m_actor.actPlayback.activeActID);
					poolItem.DisableByActID(m_actor.actPlayback.oldActID);
					poolItem.DisableByActID(combo.actionID);

					m_actor.actPlayback.RequestAct(combo.actionID);

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Tears down any executer that is no longer valid, then runs the active one. Returning
		/// true blocks every later handler, movement included, for that step.
		/// </summary>
		bool buddyAction(float deltaTime) {
			if (!IsInBuddyAction()) {
				SetInBuddyAction(false);
				return false;
			}
			m_activeBuddyActionExecuter.OnUpdate(deltaTime);
			return true;
		}

		/// <summary>
		/// Rotating the flattened camera forward by 90° about up gives the camera's right side. The
		/// buddy is placed 1.5 units there, facing the player, and plays its warp-in act.
		/// </summary>
		void WarpBuddy(BuddyType buddyType) {
			var worldObject = CartridgeBase<WorldObjects>.Instance;
			Actor buddyActor = null;
			switch (buddyType) {
				case BuddyType.A: buddyActor = worldObject.buddyA; break;
				case BuddyType.B: buddyActor = worldObject.buddyB; break;
				case BuddyType.C: buddyActor = worldObject.buddyC; break;
			}
			if (buddyActor == null) { return; }

			// プレイヤーの横に呼び出す
			var side = Quaternion.Euler(0, 90, 0) * cameraProjectForward;
			var position = actor.transform.position + side * 1.5f;
			var rotation = Quaternion.LookRotation((actor.transform.position - position).normalized, Vector3.up);
			buddyActor.transform.SetPositionAndRotation(position, rotation);
			buddyActor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_WARP_IN);
		}

		/// <summary>
		/// Holds the busy flag for two waits of kBuddyChangeWait fixed frames each.
		/// </summary>
		async UniTask BuddyChangeWait() {
			SetBuddyLoadBusy(true);
			await UniTask.DelayFrame(Constants.kBuddyChangeWait, PlayerLoopTiming.FixedUpdate);
			await UniTask.DelayFrame(Constants.kBuddyChangeWait, PlayerLoopTiming.FixedUpdate);
			SetBuddyLoadBusy(false);
		}

		/// <summary>
		/// Holds the busy flag from before the actor is created until it is active. That covers the
		/// creation, a 30 fixed-frame wait and then a poll every fixed frame. The actor is created
		/// inactive with safetyActive set and its warp-in act queued.
		/// </summary>
		async UniTask LoadBuddy(BuddyType buddyType) {
			// プレイヤーの横に呼び出す
			var side = Quaternion.Euler(0, 90, 0) * cameraProjectForward;
			var position = actor.transform.position + side * 1.5f;
			var rotation = Quaternion.LookRotation((actor.transform.position - position).normalized, Vector3.up);

			SetBuddyLoadBusy(true);
			var buddyActor = await CartridgeBase<ActorManager>.Instance.CreateActor(GameManager.BuddyActorID(buddyType), false, position, rotation, true);
			buddyActor.gameObject.SetActive(false);
			buddyActor.safetyActive = true;
			buddyActor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_WARP_IN);
			if (buddyActor.pushingCollider != null) {
				buddyActor.pushingCollider.enabled = true;
			}

			// Switches the sound selector to the new buddy's label before the request voice plays.
			CartridgeBase<SoundPlayerGF>.Instance.RequestChangeSelectorLabel(buddySelector[(int)buddyType]);
			CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_VCE_PARTICIPATIONREQUEST, actor.transform.position, false, 1f, DataTableSESelectorLabel.ID.NONE);

			await UniTask.DelayFrame(30, PlayerLoopTiming.FixedUpdate);
			// 出現するまで待つ
			while (!buddyActor.IsActive()) {
				await UniTask.DelayFrame(1, PlayerLoopTiming.FixedUpdate);
			}
			SetBuddyLoadBusy(false);
		}

		/// <summary>
		/// Runs the normal load, then sets the busy flag again while it tries a Lv1 attack for that
		/// buddy. The attack is skipped if Lv1 is not available.
		/// </summary>
		async UniTask LoadBuddyWithAttack(BuddyType buddyType) {
			await LoadBuddy(buddyType);

			SetBuddyLoadBusy(true);
			var gm = CartridgeBase<GameManager>.Instance;
			if (gm.IsBuddyAttackAvailable(buddyType, BuddyAttackType.Lv1)) {
				BuddyAttackEffect(actor, buddyType);
				gm.UseBuddyAttack(buddyType, BuddyAttackType.Lv1);
				var value = (int)BuddyAttackType.Lv1;
				gm.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAttack, value));
			}
			SetBuddyLoadBusy(false);
		}

		void SetBuddyLoadBusy(bool busy) {
			bBuddyLoadBusy = busy;
		}

		bool IsLoadingBuddy() {
			return bBuddyLoadBusy;
		}

		/// <summary>
		/// L1 steps back and R1 or a mouse-wheel scroll steps forward, swapped when the invert
		/// option is set. When both are set, only forward is kept. At least two buddies must be
		/// open, so the search below always finds an open buddy other than the current one. For
		/// example, going back from index 0 wraps to 2, and goes on to 1 if 2 is closed.
		/// </summary>
		bool changeBuddy() {
			var gm = GameManager.Instance;
			bool isPrev = m_input.ButtonDown(GFCInput.ButtonType.L1);
			bool isNext = m_input.ButtonDown(GFCInput.ButtonType.R1);
			if (m_input.IsMouseWheelScroll()) {
				isNext = true;
			}


			if (!(isPrev || isNext)) {
				return false;
			}

			// 開き数
			if (gm.BuddyOpenCount() < 2) {
				// 二人以上開いていないと交換不可不可
				return false;
			}
			if (IsLoadingBuddy()) {
				// NPCデータロード中(呼び出し中)に交換不可
				return false;
			}

			var newBuddy = (int)gm.activeBuddy;
			if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.IsBuddySelectInverted) {
				// 反転なら逆にする
				var temp = isPrev;
				isPrev = isNext;
				isNext = temp;
			}

			if (isPrev & isNext) {
				// 左右同時押しは無視
				isPrev = false;
			}

			// 開いていないバディは飛ばす
			do {
				if (isPrev) {
					newBuddy--;
					if (newBuddy < 0) {
						newBuddy = 2;
					}
				}
				if (isNext) {
					newBuddy++;
					if (newBuddy >= 3) {
						newBuddy = 0;
					}
				}
			} while (!gm.IsBuddyOpen((BuddyType)newBuddy));


			gm.activeBuddy = (BuddyType)newBuddy;

			// ハート表示
			if (BattleUIManager.isInstancing) {
				BattleUIManager.Instance.partyStatusPane?.RequestBuddyExpression(gm.activeBuddy, DataTableBattleBuddyExpression.ID.Joyful_Temporary);
			}

			// The load runs in the background. Until it finishes, the busy flag blocks another
			// swap.
			LoadBuddy((BuddyType)newBuddy).Forget();


			return true;
		}

		/// <summary>
		/// ロックオン：R3で範囲内の敵をロック。R3再入力、対象の死亡・消失・範囲外で解除
		/// </summary>
		/// <returns>常にfalse（行動は止めない）</returns>
		bool lockOn() {
			// While locked, the lock is kept only if R3 was not pressed and the target is active,
			// has HP left and is within kMaintainLockOnRange. Otherwise it is cleared. When not
			// locked, R3 searches a full circle within kStartLockOnRange. An R3 press that
			// releases the lock does not search again on the same step.
			var target = m_wos.lockTarget;
			bool isDown = m_input.ButtonDown(ButtonType.R3);
			if (m_lockOnStarted) {
				if (!isDown && isLockOn && target.worldObject.IsActive() && !target.parameter.actorParameter.hp.IsZero() &&
					(target.transform.position - m_actorPosition).sqrMagnitude <= Constants.kMaintainLockOnRange * Constants.kMaintainLockOnRange) {
					if (BattleUIManager.isInstancing) { BattleUIManager.Instance.lockOnMarkerPane?.RefreshTargetWorldPosition(target.transform.position); }
					return false;
				}
				m_wos.lockTarget = null;
			}
			else if (isDown) {
				var search = new SearchRange(m_actorPosition, m_cameraProjectForward, 360f, -Constants.kStartLockOnRange, Constants.kStartLockOnRange, Constants.kStartLockOnRange);
				m_wos.lockTarget = search.SearchTargetLockOn(m_wos.enemyList);
			}
			// UI and camera are told only when the lock state actually changes, including when
			// lockTarget is cleared somewhere else.
			if (m_lockOnStarted == isLockOn) { return false; }
			m_lockOnStarted = isLockOn;
			if (BattleUIManager.isInstancing) { BattleUIManager.Instance.lockOnMarkerPane?.Show(isLockOn); }
			var camera = isLockOn ? InGameCamera.CameraType.LockOnCamera : InGameCamera.CameraType.BattleCamera;
			// The x component of the vector carries the camera transition duration.
			CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)camera, new Vector3(Constants.kCameraLockOnTransitionDuration, 0, 0)));
			return false;
		}

		/// <summary>
		/// Chosen by buddyActionPreGuid each step, and null when there is no candidate or no buddy
		/// C. BuddyActionExecuterC requires it to be set.
		/// </summary>
		public Actor buddyCLiftTarget { get; private set; } = null;

		/// <summary>
		/// Returns true for gimmicks that are inactive, cannot be lifted, are not idle or are
		/// already being carried.
		/// </summary>
		bool ignoreBuddyActionPreGuidSerach(Actor actor) {
			if (!actor.isActiveAndEnabled) { return true; }
			if (!actor.isSpec(Actor.Spec.AppLift)) { return true; }
			if (actor.actPlayback.activeActID != DataTableAct.ID.IDLE) { return true; }
			if (actor.baggageOwnerActor != null) { return true; }

			return false;
		}

		/// <summary>
		/// Searches a cone from the main camera for liftable gimmicks. The cone angle is twice the
		/// field of view, with polar limits of ±10, a radius of 15 and a minimum grab distance. It
		/// picks the candidate most directly in front by dot product. Candidates within 0.01 of the
		/// best dot are compared by squared distance. minSqrMagnitude changes only in that near-tie
		/// branch, so the first near-tie always replaces a pick made by dot alone.
		/// </summary>
		void buddyActionPreGuid() {
			if (!GameManager.isInstancing) { return; }
			if (!GuideManager.isInstancing) { return; }

			var gm = GameManager.Instance;

			var preActionGuideUI = GuideManager.Instance.buddyCPreAction;
			if (preActionGuideUI == null) { return; }

			if(WorldObjects.Instance.buddyC == null) {
				preActionGuideUI.DisableGuide();
				buddyCLiftTarget = null;
				return;
			}

			var camera = WorldObjects.Instance.camera;
			var mainCamera = Camera.main;

			// 範囲探知開始
			var cameraSearchAssessPolarPhi = 10;
			m_buddyPreGuidSearch = new SearchRange(
				mainCamera.transform.position,
				mainCamera.transform.forward,
				// ここで高いと上の何かにあたる
				mainCamera.fieldOfView * 2,
				assessPolarPhiMin: -cameraSearchAssessPolarPhi,
				assessPolarPhiMax: cameraSearchAssessPolarPhi,
				assessPolarR: 15f,
				minimumSearchLengthIgnore: Constants.kBuddyCActionMinimumGrabRange
			);

			var gimmicks = WorldObjects.Instance.gimmickList;
			// The guide and the target are cleared every step and set again only when something
			// matches.
			preActionGuideUI.DisableGuide();
			buddyCLiftTarget = null;
			// 探知リストアップ
			var cnt = m_buddyPreGuidSearch.SearchTargetToArray(m_actorBuffer, gimmicks, 1, (z) => {
				if(!ignoreBuddyActionPreGuidSerach(z)) { return false; }
				return true;
			});
			if(cnt <= 0) { return; }

			float maxLength = -1;
			float minSqrMagnitude = float.MaxValue;
			App.ActorCartridge.Actor match = null;
			Vector3 matchPosition = Vector3.zero;
			// リストアップの中から一番正面にいるやつ
			for (int i = 0; i < cnt; i++) {
				var t = m_actorBuffer[i].transform;
				var position = t.position;
				var diff = position - m_buddyPreGuidSearch.position;
				var dot = Vector3.Dot(diff.normalized, m_buddyPreGuidSearch.forward);

				// 待機状態でないなら探知から除外
				if (m_actorBuffer[i].actPlayback.activeActID != DataTableAct.ID.IDLE) { 
					continue; 
				}

				// Example: A (dot 0.95, d² 25) is picked by dot. B (dot 0.955, d² 16) is a
				// near-tie and beats MaxValue, so B is picked. C (dot 0.96, d² 36) is a near-tie
				// with 0.955, but 36 ≥ 16, so B stays.
				if (Mathf.Abs(dot - maxLength) < 0.01f) {
					var test = diff.sqrMagnitude;
					if (test < minSqrMagnitude) {
						minSqrMagnitude = test;
						maxLength = dot;
						match = m_actorBuffer[i];
						matchPosition = position;
					}
				}
				else if (dot > maxLength) {
					maxLength = dot;
					match = m_actorBuffer[i];
					matchPosition = position;
				}
			}

			if(preActionGuideUI != null) {
				if(match != null) {
					matchPosition.y = matchPosition.y + match.bodyInformation.buddyCActionGuidYOffset;

					preActionGuideUI.transform.position = matchPosition;
					// ギミック持ち上げ中ガイド非表示
					if(m_activeBuddyActionExecuter == null || !m_activeBuddyActionExecuter.IsExecuting) {
						preActionGuideUI.EnableGuide();
					}
					else {
						preActionGuideUI.DisableGuide();
					}
					buddyCLiftTarget = match;

				}
			}


		}
	}
}
