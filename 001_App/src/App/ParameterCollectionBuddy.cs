/*
 * Holds a buddy actor's combat and display state. Hit points and attack values come from the
 * weapon-level table entry of the weapon that the save data assigns to the buddy's slot. Four
 * status-condition gauges refill over time, and wet, dirt, damage and sweat gauges drive the
 * actor's secondary animation. IActorParameter.Initialize must run before
 * IBattleOffenseParameter.Initialize, because it stores the actor that GetEquipWeaponData reads to
 * pick the slot. IDetailEffect.Initialize sizes the damage and dirt gauges from hp.max, so it
 * belongs after hp is set up. The Update members then advance the conditions and the animation
 * effects.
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
    public class ParameterCollectionBuddy
        : IBuddyParameter
        , IBattleOffenseParameter
        , IBattleDefenseParameter
		, IActorParameter
		, IDetailEffect
    {
        #region Field
        //================================================================================
        [SerializeField] RatioParameter m_hp = new RatioParameter();
        /// <summary>
        /// IActorParameter.Initialize always sets this up with 1.0, whatever the weapon data holds;
        /// the weapon's hit points go into m_hp instead.
        /// </summary>
        [SerializeField] RatioParameter m_hpMax = new RatioParameter();

        /// <summary>
        /// The attack values are copied from the equipped weapon's level entry by
        /// IBattleOffenseParameter.Initialize and exposed read-only through the attack properties.
        /// </summary>
        [SerializeField] private float m_attack;
        [SerializeField] private float m_attackPhysics;
        [SerializeField] private float m_attackSkillRatio;
        [SerializeField] private float m_attackPhysicsSkillRatio;
        [SerializeField] private float m_attackStun;
        [SerializeField] private float m_attackFire;
        [SerializeField] private float m_attackIce;
        [SerializeField] private float m_attackElectric;

        /// <summary>
        /// IBattleDefenseParameter.Initialize sets each condition gauge up at 100.
        /// IBattleDefenseParameter.Update advances each gauge with RecoveryUpdate, and a restart
        /// refills it.
        /// </summary>
        [SerializeField] private RecoveryParameter m_conditionStun = new RecoveryParameter();
        [SerializeField] private RecoveryParameter m_conditionFire = new RecoveryParameter();
        [SerializeField] private RecoveryParameter m_conditionIce = new RecoveryParameter();
        [SerializeField] private RecoveryParameter m_conditionElectric = new RecoveryParameter();
        [SerializeField] private float m_defenseStunRatio;
        [SerializeField] private float m_defenseFireRatio;
        [SerializeField] private float m_defenseIceRatio;
        [SerializeField] private float m_defenseElectricRatio;

        /// <summary>
        /// IBattleDefenseParameter.Initialize clears both flags; afterwards other code can change
        /// them through the public setters.
        /// </summary>
        [SerializeField] private bool m_fakeStun;
        [SerializeField] private bool m_forceSuperArmor;

        //========================================
        #endregion

        const float kDamage = 100.0f;
        /// <summary>
        /// kWet sizes the wet gauge. kWetTimer is both the wet gauge's zero-keep time and the base
        /// of the idle drain rate in IDetailEffect.Update.
        /// </summary>
        const float kWet = 100.0f;
        const float kWetTimer = 60.0f;
        /// <summary>
        /// Starting value of the sweat countdown, which IDetailEffect.Update lowers by deltaTime.
        /// </summary>
        const float kSweatTime = 300.0f;
        /// <summary>
        /// These bands are shared by the hp, damage and dirt ratios. A ratio strictly above 2/3 is
        /// the top band, strictly above 1/3 the middle band, and anything else, including exactly
        /// 1/3, is the bottom band.
        /// </summary>
        const float kHpRatioLow = 0.6666667f;
        const float kHpRatioHight = 0.33333334f;

        /// <summary>
        /// These four gauges belong to IDetailEffect, and IDetailEffect.ReStartInitialize resets
        /// them together.
        /// </summary>
        [SerializeField] RatioParameter m_dirt = new RatioParameter();
        [SerializeField] RatioParameter m_damage = new RatioParameter();
        [SerializeField] RecoveryParameter m_wet = new RecoveryParameter();
        [SerializeField] RatioParameter m_sweatTimer = new RatioParameter();

        #region IActorParameter
        //================================================================================
        ///* @brief   初期化
        // * @param   w_actor  アクター
        // * @param   w_data  キャラクターパラメータの情報
        // */
        void IActorParameter.Initialize(Actor actor, in DataTableActorParameter.DataPack data)
        {
			// This assignment has to come first: GetEquipWeaponData reads actor.actorID and would
			// throw on a null actor.
			this.actor = actor;
            var weaponData = GetEquipWeaponData();
            // Starting hit points follow the current level of the buddy's weapon. An actor that is
            // not one of the three buddy IDs gets the table's NONE entry instead.
            m_hp.Initialize(weaponData.hitPoint);
            m_hpMax.Initialize(1.0f);
        }
        #endregion

        #region IBuddyParameter
        //================================================================================
        ///* @brief   初期化
        // * @param   w_data  キャラクターパラメータの情報
        // */
        void IBuddyParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
            // バディだけの値（デバッグ用）を初期値に戻す
            buddyDummy = 0.0f;
        }

        public RatioParameter hp { get { return m_hp; } }
		public RatioParameter hpMax { get { return m_hpMax; } }
        #endregion

        #region IBattleOffenseParameter
        //================================================================================
        ///* @brief   初期化
        // * @param   w_data  キャラクターパラメータの情報
        // */
        void IBattleOffenseParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
            // This repeats the weapon lookup and depends on the actor that
            // IActorParameter.Initialize already stored.
            var weaponData = GetEquipWeaponData();
            m_attack = weaponData.attackPoint;
            m_attackPhysics = weaponData.attackPhysicsPoint;
            m_attackStun = weaponData.attackStunPoint;
            m_attackFire = weaponData.attackFirePoint;
            m_attackIce = weaponData.attackIcePoint;
            m_attackElectric = weaponData.attackElectricPoint;
        }

        public float attack{ get { return m_attack; } }
        public float attackPhysics{ get { return m_attackPhysics; } }
        public float attackStun{ get { return m_attackStun; } }
        public float attackFire{ get { return m_attackFire; } }
        public float attackIce{ get { return m_attackIce; } }
        public float attackElectric{ get { return m_attackElectric; } }
        
        ///*! @brief 属性の取得
        /// @return 属性
        DamageProcessing.ElementType IBattleOffenseParameter.ElementType
		{
			// The getter calls the shared helper with this object on every read, so the element
			// reflects the current attack values.
			get { return BattleOffenseParameterHelper.ElementType(this); }
		}

		//================================================================================
		#endregion

		[Conditional("APP_DEBUG")]
        public void Puts()
		{
			// デバッグ：バディの戦闘パラメータを出力
			UnityEngine.Debug.Log($"[Buddy {(actor != null ? actor.actorID.ToString() : "-")}] hp:{m_hp.t}/{m_hp.max} attack:{m_attack} physics:{m_attackPhysics} stun:{m_attackStun} fire:{m_attackFire} ice:{m_attackIce} electric:{m_attackElectric}");
        }

		#region IBattleDefenseParameter
		//================================================================================
		///* @brief   初期化
		// * @param   w_data  キャラクターパラメータの情報
		// */
		void IBattleDefenseParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
			// All four gauges start at 100. No zero-keep time is set here, unlike the enemy
			// version of this method.
			m_conditionStun.Initialize( 100.0f );
			m_conditionFire.Initialize( 100.0f );
			m_conditionIce.Initialize( 100.0f );
			m_conditionElectric.Initialize( 100.0f );

			// This goes through the property setter, which writes m_fakeStun.
			fakeStun = false;
			m_forceSuperArmor = false;
		}
        #endregion

        #region ReStartInitialize
        void IActorParameter.ReStartInitialize()
        {
            // A restart only refills hp. The weapon lookup is not repeated, so a change of weapon
            // between restarts is picked up only by Initialize.
            hp.Full();
        }

        void IBuddyParameter.ReStartInitialize()
        {
            
        }

        void IBattleOffenseParameter.ReStartInitialize()
        {
        }

        void IBattleDefenseParameter.ReStartInitialize()
        {
            // Each condition gauge is refilled to its maximum; the zero-keep time and the other
            // settings from Initialize are left as they are.
            m_conditionStun.Full();
            m_conditionFire.Full();
            m_conditionIce.Full();
            m_conditionElectric.Full();
        }

        #endregion
        
        #region GetEquipWeaponData
		/* @brief 現在装備している武器レベルテーブル情報の取得
		 * @return テーブル情報
		 */
		private DataTableWeaponLevel.DataPack GetEquipWeaponData()
		{
			// The buddy ID picks a save-data slot, the slot's weapon supplies its current level,
			// and that level selects the returned row of the weapon-level table.
			var weaponLevelTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeaponLevel>();

			// Reading actorID throws a NullReferenceException if this runs before
			// IActorParameter.Initialize has stored the actor.
			DataTableActor.ID buddyID = actor.actorID;
			switch( buddyID )
			{
				case DataTableActor.ID.BUDDY_A:
				{
					// AIの所持している武器
					Weapon _weapon = CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic.GetBuddyWeapon( BuddyType.A );
					return weaponLevelTable.Data( _weapon.currentLevel );
				}
				case DataTableActor.ID.BUDDY_B:
				{
					Weapon _weapon = CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic.GetBuddyWeapon( BuddyType.B );
					return weaponLevelTable.Data( _weapon.currentLevel );
				}
				case DataTableActor.ID.BUDDY_C:
				{
					Weapon _weapon = CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic.GetBuddyWeapon( BuddyType.C );
					return weaponLevelTable.Data( _weapon.currentLevel );
				}
				default:
					break;
			}

			// This is reached by every actor ID other than the three buddy cases, which then share
			// the NONE row.
			return weaponLevelTable.Data( DataTableWeaponLevel.ID.NONE );
		}
		#endregion
		
		#region Update
		//================================================================================
		///* @brief   更新
		// * @param   w_deltaTime   変化量
		// */
		void IBuddyParameter.Update(float deltaTime)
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
			// Buddies pass a rate of 0.02 to RecoveryUpdate, twice the 0.01 that enemies use.
			m_conditionStun.RecoveryUpdate( deltaTime, 0.02f );
			m_conditionFire.RecoveryUpdate( deltaTime, 0.02f );
			m_conditionIce.RecoveryUpdate( deltaTime, 0.02f );
			m_conditionElectric.RecoveryUpdate( deltaTime, 0.02f );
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
		/// Only IActorParameter.Initialize sets this. IDetailEffect.Update returns early while it
		/// is still null.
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
        /// <summary>
        /// The first setup and every restart share one reset path, so both leave the gauges in the
        /// same state.
        /// </summary>
        void IDetailEffect.Initialize(in DataTableActorParameter.DataPack data)
        {
            (this as IDetailEffect).ReStartInitialize();
        }

        public RatioParameter dirt { get { return m_dirt; } }
        public RatioParameter damage { get { return m_damage; } }
        public RecoveryParameter wet { get { return m_wet; } }
        public RatioParameter sweatTimer { get { return m_sweatTimer; } }

        public float buddyDummy { get; set; }

        /// <summary>
        /// Outside code sets this flag. While it is true, each IDetailEffect.Update empties the wet
        /// gauge and restarts the gauge's zero-keep timer.
        /// </summary>
        public bool isWetZone { get; set; }

        void IDetailEffect.Update(float deltaTime)
        {
            // Without an actor there is no animation to drive, so nothing advances, including the
            // sweat countdown.
            if (actor == null)
            {
                return;
            }
            m_wet.RecoveryUpdate(deltaTime, 0);
            // The countdown only falls here; ReStartInitialize is what puts it back to kSweatTime.
            m_sweatTimer.t -= deltaTime;
            var body = actor.secondaryAnimation;
            // The face and tears follow hp.ratio here. Above 2/3 gives Fun,
            // above 1/3 gives Serious, and the rest gives Weary with tears. For example, 0.5 gives
            // Serious.
            float _h = hp.ratio;
            // The comparisons are strict, so a ratio of exactly 0.6666667 falls through to
            // Serious.
            if (_h > kHpRatioLow)
            {
                body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Fun;
                body.effectTear = SecondaryAnimation.EffectTear.Default;
            }
            else if (_h > kHpRatioHight)
            {
                body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Serious;
                body.effectTear = SecondaryAnimation.EffectTear.Default;
            }
            else
            {
                body.effectFacialExpression = SecondaryAnimation.EffectFacialExpression.Weary;
                body.effectTear = SecondaryAnimation.EffectTear.Low;
            }
            // Damage bands run opposite to their effect: a full damage gauge shows nothing. For
            // example, 0.8 gives Default, 0.5 gives Low and 0.2 gives High.
            float _d = damage.ratio;
            if (_d > kHpRatioLow)
            {
                body.effectDamage = SecondaryAnimation.EffectDamage.Default;
            }
            else if (_d > kHpRatioHight)
            {
                body.effectDamage = SecondaryAnimation.EffectDamage.Low;
            }
            else
            {
                body.effectDamage = SecondaryAnimation.EffectDamage.High;
            }
            // Water reacts with the gauge only when it is not already empty, the actor is not
            // airborne and the ground under it is water.
            if (!m_wet.IsZero() && !actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir) && DataTableStageGroundType.ID.Water == actor.controller.GetStageGroundType())
            {
                // On the first frame of an act, a forward dodge, a landing or a jump landing
                // empties the gauge at once. Any other act removes half of max, which is 50 with
                // kWet at 100.
                if (actor.actPlayback.isActFirst)
                {
                    if (actor.actPlayback.activeActID == DataTableAct.ID.DODGE_F)
                    {
                        m_wet.t = 0;
                    }
                    else if (actor.actPlayback.activeActID == DataTableAct.ID.LANDING)
                    {
                        m_wet.t = 0;
                    }
                    else if (actor.actPlayback.activeActID == DataTableAct.ID.JUMP_LANDING)
                    {
                        m_wet.t = 0;
                    }
                    else
                    {
                        m_wet.t -= 0.5f * m_wet.max;
                    }
                }
                else if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown))
                {
                    // Being down or dead in water empties the gauge and also restarts its
                    // zero-keep timer, which the act-start cases leave alone.
                    m_wet.t = 0;
                    m_wet.zeroKeepTimerInitialize();
                }
                else if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                {
                    m_wet.t = 0;
                    m_wet.zeroKeepTimerInitialize();
                }
                else if (actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift))
                {
                    // Idle shifting drains kWetTimer * 0.25 = 15 per second of deltaTime; at 1/60
                    // s per update that is 0.25 each time.
                    m_wet.t -= deltaTime * kWetTimer * 0.25f;
                }
            }
            // Dirt uses the same inverted bands as damage: a high ratio means no dirt effect.
            float _w = dirt.ratio;
            if (_w > kHpRatioLow)
            {
                body.effectDirt = SecondaryAnimation.EffectDirt.Default;
            }
            else if (_w > kHpRatioHight)
            {
                body.effectDirt = SecondaryAnimation.EffectDirt.Low;
            }
            else
            {
                body.effectDirt = SecondaryAnimation.EffectDirt.High;
            }
            // This runs after the water checks and before the sweat choice, so the sweat choice
            // below sees the emptied gauge in the same update.
            if (isWetZone)
            {
                m_wet.t = 0;
                m_wet.zeroKeepTimerInitialize();
            }
            // Wet outranks sweat. Sweat shows only when the countdown has run out and the wet
            // gauge is not empty.
            if (m_wet.IsZero())
            {
                body.effectSweat = SecondaryAnimation.EffectSweat.Wet;
            }
            else if (m_sweatTimer.IsZero())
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
            // Both gauges take their size from hp.max, so a reset before hp has been initialized
            // sizes them from whatever hp holds at that point.
            m_damage.Initialize(hp.max);
            m_dirt.Initialize(m_hp.max);
            m_wet.Initialize(kWet);
            // The wet gauge's zero-keep time is kWetTimer, 60.
            m_wet.zeroKeepTimerMax = kWetTimer;
            m_sweatTimer.Initialize(kSweatTime);
            isWetZone = false;
        }
    }
}
