/*
 * Runs a buddy character's think modes. A wait mode watches request flags on the AI and switches
 * into a buddy action mode or a buddy attack mode. Each of those steps through numbered local
 * states, driven by RequestNextLocalState or RequestLocalState and by the elapsed localStateTime.
 * Both modes use a hand gimmick actor, built asynchronously for the equipped weapon, whose wire
 * HandGimmickShootAnimation lays as a polyline from the right wrist bone to a goal; that call
 * caches its arguments in the late_ fields so AimAfterUpdate can lay the wire again after the aim
 * pass moves the wrist. The action mode shoots the hand and sphere-casts along its path, then
 * retracts, pulls the hit target or swings the player from it, while the attack mode moves beside
 * the player and plays a level-dependent attack with a wire that extends and retracts.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.AI;
using Rensaren.Core;
using Rensaren.GameFrame.Cartridge;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using App.Core;
using App.AICore;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace App.AIBuddy
{
	/// <summary>
	/// Holds the state that every mode reaches through its ai reference: the hand gimmick, its wire
	/// and point buffer, the cached wrist bones, the cached player brain and the late_ wire
	/// arguments. The mode objects are created once in AIInitialize and reused, so their fields
	/// carry over between entries unless OnEntry resets them.
	/// </summary>
	public class AIBuddyB : AIBuddyBase
	{
		//====================================================================================
		private class Entrance : ThinkBase<AIBuddyB>
		{
			//----

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// Hands control straight to Wait on entry; this mode has no per-frame or exit
				// work.
				ai.RequestThinkMode(ThinkMode.Wait);
			}

			public override void OnUpdate(float deltaTime)
			{

			}

			public override void OnExit()
			{

			}
		}

		//====================================================================================
		private class ThinkWait : ThinkBase<AIBuddyB>
		{
			//----

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{

			}

			/// <summary>
			/// Nothing happens unless isAttackShift is set. Inside it, an action request wins over
			/// an attack request, which wins over idle tracing, so a frame that carries both
			/// requests enters BuddyAction.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{

				//-----------------------------

				// バディアクション要求時、アクションモードに移行
				if (ai.isAttackShift == true)
				{
					if ( ai.isBuddyActionRequest == true )
					{
						// The entered mode invokes this callback at the start of its OnEntry, so
						// the request vector and object are copied into its target fields before
						// AimStart reads targetActor. A request object that is not an Actor leaves
						// targetActor null, and the hand then aims along the camera instead.
						ai.RequestThinkMode(ThinkMode.BuddyAction, (p) => {
							(p as ThinkBuddyAction).targetPoint = ((p as ThinkBuddyAction).ai as AIBuddyB).attackActionRequestArgVec3;
							(p as ThinkBuddyAction).targetActor = ((p as ThinkBuddyAction).ai as AIBuddyB).attackActionRequestArgObject as Actor;
						});
					}
					else
					{
						if ( ai.isBuddyAttackRequest == true )
						{
							// This callback runs inside ThinkBuddyAttack.OnEntry before that
							// method copies buddyAttackActionRequest and picks its act from
							// buddyAttackLevel, so the level has to be settled here.
							ai.RequestThinkMode(ThinkMode.BuddyAttack, (p) => {
								// リクエストの時に取得した情報をEntryCallbackで編集
								var playerBasic = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;
								ThinkBuddyAttack w = p as ThinkBuddyAttack;
								DataTableSkill.ID skillIDlevel1 = DataTableSkill.ID.NONE;
								DataTableSkill.ID skillIDlevel2 = DataTableSkill.ID.NONE;
								DataTableSkill.ID skillIDlevel3 = DataTableSkill.ID.NONE;
								// The request type chooses which skill family's three level IDs
								// are tested; any other request leaves all three as NONE.
								if( ai.buddyAttackActionRequest == AIBuddyBase.BuddyAttackActionRequest.Attack01 )
								{
									skillIDlevel1 = DataTableSkill.ID.Raikensyasyutsu1;
									skillIDlevel2 = DataTableSkill.ID.Raikensyasyutsu2;
									skillIDlevel3 = DataTableSkill.ID.Raikensyasyutsu3;
								}
								else if( ai.buddyAttackActionRequest == AIBuddyBase.BuddyAttackActionRequest.Attack02) 
								{
									skillIDlevel1 = DataTableSkill.ID.Kikisyorai1;
									skillIDlevel2 = DataTableSkill.ID.Kikisyorai2;
									skillIDlevel3 = DataTableSkill.ID.Kikisyorai3;
								}
								
								//攻撃 Level3習得時
								if (playerBasic.IsSkillAvailable(skillIDlevel3))
								{
									// Levels are tested from the highest down, so the best learned
									// level wins: with Attack01 and only the first two
									// Raikensyasyutsu skills available, Level2 is chosen. When no
									// level is available the field keeps its value from the
									// previous entry, because the mode object is reused.
									w.buddyAttackLevel = AIBuddyBase.BuddyAttackLevel.Level3;
								}
								//攻撃 Level2習得時
								else if (playerBasic.IsSkillAvailable(skillIDlevel2))
								{
									w.buddyAttackLevel = AIBuddyBase.BuddyAttackLevel.Level2;
								}
								//攻撃 Level1習得時
								else if (playerBasic.IsSkillAvailable(skillIDlevel1))
								{
									w.buddyAttackLevel = AIBuddyBase.BuddyAttackLevel.Level1;
								}
						});
						}
						else
						{
							if ( ai.isIdleShift == true )
							{
								// Trace is requested only when it is not already the active mode,
								// so holding the idle shift does not request it again every frame.
								if ( ai.thinkModeActive != ThinkMode.Trace )
								{
									ai.RequestThinkMode(ThinkMode.Trace);
								}
							}
						}
					}
				}
			}

			public override void OnExit()
			{

			}
		}

		//====================================================================================
		private class ThinkBuddyAction : ThinkBase<AIBuddyB>
		{
			//----
			private bool isPlayerManagedAction
			{
				get;
				set;
			}

			/// <summary>
			/// Entry puts the start goal 1.0 unit from the player, along the camera's XZ forward
			/// turned 110 degrees about Y.
			/// </summary>
			const float kBuddyActionOffsetAngle = 110f;
			const float kBuddyActionOffsetLength = 1.0f;	// バディとプレイヤーの距離

			public Vector3 targetPoint = Vector3.zero;
			public Actor targetActor = null;

			/// <summary>
			/// Requested in local state 1; the act reaching InnerState00 signals that the start
			/// pose is done.
			/// </summary>
			private readonly DataTableAct.ID kActionID_ActionStart = DataTableAct.ID.BUDDY_ACTION_START;

			/// <summary>
			/// Played when the wire starts winding back, in states 16 and 32.
			/// </summary>
			private readonly DataTableAct.ID kActionID_ActionEnd   = DataTableAct.ID.BUDDY_ACTION_00;

			/// <summary>
			/// Passed to moveWork.Update as the acts used to reach the start point. It is declared
			/// before kManagedActIDArray because static initializers run in text order and that
			/// array reads these entries.
			/// </summary>
			private static readonly DataTableAct.ID[] kActionID_StartArray =
			{
				DataTableAct.ID.BUDDY_ACTION_START,
				DataTableAct.ID.BUDDY_STEP_IN,
				DataTableAct.ID.BUDDY_WARP_IN,
			};

			/// <summary>
			/// Any buddy act outside this list makes IsManagedAct false, which ends the mode
			/// through the check after the state switch. IDLE and MOVE are included so that plain
			/// idling or walking does not cancel the mode.
			/// </summary>
			private static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]
			{
				DataTableAct.ID.BUDDY_ACTION_START,
				DataTableAct.ID.BUDDY_HANGING_START,
				DataTableAct.ID.BUDDY_HANGING_MOVE,
				DataTableAct.ID.BUDDY_HANGING_END,
				DataTableAct.ID.BUDDY_ACTION_START,
				DataTableAct.ID.BUDDY_ACTION_00,
				kActionID_StartArray[0],
				kActionID_StartArray[1],
				kActionID_StartArray[2],
				DataTableAct.ID.IDLE,
				DataTableAct.ID.MOVE,
			};

			/// <summary>
			/// Only NavMesh and Warp are used, as labels for local states 0 and 1. Later states use
			/// literal numbers in blocks starting at 16 (retract), 32 (attract) and 48 (grab and
			/// swing).
			/// </summary>
			private enum MoveMode
			{
				NavMesh = 0,
				Warp	= 1,
				Warp2	= 2,
				None	= -1,
			}

			/// <summary>
			/// Duration of the extend in state 2: t is localStateTime / 0.25, so the hand reaches
			/// the full 15 units after 0.25 s.
			/// </summary>
			private readonly float kShootTime = 0.25f;

			/// <summary>
			/// Duration of the retract in states 17 and 33. State 33 doubles its time by
			/// kAttractSuccessTimeScale, so there the retract finishes after 0.225 s.
			/// </summary>
			private readonly float kShootReverseTime = 0.45f;

			/// <summary>
			/// Length of the eased pull applied to an attracted enemy in state 33.
			/// </summary>
			private readonly float kAttractTime = 0.25f;

			/// <summary>
			/// Pause before retracting in states 16 and 32. State 32 doubles its timer, so it moves
			/// on once localStateTime passes 1/60 s.
			/// </summary>
			private readonly float kWindingEndWait = 1.0f / 30.0f;

			/// <summary>
			/// Serves both as the buddy's act time scale and as a multiplier on localStateTime in
			/// states 32 and 33, so those timers run twice as fast.
			/// </summary>
			private readonly float kAttractSuccessTimeScale = 2.0f;

			/// <summary>
			/// Drives the approach to the start point and carries goalPosition, targetGoal and
			/// startDirection from one state to the next.
			/// </summary>
			AIBuddyBase.BuddyAttackActionMove moveWork = new AIBuddyBase.BuddyAttackActionMove();

			/// <summary>
			/// In state 49 this holds the buddy's position from before the frame's move; state 50
			/// turns the gap to the current position into launch velocity.
			/// </summary>
			private Vector3 tempVector00 = Vector3.zero;

			/// <summary>
			/// States 17 and 33 use this as the wire's curve offset, and state 49 reuses its x
			/// component as the pendulum's lateral speed.
			/// </summary>
			private Vector3 tempVector01 = Vector3.zero;

			/// <summary>
			/// Set once the grab begins in state 48, so OnExit knows the player may still be in a
			/// hanging act.
			/// </summary>
			private	bool	bHangingExec;

			private float wire_t;

			//----

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// モードに入る時にセットアップ
				ai.NavMeshSearchEnable(true);
			
				// Runs the caller's callback first so that targetPoint and targetActor are filled
				// before any code below reads them.
				entryCallback.Invoke(this);

				// Reset on each entry because the same mode object is reused; state 49 sets it
				// again.
				isPlayerManagedAction = false;

				bHangingExec = false;

				if (targetActor != null)
				{
						ai.AimStart(targetActor.gameObject.transform, 1.25f);
				}

				ai.NavMeshSearchEnable(true);
		
				// Example: a camera forward of (0,0,1) turned 110 degrees about Y gives about
				// (0.94,0,-0.34), so the goal lies about 1 unit to the player's right and slightly
				// behind.
				Vector3 offsetDirection = Quaternion.Euler(0.0f,kBuddyActionOffsetAngle,0.0f) * AIBase.info.camraXZPlaneFoward;
				this.moveWork.goalPosition = AIBase.info.playerPosition + offsetDirection * kBuddyActionOffsetLength;

				CartridgeBase<BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.B, DataTableBattleBuddyExpression.ID.Angered_Temporary);
			}

			public override void OnUpdate(float deltaTime)
			{

				// States 32 to 50 set this when the target is gone, so the cancel block after the
				// switch ends the mode.
				bool finLoopBreak = false;
				switch (localStateActive)
				{
					case (int)MoveMode.NavMesh:
						{
							// 初期位置へ移動
							if (this.moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray) == true)
							{
								// Once the move reports arrival, the buddy faces the camera's XZ
								// forward and snaps to targetGoal.
								ai.SetRotation(AIBase.info.camraXZPlaneFoward);
								ai.SetPosition(this.moveWork.targetGoal);
								RequestNextLocalState();
							}
							else
							{
								// Returning while still moving skips the cancel check below for
								// the whole approach.
								return;
							}
						}
						break;

					case (int)MoveMode.Warp:
						{
							if (isLocalStateFirst)
							{
								// The start act is requested only on the first frame, and the
								// state advances once that act reports InnerState00.
								ai.actor.actPlayback.RequestAct(kActionID_ActionStart ,false);
							}

							if (ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
							{
								RequestNextLocalState();
							}

							// The pending action request is cleared on every frame that this state
							// runs.
							ai.ClearBuddyActionRequest();
						}
						break;

					// ワイヤー伸び
					case 2:
						{
							// Maximum reach of the shot, measured from the right wrist.
							const float kBuddyActionDistance = 15.0f;

							if (isLocalStateFirst == true)
							{
								ai.handGimmick.SetActive(true);
								ai.StartHandGimmick();
								// The shot points at the target's lock marker or mid-height, or
								// along the camera when there is no target. The buddy turns only
								// to the shot's horizontal part, so it does not pitch.
								this.moveWork.startDirection = ai.CalcHandGimmickDirection(targetActor);
								ai.actor.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(this.moveWork.startDirection, Vector3.up));

								if (IsManagedAct() == true)
								{
									ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE006, false);
								}
								
								CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseBuddyActionTrophy(DataTableBuddy.ID.Hagane);
							}

							// 射出する位置を決定
							Vector3 handGoal = ai.boneR_WRIST.position + (this.moveWork.startDirection * kBuddyActionDistance);
							// Hand position before this frame's step; the sweep below covers the
							// segment from here to where the animation moves the hand.
							Vector3 handPos = ai.handGimmick.transform.position;
							// 時間対比の距離移動割合を決定
							var t = Mathf.Clamp01(localStateTime / kShootTime);
							wire_t = t;
							
							// Example: at localStateTime 0.1, t is 0.4, so the hand sits 40% of
							// the way to handGoal. The wire bows 0.25 units sideways, level and at
							// right angles to the shot.
							ai.HandGimmickShootAnimation(handGoal, t, Vector3.Cross(Vector3.up, this.moveWork.startDirection).normalized * 0.25f, this.moveWork.startDirection);

							// Only the segment the hand moved this frame is cast, with a radius of
							// 0.5, so targets the hand passes between frames are still caught. The
							// cast result replaces any requested target.
							Vector3 dirTemp = ai.handGimmick.transform.position - handPos;
							// レイキャスト
							var actor = AIBuddyB.SphereCast(handPos, dirTemp.normalized, dirTemp.magnitude, kBuddyActionHandRaycastRadius, out var col, out var contact);

							// 有効なターゲットが見つかった
							if (actor != null && actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) == false)
							{
								// On a hit the hand snaps to the target's point and the wire is
								// drawn again at full length toward it; state 3 then handles the
								// catch.
								Vector3 targetPoint = AIBuddyB.ActorTargetPoint(actor);

								ai.handGimmick.transform.position = targetPoint;
								targetActor = actor;
								ai.HandGimmickShootAnimation(targetPoint, 1.0f, Vector3.Cross(Vector3.up, this.moveWork.startDirection).normalized * 0.25f, (targetPoint - ai.boneR_WRIST.position).normalized);
								RequestNextLocalState();

								if (IsManagedAct() == true)
								{
									ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE001, false);
								}
							}
							// 何もターゲットがいない
							else if (t >= 1.0f)
							{
								// With no valid hit by full extension the target is cleared, which
								// sends state 3 to the retract branch.
								targetActor = null;
								RequestNextLocalState();
								
								if (IsManagedAct() == true)
								{
									ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE001, false);
								}
							}
						}
						break;
					
					// キャッチアクションまで含めて分岐
					case 3:
						{
							if (IsManagedAct() == true)
							{
								ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
							}
							

							// The attract spec is tested before the grab spec, so an actor that
							// has both is pulled rather than swung on.
							if (targetActor == null)
							{
								RequestLocalState(16);
							}
							else if (targetActor.isSpec(Actor.Spec.AppAttract) == true )
							{
								RequestLocalState(32);
							}
							else if (targetActor.isSpec(Actor.Spec.AppGrab) == true )
							{
								// A grab lays the wire to the target's pivot and breaks out before
								// the straight full-length wire below is drawn.
								RequestLocalState(48);
								var p = targetActor.transform.position;
								ai.HandGimmickShootAnimation(p, 1.0f, Vector3.zero, (p - ai.boneR_WRIST.position).normalized);
								break;
							}

							// The retract and attract branches keep the wire straight and at full
							// length along the shot direction for this frame.
							const float kBuddyActionDistance = 15.0f;  // バディの手の最大射出距離
							Vector3 handGoal = ai.boneR_WRIST.position + (this.moveWork.startDirection * kBuddyActionDistance);
							ai.HandGimmickShootAnimation(handGoal, 1.0f, Vector3.zero, this.moveWork.startDirection);
						}
						break;
					case 16:
						{
							// ワイヤー巻取り開始
							if (isLocalStateFirst == true)
							{
								if (IsManagedAct() == true)
								{
									ai.actor.actPlayback.RequestAct(kActionID_ActionEnd  ,false);
								}

								this.moveWork.goalPosition = ai.handGimmick.transform.position;
							}

							// Retraction starts after 1/30 s of wind-up.
							if (this.localStateTime > kWindingEndWait )
							{
								RequestNextLocalState();
							}

							const float kBuddyActionDistance = 15.0f;  // バディの手の最大射出距離
							Vector3 handGoal = ai.boneR_WRIST.position + (this.moveWork.startDirection * kBuddyActionDistance);
							ai.HandGimmickShootAnimation(handGoal, 1.0f, Vector3.zero, this.moveWork.startDirection);
						}
						break;
					case 17:
						{
							Transform boneHandR = ai.boneR_WRIST;
							Vector3 handRightPos = boneHandR.position;
							const float kBuddyActionDistance = 15.0f;  // バディの手の最大射出距離
							Vector3 handRightEnd = handRightPos + (this.moveWork.startDirection * kBuddyActionDistance);

							if (isLocalStateFirst == true)
							{
								Vector3 handDir = (ai.handGimmick.transform.position - handRightPos).normalized;
								// Random.Range with two ints excludes its upper bound, so the
								// angle is a whole number from -55 to -36 degrees. Turning the
								// hand direction's horizontal normal by that angle about the hand
								// direction gives a random bow for the returning wire.
								tempVector01 = Quaternion.AngleAxis((float)UnityEngine.Random.Range(-55, -35), handDir) * Vector3.Cross(handDir, Vector3.up).normalized;
								if (IsManagedAct() == true)
								{
									ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE002, false);
								}
							}
							// The wire shrinks from full length to zero over 0.45 s as
							// animReverseTime goes from 1 to 0.
							float normalizedShootReverseTime = Mathf.Clamp01(localStateTime / kShootReverseTime);
							float animReverseTime = Mathf.Clamp01(1.0f - normalizedShootReverseTime);
							Vector3 handDirCrnt = boneHandR.rotation * Vector3.right;
							// The bow grows three times faster than the retract and is capped at 3
							// units: 10% through the retract it is 0.9 units, and it is full from
							// one third on. The hand points along the wrist bone's right axis.
							ai.HandGimmickShootAnimation(handRightEnd, animReverseTime, tempVector01 * 3.0f * Mathf.Clamp01(normalizedShootReverseTime * 3.0f), handDirCrnt);

							// Once fully retracted the mode ends, and OnExit hides the hand.
							if (normalizedShootReverseTime >= 1.0f)
							{
								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}
						break;
					// わかってる場合のHand供給
					case 32:
						// Each later state checks for a lost target first; finLoopBreak routes
						// that case to the cancel block.
						if ( targetActor == null )
						{
							finLoopBreak = true;
							break;
						}
						{
							 if (isLocalStateFirst == true)
							 {
							 	// Requests a short hit stop, counted in frames, only on the first
							 	// frame.
							 	CartridgeBase<TimeKeeper>.Instance.RequestHitStopByFrame(3, 1);

								if (IsManagedAct() == true)
								{
									ai.actor.actPlayback.RequestAct(kActionID_ActionEnd ,false);
								}

								// 敵の場合
								if (targetActor.isSpec(Actor.Spec.CharacterControll) == true
									&& targetActor.actorType == DataTableActorType.ID.ENEMY)
								{
									// Only character-controlled enemies get the hit sound; its
									// last argument is randomised between 0.8 and 1.2.
									CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL, ai.actor.transform.position, false, 1.0f + UnityEngine.Random.Range(-0.2f, 0.2f));
								}
							 }

							ai.actor.actPlayback.actTimeScale = kAttractSuccessTimeScale;

							const float kBuddyActionDistance = 15.0f;  // バディの手の最大射出距離
							Vector3 handGoal = ai.boneR_WRIST.position + (this.moveWork.startDirection * kBuddyActionDistance);
							ai.HandGimmickShootAnimation(handGoal, 1.0f, Vector3.zero, this.moveWork.startDirection);

							// With the doubled timer, this moves on once localStateTime exceeds
							// 1/60 s.
							if ( localStateTime * kAttractSuccessTimeScale > kWindingEndWait )
							{
								RequestNextLocalState();
							}
						}
						break;

					case 33:
						if ( targetActor == null )
						{
							finLoopBreak = true;
							break;
						}
						{
							Transform boneHandR = ai.boneR_WRIST;
							Vector3 handRightPos = boneHandR.position;
							const float kBuddyActionDistance = 15.0f;  // バディの手の最大射出距離
							Vector3 handRightEnd = handRightPos + (this.moveWork.startDirection * kBuddyActionDistance);

							if (isLocalStateFirst == true)
							{
								// goalPosition is reused here to hold the target's position at the
								// moment of the pull.
								moveWork.goalPosition = targetActor.transform.position;

								// Only targets without super armor, whether from their act state
								// or a forced parameter, are moved; the others just show the guard
								// effect.
								if (  targetActor.actPlayback.isState(ActPlaybackState.State.ArmorTypeSuper) == false
										&& targetActor.parameter.isForceSuperArmor == false )
								{				// スーパーアーマーではない場合

									// The pull ends 1.5 units in front of the player, on the line
									// to the target. Example: with the player at the origin and
									// the target at (10,0,0), dir is (-1,0,0) and targetPoint is
									// (1.5,0,0).
									Vector3 dir =  (AIBase.info.player.transform.position - moveWork.goalPosition).normalized;
									targetPoint = AIBase.info.player.transform.position - (dir * 1.5f);

									// Character-controlled actors that are not live enemies get
									// neither a pull nor an effect.
									if ( targetActor.isSpec(Actor.Spec.CharacterControll)==true )
									{
										// 敵Actorかつ死んでいない場合
										if ( targetActor.actorType == DataTableActorType.ID.ENEMY 
													&& targetActor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) == false)
										{
											if ( DamageProcessing.IsCanAttract(targetActor) != false )
											{				// attractフラグがONの場合
											// The eased velocity covers the full offset to
											// targetPoint in 0.25 s. The enemy also plays a ground
											// damage act and turns to face the player.
											targetActor.controller.velocityManager.Register( ConstantVelocity.Easing(Tweening.EaseType.EaseOutExpo, kAttractTime, (targetPoint - targetActor.transform.position)) );
											targetActor.actPlayback.RequestAct( DataTableAct.ID.DMG_GROUND_2B );
											targetActor.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(dir, Vector3.up));

											}
											else
											{				// attractフラグがOFFの場合
												// Enemies whose attract flag is off show the guard
												// effect at their mid-height point.
												Vector3 p = AIBuddyB.ActorTargetPoint(targetActor);
												PlayEffectAndSEHippariSuperArmor(p,targetActor.bodyInformation.radius);
											}
										}
									}
									else
									{
										((targetActor.brain.brainClass) as App.Gimmick.AIGimmickBase).SetWindingGimmick(targetPoint);
										// Non-character targets are treated as gimmicks. Their
										// brain is told the winding point, and the rigidbody gets
										// an impulse toward targetPoint scaled by body mass and a
										// tuning constant.
										Vector3 dirForce = targetPoint - moveWork.goalPosition;
										float mass = targetActor.bodyInformation.mass * Constants.kBuddyBActionWindingGimmickSpeed;
										targetActor.unityRigidbody.AddForce(dirForce * 1.0f * mass, UnityEngine.ForceMode.Impulse);
									}

								}
								else
								{  // スーパーアーマーの場合
									Vector3 p = AIBuddyB.ActorTargetPoint(targetActor);
									PlayEffectAndSEHippariSuperArmor(p,targetActor.bodyInformation.radius);
								}
								// Builds the same kind of random bow as state 17, but from the
								// shot direction rather than the hand's current position.
								Vector3 handRightDir = (handRightEnd - handRightPos).normalized;
								tempVector01 = Quaternion.AngleAxis((float)UnityEngine.Random.Range(-55, -35), handRightDir) * Vector3.Cross(handRightDir, Vector3.up).normalized;
							}

							ai.actor.actPlayback.actTimeScale = kAttractSuccessTimeScale;

							// Time is doubled, so the 0.45 s retract finishes at localStateTime
							// 0.225 s. Here the hand points along the wrist's forward axis, unlike
							// in state 17.
							float normalizedShootReverseTime = Mathf.Clamp01((localStateTime * kAttractSuccessTimeScale) / kShootReverseTime);
							float animReverseTime = Mathf.Clamp01(1.0f - normalizedShootReverseTime);
							Vector3 handDirCrnt = boneHandR.rotation * Vector3.forward;
							ai.HandGimmickShootAnimation(handRightEnd, animReverseTime, tempVector01 * 3.0f * Mathf.Clamp01(normalizedShootReverseTime * 3.0f), handDirCrnt);

							if (normalizedShootReverseTime >= 1.0f)
							{
								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}
						break;

					// わかってる場合かつLock状態の場合
					case 48:
						if ( targetActor == null )
						{
							finLoopBreak = true;
							break;
						}
						{
							// Flags that the player has been drawn into the hang, for OnExit.
							bHangingExec = true;

							const DataTableAct.ID templateActID00 = DataTableAct.ID.BUDDY_HANGING_START;
							// Both requests sit inside the managed check. isPlayerManagedAction is
							// still false at this point, so each check tests only the buddy's act.
							if ( IsManagedAct() )
							{
								AIBase.info.player.actPlayback.RequestAct(templateActID00);
							}

							if ( IsManagedAct() )
							{
								ai.actor.actPlayback.RequestAct(templateActID00);
							}


							// The physics and pushing colliders of both actors are turned off for
							// the swing, in which SetPositionAndRotaionSync puts buddy and player
							// on the same point. State 50 and OnExit turn them back on.
							ColliderEnable(false);

							// プレイヤーブレインが必要。以下の制約を外す
							ai.playerBrain = (ActorBrainPlayer)AIBase.info.player.brain.brainClass;
							ai.playerBrain.actVelocityAutoDrag = false;
							AIBase.info.player.actPlayback.actVelocity = Vector3.zero;
							Vector3	handPos = ai.boneR_WRIST.position;
							Vector3	targetPos = targetActor.transform.position;
							// 初期目標点
							ai.HandGimmickShootAnimation(targetPos, 1.0f, Vector3.zero, (targetPos - ai.boneR_WRIST.position).normalized);
							AIBase.info.player.controller.InitializeStepMaterialList();

							// Advances on this same frame, so the swing starts with the next
							// update.
							RequestNextLocalState();
						}
						break;
					
					case 49:        // Lock掴み時
						if ( targetActor == null )
						{
							finLoopBreak = true;
							break;
						}
						{
							// These ref locals alias the mode's temp fields, so the pendulum speed
							// and the last position last across frames without extra fields.
							ref float 			rhs = ref tempVector01.x;
							ref Vector3 	vectorTemp00 = ref tempVector00;

							if (isLocalStateFirst == true)
							{
								// From here on, IsManagedAct also requires the player's act to
								// stay in the managed list.
								isPlayerManagedAction = true; 
								ai.grabPoint = targetActor.layoutParameter as LayoutParameterGimmickGrabPoint;

								// Buddy and player are snapped together at the player's position,
								// facing the target horizontally, with a starting swing speed of
								// 1.
								Vector3 dirTargetToPlayer = Vector3.ProjectOnPlane(targetActor.transform.position - AIBase.info.player.transform.position, Vector3.up).normalized;
								ai.SetPositionAndRotaionSync(AIBase.info.player.transform.position, Quaternion.LookRotation(dirTargetToPlayer, Vector3.up), Vector3.zero);
								rhs = 1.0f;
							}

							Vector3 destination = targetActor.transform.position;

							Vector3 newPos = ai.actor.transform.position;
														
							// dirSource points from the buddy to the anchor. vectorRight, the
							// cross of the buddy's right axis with dirSource, is the direction the
							// swing moves along.
							Vector3	 dirSource = (destination - newPos);								dirSource.Normalize();
							Vector3	vectorRight = Vector3.Cross( ai.actor.transform.right, dirSource);
							Vector3	vectorUpLocal = Vector3.Cross( vectorRight, dirSource) * -1.0f;

							//接近時角度処理
							Vector3	characterLookAt = ai.playerBrain.stickLCameraAxisDirection;
							// deltaRadian is a cosine rather than an angle: it measures how well
							// the stick lines up with the buddy's forward axis. It adds to the
							// speed only when its sign matches the swing's, so the player pumps
							// the swing. Example: rhs 1, stick straight ahead and deltaTime 0.016
							// give 1.016.
							float	deltaRadian = Vector3.Dot( ai.actor.transform.forward, characterLookAt );
							if ( ( rhs < 0 && deltaRadian < 0 ) || ( rhs >= 0 && deltaRadian >= 0 ) )
							{
								rhs = rhs + deltaRadian * deltaTime;
							}

							{//振り子
								//前後当り
								const float kFurikoSpeed = 2.5f;
								// The zero-degree rotation leaves forward unchanged. FBDot tells
								// which side of the anchor the body hangs on: outside a 0.1 dead
								// zone the speed is pushed toward the other side at 2.5 per
								// second, and inside it only a small drag applies.
								Vector3 forwardDirectionLocal = Quaternion.AngleAxis( 0.0f ,  ai.actor.transform.right) * ai.actor.transform.forward; 
								float FBDot= Vector3.Dot( forwardDirectionLocal, (newPos-destination).normalized );
								if ( Mathf.Abs(FBDot) >= 0.1f )
								{
									if ( FBDot > 0.0f )
									{
										rhs = rhs - kFurikoSpeed * deltaTime;
									}
									else
									{
										rhs = rhs + kFurikoSpeed * deltaTime;
									}
								}
								else
								{	// 振り子の揺れ
									rhs = Rensaren.Core.FloatExtensions.ExApplyDrag( rhs , 0.01f , deltaTime) ;
								}

								//上下当り
								const float kKetsugiMaxRad = Mathf.PI * 10.0f / 180.0f;

								// When the anchor is less than 10 degrees above the buddy (a sine
								// of about 0.17), a second push toward the other side is added,
								// and speed heading outward is damped first.
								if ( Vector3.Dot( dirSource, Vector3.up ) < Mathf.Sin( kKetsugiMaxRad ) )
								{
									if ( FBDot > 0 )
									{
										if ( rhs > 0 )
										{
											rhs = Rensaren.Core.FloatExtensions.ExApplyDrag( rhs , 0.1f , deltaTime) ;
										}
										rhs = rhs - kFurikoSpeed * deltaTime;
									}
									else
									{
										if ( rhs < 0 )
										{
											rhs = Rensaren.Core.FloatExtensions.ExApplyDrag( rhs , 0.1f , deltaTime) ;
										}
										rhs = rhs + kFurikoSpeed * deltaTime;
									}
								}
							}

							// Example: rhs 1 and deltaTime 1/60 move the pair about 0.033 units
							// along vectorRight.
							newPos += vectorRight * rhs * deltaTime * 2.0f;						// ぷらーやーの位置

							// After 0.2 s both actors switch to the hanging move act and a camera
							// switch message is sent. Checking both active acts first keeps this
							// from repeating every frame.
							if (  localStateTime > 0.2f )
							{
								const DataTableAct.ID templateActID00 = DataTableAct.ID.BUDDY_HANGING_MOVE;
								if ( !( 
											ai.actor.actPlayback.activeActID == templateActID00	
										&& AIBase.info.player.actPlayback.activeActID == templateActID00	 ) )
								{
									if ( IsManagedAct() == true )
									{
										AIBase.info.player.actPlayback.RequestAct(templateActID00);
									}
								
									if ( IsManagedAct() == true )
									{
										ai.actor.actPlayback.RequestAct(templateActID00);
									}

									CartridgeBase<GameManager>.Instance.Send(
										new GameManagerMessage.Packet(
											DataTableMessage.ID.InGame_SwitchCamera, 
											7,
											new Vector3(2.0f, 0, 0 )
									));
								}
							}



							{	// プレイヤーからlockmarker方向の距離
								Vector3 destDir = newPos - destination;
								// Reels the distance in toward grabPointLength, 5 units, over 2 s.
								// The lerp starts from the current distance each frame, so it
								// closes in faster than linearly: at localStateTime 1, a distance
								// of 9 becomes 7, and from 2 s on it is held at 5.
								destDir = destDir.normalized * Mathf.Lerp( destDir.magnitude, ai.grabPointLength, localStateTime / 2.0f);

								newPos = destination + destDir;
							}

							// The upward component of the swing direction goes to both acts as the
							// z of their act parameter, and both actors move to the new position
							// together.
							float	forwardRadianDot = Vector3.Dot( vectorRight , Vector3.up );

							// vectorTemp00にプレイヤー位置を保持
							vectorTemp00 = ai.actor.transform.position;

							ai.SetPositionAndRotaionSync(newPos,ai.actor.transform.rotation , new Vector3(0,0,forwardRadianDot));

							ai.HandGimmickShootAnimation(destination, 1.0f, Vector3.zero, (destination - ai.boneR_WRIST.position).normalized);
							
							// Pressing R2 releases the hang into state 50.
							if ( ai.playerBrain.input.ButtonDown(GFCInput.ButtonType.R2) == true )
							{
								RequestNextLocalState();
							}
						}
						break;

					// Lockマーカーアタッチ後の振り回し
					case 50:
						if ( targetActor == null )
						{
							finLoopBreak = true;
							break;
						}
						{
							Vector3	destination = targetActor.transform.position;

							//開始が振り回し
							if ( isLocalStateFirst == true )
							{
								ref Vector3 passingPoint = ref tempVector00;

								// The launch velocity is the last frame's displacement divided by
								// this frame's deltaTime, so the player leaves with the swing's
								// momentum. Example: 0.05 units at a deltaTime of 1/60 gives 3
								// units per second.
								ConstantVelocity velocity = ConstantVelocity.Force( (ai.actor.transform.position - passingPoint) / deltaTime , 0.05f );
								AIBase.info.player.controller.velocityManager.Register(velocity);

								if ( IsManagedAct() == true )
								{
									AIBase.info.player.actPlayback.RequestAct( DataTableAct.ID.BUDDY_HANGING_END );
								}
								
								if ( IsManagedAct() == true )
								{
									ai.actor.actPlayback.RequestAct( DataTableAct.ID.BUDDY_HANGING_END );
								}
					
					 			((ActorBrainPlayer)AIBase.info.player.brain.brainClass).actVelocityAutoDrag = true;
					
								ColliderEnable(true);
							}
							
							  // midIpoRate equals 1 only while localStateTime is 0, so this exit
							  // fires only on such a frame. The buddy's act reaching InnerState00
							  // also hides the hand and the secondary animation.
							  float midIpoRate = 1.0f - Mathf.Clamp01(localStateTime / 0.5f);
							  ai.HandGimmickShootAnimation(destination, 1.0f, Vector3.zero, (destination - ai.boneR_WRIST.position).normalized);
							
							  if ( midIpoRate >= 1.0f )
							  {
							 		ai.ExitHandGimmick();
							  }
							
							  if ( ai.actor.actPlayback.isState( ActPlaybackState.State.InnerState00 ) == true )
							  {
							 		ai.actor.secondaryAnimation.isVisible = false;
									ai.ExitHandGimmick();
							}


							// Landing warps the buddy, ends the mode and returns before the cancel
							// block runs.
							if ( AIBase.info.player.controller.characterController.isGround == true )
							{
								ai.WarpPosition();
								ai.RequestThinkMode(ThinkMode.Wait);
								return;
							}
						}
						break;

					default:
						break;
				}

				// break系
				if ( ( IsManagedAct() == false  || ai.isBuddyAttackRequest == true ) || finLoopBreak == true )
				{
					// Cancels when the buddy's act, or the player's once attached, leaves the
					// managed list, when an attack request arrives or when a state has lost its
					// target. An airborne buddy plays the hanging end act and a grounded one plays
					// idle, and NONE is requested for the player.
					ai.RequestThinkMode(ThinkMode.Wait);

					if ( ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir) == true )
					{
						ai.actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_HANGING_END);
					}
					else
					{
						ai.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
					}

					AIBase.info.player.actPlayback.RequestAct(DataTableAct.ID.NONE);
				}
			}

			/// <summary>
			/// The buddy's active act must be in kManagedActIDArray; once state 49 sets
			/// isPlayerManagedAction, the player's act must be in it too.
			/// </summary>
			bool IsManagedAct()
			{
				if ( ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false )
				{
					return false;
				}
				if ( isPlayerManagedAction )
				{
					if ( AIBase.info.player.actPlayback.isActiveAct(kManagedActIDArray) == false )
					{
						return false;
					}
				}
				return true;
			}
			// コライダ有効化/無効化
			void ColliderEnable(bool enable)
			{
				// Toggles the physics and pushing colliders of the player and the buddy together.
				AIBase.info.player.physicsCollider.enabled = enable;
				AIBase.info.player.pushingCollider.enabled = enable;

				ai.actor.physicsCollider.enabled = enable;
				ai.actor.pushingCollider.enabled = enable;		
			}

			/// <summary>
			/// Runs however the mode ends, so it undoes whatever the states may have changed. It
			/// ends the hang for a player left airborne after a grab, idles and hides the hand
			/// gimmick, shows the secondary animation, restores drag and colliders, clears the
			/// request and switches the camera back.
			/// </summary>
			public override void OnExit()
			{
				// モードから抜ける時の後始末
				if ( bHangingExec == true && IsManagedAct() )
				{
					if ( AIBase.info.player.actPlayback.isState(ActPlaybackState.State.ActTypeAir) )
					{
						AIBase.info.player.actPlayback.RequestAct( DataTableAct.ID.BUDDY_HANGING_END );
					}
				}

				ai.handGimmick.actPlayback.RequestAct(DataTableAct.ID.IDLE);
				ai.actor.secondaryAnimation.isVisible = true;

				// VelocityAutoDragを戻す
				((ActorBrainPlayer)AIBase.info.player.brain.brainClass).actVelocityAutoDrag = true;
				ColliderEnable(true);

				ai.ExitHandGimmick();
				ai.ClearBuddyActionRequest();


				CartridgeBase<GameManager>.Instance.Send(
							new GameManagerMessage.Packet(
								DataTableMessage.ID.InGame_SwitchCamera, 
								1,
								new Vector3(1.2f , 0 , 0)
								));
			}

			/// <summary>
			/// Plays the guard effect moved dmgRadius units from effectPos toward the camera, with
			/// its forward axis toward the camera; a radius of 0.6 shifts it 0.6 units. Nothing
			/// happens if the effect player returns null.
			/// </summary>
			void PlayEffectAndSEHippariSuperArmor(Vector3 effectPos, float dmgRadius)
			{
				GameObject effObj = CartridgeBase<EffectPlayer>.Instance.Play(DataTableEffect.ID.EFF_ENEMY_GUARD);
				if( effObj != null )
				{
					Vector3 rot = CartridgeBase<WorldObjects>.Instance.camera.transform.position - effectPos;
					effectPos += rot.normalized * dmgRadius;
					effObj.transform.SetPositionAndRotation(effectPos, Quaternion.LookRotation(rot, Vector3.up));
					effObj.SetActive(true);
				}
			}
		}

		//====================================================================================
		private class ThinkBuddyAttack : ThinkBase<AIBuddyB>
		{
			/// <summary>
			/// The entry goal is 1.25 units from the player along the camera's XZ forward turned
			/// 110 degrees, a little farther out than the action mode's 1.0.
			/// </summary>
			private const float kBuddyAttackOffsetAngle = 110f;
			private const float kBuddyAttackOffsetLength = 1.25f;

			/// <summary>
			/// Attack02 finally places the buddy 5 units along camera forward and 2 units above the
			/// goal it reached.
			/// </summary>
			private const float kBuddyAttack2OffsetXZLength = 5.0f;
			private const float kBuddyAttack2OffsetYLength = 2.0f;

			/// <summary>
			/// Reach of the wire in Attack01.
			/// </summary>
			private const float kBuddyAttackWireLength = 10.0f;

			/// <summary>
			/// Serves as the extend duration: time / 0.5, so the wire is fully out after 0.5 s.
			/// </summary>
			private const float kBuddyAttackWireStartSpeed = 0.5f;

			/// <summary>
			/// Serves as the retract duration, 0.25 s.
			/// </summary>
			private const float kBuddyAttackWireEndSpeed = 0.25f;

			public AIBuddyBase.BuddyAttackActionRequest buddyAttackType = AIBuddyBase.BuddyAttackActionRequest.None;
			private DataTableAct.ID currentAttackAction = DataTableAct.ID.NONE;
			private DataTableAct.ID rocketLoopAction = DataTableAct.ID.NONE;
			/// <summary>
			/// Set by Wait's entry callback. Cast to int, it indexes the three-entry act arrays, so
			/// Level1 to Level3 must map to 0, 1 and 2.
			/// </summary>
			public AIBuddyBase.BuddyAttackLevel buddyAttackLevel;

			/// <summary>
			/// Indexed 0 to 2 by attack level.
			/// </summary>
			private static readonly DataTableAct.ID[] kActionID_Attack1 =
			{
				DataTableAct.ID.BUDDY_ATTACK_00,
				DataTableAct.ID.BUDDY_ATTACK_00_Level2,
				DataTableAct.ID.BUDDY_ATTACK_00_Level3,
			};

			private static readonly DataTableAct.ID[] kActionID_Attack2 =
			{
				DataTableAct.ID.BUDDY_ATTACK_01,
				DataTableAct.ID.BUDDY_ATTACK_01_Level2,
				DataTableAct.ID.BUDDY_ATTACK_01_Level3,
			};

			private static readonly DataTableAct.ID[] kActionID_StartArray =
			{
				DataTableAct.ID.BUDDY_ATTACK_START,
				DataTableAct.ID.BUDDY_STEP_IN,
				DataTableAct.ID.BUDDY_WARP_IN,
			};

			/// <summary>
			/// Acts under which the attack may continue; the cancel checks end the mode as soon as
			/// the buddy's act falls outside this list.
			/// </summary>
			private static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]
			{
				kActionID_Attack1[0],
				kActionID_Attack1[1],
				kActionID_Attack1[2],
				kActionID_Attack2[0],
				kActionID_Attack2[1],
				kActionID_Attack2[2],
				kActionID_StartArray[0],
				kActionID_StartArray[1],
				kActionID_StartArray[2],
			};

			AIBuddyBase.BuddyAttackActionMove moveWork = new AIBuddyBase.BuddyAttackActionMove();

			//----

			public override void OnEntry(Action<IThinkBase> entryCallback)
			{
				// Runs the callback first so buddyAttackLevel is set before the level switch
				// below.
				entryCallback?.Invoke(this);

				this.buddyAttackType = ai.buddyAttackActionRequest;

				// Reset on each entry because the mode object is reused.
				this.moveWork.Initialize();

				// A level outside these three cases leaves rocketLoopAction from the previous
				// entry.
				switch( buddyAttackLevel )
				{
					case AIBuddyBase.BuddyAttackLevel.Level1:
						rocketLoopAction = DataTableAct.ID.EX_PHASE003;
						break;

					case AIBuddyBase.BuddyAttackLevel.Level2:
						rocketLoopAction = DataTableAct.ID.EX_PHASE004;
						break;

					case AIBuddyBase.BuddyAttackLevel.Level3:
						rocketLoopAction = DataTableAct.ID.EX_PHASE005;
						break;	
				}


				// If the request is neither attack type, currentAttackAction is left as it was.
				if(buddyAttackType == AIBuddyBase.BuddyAttackActionRequest.Attack01)
				{
					currentAttackAction = kActionID_Attack1[(int)buddyAttackLevel];
				}
				else if(buddyAttackType == AIBuddyBase.BuddyAttackActionRequest.Attack02) 
				{
					currentAttackAction = kActionID_Attack2[(int)buddyAttackLevel];	
				}

				CartridgeBase<BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.B, DataTableBattleBuddyExpression.ID.Angered_Temporary);

				ai.NavMeshSearchEnable(true);
		
				Vector3 offsetDirection = Quaternion.Euler(0f, kBuddyAttackOffsetAngle, 0f) * AIBase.info.camraXZPlaneFoward;
				this.moveWork.goalPosition = AIBase.info.playerPosition + offsetDirection * kBuddyAttackOffsetLength;

				if ( AIBase.info.player.controller.characterController.isGround == false )
				{	// 地面に居ない場合地面ターゲット座標はレティクル座標
					moveWork.GoalPositionGround();
				}

				CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseBuddyAttackATrophy(DataTableBuddy.ID.Hagane);
			}

			public override void OnUpdate(float deltaTime)
			{
				// Any other request type runs no update here.
				switch(buddyAttackType)
				{
				case AIBuddyBase.BuddyAttackActionRequest.Attack01:
					Attack1Update(deltaTime);
					break;
				case AIBuddyBase.BuddyAttackActionRequest.Attack02:
					Attack2Update(deltaTime);
					break;
				}
			}

			private void Attack1Update(float deltaTime)
			{
				switch (localStateActive)
				{
					case 0:
						{
							// 初期位置へ移動
							if (this.moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray) == true)
							{
								RequestNextLocalState();
							}
							else
							{
								// Returning while travelling skips the managed-act check until the
								// start point is reached.
								return;
							}
						}
						break;

					// バディ顕現位置設定
					case 1:
						{
							if (isLocalStateFirst == true)
							{
								// The warp modes first place the buddy at targetGoal. The lines
								// after this switch then apply goalPosition and startDirection in
								// every mode, so those decide the final pose.
								switch (this.moveWork.moveMode)
								{
									case AIBuddyBase.BuddyAttackActionMove.MoveMode.NavMesh:
										break;

									case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp:
										ai.SetPosition(this.moveWork.targetGoal);
										break;

									case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp2:
										ai.SetPosition(this.moveWork.targetGoal);
										ai.SetRotation(this.moveWork.startDirection);
										break;
								}
							}
							ai.SetPosition( this.moveWork.goalPosition );
							ai.SetRotation( this.moveWork.startDirection );

							RequestNextLocalState();
						}
						break;

					// 巡航移動と攻撃アクション開始
					case 2:
						{
							if (isLocalStateFirst == true)
							{
								// The attack act is requested on the first frame and the method
								// returns, which skips this frame's managed-act check.
								ai.actor.actPlayback.RequestAct(currentAttackAction,false);
								return;
							}
							else
							{
								if (ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
								{
									RequestNextLocalState();
								}
							}
						}
						break;

					// ワイヤー伸び
					case 3:
						{
							if (isLocalStateFirst == true)
							{
								ai.StartHandGimmick();
								ai.handGimmick?.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000, false);
							}
							
							// Example: at 0.25 s the wire is half out, and at 0.5 s it is fully
							// out.
							float normalizedShootTime = Mathf.Clamp01(localStateTime / kBuddyAttackWireStartSpeed);

							// Flattened to the horizontal so the wire shoots level, reaching 10
							// units from the wrist.
							Vector3 handDir = Vector3.ProjectOnPlane(this.moveWork.startDirection, Vector3.up).normalized;

							// 射出する位置を決定
							Vector3 handGoal = ai.boneR_WRIST.position + (handDir * kBuddyAttackWireLength);

							ai.HandGimmickShootAnimation(handGoal, normalizedShootTime, Vector3.zero, (handGoal - ai.boneR_WRIST.position).normalized );
							
							// ワイヤが射出しきったらロケットパンチ開始
							if(normalizedShootTime >= 1.0f)
							{
								// From full extension on, the hand plays the level's rocket loop
								// act, requested again every frame.
								ai.handGimmick?.actPlayback.RequestAct(rocketLoopAction, false);
							}

							// The buddy's act decides when to retract, and that can come before
							// the wire is fully out.
							if(ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01))
							{
								RequestNextLocalState();
							}				
						}
						break;
					
					// ワイヤー縮小
					case 4:
						{
							float normalizedShootReverseTime = Mathf.Clamp01(localStateTime / kBuddyAttackWireEndSpeed);

							// Unlike the shot, this end point uses the unflattened startDirection.
							Vector3 handRightEnd = ai.boneR_WRIST.position + (this.moveWork.startDirection * kBuddyAttackWireLength);

							ai.handGimmick?.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE002, false);

							// The wire bows by up to 2 units along the buddy's right axis as it
							// shrinks over 0.25 s.
							Vector3 starPos = ai.actor.transform.right * 2.0f;
							ai.HandGimmickShootAnimation(handRightEnd, 1.0f - normalizedShootReverseTime, starPos, (handRightEnd - ai.boneR_WRIST.position).normalized);

							if (normalizedShootReverseTime >= 1.0f)
							{
								ai.ExitHandGimmick();
								RequestNextLocalState();
							}
						}
						break;

					// 攻撃アクションループ終了
					case 5:
						// Waits for the act to leave InnerState02, then idles the hand and returns
						// to Wait.
						if (ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState02) == false)
						{
							ai.handGimmick?.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
							ai.RequestThinkMode(ThinkMode.Wait);
						}
						break;

					default:
						break;
				}

				// Checked every frame after travel, so an interrupted attack act ends the mode.
				if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
				{
					ai.RequestThinkMode(ThinkMode.Wait);
				}
			}

			private void Attack2Update(float deltaTime)
			{
				switch (localStateActive)
				{
					case 0:
						{
							// 初期位置へ移動
							if (this.moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray) == true)
							{
								RequestNextLocalState();
								// The attack act starts on the same frame that travel ends.
								ai.actor.actPlayback.RequestAct(currentAttackAction,false);
							}
							else
							{
								return;
							}
						}
						break;

					case 1:
						{
							if (isLocalStateFirst == true)
							{
								switch (this.moveWork.moveMode)
								{
									case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp:
										ai.SetPosition(this.moveWork.targetGoal);
										break;

									case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp2:
										ai.SetPosition(this.moveWork.targetGoal);
										ai.SetRotation(this.moveWork.startDirection);
										break;

									case AIBuddyBase.BuddyAttackActionMove.MoveMode.NavMesh:
										break;
								}
								
								// Example: a targetGoal of (0,0,0) with camera forward (0,0,1)
								// becomes (0,2,5). The buddy is placed there facing
								// -startDirection, and the mode returns to Wait at once while the
								// act plays on.
								this.moveWork.targetGoal = this.moveWork.targetGoal + new Vector3(0, kBuddyAttack2OffsetYLength, 0);
								this.moveWork.targetGoal = this.moveWork.targetGoal + (AIBase.info.camraXZPlaneFoward * kBuddyAttack2OffsetXZLength);

								ai.SetPosition(this.moveWork.targetGoal);
								ai.SetRotation(-this.moveWork.startDirection);

								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}
						break;

					default:
						break;
				}

				// アクションが完了する前のアクションの途中でキャンセルされた場合の処理
				if (localStateActive != 0)
				{
					if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
					{
						ai.RequestThinkMode(ThinkMode.Wait);
					}
				}
			}

			public override void OnExit()
			{
				// モードから抜ける時の後始末
				ai.ExitHandGimmick();
				ai.handGimmick?.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
				// Unlike the action mode, this exit turns NavMesh search off.
				ai.NavMeshSearchEnable(false);
				ai.ClearBuddyAttackRequest();
			}

		 	/// <summary>
		 	/// Replaces y with half the body height instead of adding it to the actor's y, unlike
		 	/// ActorTargetPoint.
		 	/// </summary>
		 	Vector3 GetAddHeightPosition( Actor actor )
			{
				Vector3 position = actor.transform.position ;

				position.y = actor.bodyInformation.height / 2.0f;

				return position;
			}
		}

		/// <summary>
		/// Sized from the wire's point count when the hand gimmick is built. The wire methods read
		/// the last two entries and divide by the count minus one, so they need at least two
		/// points.
		/// </summary>
		private Vector3[] wirePositions = null;
		
		/// <summary>
		/// Arguments of the last HandGimmickShootAnimation call, which AimAfterUpdate replays after
		/// the aim pass.
		/// </summary>
		Vector3	late_WireGoal 	 = Vector3.zero;
		float		late_t			 = 0;
		Vector3	late_curveVector = Vector3.zero;
		Vector3	late_handDirection = Vector3.zero;

		public const float kBuddyActionDistance = 15.0f;

		/// <summary>
		/// Sweep radius for the hand's cast in the action mode.
		/// </summary>
		public const float kBuddyActionHandRaycastRadius = 0.5f;

		public Vector3 gizmoLineCenter;
		public Vector3 gizmoLineFront;
		public Vector3 gizmoLineUp;
		public Vector3 gizmoLineRight;
		public Vector3 gizmoLineV;

		private const float kFurikoSpeed = 2.5f;

		//============
		
		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);

			// The mode objects and the post-aim handler are set up only on first creation; a
			// pooled reuse skips this, which keeps the handler from being subscribed twice. The
			// hand gimmick is checked or rebuilt on every initialize.
			if ( !fromPool )
			{
				OverrideThinkMode(ThinkMode.Wait, new ThinkWait());
				OverrideThinkMode(ThinkMode.BuddyAttack, new ThinkBuddyAttack());
				OverrideThinkMode(ThinkMode.BuddyAction, new ThinkBuddyAction());
			
				var secondaryAnimation = this.actor.secondaryAnimation;

		    secondaryAnimation.onPostAim += AimAfterUpdate;
			}

			// ハンドギミック生成非同期
			this.CreateHandGimmick().Forget();
		}

		public override void AIUpdate(float deltaTime)
		{
			// Nothing updates until the AI reports ready.
			if (!this.isAIReady)
			{
				return;
			}
		
			base.AIUpdate(deltaTime);
		}

		public override void AINormalUpdate(float deltaTime)
		{
			if (!this.isAIReady)
			{
				return;
			}
		}

		/// <summary>
		/// Null until CreateHandGimmick finishes; StartHandGimmick, ExitHandGimmick and the wire
		/// methods return early while it is null.
		/// </summary>
		Actor handGimmick
		{
			get;
			set;
		}

		BuddyBWire handGimmickWire
		{
			get;
			set;
		}

		Transform boneR_WRIST
		{
			get;
			set;
		}

		/// <summary>
		/// First child of the wrist bone. It is scaled to zero while the hand gimmick is out and
		/// back to one on exit.
		/// </summary>
		Transform bonePRG_R_WRIST
		{
			get;
			set;
		}

		/// <summary>
		/// Weapon the current hand gimmick was built for, compared again on each initialize.
		/// </summary>
		DataTableWeapon.ID equipWeaponID = DataTableWeapon.ID.NONE;

		/// <summary>
		/// Weapons not listed here fall back to the first gimmick actor.
		/// </summary>
		private DataTableActor.ID GetHandGimmickActorID(DataTableWeapon.ID weaponid)
		{
			if(DataTableWeapon.ID.DenkaTekkou == weaponid)
			{
				return DataTableActor.ID.GIMMICK_CHAR_021;
			}
			else if(DataTableWeapon.ID.JinraiTekkou == weaponid)
			{
				return DataTableActor.ID.GIMMICK_CHAR_022;
			}
			else if(DataTableWeapon.ID.SidenRaikou == weaponid)
			{
				return DataTableActor.ID.GIMMICK_CHAR_023;
			}

			// とりあえず電花鉄甲の場合gimmick_021を返しておく
			return DataTableActor.ID.GIMMICK_CHAR_021;
		}
		
		private async UniTaskVoid	CreateHandGimmick()
		{	// DramaSceneで実行されないように仕掛け
			// Drama actors never get a hand gimmick.
			if( actor.dramaActor == true ) return;

			DataTableWeapon.ID weaponid = CartridgeBase<GameManager>.Instance.GetBattleCharacterActiveWeapon ( BattleCharacterType.Hagane );

			DataTableActor.ID gimmickActorID = GetHandGimmickActorID ( weaponid );

			var	 tempActor = this.actor;
			if ( tempActor != null )
			{
				// Waits, on the Update loop, until the actor's parameters are ready.
				await UniTask.WaitUntil(() =>
				{
					if (!tempActor.parameter.isReady)
					{
						return false;
					}
					return true;

				}, PlayerLoopTiming.Update);
			}

			// A changed weapon removes the old gimmick and its cache entry. The same weapon with
			// an existing gimmick only resets that gimmick and returns, so nothing is rebuilt.
			if ( weaponid != equipWeaponID)
			{
			 	if ( handGimmick != null )
			 	{
					DataTableActor.ID oldAtorID = handGimmick.actorID;

			 		CartridgeBase<ActorManager>.Instance.RemoveActor(handGimmick , false);
					CartridgeBase<ActorManager>.Instance.DeleteCache ( oldAtorID , 1);

			 		handGimmick = null;
			 	}
			}
			else
			{
				if ( handGimmick != null )
				{
					ExitHandGimmick();
					return;
				}
			}

			equipWeaponID = weaponid;

			var createdActor = await CartridgeBase<ActorManager>.Instance.CreateActor(gimmickActorID, false, true);

			this.handGimmick		= createdActor;
			this.handGimmick.ownerActor = this.actor;
			// The gimmick is created hidden and idle; StartHandGimmick shows it.
			this.handGimmick.SetActive(false);

			this.handGimmick.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);

			var wireReference = this.handGimmick.GetComponent<BuddyBWireReference>();

			this.handGimmickWire = wireReference.wire;

			this.wirePositions = new Vector3[this.handGimmickWire.wireListCount];

			this.boneR_WRIST = this.actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_WRIST);
			this.bonePRG_R_WRIST = this.boneR_WRIST.GetChild(0);

			
			Vector3 wristPosition = this.boneR_WRIST.position;

			// All wire points start collapsed on the wrist.
			for (int index = 0; index < this.wirePositions.Length; index++)
			{
				this.wirePositions[index] = wristPosition;
			}

			this.handGimmickWire.SetWirePositions(this.wirePositions);
		}

		void StartHandGimmick()
		{
			if (this.handGimmick == null)
			{
				return;
			}

			this.handGimmick.SetActive(true);
			// Hides the real hand by scaling the wrist child to zero, then puts the gimmick on the
			// wrist.
			this.bonePRG_R_WRIST.localScale = Vector3.zero;

			Vector3 handGimmickPosition = this.actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_WRIST).position;
			this.handGimmick.transform.position = handGimmickPosition;
		}

		public void ExitHandGimmick()
		{
			if (this.handGimmick == null)
			{
				return;
			}

			// Returns the gimmick to idle, updates its act with zero time, hides it and restores
			// the wrist child's scale.
			this.handGimmick.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
			this.handGimmick.actPlayback.UpdateAct(0);
			this.handGimmick.SetActive(false);

			this.bonePRG_R_WRIST.localScale = Vector3.one;
		}

		/// <summary>
		/// A lock marker bone wins over the mid-height point. Without a target, the hand aims at a
		/// point 15 units ahead of the camera, so the shot follows the view.
		/// </summary>
		Vector3 CalcHandGimmickDirection(Actor target)
		{
			Vector3 handRightPos = this.actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_WRIST).position;

			if (target != null)
			{		// LockMarkerが近くにある

				if ( target.lockMarkNode != DataTableBoneCollection.ID.NONE)
				{		
					Vector3 lockPosition = target.boneCollection.GetBone(target.lockMarkNode).transform.position;
					return (lockPosition - handRightPos).normalized;
				}
				else
				{        // LockMarkerが無い場合

					return (ActorTargetPoint(target) - handRightPos).normalized;
				}
			}
			else
			{        // Lockされていないとき

				Vector3 cameraForward = CartridgeBase<WorldObjects>.Instance.camera.transform.forward;
				const float kBuddyActionDistance = 15.0f;
				return ((CartridgeBase<WorldObjects>.Instance.camera.transform.position + (cameraForward * kBuddyActionDistance)) - handRightPos).normalized;
			}
		}

		void HandGimmickShootAnimation(Vector3 goal, float t, Vector3 curveVector , Vector3 handDirection )
		{
			if (this.handGimmick == null)
			{
				return;
			}

			// Aimした後も位置・回転が変更されるように更新を追加
			
			late_WireGoal 	 = goal;
			// Cached so that AimAfterUpdate can redo this layout once the aim pass has moved the
			// wrist.
			late_t 		  	 = t;
			late_handDirection = handDirection;
			late_curveVector	 = curveVector;


			Vector3 handPosition = this.actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_WRIST).position;

			int wireListCount = this.wirePositions.Length;
			
			t = Mathf.Clamp01(t);

			// Points are spread evenly with parameters from 0 to t along wrist-to-goal, each
			// offset by curveVector times sin(pi * parameter). Example with 5 points and t 0.5:
			// the parameters are 0, 0.125, 0.25, 0.375 and 0.5, so the tip is halfway and carries
			// the full curveVector. At t 1 the sine is 0 and the tip lands on goal.
			float temp = t / (wireListCount - 1);
			float tempT = 0.0f;
			for (int index = 0; index < wireListCount; index++)
			{
				this.wirePositions[index] = Rensaren.Core.Tweening.Ease(Rensaren.Core.Tweening.EaseType.Linear, tempT, handPosition, goal);
				this.wirePositions[index] = this.wirePositions[index] + (curveVector * Mathf.Sin(Mathf.PI * tempT));
				tempT += temp;
			}

			// The hand faces along the last segment. At t 0 all points coincide and the normalized
			// vector is zero, so handDirection is used instead.
			Vector3 isDirectionAhead = (this.wirePositions[wireListCount - 1] - this.wirePositions[wireListCount - 2]).normalized;

			if (isDirectionAhead.sqrMagnitude < 0.1f)
			{
				isDirectionAhead = handDirection;
			}

			this.handGimmick.transform.rotation = Quaternion.LookRotation(isDirectionAhead, Vector3.up);
			this.handGimmick.transform.position = this.wirePositions[wireListCount - 1];

			this.handGimmickWire.SetWirePositions(this.wirePositions);
		}

		//--------------------
		// LateUpdateAimＰ　可変のコード
		
		public void AimAfterUpdate(SecondaryAnimation sa)
		{
			// Subscribed to onPostAim and runs only while the gimmick is active. It repeats the
			// layout with the late_ arguments, using the wrist's position after aiming.
			if (this.handGimmick == null)
			{
				return;
			}

			if (!this.handGimmick.IsActive())
			{
				return;
			}

			Vector3 handPosition = this.actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_WRIST).position;

			int wireListCount = this.wirePositions.Length;
			
			float t = Mathf.Clamp01(late_t);

			float temp = t / (wireListCount - 1);
			float tempT = 0.0f;
			for (int index = 0; index < wireListCount; index++)
			{
				this.wirePositions[index] = Rensaren.Core.Tweening.Ease(Rensaren.Core.Tweening.EaseType.Linear, tempT, handPosition, late_WireGoal);
				this.wirePositions[index] = this.wirePositions[index] + (late_curveVector * Mathf.Sin(Mathf.PI * tempT));
				tempT += temp;
			}

			Vector3 isDirectionAhead = (this.wirePositions[wireListCount - 1] - this.wirePositions[wireListCount - 2]).normalized;

			if (isDirectionAhead.sqrMagnitude < 0.1f)
			{
				isDirectionAhead = late_handDirection;
			}

			this.handGimmick.transform.rotation = Quaternion.LookRotation(isDirectionAhead, Vector3.up);
			this.handGimmick.transform.position = this.wirePositions[wireListCount - 1];

			this.handGimmickWire.SetWirePositions(this.wirePositions);
		}

		/// <summary>
		/// Puts buddy and player at the same position and rotation and gives both acts the same
		/// parameter, so the swing moves them as one.
		/// </summary>
		void SetPositionAndRotaionSync( Vector3 position, Quaternion rotation , Vector3 actParameter)
		{
        this.actor.transform.position = position;
        this.actor.transform.rotation = rotation;

        AIBase.info.player.transform.position = position;
        AIBase.info.player.transform.rotation = rotation;

        AIBase.info.player.actPlayback.SetActParameter(actParameter);
        this.actor.actPlayback.SetActParameter(actParameter);
		}

		/// <summary>
		/// Distance from the anchor to which the swing reels the pair in.
		/// </summary>
		float grabPointLength
		{
			get
			{
				return 5.0f;
			}
		}

		LayoutParameterGimmickGrabPoint grabPoint;
		
		ActorBrainPlayer playerBrain;

			/// <summary>
			/// A null target gives the origin and the anchor prop uses its pivot; other actors are
			/// aimed at mid-height, so a height of 2 raises the point by 1.
			/// </summary>
			private static Vector3 ActorTargetPoint( Actor target )
			{
				if ( target == null )
				{
					return Vector3.zero;
				}

				if ( target.actorID == DataTableActor.ID.GIMMICK_PROP_ANCHOR_000 )
				{
					return target.transform.position;
				}

				return target.transform.position + new Vector3( 0 , target.bodyInformation.height / 2.0f , 0);
			}


		public static Actor SphereCast( Vector3 position, Vector3 direction, float length ,float radius ,out UnityEngine.Collider collider ,out Vector3 contactPoint )
		{
			int find = 0;
			RayCast3D.HitInfo grad;

			// The layer mask number is used as given. Results land in the shared work array
			// fetched below, which is read only up to find.
			find = Rensaren.Core.RayCast3D.SphereCast( out grad ,position, radius, direction, length, (LayerMask)525185, 0f, true);

			RaycastHit[] hits = RayCast3D.RaycastWorkArray();

			float minDistanceActor = float.MaxValue;
			int minDistanceIndex = -1;
			ActorColliderInfo actorColliderInfo = null;
			contactPoint = Vector3.zero;
			collider = null;
			for(int hitsIndex = 0 ;  hitsIndex < find ; hitsIndex ++)
			{
				ref RaycastHit hit= ref hits[hitsIndex];
				ActorColliderInfo tempColliderInfo = hit.collider.GetComponent<ActorColliderInfo>();

				// Actor colliders are skipped when they have no actor, are dead, or belong to the
				// buddy or the player. Colliders without ActorColliderInfo still count as hits.
				if ( tempColliderInfo != null )
				{
					if ( tempColliderInfo.actor == null )
					{
						continue;
					}

					if ( tempColliderInfo.actor.actPlayback.isState( ActPlaybackState.State.ActTypeDead ) == true )
					{
						continue;
					}

					if ( tempColliderInfo.actor.actorType == DataTableActorType.ID.BUDDY
						|| tempColliderInfo.actor.actorType == DataTableActorType.ID.PLAYER )
					{
						continue;
					}
				}

				// Squared distance from the cast origin is enough to find the nearest hit.
				float lengthTemp = ( position - hit.point ).sqrMagnitude;

				if ( minDistanceActor > lengthTemp )
				{
					minDistanceActor = lengthTemp;
					minDistanceIndex = hitsIndex;
					actorColliderInfo = tempColliderInfo;
					collider = hit.collider;
					contactPoint = hit.point;
				}
			}

			if( minDistanceIndex == -1 ) return	null;
			// If the nearest hit is a non-actor collider, or the actor lacks both the grab and
			// attract specs, the result is null, so the nearest surface shields any actors behind
			// it.
			if( actorColliderInfo == null ) return	null;
			if ( !( actorColliderInfo.actor.isSpec( Actor.Spec.AppGrab ) || actorColliderInfo.actor.isSpec( Actor.Spec.AppAttract )))return	null;

			return	actorColliderInfo.actor;
		}

		public static bool CastForNG( Vector3 position, Vector3 direction, float length)
		{
		  RayCast3D.HitInfo grad;

			// Returns true when the ray hits anything on its mask within length.
			if(Rensaren.Core.RayCast3D.Raycast(out grad ,position, direction, length, (LayerMask)524801, 0f, true ) > 0)
			{
				return true;
			}
	
			return false;
		}
	}
}
