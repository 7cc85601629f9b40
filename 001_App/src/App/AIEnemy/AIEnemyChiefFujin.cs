/*
 * Runs one chief enemy's behaviour as a set of think states, each bound to a ThinkMode in
 * AIInitialize. ThinkWaitFujin makes the decisions. It tracks whether the player is found, handles
 * summon requests and the first-time Attack04 request, then draws a LotsBehavior and maps it to a
 * ThinkMode through ValidateRequestThinkMode, configuring the next think through an entry
 * callback. ThinkTraceFujin steers along a NavMesh path toward a target or the spawn point. The
 * attack thinks play the action sequences in aiLevelAction, follow which entry the playback is on,
 * and request exitThinkMode once playback leaves the sequence. IsFindPlayer, m_isNew and the
 * pending thinkModeRequest are the state the thinks share.
 */
namespace App.AIEnemy
{
	using UnityEngine;

	/// <summary>
	/// 鬼人族クイーンハンマーのAI.
	/// </summary>
	[System.Serializable]
	public class AIEnemyChiefFujin : AIEnemyChiefBase
	{
		/// <summary>
		/// 攻撃行動想定.
		/// </summary>
		private abstract class ChiefFujinAttackThinkClass : App.AICore.ThinkBase<AIEnemyChiefFujin>
		{
			/// <summary>
			/// Any derived attack think runs this when it is left, and it returns the attack ticket
			/// that ValidateRequestThinkMode may have checked out before requesting the attack
			/// mode. A derived class that overrides OnExit must call base to keep this.
			/// </summary>
			public override void OnExit()
			{
				this.ai.RecallActiveAttackTicket();
			}
		}

		/// <summary>
		/// 待機.
		/// </summary>
		private class ThinkWaitFujin : App.AICore.ThinkBase<AIEnemyChiefFujin>
		{
			/// <summary></summary>
			private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;
			/// <summary>待ち時間.</summary>
			public float waitTimer { get; set; } = 0f;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				// The callback is optional here. ThinkTraceFujin invokes its callback without a
				// check, and every Trace request in this file passes one.
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// アクション要求中は処理しない.
				if (this.ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE)
				{
					// While an act request is still pending, the whole frame is skipped, so no
					// decision and no waitTimer countdown happen until playback picks the request
					// up.
					return;
				}

				// ターゲットとの距離
				var distance = this.ai.targetPosition - this.ai.myPosition;
				// Squared distance is used for the range tests, and the range helpers square the
				// table radii to match. In local state 0, a found player inside activeRangePlayer
				// but beyond longRange starts a Trace that stops at longRange. Otherwise, if the
				// player is inside longRange and waitTimer is spent, a decision is made at once.
				float sqrLength = distance.sqrMagnitude;

				// ローカルステージ処理
				if (this.localStateActive == 0)
				{
					// ターゲットを見つけてる
					if (this.ai.IsFindPlayer && this.ai.IsWithInActiveRange(sqrLength) && this.ai.IsWithInLongRange(sqrLength) == false)
					{
						// 近づく
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Trace, (a) =>
						{
							(a as AIEnemyChiefFujin.ThinkTraceFujin).targetActor = this.ai.targetActor;
							(a as AIEnemyChiefFujin.ThinkTraceFujin).targetLength = (a as AIEnemyChiefFujin.ThinkTraceFujin).ai.aiTableRecord.longRange;
							(a as AIEnemyChiefFujin.ThinkTraceFujin).targetLengthSlowDown = 2.5f;
							(a as AIEnemyChiefFujin.ThinkTraceFujin).directionRotate = 0f;
							(a as AIEnemyChiefFujin.ThinkTraceFujin).traceTimer = 0f;
						});
					}
					else
					{
						// 攻撃行動に切り替わる.
						if (this.ai.IsFindPlayer && this.ai.IsWithInLongRange(sqrLength) && this.waitTimer <= 0f)
						{
							// AI行動を取得.
							AIEnemyBase.AIRangeGroup rangeGroup;
							// CurrentAILotsBehavior needs the real distance, so the square root is
							// taken only here. It also reports the range group, which later
							// selects per-range times and parameters.
							var behavior = this.ai.CurrentAILotsBehavior(Mathf.Sqrt(sqrLength), out rangeGroup);

							// 召喚要求あるなら召喚を優先させる.
							if (this.ai.checkEnableSummon())
							{
								// A pending summon takes priority over the drawn behaviour. It is
								// only consumed when isAttackShift allows it.
								if (this.ai.isAttackShift)
								{
									// 召喚要求クリア
									this.ai.clearSummonFlag();

									// 召喚の行動へ
									this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack04, (_) =>
									{
									});
									// Returning skips RequestNextLocalState, since the Attack04
									// mode request takes over.
									return;
								}

								// Returning without RequestNextLocalState keeps the local state at
								// 0, so these entry checks repeat every frame until the summon can
								// be issued.
								return;
							}
							else
							{
								// Maps the drawn behaviour to a mode request or a wait time, and
								// may check out an attack ticket on the way.
								this.ValidateRequestThinkMode(behavior, rangeGroup);
							}
						}
					}

					// Wait 指定なら待機.
					if ((this.ai.thinkModeRequest == App.AICore.ThinkMode.Wait) || (
							(this.ai.thinkModeRequest == App.AICore.ThinkMode.None) &&
							(this.ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) == false) &&
							(this.ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) == false) &&
							(this.ai.actor.actPlayback.isState(ActPlaybackState.State.Dead) == false)))
					{
						// Idle is requested when Wait itself was requested, or when nothing is
						// queued and the actor is in none of the damage, dead-act or dead states,
						// so a hit reaction or death is never overridden.
						this.ai.RequestIdleAct(DataTableAct.ID.IDLE);
					}

					// 次のステートへ
					this.RequestNextLocalState();
				}

				// ステージ処理
				if (this.ai.thinkModeRequest != App.AICore.ThinkMode.None)
				{
					// Any mode request already made this frame ends the update, so the steps below
					// never add a second request on top of it.
					return;
				}

				// 待ちつづける.
				if (this.waitTimer > 0f)
				{
					// waitTimer comes from the Wait behaviour's range time. While it is positive,
					// detection and decisions are paused. For example, 1.0 lasts about 60 frames
					// at 60 fps.
					this.waitTimer -= deltaTime;
					return;
				}

				// 視界が外れた時点で待機へ戻る.
				{
					// The player is lost only when outside activeRangePlayer and also unseen, but
					// is found as soon as seen, so a player who is still visible stays found at
					// any distance.
					bool seen = this.ai.SearchIsWithIn(App.AICore.AIBase.info.targetList);

					// 追跡（見つけてるけど遠い時は辞める）.
					if (this.ai.IsFindPlayer &&
						this.ai.IsWithInActiveRange(sqrLength) == false &&
						seen == false)
					{
						// 見つけた対象を見失った.
						this.ai.IsFindPlayer = false;
						// aimStart follows IsFindPlayer, so secondary aiming runs exactly while
						// the player counts as found.
						this.ai.secondaryAnimation.aimStart = false;
					}
					else
					{
						// 見つけてないのに見えたら.
						if (!this.ai.IsFindPlayer && seen)
						{
							// 発見中
							this.ai.IsFindPlayer = true;
							// The same pairing as the loss branch: finding the player switches
							// aiming on.
							this.ai.secondaryAnimation.aimStart = true;
						}
					}

					// 思考モード変更の必要があったらそっちへ.
					if (this.ai.IsFindPlayer == false)
					{
						// 初期座標から遠い場合は、初期座標に帰る.
						if ((this.ai.spawnPosition - this.ai.myPosition).sqrMagnitude > (this.ai.aiTableRecord.activeRangeInit * this.ai.aiTableRecord.activeRangeInit))
						{
							// Return-home trace: with no target actor, Trace heads for
							// spawnPosition and stops within 2 units. It only starts beyond
							// activeRangeInit, compared squared; a radius of 10 gives a threshold
							// of 100.
							this.ai.RequestThinkMode(App.AICore.ThinkMode.Trace, (a) =>
							{
								(a as AIEnemyChiefFujin.ThinkTraceFujin).targetActor = null;
								(a as AIEnemyChiefFujin.ThinkTraceFujin).targetLength = 2f;
								(a as AIEnemyChiefFujin.ThinkTraceFujin).targetLengthSlowDown = 2.5f;
								(a as AIEnemyChiefFujin.ThinkTraceFujin).directionRotate = 0f;
								(a as AIEnemyChiefFujin.ThinkTraceFujin).traceTimer = 0f;
							});
						}

						// Without a found player no attack decision is made this frame, whether or
						// not a return trace was requested.
						return;
					}
				}

				// Decisions are only made from the IDLE act, so an act that is still playing holds
				// the update here.
				if (this.ai.activeActID != DataTableAct.ID.IDLE)
				{
					return;
				}

				// 初回のみの攻撃を挟む.
				if (this.ai.m_isNew)
				{
					// The flag is cleared before the request, so the Attack04 opener fires once
					// per AIInitialize.
					this.ai.m_isNew = false;
					this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack04);
					return;
				}

				// 召喚条件を満たしてるので召喚行動へ.
				if (this.ai.checkEnableSummon())
				{
					// The same summon priority as in local state 0: the flag is cleared only when
					// the request is actually made.
					if (this.ai.isAttackShift)
					{
						// 召喚要求クリア
						this.ai.clearSummonFlag();

						// 召喚の行動へ
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack04, (_) =>
						{
						});
					}

					// Even without isAttackShift this returns, so no ordinary behaviour is drawn
					// while a summon is pending.
					return;
				}

				// AI行動を取得.
				AIEnemyBase.AIRangeGroup range;
				// A fresh draw on every idle frame once waitTimer is spent, so the chosen
				// behaviour changes with distance as the player moves.
				var lotsBehavior = this.ai.CurrentAILotsBehavior(Mathf.Sqrt(sqrLength), out range);

				// ボス戦(教会)で他のちびちびがいてNGなら別の行動へ.
				if (lotsBehavior == AIEnemyBase.LotsBehavior.Attack04)
				{
					// A drawn Attack04 is kept only if checkEnableSummonForLotsBehavior allows it.
					if (!this.ai.checkEnableSummonForLotsBehavior())
					{
						// Downgraded to Wait, which goes through the Wait case and sets waitTimer
						// from the range group.
						lotsBehavior = AIEnemyBase.LotsBehavior.Wait;
					}
				}

				// Shares the mapping with the local-state-0 path.
				this.ValidateRequestThinkMode(lotsBehavior, range);
			}

			/// <summary>終了.</summary>
			public override void OnExit()
			{
			}

			/// <summary>.</summary>
			private void ValidateRequestThinkMode(AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup)
			{
				// 攻撃行動.
				if ((behavior >= AIEnemyBase.LotsBehavior.Attack01 && behavior <= AIEnemyBase.LotsBehavior.Attack07) ||
					(behavior >= AIEnemyBase.LotsBehavior.Attack09 && behavior <= AIEnemyBase.LotsBehavior.Attack16))
				{
					// カメラ外なら回り込みムーブ.
					if (Utility.MoveStep.IsBehindCamera(this.ai))
					{
						// 横移動.
						this.ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
						// The recursive call passes MoveSide, which takes the non-attack branch
						// below, so the recursion is one level deep and any held ticket is
						// returned.
						return;
					}

					// 攻撃権をとる
					this.ai.TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
				}
				else
				{
					// Behaviours outside both attack ranges return any held ticket, so waiting or
					// moving never keeps one.
					this.ai.RecallActiveAttackTicket();
				}

				// behavior was passed by ref to the ticket check, so the switch acts on the value
				// as it stands after that call.
				switch (behavior)
				{
				case AIEnemyBase.LotsBehavior.Wait:
					// Movement and waiting are gated by isIdleShift, attacks by isAttackShift.
					// When the gate is closed the case does nothing and Wait tries again on a
					// later frame.
					if (this.ai.isIdleShift)
					{
						// Sets the pause that Wait's OnUpdate counts down before it detects or
						// decides again.
						this.waitTimer = this.ai.RangeParameterBehaviorTime(behavior, rangeGroup);
					}

					break;
				case AIEnemyBase.LotsBehavior.MoveForward:		// 接近
					if (this.ai.isIdleShift)
					{
						// Approach: chase the target and stop at longRange, the same distance at
						// which Wait starts choosing attacks.
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Trace, (a) =>
						{
							var tt = a as AIEnemyChiefFujin.ThinkTraceFujin;

							tt.targetActor = this.ai.targetActor;
							tt.targetLength = tt.ai.aiTableRecord.longRange;
							tt.targetLengthSlowDown = 2.5f;
							tt.directionRotate = 0f;

							AIEnemyBase.AIRangeGroup cRangeGroup;
							// The lambda works out the range group again from the distance it
							// measures itself, ignoring rangeGroup; only the out value is kept.
							_ = tt.ai.CurrentAILotsBehavior((this.ai.targetPosition - tt.ai.myPosition).magnitude, out cRangeGroup);
							// traceTimer is the minimum trace time. Trace stops early only when
							// nearer than 2 units (squared distance under 4).
							tt.traceTimer = tt.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, cRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.MoveSide:			// 横移動.
					if (this.ai.isIdleShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Trace, (a) =>
						{
							var tt = a as AIEnemyChiefFujin.ThinkTraceFujin;

							tt.targetActor = this.ai.targetActor;
							// With targetLength at MaxValue the distance rule never applies, so
							// this rotated trace ends only when traceTimer runs out.
							tt.targetLength = float.MaxValue;
							tt.targetLengthSlowDown = 2.5f;
							// The movement direction is turned off the path by this angle, while
							// the body still turns toward the next path point.
							tt.directionRotate = Utility.MoveStep.CalcMoveSideAngleDeg(this.ai);

							AIEnemyBase.AIRangeGroup cRangeGroup;
							_ = tt.ai.CurrentAILotsBehavior((this.ai.targetPosition - tt.ai.myPosition).magnitude, out cRangeGroup);
							tt.traceTimer = tt.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, cRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.MoveBack:			// 後退.
					if (this.ai.isIdleShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Trace, (a) =>
						{
							var tt = a as AIEnemyChiefFujin.ThinkTraceFujin;

							tt.targetActor = this.ai.targetActor;
							tt.targetLength = float.MaxValue;
							tt.targetLengthSlowDown = 2.5f;
							// 180 degrees reverses the movement, so the actor faces the path
							// toward the target while backing away from it.
							tt.directionRotate = 180f;

							AIEnemyBase.AIRangeGroup cRangeGroup;
							_ = tt.ai.CurrentAILotsBehavior((this.ai.targetPosition - tt.ai.myPosition).magnitude, out cRangeGroup);
							tt.traceTimer = tt.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, cRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack01:			// 雄たけび.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack01, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack02:			// フック.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack02, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack03:			// 右ストレート.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack03, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack04:			// 振り回し.
					if (this.ai.isAttackShift)
					{
						// LotsBehavior.Attack04 is sent to ThinkMode.Attack08, which AIInitialize
						// binds to ThinkHammerAttack. The summon paths request ThinkMode.Attack04,
						// which is a different mode.
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack08, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack05:			// 投げ.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack05, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack06:			// 突撃.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack06, (a) =>
						{
							var t = a as AIEnemyChiefFujin.ThinkChargeAttack;
							// Random.Range with floats includes both ends, so the chase before the
							// forced dash lasts 2 to 3 seconds.
							t.chargeTimer = UnityEngine.Random.Range(2f, 3f);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack07:			// ヒップドロップ.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack07, (a) =>
						{
							var t = a as AIEnemyChiefFujin.ThinkHipDropAttack;
							// The first Attack07 parameter of the range group is truncated to an
							// int; 3.7 gives 3.
							t.dropCounter = (int)this.ai.RangeParameter(rangeGroup).Attack07Params[0];
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack09:			// 右パンチ.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack09, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack10:			// 踏みつぶし.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack10, (_) =>
						{
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack11:			// 振り回しから落とし.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack11);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack12:			// 振り回しから地面打ち付け.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack12);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack13:			// 左殴り.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack13);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack14:			// 左薙ぎ払い.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack14);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack15:			// 右薙ぎ払い.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack15);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack16:			// スライディング薙ぎ払い.
					if (this.ai.isAttackShift)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Attack16);
					}
					break;
				// Any behaviour not listed, including one changed by the ticket check, requests
				// nothing, and Wait decides again on a later frame.
				default:
					break;
				}
			}
		}

		/// <summary>追跡.</summary>
		private class ThinkTraceFujin : App.AICore.ThinkBase<AIEnemyChiefFujin>
		{
			/// <summary></summary>
			private const float TARGET_LENGTH_MIN = 2f;
			/// <summary></summary>
			public App.ActorCartridge.Actor targetActor = null;
			/// <summary>回転角度の割合(度/秒).</summary>
			private const float kRotationAnglePerSeconds = 40f;
			/// <summary>アクションID.</summary>
			private readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] {
				DataTableAct.ID.MOVE,
			};

			/// <summary>追跡対象.</summary>
			public Vector3 targetPos { get; set; } = Vector3.zero;
			/// <summary>追跡対象からどれくらい離れて停止するか.</summary>
			public float targetLength { get; set; } = 1f;
			/// <summary>追跡対象からどれくらい離れたら減速し始めるか.</summary>
			public float targetLengthSlowDown { get; set; } = 1.5f;
			/// <summary>方向回転補正.</summary>
			public float directionRotate { get; set; } = 0f;
			/// <summary>追跡時間.</summary>
			public float traceTimer { get; set; } = 0f;

			/// <summary>アクションID.</summary>
			private const DataTableAct.ID kActionID = DataTableAct.ID.MOVE;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				// The setup lambda runs before the NavMesh search is enabled, so targetActor, the
				// lengths and the timers are set before any path is asked for.
				entryCallback(this);

				// The search is enabled only while tracing; OnExit disables it again.
				this.ai.NavMeshSearchEnable();

				// Aims 1.5 units above the target's origin.
				this.ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				//----- アクション処理
				if (this.localStateActive == 0)
				{
					// The first update advances the local state and requests the MOVE act, then
					// returns, so steering starts once MOVE is playing.
					this.RequestNextLocalState();
					this.ai.RequestIdleAct(DataTableAct.ID.MOVE);
					return;
				}
				else
				{
					// If playback has left MOVE for any reason, tracing ends and Wait takes over.
					if (this.ai.actor.actPlayback.isActiveAct(this.kManagedActIDArray) == false)
					{
						this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
						return;
					}

					// ターゲットが有効なら移動先を更新させる.
					if (this.targetActor != null)
					{
						// The destination follows the live actor each frame.
						this.targetPos = this.targetActor.transform.position;
						this.ai.secondaryAnimation.aimTarget = this.targetActor.transform;
					}
					else
					{
						// With no target actor the trace heads home. A target coming into view on
						// the way hands control back to Wait, which runs detection again.
						this.targetPos = this.ai.spawnPosition;
						this.ai.secondaryAnimation.aimTarget = null;

						if (this.ai.SearchIsWithIn(App.AICore.AIBase.info.targetList))
						{
							this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
						}
					}
				}

				// Steering only happens while MOVE is the active act.
				if (kActionID == this.ai.actor.actPlayback.activeActID)
				{
					// 移動経路の取得が終わらないと終わらない別のやり方.
					if (this.targetActor != null)
					{
						// Going beyond activeRangePlayer from the target requests Wait, but there
						// is no return, so the rest of this frame still steers.
						if (this.ai.IsWithInActiveRange((this.targetPos - this.ai.myPosition).sqrMagnitude) == false)
						{
							// ターゲットから放れすぎてるので、停止する.
							this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
						}
					}

					// ナビメッシュを使った移動先を求める.
					this.ai.NavMeshSearch(this.ai.myPosition, this.targetPos, 0.2f, 1f);

					Vector3 nextPos;
					// With a next path point this frame the code turns, steers and tests the stop
					// rules; otherwise it checks whether the search failed.
					if (this.ai.NavMeshSearchNextPosition(out nextPos))
					{
						// ナビメッシュで歩いたTARGETのほうを見つめる.
						var front = Vector3.ProjectOnPlane(nextPos - this.ai.myPosition, Vector3.up);

						var lookRotation = Quaternion.LookRotation(front.normalized, Vector3.up);

						// 回転.
						var rotation = this.ai.actor.gameObject.transform.rotation;
						// Turning is capped at 40 degrees per second. At a deltaTime of 0.016 that
						// is about 0.64 degrees per frame, so a 90-degree turn takes about 2.25 s.
						this.ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(rotation, lookRotation, kRotationAnglePerSeconds * deltaTime);

						// 回転補正.
						front = (Quaternion.Euler(new Vector3(0f, this.directionRotate, 0f)) * front);

						// 移動命令.
						var v = new Vector3(Vector3.Dot(front, this.ai.myRight), 0f, Vector3.Dot(front, this.ai.myForward));
						// v expresses the rotated direction in the actor's own axes: x is the
						// right component and z is the forward component.
						var l = this.targetLength;
						// l2 is the squared distance to the trace target itself, not to the next
						// path point.
						var l2 = (this.targetPos - this.ai.myPosition).sqrMagnitude;

						// ターゲットと距離がlength近づいてきたら徐々に減速.
						if (l2 > this.targetLengthSlowDown * this.targetLengthSlowDown)
						{
							// Nearer than targetLengthSlowDown, the raw vector's shorter length
							// slows the move.
							v = v.normalized;
						}
						// Blends the current act parameter toward v by deltaTime times 5, clamped
						// to 1. At 0.016 s the blend moves 8% of the gap per frame, so speed
						// changes are eased.
						v = Vector3.Lerp(this.ai.actor.actPlayback.actParameter, v, Mathf.Clamp01(deltaTime * 5f));

						// 速度設定.
						this.ai.actor.actPlayback.SetActParameter(v);
						// traceTimer only counts down on frames that have a path point.
						if (this.traceTimer > 0)
						{
							this.traceTimer -= deltaTime;
						}

						// 停止.
						if (this.ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(this.directionRotate, 0f))
						{
							// The && binds tighter than the ||, so the trace stops once the timer
							// is spent within targetLength, or at any time within 2 units. The
							// facing must also match with |dot| > 0.95, about 36 degrees. With
							// targetLength 6, l2 = 30 stops after the timer; l2 = 3 stops at once.
							if ((this.traceTimer <= 0 && l2 < l * l || l2 < 4) && Mathf.Abs(Quaternion.Dot(this.ai.actor.gameObject.transform.rotation, lookRotation)) > 0.95f)
							{
								// 抵抗距離に達したら停止.
								this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
								return;
							}
						}
						else
						{
							// Rotated traces (side or back) ignore distance and end only when
							// traceTimer reaches zero.
							if (!Mathf.Approximately(this.directionRotate, 0f))
							{
								if (this.traceTimer <= 0)
								{
									// 抵抗距離に達したら停止.
									this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
									return;
								}
							}
						}
					}
					else
					{
						// Only a result of -1 counts as a failed search and returns to Wait; other
						// results keep the trace waiting for a path.
						switch (this.ai.NavMeshSearchIsSearchComplete())
						{
							case -1:
								{
									// 検索に失敗した.
									// 停止.
									this.ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
								}
								break;
						}
					}
				}
			}

			/// <summary>終了.</summary>
			public override void OnExit()
			{
				// Pairs with the enable call in OnEntry, so the search stops whatever mode comes
				// next.
				this.ai.NavMeshSearchEnable(false);
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkRoarAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>アクションID.</summary>
			DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_actIndex = 0;
				// The action is read from the first Attack01 entry on every entry, so table
				// changes take effect on the next entry.
				this.m_actionId = (DataTableAct.ID)this.ai.aiLevelAction.Attack01[this.m_actIndex];
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct(this.m_actionId);
					}

					// From the next frame on, the think watches for playback to leave that act and
					// then requests exitThinkMode, which is Wait unless changed.
					this.RequestNextLocalState();
				}
				else
				{
					// 指定アクションでなくなったら.
					if(this.m_actionId != this.ai.actor.actPlayback.activeActID)
					{
						// モードリクエスト変更で抜ける
						this.ai.RequestThinkMode(this.exitThinkMode);
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkHookAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>アクションID.</summary>
			DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_actIndex = 0;
				// The same single-act pattern as ThinkRoarAttack, using the first Attack02 entry.
				this.m_actionId = (DataTableAct.ID)this.ai.aiLevelAction.Attack02[this.m_actIndex];
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct(this.m_actionId);
					}

					this.RequestNextLocalState();
				}
				else
				{
					// 指定アクションでなくなったら.
					if (this.m_actionId != this.ai.actor.actPlayback.activeActID)
					{
						// モードリクエスト変更で抜ける
						this.ai.RequestThinkMode(this.exitThinkMode);
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkRightStraightAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>アクションID.</summary>
			DataTableAct.ID m_actionId = DataTableAct.ID.NONE;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_actIndex = 0;
				// The same single-act pattern, using the first Attack03 entry.
				this.m_actionId = (DataTableAct.ID)this.ai.aiLevelAction.Attack03[this.m_actIndex];
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct(this.m_actionId);
					}

					this.RequestNextLocalState();
				}
				else
				{
					// 指定アクションでなくなったら.
					if (this.m_actionId != this.ai.actor.actPlayback.activeActID)
					{
						// モードリクエスト変更で抜ける
						this.ai.RequestThinkMode(this.exitThinkMode);
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkHammerAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>
			/// The range group whose Attack08Params[0] caps the jump distance.
			/// </summary>
			public AIEnemyBase.AIRangeGroup latestRange;

			/// <summary>アクション番号.</summary>
			private int m_actIndex = 0;
			/// <summary>必殺ブロー.</summary>
			private const float SWING_TIME = 23f / ConstSettings.UnitFrameRate; // 0.38333333...
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack04;
			/// <summary>ジャンプID.</summary>
			private DataTableAct.ID JumpId => (DataTableAct.ID)this.AttackArray[1];

			/// <summary>
			/// The landing point, worked out when playback enters the jump act and used to set the
			/// jump velocity.
			/// </summary>
			private Vector3 m_targetPosition = Vector3.zero;

			/// <summary>
			/// Time spent in the jump act. It is reset only on entry, so arrival is checked once
			/// SWING_TIME has passed within this entry.
			/// </summary>
			private float m_jumpTime = 0f;
			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_jumpTime = 0f;
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					// Returning right after the request leaves the sequence checks to later
					// frames.
					this.RequestNextLocalState();
					return;
				}
				else
				{
					{
						//----- 攻撃行動変更

						// 指定アクションでなくなったら.
						if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
						{
							// Finds which entry of the sequence is now playing, so acts chained by
							// the playback itself move m_actIndex along. For example, with {A, J,
							// L}, going from A to J finds index 1.
							for (int i = 0; i < this.AttackArray.Length; i++)
							{
								// 行動が見つかったら.
								if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
								{
									// 記録.
									this.m_actIndex = i;
									break;
								}
							}

							// 記録が見つかるまで行っても存在しない行動へ移っていたら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}

							// ジャンプシーケンスの場合は超遠距離対策の距離補正を実装.
							if (this.AttackArray[this.m_actIndex] == (int)this.JumpId)
							{
								// プレイヤーの位置を向く.
								var front = Vector3.ProjectOnPlane(this.ai.targetPosition - this.ai.myPosition, Vector3.up) * 1.1f;
								// front is stretched by 1.1 before the range test and the landing
								// distance.
								var lookRotation = Quaternion.LookRotation(front.normalized, Vector3.up);

								// 目的方向の差異.
								var dot = Quaternion.Dot(this.ai.actor.gameObject.transform.rotation, lookRotation);

								// The cap is the parameter times 1.1; with 10 the cap is 11. A
								// target 15 units away gives a front length of 16.5, so with a
								// |dot| of 1 it lands 11 units ahead along the current forward. A
								// target 8 units away gives 8.8, so it lands 8.8 units ahead.
								var distance = this.ai.RangeParameter(this.latestRange).Attack08Params[0] * 1.1f;
								// Multiplying by |dot| shortens the jump when the body faces away
								// from the target, and the squared lengths are compared.
								if ((front * Mathf.Abs(dot)).sqrMagnitude > (distance * distance))
								{
									// 中距離攻撃のレンジを超える場合はレンジ内に補正.
									m_targetPosition = this.ai.myPosition + this.ai.myForward * distance;
								}
								else
								{
									// ターゲットに向けて移動量を合わせる.
									m_targetPosition = this.ai.myPosition + this.ai.myForward * (front * Mathf.Abs(dot)).magnitude;
								}
							}
						}
					}
				}

				// ジャンプ着地のシーケンスへ移行.
				if (this.ai.actor.actPlayback.activeActID == this.JumpId)
				{
					var front = Vector3.ProjectOnPlane(m_targetPosition - this.ai.myPosition, Vector3.up);

					// Velocity is 2.5 times the horizontal offset left to the landing point, so it
					// slows as the actor closes in: 8 units away gives 20 units per second.
					this.ai.actor.actPlayback.actVelocity = front * 2.5f;

					// 攻撃開始時間を超えたら.
					this.m_jumpTime += deltaTime;
					if (this.m_jumpTime >= SWING_TIME)
					{
						// プレイヤーの位置を向く.
						var front2 = Vector3.ProjectOnPlane(this.ai.targetPosition - this.ai.myPosition, Vector3.up);
						// Arrival means under 1.5 units horizontally (2.25 squared) and facing
						// with |dot| > 0.9, about 52 degrees.
						var lookRotation = Quaternion.LookRotation(front2.normalized, Vector3.up);

						// 到着したら.
						if (front2.sqrMagnitude < 2.25f && Mathf.Abs(Quaternion.Dot(this.ai.actor.gameObject.transform.rotation, lookRotation)) > 0.9f)
						{
							this.m_actIndex = this.m_actIndex + 1;
							// Past the last entry the sequence is done and exitThinkMode is
							// requested.
							if (this.m_actIndex < this.AttackArray.Length)
							{
								//----- 行動

								this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
								return;
							}
							else
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
								return;
							}
						}
					}
				}
				else
				{
					// 心眼発動ノックバック移動対策.
					this.ai.actor.actPlayback.actVelocity = Vector3.zero;
				}
			}

			/// <summary>終了.</summary>
			public override void OnExit()
			{
				// 心眼発動ノックバック移動対策.
				this.ai.actor.actPlayback.actVelocity = Vector3.zero;
				// Zeroes the leftover velocity first, then base returns the attack ticket.
				base.OnExit();
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkThrowAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack05;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				// The whole sequence comes from Attack05. The index only moves by looking up the
				// act that is playing.
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					this.RequestNextLocalState();
				}
				else
				{
					{
						//----- 攻撃行動変更

						// 指定アクションでなくなったら.
						if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
						{
							// The same lookup as in ThinkHammerAttack. An act outside the array
							// leaves m_actIndex unchanged and requests exitThinkMode.
							for (int i = 0; i < this.AttackArray.Length; i++)
							{
								// 行動が見つかったら.
								if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
								{
									// 記録.
									this.m_actIndex = i;
									break;
								}
							}

							// 記録が見つかるまで行っても存在しない行動へ移っていたら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}
						}
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkChargeAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>チャージタイマー.</summary>
			public float chargeTimer { get; set; }

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack06;
			/// <summary>チャージID.</summary>
			private DataTableAct.ID ChargingId => (DataTableAct.ID)this.AttackArray[1];

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					// The first entry is requested. ChargingId is entry 1, so the array needs at
					// least two entries.
					this.RequestNextLocalState();
				}
				else
				{
					// チャージ状態.
					if (this.ai.actor.actPlayback.activeActID == this.ChargingId)
					{
						// プレイヤーの位置を向く.
						var front = Vector3.ProjectOnPlane(this.ai.targetPosition - this.ai.myPosition, Vector3.up);
						// While charging, the same arrival test as the hammer jump applies: under
						// 1.5 units and |dot| > 0.9.
						var lookRotation = Quaternion.LookRotation(front.normalized, Vector3.up);

						// 到着したら.
						if (front.sqrMagnitude < 2.25f && Mathf.Abs(Quaternion.Dot(this.ai.actor.gameObject.transform.rotation, lookRotation)) > 0.9f)
						{
							// 突撃へ切り替え.
							this.m_actIndex = this.m_actIndex + 1;
							// Reaching the target moves on to the next entry (the dash), or exits
							// if none is left.
							if (this.m_actIndex < this.AttackArray.Length)
							{
								// 走るへ.
								this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
							}
							else
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}
						}
						else
						{
							// 追いかけてるのが終了しないときは無条件に突撃へ変更.
							if (this.chargeTimer > 0f)
							{
								// Counts down only while charging and not yet arrived. With 2.4
								// the dash is forced after about 2.4 s even if the target was
								// never reached.
								this.chargeTimer -= deltaTime;
							}
							else
							{
								// 突撃へ切り替え.
								this.m_actIndex = this.m_actIndex + 1;
								if (this.m_actIndex < this.AttackArray.Length)
								{
									// 突撃へ.
									this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
								}
								else
								{
									// モードリクエスト変更で抜ける
									this.ai.RequestThinkMode(this.exitThinkMode);
								}
							}
						}
					}
					else
					{
						{
							//----- 攻撃行動変更

							// 指定アクションでなくなったら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// Outside the charge act, index tracking works as in the other
								// attack thinks.
								for (int i = 0; i < this.AttackArray.Length; i++)
								{
									// 行動が見つかったら.
									if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
									{
										// 記録.
										this.m_actIndex = i;
										break;
									}
								}

								// 記録が見つかるまで行っても存在しない行動へ移っていたら.
								if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
								{
									// モードリクエスト変更で抜ける
									this.ai.RequestThinkMode(this.exitThinkMode);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class ThinkHipDropAttack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>
			/// The number of drops, set by Wait's Attack07 callback.
			/// </summary>
			public int dropCounter { get; set; } = 0;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack07;
			/// <summary>ジャンプID.</summary>
			private DataTableAct.ID LoopId => (DataTableAct.ID)this.AttackArray[1];
			/// <summary>バウンドID.</summary>
			private DataTableAct.ID BoundId => (DataTableAct.ID)this.AttackArray[3];

			/// <summary>--.</summary>
			private bool isRiseId(DataTableAct.ID id)
			{
				// Rising acts are the first entry and the bound act, AttackArray[3], so the array
				// needs at least four entries.
				return ((int)id == this.AttackArray[0] || id == this.BoundId);
			}

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					// The local state moves on even when no act was requested. Then the check
					// below requests exitThinkMode, unless the act that is playing is itself in
					// the array.
					if (this.ai.isAttackShift)
					{
						// 行動.
						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					this.RequestNextLocalState();
				}
				else
				{
					// ジャンプループの行動まち行動時は追加で指定行動.
					if (this.ai.actor.actPlayback.oldActID != this.ai.actor.actPlayback.activeActID &&
						this.ai.actor.actPlayback.oldActID == this.LoopId &&
						this.ai.actor.actPlayback.activeActID != this.BoundId)
					{
						// Counts one exit from the loop act, only on the frame playback changes
						// and not when it already goes to the bound act. The decrement comes
						// first: with 3, the first two exits (3→2, 2→1) request the bound act and
						// the third (1→0) does not; a value of 0 or 1 never bounces.
						if (--this.dropCounter > 0)
						{
							this.ai.RequestAttackAct(this.BoundId);
						}
					}

					// 飛翔状態.
					if (this.isRiseId(this.ai.actor.actPlayback.activeActID))
					{
						var front = Vector3.ProjectOnPlane(this.ai.targetPosition - this.ai.myPosition, Vector3.up);

						// 上昇中.
						if (this.ai.actor.controller.characterController.verticalVelocity.y > 0.00001f && front.sqrMagnitude > 1f)
						{
							// Forward drift is applied only while rising and more than 1 unit from
							// the target horizontally.
							const float Speed = 21.798365f;
							var lookRotation = Quaternion.LookRotation(front.normalized, Vector3.up);
							var dot = Quaternion.Dot(this.ai.actor.gameObject.transform.rotation, lookRotation);

							// Scaled by |dot|, so a half-matching facing of 0.5 gives about half
							// the speed.
							this.ai.actor.actPlayback.actVelocity = this.ai.myForward * (Speed) * Mathf.Abs(dot);
						}
						else
						{
							// Falling, or being near the target, stops the horizontal drift.
							this.ai.actor.actPlayback.actVelocity = Vector3.zero;
						}
					}

					{
						//----- 攻撃行動変更

						// 指定アクションでなくなったら.
						if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
						{
							// The same entry lookup. Velocity is zeroed after every unexpected act
							// change, even when the new act is found in the array.
							for (int i = 0; i < this.AttackArray.Length; i++)
							{
								// 行動が見つかったら.
								if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
								{
									// 記録.
									this.m_actIndex = i;
									break;
								}
							}

							// 記録が見つかるまで行っても存在しない行動へ移っていたら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}

							// 心眼発動ノックバック移動対策.
							this.ai.actor.actPlayback.actVelocity = Vector3.zero;
						}
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class Think09Attack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack09;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				// The sequence comes from Attack09, with the same index tracking as
				// ThinkThrowAttack.
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					this.RequestNextLocalState();
				}
				else
				{
					{
						//----- 攻撃行動変更

						// 指定アクションでなくなったら.
						if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
						{
							for (int i = 0; i < this.AttackArray.Length; i++)
							{
								// 行動が見つかったら.
								if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
								{
									// 記録.
									this.m_actIndex = i;
									break;
								}
							}

							// 記録が見つかるまで行っても存在しない行動へ移っていたら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}
						}
					}
				}
			}
		}

		/// <summary>攻撃実行個別制御.</summary>
		private class Think10Attack : ChiefFujinAttackThinkClass
		{
			/// <summary></summary>
			public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;

			/// <summary>アクション番号.</summary>
			int m_actIndex = 0;
			/// <summary>現在の攻撃パターン.</summary>
			private int[] AttackArray => this.ai.aiLevelAction.Attack10;

			/// <summary>開始.</summary>
			public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
			{
				// The sequence comes from Attack10, with the same index tracking as
				// ThinkThrowAttack.
				this.m_actIndex = 0;
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			/// <summary>更新.</summary>
			public override void OnUpdate(float deltaTime)
			{
				// ローカルステート処理
				if (this.localStateActive == 0)
				{
					{
						//----- 行動

						this.ai.RequestAttackAct((DataTableAct.ID)this.AttackArray[this.m_actIndex]);
					}

					this.RequestNextLocalState();
				}
				else
				{
					{
						//----- 攻撃行動変更

						// 指定アクションでなくなったら.
						if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
						{
							for (int i = 0; i < this.AttackArray.Length; i++)
							{
								// 行動が見つかったら.
								if (this.AttackArray[i] == (int)this.ai.actor.actPlayback.activeActID)
								{
									// 記録.
									this.m_actIndex = i;
									break;
								}
							}

							// 記録が見つかるまで行っても存在しない行動へ移っていたら.
							if (this.AttackArray[this.m_actIndex] != (int)this.ai.actor.actPlayback.activeActID)
							{
								// モードリクエスト変更で抜ける
								this.ai.RequestThinkMode(this.exitThinkMode);
							}
						}
					}
				}
			}
		}

		// フラグ変数.
		bool m_isNew = true;
		/// <summary>
		/// Within this class, only ThinkWaitFujin's visibility check sets or clears it, and
		/// AIInitialize resets it.
		/// </summary>
		bool m_isFindPlayer = false;

		/// <summary></summary>
		public bool IsFindPlayer
		{
			get
			{
				return this.m_isFindPlayer;
			}

			set
			{
				this.m_isFindPlayer = value;
			}
		}

		/// <summary>
		/// A pooled instance keeps the thinks it already registered and only resets its flags. A
		/// fresh one registers its thinks. Both paths then turn aiming off, arm the opener and
		/// refresh search.
		/// </summary>
		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);

			// プールからの場合、思考リスト的なものは初期化済み.
			if (fromPool)
			{
				// Pooled reuse starts like a new spawn: the opener is armed and the player is not
				// found.
				this.m_isNew = true;
				this.m_isFindPlayer = false;
			}
			else
			{
				// 待機思考.
				OverrideThinkMode(App.AICore.ThinkMode.Wait, new ThinkWaitFujin());
				// 追跡思考.
				OverrideThinkMode(App.AICore.ThinkMode.Trace, new ThinkTraceFujin());

				// 各アクションがどれかを把握してるため、IDを指定して侵入できるようにする必要がある.
				OverrideThinkMode(App.AICore.ThinkMode.Attack01, new ThinkRoarAttack());
				// Attack numbers here are ThinkMode values, not LotsBehavior values. The hammer
				// think is bound to Attack08 below, because ValidateRequestThinkMode sends
				// LotsBehavior.Attack04 there.
				OverrideThinkMode(App.AICore.ThinkMode.Attack02, new ThinkHookAttack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack03, new ThinkRightStraightAttack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack05, new ThinkThrowAttack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack06, new ThinkChargeAttack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack07, new ThinkHipDropAttack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack09, new Think09Attack());
				OverrideThinkMode(App.AICore.ThinkMode.Attack10, new Think10Attack());

				// 振り回し攻撃.
				OverrideThinkMode(App.AICore.ThinkMode.Attack08, new ThinkHammerAttack());
			}

			// Aiming starts off, matching the player not being found.
			this.actor.secondaryAnimation.aimStart = false;

			// Makes the first idle decision in ThinkWaitFujin request ThinkMode.Attack04.
			m_isNew = true;

			// 索敵値を更新させずに維持させたいとき.
			this.SearchUpdate(this.aiTableRecord.searchAngle, -20f, 20f, this.aiTableRecord.searchLength);
		}

		/// <summary>指定距離で処理したい場合（プレイヤー特定の距離）.</summary>
		private bool IsWithInActiveRange(float sqrLength)
		{
			// Compares squared values; an activeRangePlayer of 12 gives 144.
			return sqrLength <= (this.aiTableRecord.activeRangePlayer * this.aiTableRecord.activeRangePlayer);
		}

		/// <summary>短すぎてウザいシーンでは反応しない用の.</summary>
		private bool IsWithInActiveRange(App.ActorCartridge.Actor actor)
		{
			// Measures from the given actor's transform rather than from the AI's target position.
			var p = (actor.transform.position - this.myPosition);
			return p.sqrMagnitude <= (this.aiTableRecord.activeRangePlayer * this.aiTableRecord.activeRangePlayer);
		}

		/// <summary>AIに見つかった距離.</summary>
		private bool IsWithInLongRange(float sqrLength)
		{
			// longRange is the attack-decision radius, and MoveForward traces stop there.
			return sqrLength <= (this.aiTableRecord.longRange * this.aiTableRecord.longRange);
		}

		/// <summary>短すぎてウザいシーンでは反応しない用の.</summary>
		private bool IsWithInLongRange(App.ActorCartridge.Actor actor)
		{
			// The same squared test as the distance overload, measured from the given actor.
			var p = (actor.transform.position - this.myPosition);
			return p.sqrMagnitude <= (this.aiTableRecord.longRange * this.aiTableRecord.longRange);
		}
	}
}
