/*
 * Runs one boss enemy's behaviour on top of AIEnemyBossBase2. An action level picks an AI
 * parameter table and a boss-action think mode from two parallel arrays, and HP checks and joint
 * struggle callbacks move that level on. Each entry into the Wait node re-checks the level. Each
 * Wait update passes a chain of gates, lets the base lottery pick a behaviour and range group, and
 * turns that into a Confront move or an AttackNN think mode. The registered action objects later
 * read the stored range group to set act velocity or spawn objects during particular act IDs.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace App.AIEnemy
{
	/// <summary>
	/// 信玄のAI
	/// </summary>
	[System.Serializable]
	public class AIEnemyBossShingen : AIEnemyBossBase2
	{
		/// <summary>
		/// Each value below Max is an index into kLevelIdArray and kAITableID. Max is both the
		/// length of those arrays and the sentinel that LayoutParameterInitialize writes so the
		/// first real assignment is never skipped by the setter's equality guard.
		/// </summary>
		public enum ActLevel
		{
			LevelA11,
			LevelA21,
			LevelA22,
			LevelA31,
			LevelA32,
			/// <summary>
			/// Starting at this level makes LayoutParameterInitialize start the joint struggle
			/// controller and leave the boss inactive until the Battle2nd callback runs.
			/// </summary>
			LevelD1,
			LevelD2,
			LevelD3,
			/// <summary>
			/// Adding a level before Max means adding an entry to both ID arrays too, since their
			/// initializers must have exactly Max elements or the code does not compile.
			/// </summary>
			Max,
		}

		/// <summary>
		/// 方角
		/// </summary>
		public enum DirectionType
		{
			/// <summary>
			/// Result of DirectionToPlayer. Forward and Back are tested before Right and Left, and
			/// None means neither test passed.
			/// </summary>
			Forward,
			Back,
			Right,
			Left,
			None,
		}

		/// <summary>最後に決定された行動可能な範囲</summary>
		private AIEnemyBase.AIRangeGroup m_latestRangeGroup;
		/// <summary>フェーズ変更ＨＰ割合</summary>
		private float m_formChangeHpRatio;
		/// <summary>現在の行動レベル</summary>
		private int m_currentActLevel;

		/// <summary>カメラよりも後方範囲の距離</summary>
		public override float IsBehindCameraDistanceLeeway => 3.5f;
		/// <summary>プレイヤーの方角</summary>
		public DirectionType DirectionToPlayer
		{
			get
			{
				// The plane vector is not normalized, so the dot products below grow with the
				// horizontal distance to the player rather than staying within -1..1.
				Vector3	plane	=	DirectionPlaneToPlayer;
				// Signed component of the player offset along the boss's facing. Positive means
				// the player is in front.
				float	dt		=	Vector3.Dot( plane, myForward );
				// The threshold is cos(π/4) ≈ 0.707. Because this test runs first, a player whose
				// forward or backward component clears it is classed Forward or Back even when
				// also well off to the side.
				if( Mathf.Abs( dt ) > Mathf.Cos( Mathf.PI * 0.25f ) )
				{
					if( dt > 0.0f )
						return	DirectionType.Forward;
					else
						return	DirectionType.Back;
				}
				// Reached only when the forward component is small. The sideways component is then
				// checked against the same 0.707 threshold.
				dt	=	Vector3.Dot( plane, myRight );
				if( Mathf.Abs( dt ) > Mathf.Cos( Mathf.PI * 0.25f ) )
				{
					if( dt > 0.0f )
						return	DirectionType.Right;
					else
						return	DirectionType.Left;
				}
				// Both components are inside the threshold, which happens when the player is
				// almost directly above, below or on top of the boss.
				return	DirectionType.None;
			}
		}

		/// <summary>プレイヤーへの水平面</summary>
		public Vector3 DirectionPlaneToPlayer => Vector3.ProjectOnPlane( targetActor != null ? targetPosition - myPosition : myForward * 1e10f, Vector3.up );
		/// <summary>プレイヤーまでの距離</summary>
		public float PlayerDistance => targetActor != null ? ( myPosition - targetPosition ).magnitude : 1e10f;
		/// <summary>プレイヤーまでの距離（２乗）</summary>
		public float PlayerDistanceSqr => targetActor != null ? ( myPosition - targetPosition ).sqrMagnitude : 1e20f;
		/// <summary>最後に決定された行動可能な範囲</summary>
		public AIRangeGroup LatestRangeGroup => m_latestRangeGroup;
		/// <summary>
		/// 行動レベル
		/// </summary>
		public ActLevel CurrentActLevel
		{
			// Switching level reloads the AI table and rebinds the main, forced-evacuation and
			// avoid-combo think modes to that level's boss action. All four must use the same
			// index to stay consistent.
			set
			{
				// Assigning the current level again does nothing, so no table reload and no
				// think-mode reset.
				if( m_currentActLevel == (int)value )
					return;
				m_currentActLevel	=	(int)value;

				// Example: LevelA22 (index 2) loads the LV2 parameter table here and the A2_2 boss
				// action below.
				SetupAITable( kAITableID[ m_currentActLevel ] );

				var actionID		=	kLevelIdArray[ m_currentActLevel ];
				// The returned task is not awaited, so the two resets below run without waiting
				// for it to finish.
				OverrideThinkMode( actionID ).Forget();
				forceEvacuatedProc.ResettingEvacuateThinkMode( actionID );
				avoidCombProc.ResettingThinkMode( actionID );
			}
			get
			{
				return	(ActLevel)m_currentActLevel;
			}
		}

		/// <summary>
		/// Boss action per level, indexed by ActLevel. LevelD2 and LevelD3 both use the D2 action,
		/// and only their parameter tables differ.
		/// </summary>
		private readonly DataTableEnemyAIBossAction.ID[] kLevelIdArray = new DataTableEnemyAIBossAction.ID[ (int)ActLevel.Max ] {
			DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_A1_1
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_A2_1
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_A2_2
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_A3_1
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_A3_2
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_D1
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_D2
		,	DataTableEnemyAIBossAction.ID.ENEMY_BOSS_0004_A_LV1_D2 };

		/// <summary>
		/// AI parameter table per level, indexed by ActLevel. Two levels share each table up to
		/// LV3; LevelD2 uses LV4 and LevelD3 goes back to LV3.
		/// </summary>
		private readonly DataTableEnemyAIParameter.ID[] kAITableID = new DataTableEnemyAIParameter.ID[ (int)ActLevel.Max ] {
			DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV1
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV1
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV2
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV2
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV3
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV3
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV4
		,	DataTableEnemyAIParameter.ID.ENEMY_BOSS_0004_A_LV3 };

		/// <summary>
		/// 初期化
		/// </summary>
		public override void AIInitialize( bool fromPool )
		{
			// The base initialization runs first; everything below customizes on top of it.
			base.AIInitialize( fromPool );

			// Think-mode overrides and struggle step callbacks are registered only on a fresh
			// instance. An instance taken from a pool keeps the ones it already has.
			if( fromPool == false )
			{
				//	立ち行動
				OverrideThinkMode( App.AICore.ThinkMode.Wait, new ThinkShingenWait() );
				//	対面行動
				OverrideThinkMode( App.AICore.ThinkMode.Confront, new ThinkConfrontShingen() );
				//	トレース行動（移動チート対応用）
				OverrideThinkMode( App.AICore.ThinkMode.Trace, new AIEnemyBossBase.ThinkTrace() );

				//	共闘ストラグルイベント
				jointStruggleController.SetStepTriggerFunc( AIEnemyBossBase2.JointStruggleController.Step.Battle2nd, OnJointStruggleEventBattle2nd );
				// Battle3rd moves the boss to LevelD2.
				jointStruggleController.SetStepTriggerFunc( AIEnemyBossBase2.JointStruggleController.Step.Battle3rd, OnJointStruggleEventBattle3rd );
				// Battle4th moves the boss to LevelD3 unless its HP is already zero.
				jointStruggleController.SetStepTriggerFunc( AIEnemyBossBase2.JointStruggleController.Step.Battle4th, OnJointStruggleEventBattle4th );
			}

			//	攻撃ヒット後の行動
			InitializeAfterAttackHitActionList( DataTableEnemyAIBossAction.ID.SHINGEN_AFTER_ATTACK_HIT );

			//	視線追尾
			actor.secondaryAnimation.aimTarget				=	targetActor != null ? targetActor.transform : null;
			// Look-at target is 1.25 units above the target's transform origin.
			actor.secondaryAnimation.aimTargetWorldOffset	=	Vector3.up * 1.25f;
			// Aiming stays off until the Wait node first finds the player.
			actor.secondaryAnimation.aimStart				=	false;
		}
		/// <summary>
		/// レイアウトパラメータの初期化
		/// </summary>
		protected override void	LayoutParameterInitialize()
		{
			// The layout parameter must be a LayoutParameterEnemySummon. Otherwise the 'as' cast
			// gives null and reading bossParameter throws.
			EnemyBossParameter		bossParam	=	( actor.layoutParameter as LayoutParameterEnemySummon ).bossParameter;
			m_formChangeHpRatio					=	bossParam.hpRatio;			// フェーズ変更ＨＰ割合
			// Priming with Max makes the next assignment differ from the stored value, so the
			// setter always loads the table and think modes, even when formLevel is 0.
			m_currentActLevel					=	(int)ActLevel.Max;
			// formLevel is cast straight to ActLevel and then used as an array index, so it must
			// lie in 0..Max-1.
			CurrentActLevel						=	(ActLevel)bossParam.formLevel;

			if( CurrentActLevel == ActLevel.LevelD1 )
			{
				// The HP ratio from the layout data is handed to the struggle controller as its
				// threshold. SetInactive(true) keeps the boss idle until the Battle2nd callback
				// calls SetInactive(false).
				jointStruggleController.Start( m_formChangeHpRatio );
				SetInactive( true );
			}
		}
		/// <summary>
		/// Aiレベルを変更するか判定する
		/// </summary>
		private void ValidateChangeAILevel()
		{
			// Only three levels can change here: A21 to A22 and A31 to A32 when the HP ratio falls
			// below m_formChangeHpRatio, and D1 to D2 when IsRatioLimit reports true. Example:
			// with a ratio of 0.5, HP at 0.49 moves A21 to A22. Every other level stays put.
			ActLevel	newLevel	=	CurrentActLevel;
			switch( CurrentActLevel )
			{
			case ActLevel.LevelA21:
				if( actor.parameter.actorParameter.hp.ratio < m_formChangeHpRatio )
					newLevel	=	ActLevel.LevelA22;
				break;
			case ActLevel.LevelA31:
				if( actor.parameter.actorParameter.hp.ratio < m_formChangeHpRatio )
					newLevel	=	ActLevel.LevelA32;
				break;
			case ActLevel.LevelD1:
				if( actor.parameter.actorParameter.hp.IsRatioLimit() )
					newLevel	=	ActLevel.LevelD2;
				break;
			}
			// The HalfHP mission message is sent on any of the three transitions, including D1 to
			// D2, and only when the level actually changed.
			if( CurrentActLevel != newLevel )
			{
				CurrentActLevel	=	newLevel;
				App.Core.GameManager.Instance.Send( new App.Core.GameManagerMessage.Packet( DataTableMessage.ID.Mission_BossEvent_HalfHP, 0, myPosition, actor ) );
			}
		}
		/// <summary>
		/// オーラの発動
		/// </summary>
		protected override void StartAuraEffect()
		{
			// Aura effects are turned off for this boss, so the calls from the Wait and Confront
			// entries have no effect.
			return;
		}
		/// <summary>
		/// オーラの中止
		/// </summary>
		protected override void StopAuraEffect()
		{
			return;
		}
		/// <summary>
		/// メッセージ受信
		/// </summary>
		/// <param name="packet"></param>
		protected override void ReceiveMessage( App.Core.GameManagerMessage.Packet packet )
		{
			// Base handling always runs. The struggle controller then sees only packets that
			// reference this actor or carry struggle data.
			base.ReceiveMessage( packet );

			if( packet.argReference0 == actor || packet.argReference0 is JointStruggleController.Data )
			{
				jointStruggleController.ReceiveMessage( packet );
			}
		}

		/// <summary>
		/// 共闘ストラグル章節2開始
		/// </summary>
		private void OnJointStruggleEventBattle2nd()
		{
			//	活動開始
			SetInactive( false );

			//	ボスコンボ 待機状態に遷移
			var thinkEnter	=	FindThinkMode( kLevelIdArray[ m_currentActLevel ], DataTableEnemyAIBossAction.ID.SHINGEN_COMB_ENTER );
			// After the boss is reactivated, it jumps straight into the entry combo for the
			// current level's boss action instead of waiting for the lottery.
			RequestThinkMode( thinkEnter );
		}
		/// <summary>
		/// 共闘ストラグル章節3開始
		/// </summary>
		private void OnJointStruggleEventBattle3rd()
		{
			// If ValidateChangeAILevel has already moved D1 to D2, the setter guard makes this
			// assignment a no-op.
			CurrentActLevel	=	ActLevel.LevelD2;
		}
		/// <summary>
		/// 共闘ストラグル章節4開始
		/// </summary>
		private void OnJointStruggleEventBattle4th()
		{
			//	変更しない
			if( actor.parameter.actorParameter.hp.IsZero() )
				return;

			CurrentActLevel	=	ActLevel.LevelD3;
		}
		/// <summary>
		/// 立ち思考モードのリクエスト
		/// </summary>
		/// <param name="behavior"></param>
		/// <param name="rangeGroup"></param>
		public void RequestThinkMode( AIEnemyBase.LotsBehavior behavior, AIEnemyBase.AIRangeGroup rangeGroup )
		{
			// In a gank battle, any of the sixteen attack behaviours turns into a sidestep while
			// MoveStep.IsBehindCamera reports the boss as behind the camera. Non-attack behaviours
			// pass through unchanged.
			if( IsInGankBattle )
			{
				switch( behavior )
				{
					case AIEnemyBase.LotsBehavior.Attack01:
					case AIEnemyBase.LotsBehavior.Attack02:
					case AIEnemyBase.LotsBehavior.Attack03:
					case AIEnemyBase.LotsBehavior.Attack04:
					case AIEnemyBase.LotsBehavior.Attack05:
					case AIEnemyBase.LotsBehavior.Attack06:
					case AIEnemyBase.LotsBehavior.Attack07:
					case AIEnemyBase.LotsBehavior.Attack08:
					case AIEnemyBase.LotsBehavior.Attack09:
					case AIEnemyBase.LotsBehavior.Attack10:
					case AIEnemyBase.LotsBehavior.Attack11:
					case AIEnemyBase.LotsBehavior.Attack12:
					case AIEnemyBase.LotsBehavior.Attack13:
					case AIEnemyBase.LotsBehavior.Attack14:
					case AIEnemyBase.LotsBehavior.Attack15:
					case AIEnemyBase.LotsBehavior.Attack16:
						if( App.AIEnemy.Utility.MoveStep.IsBehindCamera( this ) )
						{
							behavior = LotsBehavior.MoveSide;
						}
					break;
				}
			}

			switch( behavior )
			{
			case AIEnemyBase.LotsBehavior.Wait:
				{
					// Wait is requested only when it is not already active, so the running Wait
					// node is not re-entered.
					if( thinkModeActive != App.AICore.ThinkMode.Wait )
						RequestThinkMode( App.AICore.ThinkMode.Wait );
					break;
				}
			case AIEnemyBase.LotsBehavior.MoveForward:
			case AIEnemyBase.LotsBehavior.MoveBack:
			case AIEnemyBase.LotsBehavior.MoveSide:
				// All three move behaviours share the Confront node. The callback hands it the
				// behaviour, which sets its heading, and a duration from
				// RangeParameterBehaviorTime for this range group.
				RequestThinkMode
				(	App.AICore.ThinkMode.Confront
				,	( a ) =>
					{
						( a as ThinkConfrontShingen ).actTimer	=	RangeParameterBehaviorTime( behavior, rangeGroup );
						( a as ThinkConfrontShingen ).behavior	=	behavior;
					}
				);
				break;
			// Each AttackNN behaviour maps one-to-one to the ThinkMode of the same number.
			// Behaviours not listed in this switch request nothing.
			case AIEnemyBase.LotsBehavior.Attack01:	RequestThinkMode( App.AICore.ThinkMode.Attack01 ); break;
			case AIEnemyBase.LotsBehavior.Attack02:	RequestThinkMode( App.AICore.ThinkMode.Attack02 ); break;
			case AIEnemyBase.LotsBehavior.Attack03:	RequestThinkMode( App.AICore.ThinkMode.Attack03 ); break;
			case AIEnemyBase.LotsBehavior.Attack04:	RequestThinkMode( App.AICore.ThinkMode.Attack04 ); break;
			case AIEnemyBase.LotsBehavior.Attack05:	RequestThinkMode( App.AICore.ThinkMode.Attack05 ); break;
			case AIEnemyBase.LotsBehavior.Attack06:	RequestThinkMode( App.AICore.ThinkMode.Attack06 ); break;
			case AIEnemyBase.LotsBehavior.Attack07:	RequestThinkMode( App.AICore.ThinkMode.Attack07 ); break;
			case AIEnemyBase.LotsBehavior.Attack08:	RequestThinkMode( App.AICore.ThinkMode.Attack08 ); break;
			case AIEnemyBase.LotsBehavior.Attack09:	RequestThinkMode( App.AICore.ThinkMode.Attack09 ); break;
			case AIEnemyBase.LotsBehavior.Attack10:	RequestThinkMode( App.AICore.ThinkMode.Attack10 ); break;
			case AIEnemyBase.LotsBehavior.Attack11:	RequestThinkMode( App.AICore.ThinkMode.Attack11 ); break;
			case AIEnemyBase.LotsBehavior.Attack12:	RequestThinkMode( App.AICore.ThinkMode.Attack12 ); break;
			case AIEnemyBase.LotsBehavior.Attack13:	RequestThinkMode( App.AICore.ThinkMode.Attack13 ); break;
			case AIEnemyBase.LotsBehavior.Attack14:	RequestThinkMode( App.AICore.ThinkMode.Attack14 ); break;
			case AIEnemyBase.LotsBehavior.Attack15:	RequestThinkMode( App.AICore.ThinkMode.Attack15 ); break;
			case AIEnemyBase.LotsBehavior.Attack16:	RequestThinkMode( App.AICore.ThinkMode.Attack16 ); break;
			}
		}

		/// <summary>
		/// １つのアクションを登録
		/// </summary>
		private	void	SetAIAction( DataTableEnemyAIBossAction.ID shingenActId, AIEnemyBossBase2.AIActBase<AIEnemyBossShingen> act )
		{
			// Stores the action under its boss-action ID. ThinkAICombHighJump later looks the
			// high-jump action up again by ID through AIActionList.TryGetValue.
			AIActionList[shingenActId]	=	act;
		}
		/// <summary>
		/// バージョンごとの全行動処理を登録
		/// </summary>
		protected override void InitializeAIActionList()
		{
			//	ボス戦移動系
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_SIDESTEP,					new AIActSideStep() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_BACKJUMP,					new AIActBackJump() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_HIGHJUMP,					new AIActHighJump() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_RECOVERY,					new AIActRecovery() );

			//	ボス戦攻撃系
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_MOW_L,					new AIActMowL() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_MOW_R,					new AIActMowR() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_STRIKE,					new AIActStrike() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_STRIKE_AIR,				new AIActStrikeAir() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_SWING,					new AIActSwing() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_KICK,						new AIActKick() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_HAMMER,					new AIActHammer() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_HAMMER_A3,				new AIActHammerA3() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_FU,						new AIActFu() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_RIN,						new AIActRin() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_KA,						new AIActKa() );
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_ZAN,						new AIActZan() );

			//	ゲーム開始バージョン
			SetAIAction( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_ENTER,						new AIActMoveEnter() );
		}
		/// <summary>
		/// ボスコンボの登録
		/// </summary>
		/// <param name="shingenCombId">ボスコンボＩＤ</param>
		/// <param name="think">コンボ思考</param>
		private void SetAICombo( DataTableEnemyAIBossAction.ID shingenCombId, ThinkAIActPlayerBase<AIEnemyBossShingen> think )
		{
			AIComboList[shingenCombId]  =	think;
		}
		/// <summary>
		/// バージョンごとの全コンボ行動処理を登録
		/// </summary>
		protected override void InitializeAICombinationList()
		{
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_SIDESTEP,		new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_SIDESTEP ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_BACKJUMP,		new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_BACKJUMP ) );
			// Only the high-jump combo uses a subclass, so it can set the jump target before
			// playing. Every other combo uses the generic player node for its own ID.
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_HIGHJUMP,		new ThinkAICombHighJump() );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_RECOVERY,		new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_RECOVERY ) );

			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR_STRIKE,		new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR_STRIKE ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR_SWING,		new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOW_LR_SWING ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE_AIR,			new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE_AIR ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE_AIR2_HAMMER,	new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_STRIKE_AIR2_HAMMER ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_SWING,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_SWING ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_KICK,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_KICK ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_HAMMER,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_HAMMER ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_HAMMER_A3,			new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_HAMMER_A3 ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_FU,					new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_FU ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_RIN,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_RIN ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_KA,					new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_KA ) );
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_ZAN,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_ZAN ) );

			// The entry combo is the one OnJointStruggleEventBattle2nd looks up and requests.
			SetAICombo(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_ENTER,				new ThinkAIActPlayerBase<AIEnemyBossShingen>(  DataTableEnemyAIBossAction.ID.SHINGEN_COMB_ENTER ) );
		}
		#region 立ち行動ノード
		/// <summary>
		/// 立ち行動ノード
		/// </summary>
		private class ThinkShingenWait : AIEnemyBossBase.ThinkWait
		{
			/// <summary>
			/// Gives access to this class's private members, such as m_latestRangeGroup and
			/// ValidateChangeAILevel, from the nested node.
			/// </summary>
			private AIEnemyBossShingen ShingenAI => ai as AIEnemyBossShingen;
			/// <summary>
			/// 思考開始
			/// </summary>
			/// <param name="entryCallback"></param>
			public override void OnEntry( System.Action<App.AICore.IThinkBase> entryCallback )
			{
				// Order on entry: base setup, the caller's callback, then the level check. Level
				// changes therefore take effect only when the boss returns to Wait.
				base.OnEntry( entryCallback );

				entryCallback?.Invoke( this );

				// This is the only caller of ValidateChangeAILevel shown, so HP-based level
				// changes wait until the next return to Wait.
				ShingenAI.ValidateChangeAILevel();
				ShingenAI.StartAuraEffect();
			}
			/// <summary>
			/// 思考更新
			/// </summary>
			/// <param name="deltaTime"></param>
			public override void OnUpdate( float deltaTime )
			{
				base.OnUpdate( deltaTime );

				//	アイドルシフトしていない
				if( ShingenAI.isIdleShift == false )
					return;

				//	攻撃ヒット専用行動中
				if( ShingenAI.IsInAfterAttackHitAct() )
					return;

				//　共闘ストラグル
				if( ShingenAI.jointStruggleController.DoProgress() )
					return;

				//	行動範囲フィールドになっていない
				if( ShingenAI.IsValidActiveRange() == false )
				{
					//	スポーン位置に戻る
					ShingenAI.IsFindTarget	=	false;
					// Leaving the allowed range clears IsFindTarget and walks the boss back to its
					// spawn point, so it must detect the player again before acting.
					ai.RequestThinkMode
					(	App.AICore.ThinkMode.Trace
					,	( t ) =>
						{
							if( t is AIEnemyBossBase.ThinkTrace think )
								think.targetPos	=	ShingenAI.spawnPosition;
						}
					);
					return;
				}

				//	ターゲットが見つかっていない
				if( ShingenAI.IsFindTarget == false )
				{
					//	範囲内にプレイヤーが入ったら見つかる
					if( ShingenAI.SearchIsWithIn( App.AICore.AIBase.info.targetList, 1.0f ) == true )
					{
						ShingenAI.IsFindTarget					=	true;
						// Turns on the look-at set up in AIInitialize once the player has been
						// found.
						ShingenAI.actor.secondaryAnimation.aimStart	=	true;
					}
					else
					{
						return;
					}
				}

				//	立ち行動の抽選
				LotsBehavior behavior	=	ai.CurrentAILotsBehavior( ShingenAI.PlayerDistance, out ShingenAI.m_latestRangeGroup );

				switch( ShingenAI.LatestRangeGroup )
				{
				// In the short range group, recovering from stun or ice overrides the lottery, and
				// a player to the side overrides it with Attack04.
				case AIRangeGroup.Short:
					//	範囲内でスタン解除していた
					if( ai.actor.parameter.isConditionRecoveredStun
					||	ai.actor.parameter.isConditionRecoveredIce )
					{
						// Attack05 is requested through the forced-evacuation path rather than the
						// normal request.
						ShingenAI.RequestThinkModeForceEvacuated( App.AICore.ThinkMode.Attack05 );	//	回避しざまに神速斬り
						return;
					}

					switch( ShingenAI.DirectionToPlayer )
					{
					// None, Forward and Back all keep the lottery result.
					case DirectionType.None:	ShingenAI.RequestThinkMode( behavior, ShingenAI.LatestRangeGroup );					break;
					case DirectionType.Forward:	ShingenAI.RequestThinkMode( behavior, ShingenAI.LatestRangeGroup );					break;//	正面攻撃
					case DirectionType.Back:	ShingenAI.RequestThinkMode( behavior, ShingenAI.LatestRangeGroup );					break;//	背面攻撃
					// Right and Left call the base request directly, so they skip the gank
					// behind-camera sidestep substitution in RequestThinkMode.
					case DirectionType.Right:	ai.RequestThinkMode( App.AICore.ThinkMode.Attack04 );								break;//	右側攻撃
					case DirectionType.Left:	ai.RequestThinkMode( App.AICore.ThinkMode.Attack04 );								break;//	左側攻撃
					}
					break;
				// Middle and Long always use the lottery result. Any other range group requests
				// nothing this frame.
				case AIRangeGroup.Middle:
				case AIRangeGroup.Long:
					ShingenAI.RequestThinkMode( behavior, ShingenAI.LatestRangeGroup );
					break;
				}
			}
			/// <summary>
			/// 思考終了
			/// </summary>
			public override void OnExit()
			{
				base.OnExit();
			}
		}
		#endregion
		#region 対面行動
		/// <summary>
		/// 対面行動
		/// </summary>
		private class ThinkConfrontShingen : App.AICore.ThinkBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// 行動
			/// </summary>
			public AIEnemyBase.LotsBehavior behavior { get; set; } = AIEnemyBase.LotsBehavior.MoveForward;
			/// <summary>
			/// 残りアクション時間
			/// </summary>
			public float actTimer { get; set; } = 0;
			/// <summary>
			/// 方向回転
			/// </summary>
			private float m_directionRotate = 0;

			/// <summary>
			/// Maximum turn rate toward the target, in degrees per second. For example, at
			/// deltaTime 1/60 the boss turns at most 1.25 degrees per frame.
			/// </summary>
			private const float	kRotationYAngle		=	75.0f;	//	振り向き速度

			private const DataTableAct.ID kMoveActionID = DataTableAct.ID.MOVE;
			/// <summary>
			/// 思考開始
			/// </summary>
			/// <param name="entryCallback"></param>
			public override void OnEntry( System.Action<App.AICore.IThinkBase> entryCallback )
			{
				// The callback runs before the switch, so values it sets on this node, such as
				// behavior and actTimer, are in place before they are read.
				entryCallback?.Invoke( this );

				ai.NavMeshSearchEnable( true );
				switch( behavior )
				{
				case LotsBehavior.MoveForward:	m_directionRotate	= 0;							break;
				// The side angle comes from MoveStep.CalcMoveSideAngleDeg.
				case LotsBehavior.MoveSide:		m_directionRotate	= App.AIEnemy.Utility.MoveStep.CalcMoveSideAngleDeg( ai );	break;
				case LotsBehavior.MoveBack:		m_directionRotate	= 180;							break;
				default:
					break;
				}
				if( actTimer <= 0 )
					actTimer	=	2.0f;

				ai.StartAuraEffect();
			}
			/// <summary>
			/// 思考更新
			/// </summary>
			/// <param name="deltaTime"></param>
			public override void OnUpdate( float deltaTime )
			{
				//	予兆待機
				if( localStateActive == 0 )
				{
					// The first update only starts the MOVE idle act and advances the local state.
					// Steering starts on the next update.
					ai.RequestIdleAct( kMoveActionID, false );
					RequestNextLocalState();
					return;
				}

				// If another act has replaced MOVE, Wait is requested. The rest of this update
				// still runs.
				if( ai.activeActID != kMoveActionID )
				{
					ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
				}

				// 回転
				var rotation = Quaternion.LookRotation( (ai.targetPosition - ai.myPosition).normalized, Vector3.up );
				ai.actor.transform.rotation = Quaternion.RotateTowards( ai.actor.transform.rotation, rotation, kRotationYAngle * deltaTime );

				//　回転してNavMesh更新
				var forwardVector	=	Quaternion.Euler( 0, m_directionRotate, 0 ) * ai.myForward;
				var searchPosition	=	ai.myPosition + forwardVector.normalized * deltaTime;

				ai.NavMeshSearch( ai.myPosition, searchPosition );
				// Only a straight-ahead move (angle 0) feeds the NavMesh next position back into
				// movement. Side and back moves leave actParameter untouched here.
				if( ai.NavMeshSearchNextPosition( out var nextPosition ) == true && Mathf.Approximately( m_directionRotate, 0.0f ) == true )
				{
					forwardVector	=	nextPosition - ai.myPosition;
					// The next-position offset is converted into the boss's local frame (x =
					// right, z = forward) and normalized for the move act's blend parameter.
					var velocity	=	new Vector3
										(
											Vector3.Dot( forwardVector, ai.myRight )
										,	0
										,	Vector3.Dot( forwardVector, ai.myForward )
										).normalized;
					// Blends toward the new direction at 5 * deltaTime per frame, so the blend
					// parameter changes gradually instead of snapping.
					velocity	=	Vector3.Lerp( ai.actor.actPlayback.actParameter, velocity, 5 * deltaTime );
					ai.actor.actPlayback.SetActParameter( in velocity );
				}
				else
				{
					//	進行方向が有限の場合
					if( Mathf.Approximately( m_directionRotate, 0.0f ) ==  false )
					{
						// For side and back moves, an expired timer ends the node immediately,
						// without the facing check used further down.
						if( actTimer <= 0 )
						{
							ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
							return;
						}
					}
				}

				//	アクション時間が経過
				actTimer	-=	deltaTime;

				//	アクション変更
				if
				(	actTimer <= 0
				&&	Mathf.Abs( Quaternion.Dot( ai.actor.transform.rotation, rotation ) ) > 0.95f
				)
				{
					ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
				}
			}
			/// <summary>
			/// 思考終了
			/// </summary>
			public override void OnExit()
			{
				// NavMesh search is switched off again because OnEntry switched it on.
				ai.NavMeshSearchEnable( false );
				return;
			}
		}
		#endregion
		#region サイドステップ行動
		/// <summary>
		/// サイドステップ行動
		/// </summary>
		private class AIActSideStep : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// Distance ahead, along the current move parameter, at which the NavMesh is probed
			/// each frame.
			/// </summary>
			private const float		kTargetLength	=	0.5f;
			private bool			m_isMoveRight	=	true;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActSideStep() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_SIDESTEP, AIEnemyBossBase2.IAIAction.ActionType.Idle ) {}
			public override void OnEntry()
			{
				ai.NavMeshSearchEnable( true );
				// Decided once on entry from the sign of the player direction along targetRight.
				// It is not re-evaluated during the step.
				m_isMoveRight	=	Vector3.Dot( ai.DirectionPlaneToPlayer.normalized, ai.targetRight ) > 0;
			}

			public override void OnUpdate( float deltaTime )
			{
				// When not moving right, the action switches to the second act in its list, unless
				// that act is already playing.
				if( m_isMoveRight == false && ai.activeActID != actIdArray[1] )
					ai.RequestIdleAct( actIdArray[1], false );

				var	searchPosition		=	ai.myPosition + ai.actor.actPlayback.actParameter.normalized * kTargetLength;

				ai.NavMeshSearch( ai.myPosition, searchPosition );
				// The sidestep ends, and Wait is requested, as soon as the NavMesh gives no next
				// position ahead.
				if( ai.NavMeshSearchNextPosition( out var nextPosition ) == false )
				{
					ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
				}
			}

			public override void OnExit()
			{
				// The move blend parameter is zeroed so the sidestep direction does not carry into
				// the next act.
				ai.NavMeshSearchEnable( false );
				var zero	=	Vector3.zero;
				ai.actor.actPlayback.SetActParameter( in zero );
			}
		}
		#endregion
		#region バックジャンプ行動
		/// <summary>
		/// バックジャンプ行動
		/// </summary>
		private class AIActBackJump : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// Indices into actIdArray for the four phases of the jump. OnUpdate branches on
			/// whichever phase act is active.
			/// </summary>
			private const int		kJumpStartIdIndex	=	0;
			private const int		kJumpRaiseIdIndex	=	1;
			private const int		kFallIdIndex		=	2;
			private const int		kLandingIdIndex		=	3;
			private const float		kSearchTargetLength	=	0.5f;
			private const float		kJumpForceDefault	=	5.0f;
			private float			m_searchHeight;
			private float			m_moveValue;
			private float			m_jumpForce;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActBackJump() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_BACKJUMP, AIEnemyBossBase2.IAIAction.ActionType.Idle ) {}
			public override void OnEntry()
			{
				ai.NavMeshSearchEnable( true );
				m_searchHeight		=	ai.myPosition.y;
				// Travel distance and launch speed come from the range group stored by the last
				// Wait lottery. A launch speed of zero or less falls back to kJumpForceDefault.
				var		rangeParam	=	ai.RangeParameter( ai.LatestRangeGroup );
				m_moveValue			=	rangeParam.BackParams[0];
				m_jumpForce			=	rangeParam.BackParams[1];
				if( m_jumpForce <= 0 )	m_jumpForce	=	kJumpForceDefault;
			}

			public override void OnUpdate( float deltaTime )
			{
				if( ai.activeActID == actIdArray[kJumpStartIdIndex] )
				{
					var rotation = Quaternion.LookRotation( ai.DirectionPlaneToPlayer.normalized, Vector3.up );
					// During the take-off act, the boss turns toward the player at up to 720
					// degrees per second.
					ai.actor.transform.rotation = Quaternion.RotateTowards( ai.actor.transform.rotation, rotation, ( 360 * 2 ) * deltaTime );
				}
				else if( ai.activeActID == actIdArray[kJumpRaiseIdIndex] )
				{
					// On the first frame of the rise act, the whole launch velocity is set at
					// once.
					if( Mathf.Approximately( (float)ai.actor.actPlayback.actTime, 0 ) == true )
					{
						var gravity				=	Mathf.Abs( Physics.gravity.y ) * ai.actor.controller.mulGravity;
						// Time to rise and come back to launch height is 2v/g. Example: v 5 and g
						// 9.81 give about 1.02 s, so a 4-unit move gives about 3.9 units/s
						// backward.
						var time				=	2.0f * m_jumpForce / gravity;
						var velocity			=	-ai.myForward * m_moveValue / time;
						ai.actor.actPlayback.actVelocity	=	velocity + Vector3.up * m_jumpForce;
					}
					else
					{
						var velocity	=	ai.actor.actPlayback.actVelocity;
						// Later frames apply gravity by hand. When vertical speed reaches zero, it
						// is clamped and the fall act is requested. This method does not change
						// velocity while the fall act plays, so the horizontal part keeps applying
						// until landing.
						velocity.y		-=	Mathf.Abs( Physics.gravity.y ) * ai.actor.controller.mulGravity * deltaTime;
						if( velocity.y <= 0 )
						{
							velocity.y	=	0;
							//	落下アニメーション
							ai.RequestIdleAct( actIdArray[kFallIdIndex]	, false );
						}
						ai.actor.actPlayback.actVelocity	=	velocity;
					}
				}
				else if( ai.activeActID == actIdArray[kLandingIdIndex] )
				{
					// Landing stops all act movement.
					ai.actor.actPlayback.actVelocity		=	Vector3.zero;
				}
			}

			public override void OnExit()
			{
				ai.NavMeshSearchEnable( false );
				ai.actor.actPlayback.actVelocity	=	Vector3.zero;
			}
		}
		#endregion
		#region 上ジャンプ行動
		/// <summary>
		/// 上ジャンプ行動
		/// </summary>
		private class AIActHighJump : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private const int		kJumpIdIndex		=	0;
			/// <summary>
			/// The launch velocity is applied once, 3/36 of a second after the jump act becomes
			/// active. OnEntry resets the timer, so each new entry gets a new launch.
			/// </summary>
			private const float		kDelayTime			=	3.0f / 36.0f;
			private float			delayTimer			=	0;
			/// <summary>
			/// 行動目標
			/// </summary>
			public Vector3 TargetPosition { get; set; } = Vector3.zero;
			/// <summary>
			/// ジャンプ高さ
			/// </summary>
			public float JumpHeight { get; set; } = 5f;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActHighJump() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_HIGHJUMP, AIEnemyBossBase2.IAIAction.ActionType.Idle ) {}

			public override void OnEntry()
			{
				delayTimer	=	0;
			}

			public override void OnUpdate( float deltaTime )
			{
				if( ai.activeActID == actIdArray[ kJumpIdIndex ] )
				{
					if( delayTimer < kDelayTime )
					{
						delayTimer += deltaTime;
						if( delayTimer >= kDelayTime )
						{
							ApplyInitialVelocity();
						}
					}
				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}

			private void ApplyInitialVelocity()
			{
				// Launch is solved as a ballistic arc. The peak height is JumpHeight plus any rise
				// needed to reach a higher target, and the initial upward speed is
				// sqrt(2·g·height).
				var distanceVector		=	TargetPosition - ai.myPosition;
				var horizontalDistance	=	Vector3.ProjectOnPlane( distanceVector, Vector3.up ).magnitude;
				var verticalDistance	=	-distanceVector.y;
				float	maxHeight		=	JumpHeight;
				//	プレイヤーが高い位置にいる場合
				if( distanceVector.y > 0 )
					maxHeight			+=	distanceVector.y;
				var	gravity				=	Mathf.Abs( Physics.gravity.y * ai.actor.controller.mulGravity );
				//	ジャンプの初速度の計算
				var	raiseVelocity		=	Mathf.Sqrt( 2 * gravity * maxHeight );
				//	ジャンプ中の滞空時間の算出
				var	flightTime			=	( raiseVelocity + Mathf.Sqrt( Mathf.Pow( raiseVelocity, 2 ) + 2 * gravity * verticalDistance ) ) / gravity;
				//	ジャンプベクトルの算出
				var	velocity			=	flightTime > 0 ? ai.myForward * horizontalDistance / flightTime : Vector3.zero;
				velocity.y				=	raiseVelocity;

				ai.actor.actPlayback.actVelocity = velocity;
			}
		}
		#endregion
		#region 回復行動
		/// <summary>
		/// 回復行動
		/// </summary>
		private class AIActRecovery : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActRecovery() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_RECOVERY, AIEnemyBossBase2.IAIAction.ActionType.Idle ) {}
			/// <summary>
			/// All three hooks are empty. This action adds nothing beyond the ID and Idle type
			/// passed to the base constructor.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnExit()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}
		}
		#endregion
		#region 薙ぎ払い行動
		/// <summary>
		/// 薙ぎ払い行動
		/// </summary>
		private class AIActMowL : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActMowL() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_MOW_L, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			/// <summary>
			/// These hooks are empty, so the action adds nothing beyond the ID and Attack type
			/// given to its base.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		/// <summary>
		/// 薙ぎ払い行動
		/// </summary>
		private class AIActMowR : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActMowR() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_MOW_R, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			/// <summary>
			/// Empty hooks, the same as AIActMowL, but with the right-hand mow ID.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		#region 突き行動
		/// <summary>
		/// 突き行動
		/// </summary>
		private class AIActStrike : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActStrike() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_STRIKE, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			/// <summary>
			/// Empty hooks. Only the ID and Attack type passed to the base matter.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		/// <summary>
		/// 空中突き行動
		/// </summary>
		private class AIActStrikeAir : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private const int		kMoveIdIndex		=	1;
			/// <summary>
			/// The forward push is allowed only between frames 9 and 36 of act time. Dividing by
			/// UnitFrameRate converts those frames to seconds, and the window lasts 27 frames.
			/// </summary>
			private const float		kMoveTimeBegin		=	9f / ConstSettings.UnitFrameRate;
			private const float		kMoveTimeEnd		=	36f / ConstSettings.UnitFrameRate;
			private const float		kMoveTimeLength		=	kMoveTimeEnd - kMoveTimeBegin;
			private float			m_previousActTime;
			private float			m_moveValue;
			private const float		kJumpWeight			=	3.5f;
			private bool IsWithinMoveTime => ai.actor.actPlayback.actTime >= kMoveTimeBegin && ai.actor.actPlayback.actTime < kMoveTimeEnd;
			/// <summary>
			/// True on every frame inside the window where actTime has advanced past the last
			/// recorded value, so the velocity below is reassigned on those frames.
			/// </summary>
			private bool IsStartMoveFrame => m_previousActTime < ai.actor.actPlayback.actTime && IsWithinMoveTime;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActStrikeAir( DataTableEnemyAIBossAction.ID strikeAirId = DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_STRIKE_AIR ) : base( strikeAirId, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}

			public override void OnEntry()
			{
				var rangeParam	=	ai.RangeParameter( ai.LatestRangeGroup );
				// Push distance comes from Attack04Params[0] for the range group stored by the
				// last lottery.
				m_moveValue = rangeParam.Attack04Params[0];
			}

			public override void OnUpdate( float deltaTime )
			{
				// Outside the window, any act velocity is cleared, whichever act is playing.
				if( IsWithinMoveTime == false )
				{
					ai.actor.actPlayback.actVelocity = Vector3.zero;
				}

				if( ai.activeActID == actIdArray[ kMoveIdIndex ] )
				{
					//	ちょうど移動時間になった
					if( IsStartMoveFrame )
					{
						//  距離より移動距離が大きい場合は移動距離を差し替える
						if( ai.PlayerDistanceSqr < m_moveValue * m_moveValue )
						{
							m_moveValue = ai.PlayerDistance;
						}
						// Spreads the distance evenly over the window: 6 units gives 6 ·
						// UnitFrameRate / 27 per second forward, plus a constant upward 3.5.
						ai.actor.actPlayback.actVelocity = ( m_moveValue / kMoveTimeLength ) * ai.myForward + Vector3.up * kJumpWeight;
					}

					m_previousActTime = (float)ai.actor.actPlayback.actTime;
				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;
				m_moveValue	= 0;
			}
		}
		#endregion
		#region スウィング行動
		/// <summary>
		/// スウィング行動
		/// </summary>
		private class AIActSwing : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private float			m_moveSpeed;
			private float			m_stunTime;
			private const int		kSwingIdIndex	=	1;
			private const int		kStunIdIndex	=	2;
			private const int		kEndIdIndex		=	3;
			private const float		kMoveTimeBegin	=	9f / ConstSettings.UnitFrameRate;
			/// <summary>
			/// The window ends at a fixed 2 seconds, unlike its frame-based start.
			/// </summary>
			private const float		kMoveTimeEnd	=	2.0f;
			private bool IsWithinMoveTime => ai.actor.actPlayback.actTime >= kMoveTimeBegin && ai.actor.actPlayback.actTime < kMoveTimeEnd;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActSwing() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_SWING, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			public override void OnEntry()
			{
				var rangeParam		=	ai.RangeParameter( ai.LatestRangeGroup );
				// Attack05Params[0] is the forward speed during the swing, and Attack05Params[1]
				// is how long the stun act lasts before the follow-up.
				m_moveSpeed			=	rangeParam.Attack05Params[0];
				m_stunTime			=	rangeParam.Attack05Params[1];
			}

			public override void OnUpdate( float deltaTime )
			{
				if( ai.activeActID == actIdArray[ kSwingIdIndex ] )
				{
					if( IsWithinMoveTime == true )
					{
						var velocity	=	ai.actor.actPlayback.actVelocity;
						// Speed eases toward forward · m_moveSpeed by a 3 · deltaTime fraction per
						// frame. Outside the window it decays toward zero at 16 · deltaTime.
						velocity		=	Vector3.Lerp( velocity, ai.myForward * m_moveSpeed, 3.0f * deltaTime );
						ai.actor.actPlayback.actVelocity	=	velocity;
					}
					else
					{
						var velocity	=	ai.actor.actPlayback.actVelocity;
						velocity		=	Vector3.Lerp( velocity, Vector3.zero, 16.0f * deltaTime );
						ai.actor.actPlayback.actVelocity	=	velocity;
					}
				}
				else if( ai.activeActID == actIdArray[ kStunIdIndex ] )
				{
					// Counts down only while the stun act plays. At zero or below, the end act is
					// requested as the follow-up strike.
					m_stunTime	-=	deltaTime;
					if( m_stunTime <= 0 )
					{
						// もう一回切り下ろし
						ai.RequestAttackAct( actIdArray[ kEndIdIndex ] );
					}
				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}
		}
		#endregion
		#region キック行動
		/// <summary>
		/// キック行動
		/// </summary>
		private class AIActKick : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private const int		kJumpIdIndex	=	1;
			private const int		kKickIdIndex	=	2;
			private const int		kLandingIdIndex	=	3;
			private const float		kRaiseTime		=	0.5f;
			private float			m_moveValue;
			private float			m_moveSpeed;
			/// <summary>
			/// Time spent in the kick act: distance divided by speed. A speed of zero or less gives
			/// 0, so the landing request happens on the first kick frame.
			/// </summary>
			private float MoveTime => m_moveSpeed <= 0 ? 0 : m_moveValue / m_moveSpeed;
			/// <summary>
			/// Target downward speed during the kick, half of gravity's magnitude (about −4.9 with
			/// standard gravity).
			/// </summary>
			private float kKickFallSpeed => -Mathf.Abs( Physics.gravity.y ) / 2.0f;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActKick() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_KICK, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}

			public override void OnEntry()
			{
				var rangeParam			=	ai.RangeParameter( ai.LatestRangeGroup );
				// Index 1 holds the kick distance and index 0 the kick speed, in the opposite
				// order to the other actions' parameter reads.
				m_moveValue				=	rangeParam.Attack06Params[1];
				m_moveSpeed				=	rangeParam.Attack06Params[0];
			}

			public override void OnUpdate( float deltaTime )
			{
				if( ai.activeActID == actIdArray[ kJumpIdIndex ] )
				{
					if( Mathf.Approximately( (float)ai.actor.actPlayback.actTime, 0 ) == true )
					{
						// Launch speed that gives height h after kRaiseTime under gravity, where h
						// is 80% of the drop at kKickFallSpeed over MoveTime. Example: distance 8
						// and speed 16 give MoveTime 0.5, h ≈ 1.96 and v ≈ (1.96 + 1.23) / 0.5 ≈
						// 6.4.
						var	velocity	=	( Mathf.Abs( kKickFallSpeed ) * MoveTime * 0.8f + 0.5f * Mathf.Abs( Physics.gravity.y ) * Mathf.Pow( kRaiseTime, 2 ) ) / kRaiseTime;
						ai.actor.actPlayback.actVelocity	=	Vector3.up * velocity;
					}
					else
					{
						var	velocity	=	ai.actor.actPlayback.actVelocity;
						// Gravity reduces vertical speed, and the clamp holds it at zero at the
						// apex instead of letting it turn into a fall during the jump act.
						velocity.y		=	Mathf.Clamp( velocity.y - Mathf.Abs( Physics.gravity.y ) * deltaTime, 0, velocity.y );
						ai.actor.actPlayback.actVelocity	=	velocity;
					}
				}
				else if( ai.activeActID == actIdArray[ kKickIdIndex ] )
				{
					var	velocity	=	ai.actor.actPlayback.actVelocity;
					if( Mathf.Approximately( (float)ai.actor.actPlayback.actTime, 0 ) == true )
					{
						velocity.y	=	0;
						// On the first kick frame, the velocity is replaced by straight forward
						// motion at kick speed.
						velocity	=	ai.myForward * m_moveSpeed;
					}

					// Vertical speed eases toward kKickFallSpeed, so the kick curves downward
					// while moving forward.
					velocity.y		=	Mathf.Lerp( velocity.y, kKickFallSpeed, 3.0f * deltaTime );

					//	着地タイミングを計算
					ai.actor.actPlayback.actVelocity	=	velocity;
					// Landing is triggered by elapsed kick time rather than ground contact, so
					// distance and speed decide where the kick ends.
					if( ai.actor.actPlayback.actTime >= MoveTime )
					{
						ai.RequestAttackAct( actIdArray[ kLandingIdIndex ] );
					}
				}
				else
				{
					//	残りは減速して移動を止める
					var	velocity	=	ai.actor.actPlayback.actVelocity;
							// Any other act, landing included, slows the remaining velocity at 8 ·
							// deltaTime per frame.
							velocity	=	Vector3.Lerp( velocity, Vector3.zero, 8.0f * deltaTime );
					ai.actor.actPlayback.actVelocity	=	velocity;
				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}
		}
		#endregion
		#region 振り下ろし行動
		/// <summary>
		/// 振り下ろし行動
		/// </summary>
		private class AIActHammer : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private const int		kJumpIdIndex	=	1;
			/// <summary>
			/// Movement starts 5 frames into the jump act. Dividing by UnitFrameRate turns frames
			/// into seconds.
			/// </summary>
			private const float		kJumpDelay		=	5.0f / ConstSettings.UnitFrameRate;
			/// <summary>
			/// Protected so AIActHammerA3 inherits the same field. It is set from Attack07Params[0]
			/// on entry.
			/// </summary>
			protected float			m_moveLengthMax;
			private Vector3 m_targetPosition		=	Vector3.zero;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActHammer( DataTableEnemyAIBossAction.ID hammerId = DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_HAMMER ) : base( hammerId, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}

			public override void OnEntry()
			{
				var	rangeParam		=	ai.RangeParameter( ai.LatestRangeGroup );
				m_moveLengthMax		=	rangeParam.Attack07Params[0];
			}

			public override void OnUpdate( float deltaTime )
			{
				if( ai.activeActID == actIdArray[ kJumpIdIndex ] )
				{
					// The landing point is fixed on the first jump frame, along the facing, at the
					// player distance capped by m_moveLengthMax.
					if( Mathf.Approximately( (float)ai.actor.actPlayback.actTime, 0 ) == true )
					{
						if( ai.PlayerDistanceSqr > m_moveLengthMax * m_moveLengthMax )
						{
							//  最大移動距離を超えている場合は、最大移動距離で設定する
							m_targetPosition = ai.myPosition + ( ai.myForward * m_moveLengthMax );
						}
						else
						{
							//	プレイヤーの距離が移動距離より小さい場合は、プレイヤーの距離を設定
							m_targetPosition = ai.myPosition + ( ai.myForward * ai.PlayerDistance );
						}
					}

					if( ai.actor.actPlayback.actTime >= kJumpDelay )
					{
						// Speed is three times the remaining horizontal gap, so the approach slows
						// as it closes in: 6 units left gives 18 units/s, and 1 unit gives 3.
						ai.actor.actPlayback.actVelocity = Vector3.ProjectOnPlane( m_targetPosition - ai.myPosition, Vector3.up ) * 3.0f;
					}
				}
				else
				{
					// Every act other than the jump stands still.
					ai.actor.actPlayback.actVelocity = Vector3.zero;
				}
			}

			public override void OnExit()
			{
				ai.actor.actPlayback.actVelocity = Vector3.zero;
			}
		}
		/// <summary>
		/// A3専用の振り下ろし攻撃
		/// </summary>
		private class AIActHammerA3 : AIEnemyBossShingen.AIActHammer
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActHammerA3() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_HAMMER_A3 ) {}
			/// <summary>
			/// Only calls the base entry, so it behaves exactly like AIActHammer apart from its
			/// action ID.
			/// </summary>
			public override void OnEntry()
			{
				base.OnEntry();
			}
		}
		#endregion
		#region 風攻撃
		/// <summary>
		/// 風攻撃
		/// </summary>
		private class AIActFu : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActFu() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_FU, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			/// <summary>
			/// Empty hooks. Only the ID and Attack type given to the base matter.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		#region 林
		/// <summary>
		/// 林攻撃
		/// </summary>
		private class AIActRin : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private bool				m_isCreated;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActRin() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_RIN, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			public override void OnEntry()
			{
				m_isCreated	=	false;
			}

			public override void OnUpdate( float deltaTime )
			{
				// Spawns one gimmick each time the act enters InnerState01. Leaving that state
				// clears the flag, so a later entry into it spawns again.
				if( m_isCreated == false && ai.actor.actPlayback.isState( ActPlaybackState.State.InnerState01 ) == true )
				{
					// The spawn is not awaited. The flag is set in the same frame, so the next
					// update does not start a second spawn while this one is still pending.
					CreateGimmick().Forget();
					m_isCreated	=	true;
				}
				else if( ai.actor.actPlayback.isState( ActPlaybackState.State.InnerState01 ) == false )
				{
					m_isCreated	=	false;
				}
			}

			public override void OnExit()
			{
			}

			private async UniTaskVoid CreateGimmick()
			{
				var	setting					=	new ActPlaybackGimmickSpwan.GimmickSpwanParameter();
				setting.Initialize();
				setting.gimmickActorID		=	DataTableActor.ID.GIMMICK_ENMY_006;
				setting.boneID				=	DataTableBoneCollection.ID.ROOT_POSITION;
				setting.worldGimmick		=	true;
				// The offset is the unnormalized horizontal vector to the player, so its length
				// equals the horizontal distance. The rotation is the negation of the boss's local
				// Euler angles.
				setting.boneOffsetPosition	=	ai.DirectionPlaneToPlayer;
				setting.boneEulerAngle		=	-ai.actor.transform.localEulerAngles;

				var	gimmick		=	await ActPlaybackGimmickSpwan.Create( ai.actor, setting );
						// Scaling is applied only after Create completes, to the returned gimmick.
						gimmick.transform.localScale
									=	Vector3.one * 2.0f;
			}
		}
		#endregion
		#region 花
		/// <summary>
		/// 花攻撃
		/// </summary>
		private class AIActKa : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActKa() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_KA, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			/// <summary>
			/// Empty hooks. Only the ID and Attack type given to the base matter.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		#region 斬
		/// <summary>
		/// 斬
		/// </summary>
		private class AIActZan : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			private bool				m_isRequestedSummon;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActZan() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_ATTACK_ZAN, AIEnemyBossBase2.IAIAction.ActionType.Attack ) {}
			public override void OnEntry()
			{
				m_isRequestedSummon			=	false;
				// The wave is chosen once per entry and stored on the AI. A negative value means
				// no summon.
				ai.requestSummonWave		=	ai.getSummonWave();
			}

			public override void OnUpdate( float deltaTime )
			{
				// Exactly one summon attempt per entry: the flag is set even when there is no wave
				// to call.
				if( m_isRequestedSummon == false )
				{
					//ここで召喚
					if( ai.requestSummonWave >= 0 )
					{
						ai.CallSummonTask( ai, ai.requestSummonWave, actIdArray );
					}
					m_isRequestedSummon		=	true;
				}
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		#region 立ち会い行動
		/// <summary>
		/// 立ち会い行動
		/// </summary>
		private class AIActMoveEnter : AIEnemyBossBase2.AIActBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public AIActMoveEnter() : base( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_ENTER, AIEnemyBossBase2.IAIAction.ActionType.Idle ) {}
			/// <summary>
			/// Empty hooks. Only the ID and Idle type given to the base matter.
			/// </summary>
			public override void OnEntry()
			{
			}

			public override void OnUpdate( float deltaTime )
			{
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		#region 高度なジャンプ
		/// <summary>
		/// 高度なジャンプの行動
		/// </summary>
		public class ThinkAICombHighJump : AIEnemyBossBase2.ThinkAIActPlayerBase<AIEnemyBossShingen>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public ThinkAICombHighJump() : base( DataTableEnemyAIBossAction.ID.SHINGEN_COMB_MOVE_HIGHJUMP ) {}
			public override void OnEntry( System.Action<App.AICore.IThinkBase> entryCallback )
			{
				// The base entry runs before the target is written. AIActHighJump reads
				// TargetPosition only when its launch delay has passed.
				base.OnEntry( entryCallback );

				//	プレイヤー位置 + カメラ前置き方向
				if( ai.AIActionList.TryGetValue( DataTableEnemyAIBossAction.ID.SHINGEN_ACT_MOVE_HIGHJUMP, out var highJumpAction ) )
				{
					( highJumpAction as AIActHighJump ).TargetPosition	=	ai.targetPosition + App.AICore.AIBase.info.camraXZPlaneFoward * 10.0f;
					( highJumpAction as AIActHighJump ).JumpHeight		=	0;
				}
			}
		}
		#endregion
	}
}
