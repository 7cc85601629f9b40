/*
 * Runs one enemy's AI as a set of think states that hand control to each other through
 * RequestThinkMode. The wait think reads the distance to the target, tracks whether the player has
 * been found, and uses a range-based lottery to request either a trace (movement) think or one of
 * the attack thinks. The trace think steers along a NavMesh path, and each attack think plays the
 * act IDs from its aiLevelAction table, falling back to the wait think when playback leaves that
 * sequence. Every attack think derives from a shared base whose OnExit releases the attack ticket
 * that ValidateRequestThinkMode checks out. AIInitialize registers one instance per think mode on
 * the first initialize and resets the spawn flags when the object is reused from a pool.
 */
using System;
using App.ActorCartridge;
using App.AICore;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace App.AIEnemy
{
	/// <summary>
	/// The nested think classes reach this object through ai and share its state, mainly
	/// IsFindPlayer and m_isNew, with the wait think.
	/// </summary>
	[Serializable]
	public class AIEnemyChiefMartialArts : AIEnemyChiefBase
	{
		#region 定義

		/// <summary>
		/// 達人武者の攻撃思考のベースクラス.
		/// </summary>
		private abstract class ChiefMartialArtsAttackThinkClass : ThinkBase<AIEnemyChiefMartialArts>
		{
			/// <summary>
			/// 抜ける時に保持していたAI排他制御を開放する実装。 
			/// AI排他制御を必要とするThinkClassでオーバーライドして使用すると良い.
			/// </summary>
			public override void OnExit()
			{
				// AI排他制御を解除.
				ai.RecallActiveAttackTicket();
			}
		}

		/// <summary>
		/// 待機用思考クラス.
		/// </summary>
		private class ThinkWaitMartialArts : ThinkBase<AIEnemyChiefMartialArts>
		{
			/// <summary>
			/// Requested on every ACTIVE phase of the wait think, unless a non-Wait think change is
			/// already pending or the actor is in a damage or dead state.
			/// </summary>
			private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;

			/// <summary>
			/// 待機タイマー.
			/// </summary>
			public	float				waitTimer		{ get; set; }

			/// <summary>
			/// 開始.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// Null-safe invoke: the callback given to RequestThinkMode fills this think's
				// public fields before OnUpdate first runs.
				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				// まだ設定中のアクションがある場合
				if(ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE)
				{
					// An act request that playback has not taken yet blocks every decision, so a
					// second act is never stacked on top of it.
					return;
				}

				// The range checks all work on this squared distance. The square root is taken
				// only when the lottery needs a real distance.
				float sqrLength = (ai.targetPosition - ai.myPosition).sqrMagnitude;

				// 見つけたら的方向に移動する.
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// Example: with activeRangePlayer 10 and longRange 4, a target 6 away gives
					// 36, which is inside 100 but not inside 16, so the enemy closes to longRange.
					if(ai.IsFindPlayer && ai.IsWithInActiveRange(sqrLength) && !ai.IsWithInLongRange(sqrLength))
					{
						// The callback resets every trace field, because the trace think instance
						// is reused between requests and would otherwise keep values from its last
						// use.
						ai.RequestThinkMode(ThinkMode.Trace, (a) =>
						{
							(a as ThinkTraceMartialArts).targetActor = ai.targetActor;
							(a as ThinkTraceMartialArts).targetLength = (a as ThinkTraceMartialArts).ai.aiTableRecord.longRange;
							(a as ThinkTraceMartialArts).targetLengthSlowDown = 2.5f;
							(a as ThinkTraceMartialArts).directionRotate = 0;
							(a as ThinkTraceMartialArts).traceTimer = 0;
						});
					}
					else if(ai.IsFindPlayer && ai.IsWithInLongRange(sqrLength) && waitTimer <= 0f)
					{
						AIRangeGroup firstRangeGroup;
						// The lottery picks a behaviour from the real distance and also returns
						// the range group that later selects the per-range timers and parameters.
						LotsBehavior firstBehavior = ai.CurrentAILotsBehavior(Mathf.Sqrt(sqrLength), out firstRangeGroup);
						// When a summon is possible, it replaces the lottery result. If the attack
						// shift is off, nothing is requested this frame.
						if(ai.checkEnableSummon())
						{
							if(ai.isAttackShift)
							{
								ai.clearSummonFlag();
								ai.RequestThinkMode(ThinkMode.Attack04, (think)=>
									{
										return;
									});
							}
							// Returning here also skips the idle-act request and
							// RequestNextLocalState below, so this branch runs again on the next
							// update.
							return;
						}
						ValidateRequestThinkMode(firstBehavior, firstRangeGroup);
					}

					// 待機アクト要求
					if(ai.thinkModeRequest == ThinkMode.Wait ||
						(ai.thinkModeRequest == ThinkMode.None &&
						 !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) &&
						 !ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) &&
						 !ai.actor.actPlayback.isState(ActPlaybackState.State.Dead)))
					{
						// The idle act is requested either when Wait itself is the request or when
						// nothing is pending and the actor is not taking damage or dying.
						ai.RequestIdleAct(ACTION_ID);
					}
					// The ACTIVE block does not return, so once the local state has been advanced
					// the rest of OnUpdate also runs in the same frame.
					RequestNextLocalState();
				}
				#endregion

				// 移動要求が来たら優先して実行する.
				if(ai.thinkModeRequest != ThinkMode.None)
				{
					// A think change requested above or elsewhere takes priority, so no second
					// request is made in the same frame.
					return;
				}

				// 待機.
				if(waitTimer > 0f)
				{
					// The lottery is held off until the timer set by the Wait behaviour runs out.
					waitTimer -= deltaTime;
					return;
				}

				bool isWithInFlag = ai.SearchIsWithIn(AIBase.info.targetList, 1.0f);
				// The player is dropped only when both tests fail: outside the active range and
				// not picked up by the search. This gives hysteresis between finding and losing.
				if(ai.IsFindPlayer && !ai.IsWithInActiveRange(sqrLength) && !isWithInFlag)
				{
					ai.IsFindPlayer = false;
					ai.secondaryAnimation.aimStart = false;
				}
				// Regaining the player needs the search test alone. The aim flag follows
				// IsFindPlayer in both directions.
				if(!ai.IsFindPlayer && isWithInFlag)
				{
					ai.IsFindPlayer = true;
					ai.secondaryAnimation.aimStart = true;
				}

				// 見失っていたら初期位置に戻る.
				if(!ai.IsFindPlayer)
				{
					// Example: with activeRangeInit 8, a spawn offset of 9 gives 81 > 64, so the
					// enemy walks home. Within 8 it just idles where it is.
					if((ai.spawnPosition - ai.myPosition).sqrMagnitude > ai.aiTableRecord.activeRangeInit *ai.aiTableRecord.activeRangeInit)
					{
						// A null targetActor makes the trace think head for spawnPosition and
						// switch back to Wait as soon as the search finds a target on the way.
						ai.RequestThinkMode(ThinkMode.Trace, (a) =>
						{
							(a as ThinkTraceMartialArts).targetActor = null;
							(a as ThinkTraceMartialArts).targetLength = 2.0f;
							(a as ThinkTraceMartialArts).targetLengthSlowDown = 2.5f;
							(a as ThinkTraceMartialArts).directionRotate = 0;
							(a as ThinkTraceMartialArts).traceTimer = 0;
						});
					}
					return;
				}

				// 攻撃アクト中は抜ける.
				if(ai.activeActID != DataTableAct.ID.IDLE)
				{
					// Decisions are made only while the idle act is active, so an attack or move
					// act in progress is never cut short from here.
					return;
				}

				// 登場アクト前ならそっちを実行する.
				if(ai.m_isNew)
				{
					// The flag is cleared before the request, so the entrance request is made only
					// once per spawn. AIInitialize sets it again.
					ai.m_isNew = false;

					// 登場アクション
					ai.RequestThinkMode(ThinkMode.Attack04);
					return;
				}

				// Same summon handling as in the ACTIVE block: a possible summon blocks the
				// lottery even when the attack shift is off.
				if(ai.checkEnableSummon())
				{
					if(ai.isAttackShift)
					{
						ai.clearSummonFlag();
						ai.RequestThinkMode(ThinkMode.Attack04, (think)=>
							{
								return;
							});
					}
					return;
				}

				// 距離をもとに距離カテゴリを算定する
				LotsBehavior lotsBehavior;
				AIRangeGroup rangeGroup;
				lotsBehavior = ai.CurrentAILotsBehavior(Mathf.Sqrt(sqrLength), out rangeGroup);
				// An Attack04 draw is downgraded to Wait when this separate summon check fails, so
				// it then only sets the wait timer.
				if (lotsBehavior == LotsBehavior.Attack04 && !ai.checkEnableSummonForLotsBehavior())
				{
					lotsBehavior = LotsBehavior.Wait;
				}
				
				ValidateRequestThinkMode(lotsBehavior, rangeGroup);
			}

			/// <summary>
			/// 抜ける.
			/// </summary>
			public override void OnExit()
			{
			}

			/// <summary>
			/// 起こすべきリクエストを検証して実行する
			/// </summary>
			private void ValidateRequestThinkMode(LotsBehavior behavior, AIRangeGroup rangeGroup)
			{
				// 攻撃行動なら攻撃優先度チケットの検証を行う
				if (
					(LotsBehavior.Attack01 <= behavior && behavior <= LotsBehavior.Attack07) ||
					(LotsBehavior.Attack09 <= behavior && behavior <= LotsBehavior.Attack16))
				{
					// カメラの後ろにいて、弾避けの行動が可能なら、弾避けを優先する
					if (App.AIEnemy.Utility.MoveStep.IsBehindCamera(ai))
					{
						// MoveSide is not an attack behaviour, so the recursive call releases any
						// held ticket and goes exactly one level deep.
						ValidateRequestThinkMode(LotsBehavior.MoveSide, rangeGroup);
						return;
					}
				
					// The ticket check can rewrite behavior through ref, and the switch below acts
					// on the rewritten value.
					ai.TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
				}
				// それ以外なら削除する.
				else
				{
					// Non-attack behaviours give up the ticket so that another enemy can take it.
					ai.RecallActiveAttackTicket();
				}

				// Move cases run only when isIdleShift is set and attack cases only when
				// isAttackShift is set. Otherwise nothing is requested and the wait think tries
				// again on a later update.
				switch(behavior)
				{
					// 待機
					case LotsBehavior.Wait:
						if(ai.isIdleShift)
						{
							// The wait length comes from the table for this behaviour and range
							// group. It is consumed by the countdown in OnUpdate.
							waitTimer = ai.RangeParameterBehaviorTime(behavior, rangeGroup);
						}
						break;
					// 前移動
					case LotsBehavior.MoveForward:
						if(ai.isIdleShift)
						{
							ai.RequestThinkMode(ThinkMode.Trace, (a) =>
								{
									var t = a as ThinkTraceMartialArts;
									t.targetActor = ai.targetActor;
									t.targetLength = t.ai.aiTableRecord.longRange;
									t.targetLengthSlowDown = 2.5f;
									t.directionRotate = 0f;
									// The range group is worked out again from the distance at the
									// moment the trace starts, and that group selects the trace
									// duration.
									t.ai.CurrentAILotsBehavior((ai.targetPosition - t.ai.myPosition).magnitude, out AIEnemyBase.AIRangeGroup outRangeGroup);
									t.traceTimer = t.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, outRangeGroup);
								});
						}
						break;
					// 側面移動
					case LotsBehavior.MoveSide:
						if(ai.isIdleShift)
						{
							ai.RequestThinkMode(ThinkMode.Trace, (a) =>
								{
									var t = a as ThinkTraceMartialArts;
									t.targetActor = ai.targetActor;
									// With an unreachable targetLength, this trace can only end
									// through its timer or another exit path, never by arriving.
									t.targetLength = float.MaxValue;
									t.targetLengthSlowDown = 2.5f;
									// The path direction is turned by this many degrees before it
									// is converted into local movement, giving a sideways step
									// around the target.
									t.directionRotate = App.AIEnemy.Utility.MoveStep.CalcMoveSideAngleDeg(ai);
									t.ai.CurrentAILotsBehavior((ai.targetPosition - t.ai.myPosition).magnitude, out AIEnemyBase.AIRangeGroup outRangeGroup);
									t.traceTimer = t.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, outRangeGroup);
								});
						}
						break;
					// 後移動
					case LotsBehavior.MoveBack:
						if(ai.isIdleShift)
						{
							ai.RequestThinkMode(ThinkMode.Trace, (a) =>
								{
									var t = a as ThinkTraceMartialArts;
									t.targetActor = ai.targetActor;
									t.targetLength = float.MaxValue;
									t.targetLengthSlowDown = 2.5f;
									// A 180 degree turn reverses the path direction, so the actor
									// backs away while its path still points at the target.
									t.directionRotate = 180f;
									t.ai.CurrentAILotsBehavior((ai.targetPosition - t.ai.myPosition).magnitude, out AIEnemyBase.AIRangeGroup outRangeGroup);
									t.traceTimer = t.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, outRangeGroup);
								});
						}							
						break;
					// 攻撃1
					case LotsBehavior.Attack01:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack01, _ => { });
						}
						break;
					// 攻撃2
					case LotsBehavior.Attack02:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack02, _ => { });
						}
						break;
					// 攻撃3
					case LotsBehavior.Attack03:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack03, _ => { });
						}
						break;
					// 攻撃4
					case LotsBehavior.Attack04:
						if(ai.isAttackShift)
						{
							// LotsBehavior.Attack04 maps to ThinkMode.Attack08, where AIInitialize
							// registers ThinkHammerAttack. latestRange passes the range group that
							// sizes the jump.
							ai.RequestThinkMode(ThinkMode.Attack08, a => {(a as ThinkHammerAttack).latestRange = rangeGroup;});
						}
						break;
					// 攻撃5
					case LotsBehavior.Attack05:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack05, _ => { });
						}
						break;
					// 攻撃6
					case LotsBehavior.Attack06:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack06, a =>
								{
									(a as ThinkChargeAttack).chargeTimer = UnityEngine.Random.Range(2.0f, 3.0f);
								});
						}
						break;
					// 攻撃7
					case LotsBehavior.Attack07:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack07, a =>
								{
									(a as ThinkHipDropAttack).dropCounter = (int)ai.RangeParameter(rangeGroup).Attack07Params[0];
								});
						}
						break;
					// 攻撃9
					case LotsBehavior.Attack09:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack09, _ => { });
						}
						break;
					// 攻撃10
					case LotsBehavior.Attack10:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack10, _ => { });
						}
						break;

					// 攻撃11
					case LotsBehavior.Attack11:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack11);
						}
						break;

					// 攻撃12
					case LotsBehavior.Attack12:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack12);
						}
						break;

					// 攻撃13
					case LotsBehavior.Attack13:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack13);
						}
						break;

					// 攻撃14
					case LotsBehavior.Attack14:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack14);
						}
						break;

					// 攻撃15
					case LotsBehavior.Attack15:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack15);
						}
						break;

					// 攻撃16
					case LotsBehavior.Attack16:
						if(ai.isAttackShift)
						{
							ai.RequestThinkMode(ThinkMode.Attack16);
						}
						break;
					// 攻撃8は含めない.
					case LotsBehavior.Attack08:
					default:
						break;
				}
			}
		}

		/// <summary>
		/// 移動思考クラス.
		/// </summary>
		private class ThinkTraceMartialArts : ThinkBase<AIEnemyChiefMartialArts>
		{
			/// <summary>
			/// Coming within this distance counts as arrival even before traceTimer has run out.
			/// </summary>
			private const float TARGET_LENGTH_MIN = 2.0f;

			/// <summary>
			/// A null value means the trace heads to spawnPosition instead of following an actor.
			/// </summary>
			public	App.ActorCartridge.Actor	targetActor;
			public	Vector3	targetPos						{ get; set; } = Vector3.zero;
			public	float	targetLength					{ get; set; } = 1.0f;
			/// <summary>
			/// Beyond this distance the local velocity is normalised to full speed. Inside it the
			/// raw, shorter vector is kept.
			/// </summary>
			public	float	targetLengthSlowDown			{ get; set; } = 1.5f;

			/// <summary>
			/// Rotation is capped by deltaTime. At 60 frames per second this allows about 0.67
			/// degrees per frame.
			/// </summary>
			private const float kRotationAnglePerSeconds	= 40.0f;	// 1秒あたりに回転できる角度

			private const DataTableAct.ID kActionID	= DataTableAct.ID.MOVE;

			/// <summary>
			/// Used by isActiveAct to detect that playback has left the move act.
			/// </summary>
			private readonly DataTableAct.ID[]	kManagedActIDArray	= new DataTableAct.ID[]
			{
				kActionID,
			};

			/// <summary>
			/// A value of 0 gives an arrival-based exit. Any other value makes the trace end
			/// through traceTimer alone.
			/// </summary>
			public	float	directionRotate	{ get; set; }
			public	float	traceTimer		{ get; set; }

			/// <summary>
			/// 開始.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// Invoked without a null check, unlike the other OnEntry methods, so callers must
				// pass a callback. It runs before NavMesh search is enabled.
				entryCallback(this);
				// Paired with NavMeshSearchEnable(false) in OnExit.
				ai.NavMeshSearchEnable(true);
				// 注視点のオフセットを設定
				ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
			}

			/// <summary>
			/// 更新.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// The ACTIVE phase only starts the move act. Steering begins on later updates,
					// once the local state has moved on.
					RequestNextLocalState();
					// 移動アクト要求
					ai.RequestIdleAct(kActionID);
					return;
				}
				#endregion
				else
				{
					// Once playback has left the move act for any reason, the trace ends.
					if(!ai.actor.actPlayback.isActiveAct(kManagedActIDArray))
					{
						ai.RequestThinkMode(ThinkMode.Wait);
						return;
					}

					// ターゲットに対し向かわせる.
					if(targetActor != null)
					{
						// The target's position is read again every update, so the path follows a
						// moving actor.
						targetPos = targetActor.transform.position;

						// 注視対象をターゲットに設定
						ai.secondaryAnimation.aimTarget = targetActor.transform;
					}
					else
					{
						targetPos                       = ai.spawnPosition;
						ai.secondaryAnimation.aimTarget = null;

						// 索敵範囲内に入ったら待機へ
						if(ai.SearchIsWithIn(AIBase.info.targetList, 1.0f))
						{
							ai.RequestThinkMode(ThinkMode.Wait);
						}
					}
					if(DataTableAct.ID.MOVE == ai.actor.actPlayback.activeActID)
					{
						// ターゲットが設定されている場合
						if(targetActor != null)
						{
							// 移動先が範囲以上に離れたなら抜ける
							if(!ai.IsWithInActiveRange((targetPos - ai.myPosition).sqrMagnitude))
							{
								// The Wait request does not stop this frame: the path search and
								// velocity below still run once more.
								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}

						// 実際の移動量を算出する
						ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.0f);
						Vector3 nextPosition;
						if(ai.NavMeshSearchNextPosition(out nextPosition))
						{
							// 次の位置から移動方向を算定し、指定した角度ずれた値から前後左右の移動量を算定する。
							Vector3 nextVelocity = nextPosition - ai.myPosition;
							// The vertical part is removed, so slopes in the path do not affect
							// the facing or the speed.
							nextVelocity         = Vector3.ProjectOnPlane(nextVelocity, Vector3.up);

							Quaternion rotation = Quaternion.LookRotation(nextVelocity.normalized, Vector3.up);
							// The body turns toward the path direction. Rotating the velocity by
							// directionRotate afterwards lets side and back steps move off-axis
							// while the body still faces along the path.
							ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(
								ai.actor.gameObject.transform.rotation,
								rotation,
								kRotationAnglePerSeconds * deltaTime
								);

							// 指定の角度からずれた方向を算出する.
							nextVelocity = Quaternion.Euler(new Vector3(0.0f, directionRotate, 0.0f)) * nextVelocity;

							// 敵特有の挙動をここに記述.
							Vector3 localVelocity = new Vector3(
							    Vector3.Dot(nextVelocity, ai.myRight),
							    0f,
							    Vector3.Dot(nextVelocity, ai.myForward));
							
							// The velocity is split onto the actor's right and forward axes.
							// Example: with targetLengthSlowDown 2.5, the limit is 6.25, so a
							// target 3 away (9) gives full speed.
							float targetSqrLength = (targetPos - ai.myPosition).sqrMagnitude;
							// Inside targetLengthSlowDown the velocity keeps its raw smaller length
							// and the move slows down.
							if(targetSqrLength > targetLengthSlowDown * targetLengthSlowDown)
							{
								localVelocity = localVelocity.normalized;
							}
							
							// 急激に変更しないように.
							localVelocity = Vector3.Lerp(ai.actor.actPlayback.actParameter, localVelocity, (Mathf.Clamp01(deltaTime * 5f)));
							// The blend factor is deltaTime times 5, clamped to 1. At a deltaTime
							// of 0.0167 the parameter moves about 8 percent toward the new value
							// each frame.
							ai.actor.actPlayback.SetActParameter(localVelocity);

							// The timer stops at or just below zero, and the exit checks below
							// only test whether it is no longer positive.
							if(traceTimer > 0) traceTimer -= deltaTime;
							
							// 中回転せずに移動する場合と、その場で回転しながらYAWがあっている場合に抜ける
							if(ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(directionRotate, 0f))
							{
								// && binds tighter than ||, so the test reads (timer done and
								// within targetLength) or within 2 m, and in either case the body
								// must also face the path. |dot| > 0.95 means about 36 degrees or
								// less.
								if(((traceTimer <= 0) && targetSqrLength < targetLength*targetLength || targetSqrLength < TARGET_LENGTH_MIN*TARGET_LENGTH_MIN) && Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation)) > 0.95f)
								{
									ai.RequestThinkMode(ThinkMode.Wait);
								}
							}
							else if(!Mathf.Approximately(directionRotate, 0f) && traceTimer <= 0)
							{
								// 回避行動の場合はタイマーのみで
								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}
						else
						{
							// 経路探索に失敗した場合は、待機
							if(ai.NavMeshSearchIsSearchComplete() == -1)
							{
								// A search result of -1 marks a failed path. While a search is
								// still running, the think simply waits.
								ai.RequestThinkMode(ThinkMode.Wait);
							}
						}
					}
				}
			}

			/// <summary>
			/// 抜ける.
			/// </summary>
			public override void OnExit()
			{
				// Turns off the NavMesh search that OnEntry turned on, whichever way the trace
				// ended.
				ai.NavMeshSearchEnable(false);
			}
		}

		/// <summary>
		/// 公共攻撃1.
		/// </summary>
		private class ThinkRoarAttack : ChiefMartialArtsAttackThinkClass
		{
			/// <summary>
			/// The think mode to go to when the act ends. The same field appears in every attack
			/// think.
			/// </summary>
			public App.AICore.ThinkMode exitThinkMode = ThinkMode.Wait;
			private int m_actIndex = 0;
			private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;
				// Only the first entry of the Attack01 table is used. m_actIndex stays 0.
				m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack01[m_actIndex];

				entryCallback?.Invoke(this);
			}

			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct(m_actionId);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					// The think ends as soon as the active act is anything other than the
					// requested one.
					if(m_actionId != ai.actor.actPlayback.activeActID)
					{
						ai.RequestThinkMode(exitThinkMode);
					}
				}
			}
		}

		/// <summary>
		/// 公共攻撃2.
		/// </summary>
		private class ThinkHookAttack : ChiefMartialArtsAttackThinkClass
		{
			public App.AICore.ThinkMode exitThinkMode = ThinkMode.Wait;
			private int m_actIndex = 0;
			private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;
				// Same flow as ThinkRoarAttack, using the first entry of the Attack02 table.
				m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack02[m_actIndex];

				entryCallback?.Invoke(this);
			}

			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct(m_actionId);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(m_actionId != ai.actor.actPlayback.activeActID)
					{
						ai.RequestThinkMode(exitThinkMode);
					}
				}

			}
		}

		/// <summary>
		/// 公共攻撃3.
		/// </summary>
		private class ThinkRightStraightAttack : ChiefMartialArtsAttackThinkClass
		{
			public App.AICore.ThinkMode exitThinkMode = ThinkMode.Wait;
			private int m_actIndex = 0;
			private DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;
				// Same flow as ThinkRoarAttack, using the first entry of the Attack03 table.
				m_actionId = (DataTableAct.ID)ai.aiLevelAction.Attack03[m_actIndex];

				entryCallback?.Invoke(this);
			}

			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct(m_actionId);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(m_actionId != ai.actor.actPlayback.activeActID)
					{
						ai.RequestThinkMode(exitThinkMode);
					}
				}
			}
		}

		/// <summary>
		/// ハンマー.
		/// </summary>
		private class ThinkHammerAttack : ChiefMartialArtsAttackThinkClass
		{
			/// <summary>
			/// Read from the level table on every access. JumpId needs at least two entries, and
			/// index 1 is the jump act.
			/// </summary>
			private int[] AttackArray => ai.aiLevelAction.Attack04;
			private DataTableAct.ID JumpId => (DataTableAct.ID)AttackArray[1];
			private const float SWING_TIME = 0.38333333f;

			/// <summary>
			/// Set by the request callback in ValidateRequestThinkMode. It selects which Attack08
			/// parameters limit the jump distance.
			/// </summary>
			public AIEnemyBase.AIRangeGroup latestRange;

			public App.AICore.ThinkMode exitThinkMode = ThinkMode.Wait;
			private int m_actIndex;
			private Vector3 m_targetPosition = Vector3.zero;

			/// <summary>
			/// Reset only in OnEntry, so the time adds up across every jump act within one run of
			/// this think.
			/// </summary>
			private float m_jumpTime;

			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_jumpTime = 0;
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					// When playback has moved to another act, the index is resynced to wherever
					// that act sits in the table. If it is not in the table, the think ends.
					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}

						if(AttackArray[m_actIndex] == (int)JumpId)
						{
							// The flattened offset to the target is stretched by 10 percent, then
							// scaled by how well the actor faces it, so a poorly aimed jump lands
							// shorter.
							var lengthVector = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up)*1.1f;
							Quaternion rotation = Quaternion.LookRotation(lengthVector.normalized, Vector3.up);
							var dot = Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation);
							var distance = ai.RangeParameter(latestRange).Attack08Params[0]*1.1f;
							// Example: a target 5 ahead with dot 1 gives 5.5. With an Attack08
							// parameter of 4, the cap is 4.4, so the landing point is 4.4 ahead
							// along the facing.
							if(((lengthVector)*Mathf.Abs(dot)).sqrMagnitude > distance*distance)
							{
								m_targetPosition = ai.myPosition + ai.myForward * distance;
							}
							else
							{
								m_targetPosition = ai.myPosition + ai.myForward * ((lengthVector)*Mathf.Abs(dot)).magnitude;
							}
						}
					}
					if(ai.actor.actPlayback.activeActID == JumpId)
					{
						// The velocity is proportional to the remaining flat offset. It shrinks as
						// the actor nears m_targetPosition and so eases into the landing point.
						ai.actor.actPlayback.actVelocity = Vector3.ProjectOnPlane(m_targetPosition - ai.myPosition, Vector3.up)*2.5f;
						m_jumpTime += deltaTime;

						if(m_jumpTime >= SWING_TIME)
						{
							Vector3 lengthVector = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
							Quaternion rotation = Quaternion.LookRotation(lengthVector.normalized, Vector3.up);
							// The sequence moves on only when the target is within 1.5 and the
							// facing is within about 52 degrees (|dot| > 0.9).
							if(lengthVector.sqrMagnitude < 1.5f*1.5f && Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation)) > 0.9f)
							{
								m_actIndex++;
								if(m_actIndex < AttackArray.Length)
								{
									ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
								}
								else
								{
									ai.RequestThinkMode(exitThinkMode);
								}
							}
						}
					}
					else
					{
						// Outside the jump act the hammer adds no movement of its own.
						ai.actor.actPlayback.actVelocity = Vector3.zero;
					}

				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;

				// The velocity is cleared first, then base.OnExit releases the attack ticket. A
				// subclass override that skipped this call would keep the ticket.
				base.OnExit();
			}
		}

		/// <summary>
		/// 投げ飛ばし攻撃5.
		/// </summary>
		private class ThinkThrowAttack : ChiefMartialArtsAttackThinkClass
		{
			public	App.AICore.ThinkMode	exitThinkMode	= ThinkMode.Wait;

			private	int						m_actIndex		= 0;

			/// <summary>
			/// アクションID配列.
			/// </summary>
			private int[] AttackArray => ai.aiLevelAction.Attack05;

			/// <summary>
			/// 開始.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}
					}
				}
			}
		}

		/// <summary>
		/// チャージ.
		/// </summary>
		private class ThinkChargeAttack : ChiefMartialArtsAttackThinkClass
		{
			public	App.AICore.ThinkMode	exitThinkMode	= ThinkMode.Wait;

			private int[] AttackArray => ai.aiLevelAction.Attack06;
			/// <summary>
			/// Index 1 of the Attack06 table is the charging act, so the table needs at least two
			/// entries.
			/// </summary>
			private DataTableAct.ID ChargingId => (DataTableAct.ID)AttackArray[1];
			private	int	m_actIndex	= 0;

			/// <summary>
			/// Set to 2 to 3 seconds by the request callback. The charge ends early once the target
			/// is reached.
			/// </summary>
			public float chargeTimer { get; set; }
			
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(ai.actor.actPlayback.activeActID == ChargingId)
					{
						Vector3 lengthVector = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);
						Quaternion rotation = Quaternion.LookRotation(lengthVector.normalized, Vector3.up);
						// Being within 1.5 and facing within about 52 degrees ends the charge at
						// once, so a charge can finish before chargeTimer runs out.
						if(lengthVector.sqrMagnitude < 1.5f*1.5f && Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation)) > 0.9f)
						{
							m_actIndex++;
							if(m_actIndex < AttackArray.Length)
							{
								ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
							}
							else
							{
								ai.RequestThinkMode(exitThinkMode);
							}
						}
						else if(chargeTimer > 0)
						{
							chargeTimer -= deltaTime;
						}
						else
						{
							// When the timer runs out, the charge advances just as it does on a
							// hit, to the next table act or to exitThinkMode.
							m_actIndex++;
							if(m_actIndex < AttackArray.Length)
							{
								ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
							}
							else
							{
								ai.RequestThinkMode(exitThinkMode);
							}
						}
					}
					else
					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// ヒップドロップ.
		/// </summary>
		private class ThinkHipDropAttack : ChiefMartialArtsAttackThinkClass
		{
			public	App.AICore.ThinkMode	exitThinkMode	= ThinkMode.Wait;

			private int[] AttackArray => ai.aiLevelAction.Attack07;
			/// <summary>
			/// Index 1 is the drop loop and index 3 the bounce, so the Attack07 table needs at
			/// least four entries.
			/// </summary>
			private DataTableAct.ID LoopId => (DataTableAct.ID)AttackArray[1];
			private DataTableAct.ID BoundId => (DataTableAct.ID)AttackArray[3];

			private	int	m_actIndex	= 0;

			/// <summary>
			/// Set from the Attack07 parameter by the request callback.
			/// </summary>
			public int dropCounter { get; set; }

			private bool isRiseId(DataTableAct.ID id)
			{
				// Index 0 and the bounce act are the two rising acts that get forward steering
				// below.
				return (int)id == AttackArray[0] || id == BoundId;
			}
			
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// Unlike the other attacks, the first act is requested only while
					// isAttackShift is set. RequestNextLocalState runs either way.
					if(ai.isAttackShift)
					{
						// アクション発行
						ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);
					}

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					// Each time playback leaves the loop act for anything but the bounce, one drop
					// is counted. Example: with 3, the counter goes to 2 and then 1 with a bounce
					// each time, and at 0 no bounce is requested.
					if(ai.actor.actPlayback.oldActID != ai.actor.actPlayback.activeActID && (ai.actor.actPlayback.oldActID == LoopId && ai.actor.actPlayback.activeActID != BoundId))
					{
						dropCounter--;
						if (dropCounter > 0)
						{
							ai.RequestAttackAct(BoundId);
						}
					}

					if(isRiseId(ai.actor.actPlayback.activeActID))
					{
						Vector3 lengthVector = Vector3.ProjectOnPlane(ai.targetPosition - ai.myPosition, Vector3.up);

						// Forward speed is applied only while the actor is rising and the target
						// is more than 1 away on the flat. Otherwise it is zeroed so the actor
						// drops straight.
						if(ai.actor.controller.characterController.verticalVelocity.y > 1e-05f && lengthVector.sqrMagnitude > 1.0f)
						{
							float speed = 21.798365f;
							Quaternion rotation = Quaternion.LookRotation(lengthVector.normalized, Vector3.up);
							float dot = Quaternion.Dot(ai.actor.gameObject.transform.rotation, rotation);
							// The speed is scaled by |dot|, so the actor moves forward less the
							// further it faces away from the target.
							ai.actor.actPlayback.actVelocity = (ai.myForward) * speed * Mathf.Abs(dot);
						}
						else
						{
							ai.actor.actPlayback.actVelocity = Vector3.zero;
						}
					}

					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}

						// Whenever the act differs from the one expected, any leftover rise
						// velocity is cleared.
						ai.actor.actPlayback.actVelocity = Vector3.zero;
					}
				}
			}
		}

		/// <summary>
		/// ほぼ一撃.
		/// </summary>
		private class Think09Attack : ChiefMartialArtsAttackThinkClass
		{
			public	App.AICore.ThinkMode	exitThinkMode	= ThinkMode.Wait;

			/// <summary>
			/// 配列を中勝手キャッシュ.
			/// </summary>
			private int[] AttackArray => ai.aiLevelAction.Attack09;

			/// <summary>
			/// 今のアクションアクト番兵.
			/// </summary>
			private	int	m_actIndex	= 0;


			/// <summary>
			/// 開始.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新処理.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}
					}
				}
			}
		}

		/// <summary>
		/// 戦場撫で切り.
		/// </summary>
		private class Think10Attack : ChiefMartialArtsAttackThinkClass
		{
			public	App.AICore.ThinkMode	exitThinkMode	= ThinkMode.Wait;

			/// <summary>
			/// 配列を中勝手キャッシュ.
			/// </summary>
			private int[] AttackArray => ai.aiLevelAction.Attack10;

			/// <summary>
			/// 今のアクションアクト番兵.
			/// </summary>
			private	int	m_actIndex			= 0;

			/// <summary>
			/// 開始.
			/// </summary>
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// 最初のアクト設定
				m_actIndex = 0;

				entryCallback?.Invoke(this);
			}

			/// <summary>
			/// 更新処理.
			/// </summary>
			public override void OnUpdate(float deltaTime)
			{
				#region For Local State ACTIVE
				if(localStateActive == (int)LocalStateActive.ACTIVE)
				{
					// アクション発行
					ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex]);

					RequestNextLocalState();
					return;
				}
				#endregion
				else
				{
					if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{
						// 無理やり調整する
						for(int i = 0 ; i < AttackArray.Length ; ++ i)
						{
							if(AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}
						if(AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							ai.RequestThinkMode(exitThinkMode);
						}
					}
				}
			}
		}
		#endregion 定義

		/// <summary>
		/// Checked by the wait think, which plays the entrance act (ThinkMode.Attack04) once and
		/// clears this flag before requesting it.
		/// </summary>
		private bool m_isNew = true;

		/// <summary>
		/// 索敵に入っているかどうか.
		/// </summary>
		public bool IsFindPlayer { get; set; }

		/// <summary>
		/// アクティブレンジ内にいるかチェック 引数で渡されたsqr距離を使用する
		/// </summary>
		/// <returns></returns>
		private bool IsWithInActiveRange(float sqrLength)
		{
			// Both sides are compared as squares, so no square root is needed and the boundary
			// counts as inside. Example: with activeRangePlayer 10, any sqrLength up to 100
			// passes.
			return sqrLength <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
		}

		/// <summary>
		/// アクティブレンジ内にいるかチェック 渡されたアクターとの距離を自分で算定する
		/// </summary>
		private bool IsWithInActiveRange(App.ActorCartridge.Actor actor)
		{
			// Same test, but the distance comes from the actor's transform, so actor must not be
			// null.
			return (actor.transform.position - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer;
		}

		/// <summary>
		/// 待機レンジ内にいるかチェック 引数で渡された距離(実際は距離の2乗)を使用する
		/// </summary>
		private bool IsWithInLongRange(float sqrLength)
		{
			// Callers pass a squared distance. Example: with longRange 4, values up to 16 pass.
			return sqrLength <= aiTableRecord.longRange * aiTableRecord.longRange;
		}

		/// <summary>
		/// 待機レンジ内にいるかチェック 渡されたアクターとの距離を自分で算定する
		/// </summary>
		private bool IsWithInLongRange(App.ActorCartridge.Actor actor)
		{
			// Same test, measured from the given actor, which must not be null.
			return (actor.transform.position - myPosition).sqrMagnitude <= aiTableRecord.longRange * aiTableRecord.longRange;
		}

		#region AI

		public override void AIInitialize(bool fromPool)
		{
			// The base initialize runs first, so aiTableRecord and actor are in use by the time
			// the lines below read them.
			base.AIInitialize(fromPool);

			if(fromPool)
			{
				// A pooled reuse keeps the think instances already registered and resets only the
				// spawn and detection flags.
				m_isNew        = true;
				IsFindPlayer = false;
			}
			else
			{
				// On the first initialize, the default thinks are replaced with this enemy's own.
				// Think fields such as waitTimer therefore live as long as this AI object does.
				OverrideThinkMode(
					ThinkMode.Wait,
					new ThinkWaitMartialArts());
				OverrideThinkMode(
					ThinkMode.Trace,
					new ThinkTraceMartialArts()
				);
				OverrideThinkMode(
					ThinkMode.Attack01,
					new ThinkRoarAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack02,
					new ThinkHookAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack03,
					new ThinkRightStraightAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack05,
					new ThinkThrowAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack06,
					new ThinkChargeAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack07,
					new ThinkHipDropAttack()
				);
				OverrideThinkMode(
					ThinkMode.Attack09,
					new Think09Attack()
				);
				OverrideThinkMode(
					ThinkMode.Attack10,
					new Think10Attack()
				);
				// This slot receives LotsBehavior.Attack04 draws from ValidateRequestThinkMode.
				OverrideThinkMode(
					ThinkMode.Attack08,
					new ThinkHammerAttack()
				);
			}

			// Aiming is off until the wait think finds the player.
			actor.secondaryAnimation.aimStart = false;
			// Set on every initialize, fresh or pooled, so the entrance act runs once per spawn.
			m_isNew                          = true;

			// Sets up the search from the table's angle and length, using the fixed -20 and 20
			// values passed here.
			SearchUpdate(aiTableRecord.searchAngle, -20.0f, 20.0f, aiTableRecord.searchLength);
		}
		#endregion AI
	}
}
