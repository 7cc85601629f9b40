/*
 * Holds an enemy actor's combat and display state. Hit points, attack, rewards and defense ratios
 * come from a chain of difficulty table entries, interpolated at the enemy's effective level.
 * IActorParameter.Initialize stores the actor and computes difficultyParameter once.
 * IEnemyParameter.Initialize and IBattleOffenseParameter.Initialize copy from that cached struct,
 * so they must run after it. IBattleDefenseParameter.Update refills the four condition gauges,
 * refreshes the defense ratios and applies burning damage while the fire gauge is empty.
 * IDetailEffect.Update follows the same rules as the buddy version to turn the hp, damage, dirt,
 * wet and sweat gauges into secondary-animation states.
 */
using System.Diagnostics;
using App.ActorCartridge;
using UnityEngine;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;

namespace App
{
    //================================================================================From IActorParameter
    [System.Serializable]
    public class ParameterCollectionEnemy 
        : IEnemyParameter
        , IBattleOffenseParameter
        , IBattleDefenseParameter
		, IActorParameter
		, IDetailEffect
    {
        #region Field
        //================================================================================
        [SerializeField] RatioParameter m_hp = new RatioParameter();
        /// <summary>
        /// IActorParameter.Initialize always sets this up with 1.0; the difficulty hit points go
        /// into m_hp instead.
        /// </summary>
        [SerializeField] RatioParameter m_hpMax = new RatioParameter();

        /// <summary>
        /// IEnemyParameter.Initialize fills money and affection from the cached difficulty values.
        /// </summary>
        [SerializeField] int m_money;
        [SerializeField] int m_affection;
        /// <summary>
        /// Each condition gauge starts at 100 and gets its own zero-keep time from Constants in
        /// IBattleDefenseParameter.Initialize.
        /// </summary>
        [SerializeField] RecoveryParameter m_conditionStun = new RecoveryParameter();
        [SerializeField] RecoveryParameter m_conditionFire = new RecoveryParameter();
        [SerializeField] RecoveryParameter m_conditionIce = new RecoveryParameter();
        [SerializeField] RecoveryParameter m_conditionElectric = new RecoveryParameter();
        /// <summary>
        /// Every IBattleDefenseParameter.Update overwrites these from difficultyParameter, rather
        /// than setting them once at initialization.
        /// </summary>
        [SerializeField] private float m_defenseStunRatio;
		[SerializeField] private float m_defenseFireRatio;
		[SerializeField] private float m_defenseIceRatio;
		[SerializeField] private float m_defenseElectricRatio;
		/// <summary>
		/// IBattleOffenseParameter.Initialize copies the attack values from the cached difficulty
		/// struct.
		/// </summary>
		[SerializeField] private float m_attack;
		[SerializeField] private float m_attackPhysics;
		[SerializeField] private float m_attackSkillRatio;
		[SerializeField] private float m_attackPhysicsSkillRatio;
		[SerializeField] private float m_attackStun;
		[SerializeField] private float m_attackFire;
		[SerializeField] private float m_attackIce;
		[SerializeField] private float m_attackElectric;
		[SerializeField] private bool m_fakeStun;
		[SerializeField] private bool m_forceSuperArmor;

		/// <summary>
		/// These four gauges belong to IDetailEffect, and IDetailEffect.ReStartInitialize resets
		/// them together.
		/// </summary>
		[SerializeField] RatioParameter m_damage = new RatioParameter();
		[SerializeField] RatioParameter m_dirt = new RatioParameter();
		[SerializeField] RecoveryParameter m_wet = new RecoveryParameter();
		[SerializeField] RatioParameter m_sweatTimer = new RatioParameter();

		public RatioParameter dirt { get { return m_dirt; } }
		public RatioParameter damage { get { return m_damage; } }
		public RecoveryParameter wet { get { return m_wet; } }
		public RatioParameter sweatTimer { get { return m_sweatTimer; } }
		
		//========================================
		#endregion
		
		struct DifficultyParameterEnemy
		{
			/// <summary>
			/// Holds one resolved set of difficulty values, built either from a single table entry
			/// or by interpolating between two linked entries.
			/// </summary>
			public float attack;
			public float attackPhysics;
			public float hitPoint;
			public int money;
			public int affection;
			public float attackStunPoint;
			public float attackFirePoint;
			public float attackIcePoint;
			public float attackElectricPoint;
			public float defenseStunRatio;
			public float defenseFireRatio;
			public float defenseIceRatio;
			public float defenseElectricRatio;
			
			/// <summary>
			/// Arguments follow the field order; GetDifficultyParameter passes each entry's
			/// attackPhysicsPoint as attackPhysics.
			/// </summary>
			public DifficultyParameterEnemy( float attack, float attackPhysics, float hitPoint, int money, int affection, float attackStunPoint, float attackFirePoint, float attackIcePoint, float attackElectricPoint,
			                          float defenseStunRatio, float defenseFireRatio, float defenseIceRatio, float defenseElectricRatio )
			{
				this.attack = attack;
				this.attackPhysics = attackPhysics;
				this.hitPoint = hitPoint;
				this.money = money;
				this.affection = affection;
				this.attackStunPoint = attackStunPoint;
				this.attackFirePoint = attackFirePoint;
				this.attackIcePoint = attackIcePoint;
				this.attackElectricPoint = attackElectricPoint;
				this.defenseStunRatio = defenseStunRatio;
				this.defenseFireRatio = defenseFireRatio;
				this.defenseIceRatio = defenseIceRatio;
				this.defenseElectricRatio = defenseElectricRatio;
			}

			/// <summary>
			/// Because of the Conditional attribute, calls to Puts are compiled away unless
			/// APP_DEBUG is defined.
			/// </summary>
			[Conditional("APP_DEBUG")]
			public void Puts( string name )
			{
			}
		}

		/// <summary>
		/// Caps the effective level. The cap is applied only inside the branch for actors that have
		/// layout parameters.
		/// </summary>
		const int kEnemyLevelMax = 99;
		const float kDamage = 100.0f;
		const float kWet = 100.0f;
		const float kWetTimer = 60.0f;
		const float kSweatTime = 300.0f;
		/// <summary>
		/// These bands are shared by the hp, damage and dirt ratios. A ratio strictly above 2/3 is
		/// the top band, strictly above 1/3 the middle band, and anything else the bottom band.
		/// </summary>
		const float kHpRatioLow = 0.6666667f;
		const float kHpRatioHight = 0.33333334f;

		#region IActorParameter
		//================================================================================
		///* @brief   初期化
		// * @param   w_actor  アクター
		// * @param   w_data  キャラクターパラメータの情報
		// */
		void IActorParameter.Initialize(Actor actor, in DataTableActorParameter.DataPack data)
		{
			this.actor = actor;
			// Computed once and cached. The other Initialize methods and every defense Update read
			// this copy, and a restart does not recompute it.
			difficultyParameter = GetDifficultyParameter();
            m_hp.Initialize(difficultyParameter.hitPoint);
            m_hpMax.Initialize(1.0f);
		}
        #endregion

        #region IEnemyParameter
        //================================================================================
        ///* @brief   初期化
        // * @param   w_data  キャラクターパラメータの情報
        // */
        void IEnemyParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
			
			// This reads the struct cached by IActorParameter.Initialize. Called before that, it
			// would copy the default zeros of an unset struct.
			m_money = difficultyParameter.money;
			m_affection = difficultyParameter.affection;
        }

		public float attack { get { return m_attack; } }
		public float attackPhysics { get { return m_attackPhysics; } }
		public float attackStun { get { return m_attackStun; } }
		public float attackFire { get { return m_attackFire; } }
		public float attackIce { get { return m_attackIce; } }
		public float attackElectric { get { return m_attackElectric; } }
        #endregion

        #region IBattleOffenseParameter
        //================================================================================
        ///* @brief   初期化
        // * @param   w_data  キャラクターパラメータの情報
        // */
        void IBattleOffenseParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
			// The attack values also depend on IActorParameter.Initialize having run first;
			// otherwise they are all zero.
			m_attack = difficultyParameter.attack;
			m_attackPhysics = difficultyParameter.attackPhysics;
			m_attackStun = difficultyParameter.attackStunPoint;
			m_attackFire = difficultyParameter.attackFirePoint;
			m_attackIce = difficultyParameter.attackIcePoint;
			m_attackElectric = difficultyParameter.attackElectricPoint;
        }
		//================================================================================
		#endregion

		#region IBattleDefenseParameter
		//================================================================================
		///* @brief   初期化
		// * @param   w_data  キャラクターパラメータの情報
		// */
		void IBattleDefenseParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
			m_conditionStun.Initialize( 100.0f );
			m_conditionFire.Initialize( 100.0f );
			m_conditionIce.Initialize( 100.0f );
			m_conditionElectric.Initialize( 100.0f );

			// The zero-keep times come from Constants per condition. The buddy version does not
			// set them.
			m_conditionStun.zeroKeepTimerMax = Constants.kConditionStunTimeEnemy;
			m_conditionFire.zeroKeepTimerMax = Constants.kConditionFireTimeEnemy;
			m_conditionIce.zeroKeepTimerMax = Constants.kConditionIceTimeEnemy;
			m_conditionElectric.zeroKeepTimerMax = Constants.kConditionElectricTimeEnemy;

			fakeStun = false;
			m_forceSuperArmor = false;
		}
        #endregion

        #region ReStartInitialize
        void IActorParameter.ReStartInitialize()
        {
            // A restart refills hp to the cached difficulty's size; the difficulty is not
            // recomputed, so a new mission level is not picked up here.
            hp.Full();
        }

        void IEnemyParameter.ReStartInitialize()
        {

        }

        void IBattleOffenseParameter.ReStartInitialize()
        {
        }

        void IBattleDefenseParameter.ReStartInitialize()
        {
            // Each condition gauge is refilled to its maximum and keeps its zero-keep time.
            m_conditionStun.Full();
            m_conditionFire.Full();
            m_conditionIce.Full();
            m_conditionElectric.Full();
        }

        #endregion

        #region DifficultyParameter
		/// <summary>
		/// Cached result of GetDifficultyParameter. All fields are zero until
		/// IActorParameter.Initialize runs.
		/// </summary>
		private DifficultyParameterEnemy difficultyParameter { get; set; }

		/* @brief   難易度に依存するパラメータの取得
		 * @return  設定中の難易度パラメータ
		 */
		private DifficultyParameterEnemy GetDifficultyParameter()
		{
			// ミッションベースレベルの取得
			int missionBaseLevel = CartridgeBase<App.Core.GameManager>.Instance.MissionBaseLevel;

			// テーブルの取得
			var actorTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableActor>();
			// Each table row links to the next level's row through nextLevelID, which forms the
			// chain walked below.
			var difficultyTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableEnemyDifficulty>();

			// IDの取得
			DataTableActor.ID enemyID = actor.actorID;
			// The actor table stores the start of this enemy's difficulty chain as a number, which
			// is cast to a difficulty ID. NONE is replaced by the dummy chain start.
			DataTableEnemyDifficulty.ID difficultyID = (DataTableEnemyDifficulty.ID)actorTable.Data( enemyID ).difficultyID;
			if( difficultyID == DataTableEnemyDifficulty.ID.NONE )
			{
				// 難易度が指定されていなければダミーを使用
				difficultyID = DataTableEnemyDifficulty.ID.ENEMY_DUMMY_Level1;
			}

			// The effective level starts at the mission base level. Offsets and the cap apply only
			// when the actor has layout parameters.
			int enemyLevel = missionBaseLevel;

			if( actor.layoutParameter != null )
			{
				// level設定
				var layoutParameter = actor.layoutParameter as LayoutParameterEnemy;
				// A forced level skips the whole calculation: that entry's values are returned
				// unchanged, with no interpolation and no regard to the mission level.
				if( layoutParameter.forceLevel != DataTableEnemyDifficulty.ID.NONE )
				{
					var difficultyData = difficultyTable.Data( layoutParameter.forceLevel );
					var addFix = new DifficultyParameterEnemy( 
						difficultyData.attack, 
						difficultyData.attackPhysicsPoint, 
						difficultyData.hitPoint, 
						difficultyData.money, 
						difficultyData.affection,
						difficultyData.attackStunPoint,
						difficultyData.attackFirePoint,
						difficultyData.attackIcePoint,
						difficultyData.attackElectricPoint,
						difficultyData.defenseStunRatio,
						difficultyData.defenseFireRatio,
						difficultyData.defenseIceRatio,
						difficultyData.defenseElectricRatio );
					return addFix;
				}

				// 難易度に影響する加算数値
				int addLevelNumeric = layoutParameter.levelOffset;

				// BOSSなら上書き
				Actor summonEnemy = null;
				// For these two boss IDs, the level offset comes from the body actor's summon
				// layout instead of the boss's own layout.
				if( actor.actorID == DataTableActor.ID.ENEMY_BOSS_0002_C_LV1 )
				{
					var brainClass = actor.brain.brainClass as App.AIEnemy.AIEnemyBossLastEye;
					summonEnemy = brainClass.BodyActor;
				}
				if( actor.actorID == DataTableActor.ID.ENEMY_BOSS_0002_B_LV1 )
				{
					var brainClass = actor.brain.brainClass as App.AIEnemy.AIEnemyBossLastHead;
					summonEnemy = brainClass.BodyActor;
				}
				if( summonEnemy != default )
				{
					addLevelNumeric = summonEnemy.GetComponent<LayoutParameterEnemySummon>().levelOffset;
				}
				
				// For example, a base level of 95 with an offset of 10 gives 105, which is clamped
				// to 99. There is no lower bound, so a negative offset can land below the first
				// entry's level.
				enemyLevel += addLevelNumeric;

				if( enemyLevel >= kEnemyLevelMax )
				{
					enemyLevel = kEnemyLevelMax;
				}
			}
			
			// Walks the chain from the starting entry. An entry with a successor is used when the
			// effective level is at or below the successor's level; otherwise the walk moves on to
			// the successor.
			while( difficultyID != DataTableEnemyDifficulty.ID.NONE )
			{
				var difficultyData = difficultyTable.Data( difficultyID );

				if( difficultyData.nextLevelID != (int)DataTableEnemyDifficulty.ID.NONE )
				{
					var oldDifficultyParameter = difficultyData;
					var nextDifficultyParameter = difficultyTable.Data( (DataTableEnemyDifficulty.ID)difficultyData.nextLevelID );
						
					// For example, with an entry at level 10, its successor at 20 and an effective
					// level of 15, t = 5/10 = 0.5. Hit points 100 and 200 then give 150, and money
					// 10 and 15 gives 12 after the int cast truncates 12.5. A level below the
					// current entry clamps t to 0 and yields that entry's values.
					if( enemyLevel <= nextDifficultyParameter.levelNumeric )
					{
						// 線形補間
						float t = Mathf.Clamp01( (float)(enemyLevel - oldDifficultyParameter.levelNumeric) / (float)(nextDifficultyParameter.levelNumeric - oldDifficultyParameter.levelNumeric) );
						var addFix = new DifficultyParameterEnemy( 
							Mathf.Lerp( oldDifficultyParameter.attack, nextDifficultyParameter.attack, t ),
							Mathf.Lerp( (float)(oldDifficultyParameter.attackPhysicsPoint),  (float)(nextDifficultyParameter.attackPhysicsPoint),  t),
							Mathf.Lerp( oldDifficultyParameter.hitPoint, nextDifficultyParameter.hitPoint, t ),
							(int)Mathf.Lerp( (float)oldDifficultyParameter.money, (float)nextDifficultyParameter.money, t ),
							(int)Mathf.Lerp( (float)oldDifficultyParameter.affection, (float)nextDifficultyParameter.affection, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.attackStunPoint, (float)nextDifficultyParameter.attackStunPoint, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.attackFirePoint, (float)nextDifficultyParameter.attackFirePoint, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.attackIcePoint, (float)nextDifficultyParameter.attackIcePoint, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.attackElectricPoint, (float)nextDifficultyParameter.attackElectricPoint, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.defenseStunRatio, (float)nextDifficultyParameter.defenseStunRatio, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.defenseFireRatio, (float)nextDifficultyParameter.defenseFireRatio, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.defenseIceRatio, (float)nextDifficultyParameter.defenseIceRatio, t ),
							Mathf.Lerp( (float)oldDifficultyParameter.defenseElectricRatio, (float)nextDifficultyParameter.defenseElectricRatio, t ) );
						return addFix;
					}
				}
				else
				{
					// An entry without a successor is reached only when the level is above every
					// successor level checked so far, so its values are used unchanged.
					var table = difficultyData;
					var addFix = new DifficultyParameterEnemy( 
						table.attack,
						table.attackPhysicsPoint,
						table.hitPoint,
						table.money,
						table.affection,
						table.attackStunPoint,
						table.attackFirePoint,
						table.attackIcePoint,
						table.attackElectricPoint,
						table.defenseStunRatio,
						table.defenseFireRatio,
						table.defenseIceRatio,
						table.defenseElectricRatio );
					return addFix;
				}

				// The walk moves on to the successor only when the level lies above the
				// successor's level.
				difficultyID = (DataTableEnemyDifficulty.ID)difficultyData.nextLevelID;
			}

			return new DifficultyParameterEnemy( 10.0f, 10.0f, 10.0f, 10, 10, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f );
		}
		#endregion

		/// <summary>
		/// hp is sized from the difficulty hit points, while hpMax stays at 1.0.
		/// </summary>
		public RatioParameter hp { get { return m_hp; } }
		public RatioParameter hpMax { get { return m_hpMax; } }
		public int money { get { return m_money; } }
		public int affection { get { return m_affection; } }
        
		#region Update
		//================================================================================
		///* @brief   更新
		// * @param   w_deltaTime   変化量
		// */
		void IEnemyParameter.Update(float deltaTime)
		{

		}

		void IBattleOffenseParameter.Update( float deltaTime )
		{
		}

		///* @brief  更新
		// * @param  w_deltaTime   変化量
		// */
		void IBattleDefenseParameter.Update( float deltaTime )
		{
			// Enemies pass a rate of 0.01 to RecoveryUpdate, half the buddy rate.
			m_conditionStun.RecoveryUpdate( deltaTime, 0.01f );
			m_conditionFire.RecoveryUpdate( deltaTime, 0.01f );
			m_conditionIce.RecoveryUpdate( deltaTime, 0.01f );
			m_conditionElectric.RecoveryUpdate( deltaTime, 0.01f );
			
			// Copying the ratios here keeps them in step with difficultyParameter after each
			// update.
			m_defenseStunRatio = difficultyParameter.defenseStunRatio;
			m_defenseFireRatio = difficultyParameter.defenseFireRatio;
			m_defenseIceRatio = difficultyParameter.defenseIceRatio;
			m_defenseElectricRatio = difficultyParameter.defenseElectricRatio;

			// Burning applies only while the fire gauge is empty and the enemy still has hit
			// points.
			if (conditionFire.IsZero()
				&& hp.IsZero() == false)
			{
				int getHp = (int)hp.t;
				// The loss per update is a share of max hp plus a flat amount, both scaled by
				// deltaTime. The floor of 1 means burning alone never brings hp to zero.
				float nextHp = hp.t - (hp.max * Constants.kConditionFireDamageRatioPerSec * deltaTime) - (Constants.kConditionFireDamagePerSec * deltaTime);
				if (nextHp < 1)
				{
					nextHp = 1;
				}
				m_hp.t = nextHp;
				// The number shown is the drop in whole hit points. For example, 50.3 to 49.9
				// shows 1, while 50.9 to 50.4 shows nothing because both values truncate to 50.
				int abs = (getHp - (int)hp.t);
				if (abs > 0)
				{
						actor.controller.PutDamageDisplay(actor, abs);
				}
			}
		}

		///* @brief   更新
		// * @param   w_deltaTime   変化量
		// */
		void IActorParameter.Update(float deltaTime)
		{
			 
		}
		#endregion

		#region properties Templete (IBattleDefenseParameter)
		/// <summary>
		/// Only IActorParameter.Initialize sets this. GetDifficultyParameter and the burn display
		/// read it, and IDetailEffect.Update returns early while it is null.
		/// </summary>
		private App.ActorCartridge.Actor actor { get; set; }
		//================================================================================
        public RecoveryParameter conditionStun { get { return m_conditionStun; } }
        public RecoveryParameter conditionFire { get { return m_conditionFire; } }
        public RecoveryParameter conditionIce { get { return m_conditionIce; } }
        public RecoveryParameter conditionElectric { get { return m_conditionElectric; } }
		
		public float defenseStunRatio { get { return m_defenseStunRatio; } }
		public float defenseFireRatio{ get { return m_defenseFireRatio; } }
		public float defenseIceRatio{ get { return m_defenseIceRatio; } }
		public float defenseElectricRatio{ get { return m_defenseElectricRatio; } }
		
		///*! @brief 怯みシミュレート利用の取得設定
		public bool fakeStun
		{
			get { return m_fakeStun; }
			set { m_fakeStun = value; }
		}
		
		///*! @brief 怯みなし状態の取得
		public bool forceSuperArmor
		{
			get { return m_forceSuperArmor; }
			set { m_forceSuperArmor = value; }
		}
        #endregion

        ///*! @brief 属性の取得
        /// @return 属性
        DamageProcessing.ElementType IBattleOffenseParameter.ElementType
		{
			// The getter calls the shared helper with this object on every read, so the element
			// follows the current attack values.
			get { return BattleOffenseParameterHelper.ElementType(this); }
		}

        /// <summary>
        /// The first setup and every restart share one reset path for the effect gauges.
        /// </summary>
        void IDetailEffect.Initialize(in DataTableActorParameter.DataPack data)
        {
            (this as IDetailEffect).ReStartInitialize();
        }

        void IDetailEffect.Update(float deltaTime)
        {
			// Without an actor nothing advances, including the sweat countdown.
			if(actor == null)
			{
				return;
			}
			m_wet.RecoveryUpdate(deltaTime, 0);
            // The countdown only falls here; ReStartInitialize puts it back to kSweatTime, 300.
            m_sweatTimer.t -= deltaTime;
			var body = actor.secondaryAnimation;
			// Enemies drive the face and tears from hp.ratio, as buddies do.
			float _h = hp.ratio;
			// The comparisons are strict, so a ratio of exactly 1/3 falls to Weary with tears.
			if(_h > kHpRatioLow)
			{
				body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Fun;
				body.effectTear = SecondaryAnimation.EffectTear.Default;
			}
			else if(_h > kHpRatioHight)
			{
				body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Serious;
				body.effectTear = SecondaryAnimation.EffectTear.Default;
			}
			else
			{
				body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Weary;
				body.effectTear = SecondaryAnimation.EffectTear.Low;
			}

			// Damage bands are inverted: a ratio of 0.8 gives Default, 0.5 gives Low and 0.2 gives
			// High.
			float _d = damage.ratio;
			if(_d > kHpRatioLow)
			{
				body.effectDamage = SecondaryAnimation.EffectDamage.Default;
			}
			else if(_d > kHpRatioHight)
			{
				body.effectDamage = SecondaryAnimation.EffectDamage.Low;
			}
			else
			{
				body.effectDamage = SecondaryAnimation.EffectDamage.High;
			}

			// Water affects the gauge only when the gauge is not already empty, the enemy is not
			// airborne and the ground under it is water.
			if(!m_wet.IsZero() && !actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir) && DataTableStageGroundType.ID.Water == actor.controller.GetStageGroundType())
			{
				// On the first frame of an act, a forward dodge or either landing empties the
				// gauge. Any other act removes half of max, which is 50 with kWet at 100.
				if(actor.actPlayback.isActFirst)
				{
					if(actor.actPlayback.activeActID == DataTableAct.ID.DODGE_F)
					{
						m_wet.t = 0;
					}
					else if(actor.actPlayback.activeActID == DataTableAct.ID.LANDING)
					{
						m_wet.t = 0;
					}
					else if(actor.actPlayback.activeActID == DataTableAct.ID.JUMP_LANDING)
					{
						m_wet.t = 0;
					}
					else
					{
						m_wet.t -= 0.5f * m_wet.max;
					}
				}
				else if(actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown))
				{
					// Down and dead states empty the gauge and also restart its zero-keep timer.
					m_wet.t = 0;
					m_wet.zeroKeepTimerInitialize();
				}
				else if(actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
				{
					m_wet.t = 0;
					m_wet.zeroKeepTimerInitialize();
				}
				else if(actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift))
				{
					// Idle shifting drains 60 * 0.25 = 15 per second of deltaTime.
					m_wet.t -= deltaTime * kWetTimer * 0.25f;
				}
			}

			// Dirt uses the same inverted bands as damage.
			float _w = dirt.ratio;
			if(_w > kHpRatioLow)
			{
				body.effectDirt = SecondaryAnimation.EffectDirt.Default;
			}
			else if(_w > kHpRatioHight)
			{
				body.effectDirt = SecondaryAnimation.EffectDirt.Low;
			}
			else
			{
				body.effectDirt = SecondaryAnimation.EffectDirt.High;
			}
			// This runs before the sweat choice, so a wet zone's emptied gauge is seen in the same
			// update.
			if(isWetZone)
			{
				m_wet.t = 0;
				m_wet.zeroKeepTimerInitialize();
			}
			// Wet outranks sweat; sweat shows only when the countdown has run out and the gauge is
			// not empty.
			if(m_wet.IsZero())
			{
				body.effectSweat = SecondaryAnimation.EffectSweat.Wet;
			}
			else if(m_sweatTimer.IsZero())
			{
				body.effectSweat = SecondaryAnimation.EffectSweat.Sweat;
			}
			else
			{
				body.effectSweat = SecondaryAnimation.EffectSweat.Default;
			}
		}

        void IDetailEffect.ReStartInitialize()
        {
            // Both gauges are sized from m_hp.max, so this reset depends on hp having been
            // initialized first.
            m_damage.Initialize(m_hp.max);
            m_dirt.Initialize(m_hp.max);
			m_wet.Initialize(kWet);
			// The wet gauge's zero-keep time is kWetTimer, 60.
			m_wet.zeroKeepTimerMax = kWetTimer;
			m_sweatTimer.Initialize(kSweatTime);
			isWetZone = false;
		}

        /// <summary>
        /// Outside code sets this flag. While it is true, every effect update empties the wet gauge
        /// and restarts its zero-keep timer.
        /// </summary>
        public bool isWetZone { get; set; }
	}
}
