/*
 * Drives a sword-wielding infantry enemy through several think modes. On first initialisation it
 * swaps in its own Wait, Trace, Attack01 and Attack08 thinks; on pooled reuse it only clears the
 * player-found flag. The Wait think updates whether the player has been found, picks a behavior by
 * distance and hands off to Trace (approach, sidestep, back off or return to spawn) or to an
 * attack. Trace steers along a nav-mesh path by feeding a local move vector to the act playback,
 * and returns to Wait when it arrives, when its timer runs out or when the search fails. The
 * platoon attack waits for approach or a delay, plays the Attack08 act sequence with a computed
 * jump arc, and repeats up to numAttacks times.
 */
using App.AICore;
using UnityEngine;

namespace App.AIEnemy
{
	[System.Serializable]
	//==================================================================================================================================
	//	行動クラス
	//==================================================================================================================================
	public class AIEnemyInfantryKarakuriSword : AIEnemyInfantryBase
	{
        //============================================================
        //	構築
        //============================================================
        //	AIを初期化
        public override void AIInitialize(bool fromPool)
		{
			// The base initialisation runs first so the think table and actor exist before the
			// overrides and flag resets below.
			base.AIInitialize(fromPool);

			// A pooled instance keeps the thinks it registered the first time, so only the found
			// flag needs resetting.
			if (fromPool)
			{	//	プールによるリユース
                m_isFindPlayer = false;
            }
			else
			{   //	初回初期化
                // Replaces the base thinks for these four modes; every other mode keeps whatever
                // the base registered.
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitSword());
				OverrideThinkMode(ThinkMode.Trace, new ThinkTraceSword());
				OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack());
				OverrideThinkMode(ThinkMode.Attack08, new ThinkAttackPlatoon());
			}
			// Runs on both paths, so a reused enemy starts without aiming until the Wait think
			// detects a target again.
			this.actor.secondaryAnimation.aimStart = false;
        }

        //============================================================
        //	アクセス
        //============================================================

        private LayoutParameterEnemy.FormationAttackSword
			FormationAttack =>
			this.layoutParameter?.formationAttackSword;

		/// <summary>
		/// A missing layout parameter or formation gives null, which compares unequal and so reads
		/// as false.
		/// </summary>
		private bool
			IsMovePatternUntilApproaching =>
				this.FormationAttack?.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.UntilApproaching;

        /// <summary>
        /// Shared state: the Wait think sets and clears it, and it decides whether Wait approaches
        /// or attacks rather than patrolling.
        /// </summary>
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

        private bool m_isFindPlayer=false;
        //============================================================
        //	待機システム
        //============================================================
		private class ThinkWaitSword : ThinkBase<AIEnemyInfantryKarakuriSword>
		{
			private const DataTableAct.ID ACTION_ID = DataTableAct.ID.IDLE;

			/// <summary>
			/// Set by a lotted Wait behavior; while it is above zero the think neither lots new
			/// behavior nor runs detection.
			/// </summary>
			public float waitTimer { get; set; }

			//------------------------------------------------------------
			//	動作開始
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// Callers may pass null when they have no fields to set.
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			//------------------------------------------------------------
			//	動作更新
			public override void OnUpdate(float deltaTime)
			{
				//	動作リクエスト中は抜ける
				if(ai.actor.actPlayback.requestActID != DataTableAct.ID.NONE ) return;

                // The first update of a visit re-evaluates hate straight away, so an engaged enemy
                // does not sit idle for a frame.
                if(this.localStateActive == 0)
                {
                    //	ヘイト更新
                    var square = (ai.targetPosition - ai.myPosition).sqrMagnitude;
                    // The player must be found and lie between longRange and activeRangePlayer;
                    // with longRange 5 and activeRangePlayer 20, a distance of 10 gives 100 ≤ 400
                    // and 100 > 25, so it traces.
                    if(ai.IsFindPlayer && (square <= ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer) && (square > ai.aiTableRecord.longRange * ai.aiTableRecord.longRange))
                    {
                        // The lambda runs when Trace starts and sets its fields, here to close to
                        // longRange on the target actor.
                        ai.RequestThinkMode(ThinkMode.Trace, (thisThink) =>
						{
							//	動作シークエンスへ
							var think = thisThink as ThinkTraceSword;
							think.targetActor = think.ai.targetActor;
							think.targetLength = think.ai.aiTableRecord.longRange;
							think.targetLengthSlowDown = 2.5f;
							think.directionRotate = 0f;
							think.traceTimer = 0f;
                        });
                    }
                    else if(ai.IsFindPlayer && (square <= ai.aiTableRecord.longRange * ai.aiTableRecord.longRange) && (waitTimer <= 0))
                    {	//	動作更新
                        // Inside longRange the behavior is lotted at once from the real distance,
                        // unless a lotted wait is still running.
                        var behavior = ai.CurrentAILotsBehavior(Mathf.Sqrt(square), out var rangeGroup);
						ValidateRequestThinkMode(behavior, rangeGroup);
                    }

					// Idle is requested only when staying in Wait, or when nothing is queued and
					// the actor is not damaged or dead, so hit and death acts are not overridden.
					if ((ai.thinkModeRequest == ThinkMode.Wait) ||
						(ai.thinkModeRequest == ThinkMode.None &&
						!ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) &&
						!ai.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) &&
						!ai.actor.actPlayback.isState(ActPlaybackState.State.Dead) ) )
					{
						ai.RequestIdleAct(DataTableAct.ID.IDLE, false);
					}
                    // Moves past the entry step so it runs once per visit to Wait.
                    RequestLocalState(1);
                }

                // A mode change requested above takes effect without further detection or lotting
                // this frame.
                if (ai.thinkModeRequest != ThinkMode.None) return;

                // Counting down the lotted wait blocks new behavior until it reaches zero.
                if (waitTimer > 0)
                {
                    waitTimer -= deltaTime;
                    return;
                }

                //	敵サーチ
                var enemyDetection = ai.SearchIsWithIn(AIBase.info.targetList, 1f);

                //	ヘイト更新
                var square2 = (ai.targetPosition - ai.myPosition).sqrMagnitude;
                // The player is dropped only when beyond activeRangePlayer and not detected this
                // frame; detection below wins when both change in the same update.
                if (ai.IsFindPlayer && (square2 > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer) && !enemyDetection)
                {
                    ai.IsFindPlayer = false;
                    ai.secondaryAnimation.aimStart = false;
                }

				//	発見
                if (enemyDetection)
                {
                    // Detection sets the flag every time it succeeds, which also renews it after
                    // the range check above.
                    ai.IsFindPlayer = true;
					ai.secondaryAnimation.aimStart = true;
                }
                // Without a found player the enemy only patrols home and never lots attacks.
                if (!ai.IsFindPlayer)
                {	//	警戒中行動
                    // Straying farther than activeRangeInit from spawn starts a trace with no
                    // target actor, which makes Trace steer to spawnPosition and stop within 2.
                    if((ai.spawnPosition - ai.myPosition).sqrMagnitude > ai.aiTableRecord.activeRangeInit * ai.aiTableRecord.activeRangeInit)
                    {
                        ai.RequestThinkMode(ThinkMode.Trace, (thisThink) =>
						{
							//	動作シークエンスへ
							var think = thisThink as ThinkTraceSword;
							think.targetActor = null;
							think.targetLength = 2f;
							think.targetLengthSlowDown = 2.5f;
							think.directionRotate = 0f;
							think.traceTimer = 0f;
						});
                    }
                    return;
                }
                else
                {   //	待機中
                    // New behavior is lotted only while the idle act plays, so an act still
                    // running is not cut short.
                    if (ai.activeActID != DataTableAct.ID.IDLE) return;
                    
                    //	動作更新
                    var dist = (ai.targetPosition - ai.myPosition).magnitude;
                    // CurrentAILotsBehavior returns a behavior and the range group for this
                    // distance; both decide the request below.
                    var behavior = ai.CurrentAILotsBehavior(dist, out var rangeGroup);
                    ValidateRequestThinkMode(behavior, rangeGroup);
                }
			}

			//------------------------------------------------------------
			//	動作終了
			public override void OnExit()
			{
			}

            /// <summary>
            /// Turns a lotted behavior into a mode request. Movement, waits and Attack16 need
            /// isIdleShift; Attack01 and Attack02 need isAttackShift. If neither holds, nothing is
            /// requested and Wait tries again next frame.
            /// </summary>
            private void ValidateRequestThinkMode(AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup)
			{
                switch (behavior)
                {
				case AIEnemyBase.LotsBehavior.Wait:
					if(ai.isIdleShift)
					{
						// The wait length comes from the behavior and range group; it is counted
						// down in OnUpdate.
						waitTimer = ai.RangeParameterBehaviorTime(behavior, rangeGroup);
					}
					break;
				case AIEnemyBase.LotsBehavior.MoveForward:
					if(ai.isIdleShift)
					{
						ai.RequestThinkMode(ThinkMode.Trace, (thisThink) =>
						{
							var think = thisThink as ThinkTraceSword;
							think.targetActor = think.ai.targetActor;
							var square = (think.ai.targetPosition - think.ai.myPosition).sqrMagnitude;
							think.targetLength = think.ai.aiTableRecord.longRange;
							think.targetLengthSlowDown = 2.5f;
							think.directionRotate = 0f;

							// Called here only for its range group; the returned behavior is
							// discarded and the group picks the trace duration.
							think.ai.CurrentAILotsBehavior(Mathf.Sqrt(square), out var traceRangeGroup);
							think.traceTimer = think.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveForward, traceRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.MoveSide:
					if(ai.isIdleShift)
					{
						ai.RequestThinkMode(ThinkMode.Trace, (thisThink) =>
						{
							var think = thisThink as ThinkTraceSword;
							think.targetActor = think.ai.targetActor;
							// An unreachable length means arrival cannot end this trace; it ends
							// when traceTimer runs out.
							think.targetLength = float.MaxValue;
							think.targetLengthSlowDown = 2.5f;
							// A nonzero angle turns the path direction sideways, giving a strafe
							// instead of an approach.
							think.directionRotate = Utility.MoveStep.CalcMoveSideAngleDeg(think.ai);

							think.ai.CurrentAILotsBehavior((think.ai.targetPosition - think.ai.myPosition).magnitude, out var traceRangeGroup);
							think.traceTimer = think.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveSide, traceRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.MoveBack:
					if(ai.isIdleShift)
					{
						ai.RequestThinkMode(ThinkMode.Trace, (thisThink) =>
						{
							var think = thisThink as ThinkTraceSword;
							think.targetActor = think.ai.targetActor;
							think.targetLength = float.MaxValue;
							think.targetLengthSlowDown = 2.5f;
							// Turning the path direction by 180 makes the enemy move away from the
							// target while still facing along the path.
							think.directionRotate = 180f;

							think.ai.CurrentAILotsBehavior((think.ai.targetPosition - think.ai.myPosition).magnitude, out var traceRangeGroup);
							think.traceTimer = think.ai.RangeParameterBehaviorTime(AIEnemyBase.LotsBehavior.MoveBack, traceRangeGroup);
						});
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack01:
					// An attacker behind the camera sidesteps instead, through the same MoveSide
					// branch and range group, so it needs isIdleShift rather than isAttackShift.
					if (Utility.MoveStep.IsBehindCamera(ai))
					{
						ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
					}
					else if (ai.isAttackShift)
					{
						ai.RequestThinkMode(ThinkMode.Attack01);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack02:
					if (Utility.MoveStep.IsBehindCamera(ai))
					{
						ValidateRequestThinkMode(AIEnemyBase.LotsBehavior.MoveSide, rangeGroup);
					}
					else if (ai.isAttackShift)
					{
						ai.RequestThinkMode(ThinkMode.Attack02);
					}
					break;
				case AIEnemyBase.LotsBehavior.Attack16:
					// Unlike the other attacks this one is gated on isIdleShift.
					if (ai.isIdleShift)
					{
						ai.RequestThinkMode(ThinkMode.Attack16);
					}
					break;
				}
            }
        }

        //============================================================
        //	追跡モード
        //============================================================
		private class ThinkTraceSword : ThinkBase<AIEnemyInfantryKarakuriSword>
        {
            public Vector3 targetPos { get; set; } = Vector3.zero;
            /// <summary>
            /// The acts this think owns; if none of them is active, Trace gives control back to
            /// Wait.
            /// </summary>
            private readonly DataTableAct.ID[] kManagedActIDArray = { DataTableAct.ID.MOVE };

            public float directionRotate {get;set;}
            /// <summary>
            /// Squared distance below this ends a forward trace after its timer; set by each
            /// request lambda.
            /// </summary>
            public float targetLength { get; set; } = 1f;
            public float targetLengthSlowDown { get; set; } = 1.5f;
            public float traceTimer { get; set; } = 0f;

            public ActorCartridge.Actor targetActor;
            /// <summary>
            /// Inside this distance a forward trace may end even while its timer is still running.
            /// </summary>
            const float TARGET_LENGTH_MIN = 2f;
            /// <summary>
            /// 320 / 8 = 40 degrees per second of turning.
            /// </summary>
            const float kRotationAnglePerSeconds = 320f * (1f/8f);  //	旋回速度
            const DataTableAct.ID kActionID = DataTableAct.ID.MOVE;

            //------------------------------------------------------------
            //	動作開始
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // Runs the request lambda before anything else, so the target, lengths, angle and
                // timer are set before the first update. It is called without a null check.
                entryCallback(this);
                
                // Paired with the disable in OnExit, so the nav search runs only while tracing.
                ai.NavMeshSearchEnable();

                // Aims 1.5 units above the aim target's origin rather than at its feet.
                this.ai.secondaryAnimation.aimTargetWorldOffset = Vector3.up * 1.5f;
            }

            //------------------------------------------------------------
            //	動作更新
            public override void OnUpdate(float deltaTime)
            {
                //	開始時
                if(this.localStateActive == 0)
                {
                    // The first update only starts the move act; the next update can then check
                    // that the act is active.
                    RequestLocalState(1);
					ai.RequestIdleAct(DataTableAct.ID.MOVE, false);
                    return;
                }

                //	行動中のを把握出来ない不都合を回避
                if(!ai.actor.actPlayback.isActiveAct(kManagedActIDArray))
                {
                    // Once the move act stops (another act replaced it, for example), tracing ends
                    // instead of steering an actor that is no longer moving.
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                //	目的地計算
                if(targetActor != null)
                {
                    // Follows the live transform each frame, so a moving target keeps updating the
                    // goal.
                    targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }
                else
                {
                    // With no target actor the goal is the spawn point, which is the patrol return
                    // set up in Wait.
                    targetPos = ai.spawnPosition;
                    ai.secondaryAnimation.aimTarget = null;

                    //	視界内に入ればターゲット変更
                    if(ai.SearchIsWithIn(AIBase.info.targetList, 1f))
                    {
                        // Spotting a target while returning home goes back to Wait, where
                        // detection marks the player as found.
                        ai.RequestThinkMode(ThinkMode.Wait);
                    }
                }

                //	移動時
                if(DataTableAct.ID.MOVE == ai.actor.actPlayback.activeActID)
                {
                    //	警戒範囲を脱したら戻る
                    if(targetActor != null)
                    {
                        var toTarget = targetPos - ai.myPosition;
                        // Losing the target beyond activeRangePlayer queues Wait, but steering
                        // still finishes this frame.
                        if( toTarget.sqrMagnitude > ai.aiTableRecord.activeRangePlayer * ai.aiTableRecord.activeRangePlayer)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                    }

                    //	経路を算出
                    {
                        //	経路取得
                        ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1f, true);

                        //	経路方向を取得
                        if(ai.NavMeshSearchNextPosition(out var nextPos))
                        {
                            //	経路向きから向くべき方向を算出
                            var dLookDir = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);

                            //	向くべき方向に向けて旋回
                            var q = Quaternion.LookRotation(dLookDir.normalized, Vector3.up);

                            //	指定回転速度で回転
                            ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards( ai.actor.gameObject.transform.rotation,      //	現在の回転方向を、
                                                q,                                                                                          //	向くべき方向へ回転
                                                kRotationAnglePerSeconds * deltaTime);                                                      //	指定された量だけ回転
                            
                            //	進行方向ベクトルを回転させて前後左右の方向を算出、向きで回転させたベクトルは使用しない
                            dLookDir = Quaternion.Euler(new Vector3(0,directionRotate,0)) * dLookDir;
                            // Expresses the turned path direction in the actor's own axes, x along
                            // right and z along forward, which is the form the move act parameter
                            // takes.
                            var dMove = new Vector3(Vector3.Dot(dLookDir, ai.myRight), 0f, Vector3.Dot(dLookDir, ai.myForward));

                            //	前進速度を調整
                            var toTarget = targetPos - ai.myPosition;
                            // Squared distance, compared with targetLengthSlowDown squared. Closer
                            // than that, dMove is not normalised and the move slows.
                            var t_dist = toTarget.sqrMagnitude;
                            // With targetLengthSlowDown 2.5, any target beyond 2.5 gets a unit
                            // vector; nearer, the length stays the horizontal distance to the next
                            // path point.
                            if(t_dist > targetLengthSlowDown * targetLengthSlowDown)
                            {
                                dMove = dMove.normalized;
                            }

                            //	なめらかに変更
                            dMove = Vector3.Lerp( ai.actor.actPlayback.actParameter, dMove, Mathf.Clamp01( deltaTime * 5f));
                            // Blending with rate deltaTime × 5 moves about 8% of the way per frame
                            // at 60 fps, which smooths sharp path turns.
                            ai.actor.actPlayback.SetActParameter(dMove);

							// The timer stops at or just below zero; only the checks below read
							// it.
							if (this.traceTimer > 0)
							{
								this.traceTimer -= deltaTime;
							}

							//	正面移動は到着で終了、左右・後退は時間経過で終了
							if (ai.NavMeshSearchIsGoalTarget() && Mathf.Approximately(directionRotate, 0f))
							{
								if ((((this.traceTimer <= 0) && t_dist < targetLength * targetLength) ||    //	時間経過後に目標距離内
									(t_dist < (TARGET_LENGTH_MIN * TARGET_LENGTH_MIN))) &&                  //	距離短い場合
									(Mathf.Abs(Quaternion.Dot(ai.actor.gameObject.transform.rotation, q)) > 0.95f))   //	向き終了条件達成
								{
									ai.RequestThinkMode(ThinkMode.Wait);
									return;
								}
							}
							else if (!Mathf.Approximately(directionRotate, 0f) && this.traceTimer <= 0)
							{
								ai.RequestThinkMode(ThinkMode.Wait);
								return;
							}
                        }
                        else if(ai.NavMeshSearchIsSearchComplete() == -1)
                        {
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                    }
                }
            }

            //	終了時
            public override void OnExit()
            {
                // Disables the search turned on in OnEntry, whichever path ended the trace.
                ai.NavMeshSearchEnable(false);
            }
        }

        //============================================================
        //	攻撃
        //============================================================
		private class ThinkAttack : ThinkBase<AIEnemyInfantryKarakuriSword>
        {
            /// <summary>
            /// Mode requested when the attack act ends; Wait unless a caller changes it.
            /// </summary>
            public ThinkMode exitThinkMode = ThinkMode.Wait;
			private DataTableAct.ID actionID = DataTableAct.ID.NONE;

			//------------------------------------------------------------
			//	動作開始
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// The act is read from the first entry of the level's Attack01 list on each entry,
				// so level changes take effect on the next attack.
				actionID = (DataTableAct.ID)ai.aiLevelAction.Attack01[0];

				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			//------------------------------------------------------------
			//	動作更新
			public override void OnUpdate(float deltaTime)
			{
                //	開始時
                if(this.localStateActive == 0)
                {
					//	1アクション目
					if (ai.isAttackShift)
					{
						// Without isAttackShift no act is requested, so the next update's check
						// sees a different active act and leaves at once.
						ai.RequestAttackAct(actionID, false);
					}

                    // Later updates only watch for the act to finish.
                    RequestNextLocalState();
                }
				else if(actionID != ai.actor.actPlayback.activeActID)
				{	//	行動完了 or 中断
					// Any change of the active act, whether the attack finished or was
					// interrupted, ends this think.
					ai.RequestThinkMode(exitThinkMode);
				}
            }

			//------------------------------------------------------------
			//	動作終了
			public override void OnExit()
			{
			}
        }

		//================================================================================================================================
		//================================================================================================================================
		public class ThinkAttackPlatoon : ThinkBase<AIEnemyInfantryKarakuriSword>
		{
			//============================================================
			//	パラメータ
			//============================================================

			public ThinkMode		exitThinkMode = ThinkMode.Wait;
			/// <summary>
			/// Only a default; OnEntry overwrites it with the threat-level jump height.
			/// </summary>
			public float			jumpHeight = JUMP_HEIGHT_DEFAULT;
			//	待機時間
			public float			delayTime = 0f;


			//============================================================
			//	内部変数
			//============================================================

			private const float			JUMP_HEIGHT_DEFAULT = 4f;
			/// <summary>
			/// Index into the Attack08 list of the act now playing; kept in step with the actual
			/// active act in OnUpdate.
			/// </summary>
			private int					m_actIndex = 0;          //	現在のアクションインデックス
			private float				m_targetLength = 0f;
			private Vector3				m_initialVelocity = Vector3.zero;
            /// <summary>
            /// Counts finished runs of the sequence; OnEntry leaves it untouched, so the count
            /// carries over when Attack08 is requested again.
            /// </summary>
            private int					m_numRepetitions = 0;       //	実行したアクション回数
			/// <summary>
			/// Counted in updates, not seconds.
			/// </summary>
			private const int			JUMP_WAIT_FRAME = 3;		//ジャンプ時の安定待ちフレーム
			private int					m_jumpWaitTimer = 0;        //ジャンプ時の安定待ち計測
			private WaitState			m_waitState = WaitState.None;


			//============================================================
			//	行動情報
			//============================================================

			int[] AttackArray => ai.aiLevelAction.Attack08;

			/// <summary>
			/// The jump act is list entry 1 and the landing act entry 4; the list must hold at
			/// least five entries.
			/// </summary>
			private DataTableAct.ID	JumpId => (DataTableAct.ID)AttackArray[1];
			private DataTableAct.ID	LandingId => (DataTableAct.ID)AttackArray[4];

			/// <summary>
			/// The order matters: OnUpdate advances with m_waitState + 1, going UntilApproaching,
			/// then DelayTime, then None.
			/// </summary>
			private enum WaitState
			{
				UntilApproaching,   //	接近
				DelayTime,          //	遅延
				None                //	終了
			}


			//============================================================
			//	動作モード
			//============================================================


			//	動作開始
			public override void OnEntry(System.Action<IThinkBase> entryCallback)
			{
				// With no layout parameter at all there is no formation to read, so the think
				// falls back to Wait before the entry callback runs.
				if (this.ai.FormationAttack == null)
				{
					if (this.ai.layoutParameter == null)
					{
						this.ai.RequestThinkMode(ThinkMode.Wait);
						return;
					}
					this.ai.layoutParameter.formationAttack = new LayoutParameterEnemy.FormationAttackSword(this.ai.layoutParameter.formationAttack);
				}

				// Each entry restarts the sequence from its first act.
				m_actIndex = 0;

				//	待ち時間を読み込み
				this.delayTime = ai.FormationAttack.delayTime;
				// The jump height comes from the threat-level table on each entry, replacing the
				// default.
				this.jumpHeight = ai.GetThreatLevelParam<ThreatLevelParamSword>(ThreatLevelParamSword.JumpHeight);

				//	初期待機状態
				m_waitState =
					(this.ai.IsMovePatternUntilApproaching &&
					 this.ai.FormationAttack.startRange > 0)
						? WaitState.UntilApproaching
						: (this.delayTime > 0)
							? WaitState.DelayTime
							: WaitState.None;

				//	待ち中
				if (m_waitState != WaitState.None)
				{
					//	待機アクションへ
					if (ai.activeActID != DataTableAct.ID.IDLE)
					{
						// The enemy idles while it waits, and an idle already playing is not
						// restarted.
						ai.RequestIdleAct(DataTableAct.ID.IDLE, false);
					}
				}

				//	決定
				if (entryCallback != null)
				{
					entryCallback(this);
				}
			}

			//	動作更新
			public override void OnUpdate(float deltaTime)
			{
                // Local state 0 is the waiting phase; every later state follows the act sequence.
                if(this.localStateActive == 0)
				{
					{	//	待機比較
						// Moving to DelayTime here lets the delay check below run in the same
						// update.
						if (m_waitState == WaitState.UntilApproaching)
						{   //	進んで距離を近づける
							//	プレイヤーとの現在の距離を比較
							var toTarget = (ai.targetPosition - ai.myPosition);
							var square = toTarget.sqrMagnitude;
							// With startRange 6, a target 5 away gives 25 ≤ 36 and ends the
							// approach wait.
							if (square <= ai.FormationAttack.startRange * ai.FormationAttack.startRange)
							{   //	距離に到着、遅延待機へ
								m_waitState = m_waitState + 1;
							}
						}

						if (m_waitState == WaitState.DelayTime)
						{   //	遅延待機
							// The check comes before the subtraction, so the state advances on the
							// update after delayTime reaches zero; with 0.5 and steps of 0.1 that
							// is the sixth update.
							if (delayTime <= 0)
							{
								m_waitState = m_waitState + 1;
							}
							delayTime -= deltaTime;
						}

						//	終了条件
						if (m_waitState == WaitState.None)
						{
							//	開始アクションを指示
							ai.RequestAttackAct((DataTableAct.ID)AttackArray[m_actIndex], false);

                            // Leaving state 0 means the first act is requested only once.
                            RequestNextLocalState();
						}
						else if (ai.activeActID != DataTableAct.ID.IDLE && ai.actor.actPlayback.requestActID != DataTableAct.ID.IDLE)
						{   //	対象が距離を取った場合、アクション前に戻る
							ai.RequestThinkMode(exitThinkMode);
							RequestNextLocalState();
						}
					}
				}
				else
				{   //	アクション中
					// Tracks the act playback: when the active act differs from the current entry,
					// the list is searched and the first matching index is taken.
					if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
					{	//	アクションが切り替わった場合
						//	m_actIndex更新...
						for (int i = 0; i < AttackArray.Length; ++i)
						{
							if (AttackArray[i] == (int)ai.actor.actPlayback.activeActID)
							{
								m_actIndex = i;
								break;
							}
						}

						// No match means the active act lies outside the sequence, so it is
						// handled as landing, a finished run or an interruption.
						if (AttackArray[m_actIndex] != (int)ai.actor.actPlayback.activeActID)
						{
							// A generic landing act outside the list brakes instead of ending the
							// think, so the sequence can continue after it.
							if (ai.activeActID == DataTableAct.ID.LANDING)
							{
								//	着地の硬直時間
								var dump = Mathf.Lerp(0.05f, 0.5f, Mathf.Clamp01( ai.actor.actPlayback.actVelocity.magnitude / 10f));
								ai.actor.actPlayback.actVelocity = Vector3.Lerp( ai.actor.actPlayback.actVelocity, Vector3.zero, dump);
								return;
							}
							else if(ai.activeActID == DataTableAct.ID.IDLE)
							{
								// Back in idle with a shift allowed, the run counts; with
								// numAttacks 3, runs 1 and 2 restart Attack08 and the third resets
								// the count and exits.
								if (ai.isIdleShift || ai.isAttackShift)
								{
									//	回数に満ちてない場合次の突撃に移行
									if (++m_numRepetitions < ai.FormationAttack.numAttacks)
									{
										ai.RequestThinkMode(ThinkMode.Attack08);
										return;
									}
								}
							}

							//	行動完了 or 中断
							m_numRepetitions = 0;
							ai.RequestThinkMode(exitThinkMode);
							return;
						}
						//	更新
						else
						{
							//	ジャンプ開始処理
							if (ai.actor.actPlayback.activeActID == JumpId)
							{
								//	ジャンプ時の安定待ちを設定
								m_jumpWaitTimer = JUMP_WAIT_FRAME;
							}
							//	着地処理
							if (ai.actor.actPlayback.activeActID == LandingId)
							{
								// The listed landing act stops the jump velocity as soon as it
								// becomes active.
								ai.actor.actPlayback.actVelocity = Vector3.zero;
							}
						}
					}

					//	ジャンプ硬直
					if (m_jumpWaitTimer > 0)
					{
						// Set to 3 when the jump act is detected, the counter drops to 2 in that
						// same update, so launch happens on the third update, once the jump act
						// has settled.
						--m_jumpWaitTimer;
						if (m_jumpWaitTimer <= 0)
						{	//	着弾位置逆算
							// The target position is taken at launch, so the arc aims where the
							// target stands then, not where it stood when the jump started.
							CalcInitialVelocity();
							//	速度初期化
							ai.actor.actPlayback.actVelocity = m_initialVelocity;
						}
					}
				}

			}

			//	動作終了
			public override void OnExit()
			{
				// Clears any leftover jump or landing velocity, whichever way the attack ended.
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}

			//	初速度計算( ジャンプ中です。)
			private void CalcInitialVelocity()
			{
				// Solves a ballistic arc that peaks jumpHeight above the higher of start and
				// target, then falls to the target's height.
				float maxHeight = jumpHeight;

				//	目標までの水平距離
				var a = ai.targetPosition - ai.myPosition;
				// Only the horizontal distance matters here, because the vertical part is handled
				// by the apex and flight time.
				m_targetLength = Vector3.ProjectOnPlane(a, Vector3.up).magnitude;
				float height = -a.y;
				// Gravity is scaled by the controller's multiplier, so the arc matches how this
				// actor actually falls.
				float g = Mathf.Abs(Physics.gravity.y * ai.actor.controller.mulGravity);

				//	目標が高い場合、その分だけ頂点を上げる
				if (a.y > 0)
				{
					// Raising the apex keeps y² + 2g × height equal to 2g × jumpHeight, so the
					// square root below stays valid for any target height when jumpHeight is not
					// negative.
					maxHeight += a.y;
				}

				// Launch speed needed to climb maxHeight: with g 10 and maxHeight 4, y = √80 ≈
				// 8.94.
				float y = Mathf.Sqrt(2f * g * maxHeight);
				// Flight time is the positive root of y·t − g·t²/2 = −height; with a target 1
				// lower, s = (8.94 + √100) / 10 ≈ 1.89.
				float s = (y + Mathf.Sqrt(Mathf.Pow(y, 2f) + 2f * g * height)) / g;

				//	計算結果
				m_initialVelocity = ai.myForward * m_targetLength / s;
				m_initialVelocity.y = y;
			}

		}
    }
}
