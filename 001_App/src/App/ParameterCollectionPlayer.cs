/*
 * Keeps one player's combat and presentation state: HP and its gauge view, buddy and special-skill
 * gauges, four status conditions, attack values from the equipped weapon's level row, and
 * accumulators that drive facial, damage, dirt, wet and sweat effects. Each parameter interface
 * gets its own explicitly implemented Initialize, ReStartInitialize and Update, and the owner
 * calls them one interface at a time. IDetailEffect.Initialize sizes the damage and dirt
 * accumulators from hp.max, so it depends on IActorParameter.Initialize having run first. Skill
 * availability flags live in the save data's playerBasic; this class writes them and reads them
 * back every frame.
 */
using App.Core;
using Rensaren.Tool.DataTable;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// Actor に関する コンディションや状態
	/// </summary>
	[System.Serializable]
    public class ParameterCollectionPlayer : IPlayerParameter, IBattleOffenseParameter, IBattleDefenseParameter, IActorParameter, IDetailEffect
    {
        // 関数の存在が field Initializer よりも優先されてしまうので そのバグっぽい仕様を回避する
        // https://issuetracker.unity3d.com/issues/unity-dot-net-core-has-two-definitions-of-default-interface-methods
        // https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/keywords/default-interface-members?f1url=https%3A%2F%2Fmsdn.microsoft.com%2Fquery%2Fdev17.query%3FappId%3DDev17IDEF1%26l%3DEN-US%26k%3Dk(CS0546)%26rd%3Dtrue

        private const float kHPGaugeMax = 200.0f;
		/// <summary>
		/// Buddy gauge capacity for each opened bar, so with two bars opened a gauge's max becomes
		/// 200.
		/// </summary>
		public const float kBuddyGaugeMaxPointsPerBar = 100.0f;
		/// <summary>
		/// Passed as the rate argument to RecoveryUpdate for all four conditions, not only fire.
		/// </summary>
		private const float kConditionFireRatio = 0.01f;

		private const float kDamage = 100.0f;
		/// <summary>
		/// Capacity of the wet accumulator, which starts full; an empty accumulator is what selects
		/// the Wet sweat effect.
		/// </summary>
		private const float kWet = 100.0f;
		/// <summary>
		/// Used as the wet zeroKeepTimerMax and, times 0.25, as the drain per second during
		/// Idle_Shift on water ground (15 per second).
		/// </summary>
		private const float kWetTimer = 60.0f;
		/// <summary>
		/// Length of the sweat timer in seconds; counting down from 300, it reaches zero after 300
		/// seconds of detail updates.
		/// </summary>
		private const float kSweatTime = 300.0f;

		/// <summary>
		/// Thresholds shared by the HP, damage and dirt effect choices: above 2/3, above 1/3, or at
		/// most 1/3 of the ratio.
		/// </summary>
		private const float kHpRatioLow = 2.0f / 3.0f;
		private const float kHpRatioHight = 1.0f / 3.0f;

		[SerializeField] private RatioParameter m_hp;					// 現在のHP
		[SerializeField] private RatioParameter m_hpMax;				// 最大HP（０でSE再生有無行う）
		/// <summary>
		/// Not marked SerializeField, so it is created here; IPlayerParameter.Initialize then gives
		/// it a 0.5 max and empties it.
		/// </summary>
		private RatioParameter m_hpRecoverTimer = new RatioParameter();		// HP回復タイマー


        [SerializeField] private RecoveryParameter m_avoid;				// 回避値
		[SerializeField] private RecoveryParameter m_parry;				// 受けパリィ値

		[SerializeField] private RatioParameter m_specialSkillCharge;	// 超必殺技ゲージ
		[SerializeField] private RatioParameter m_specialSkillTimer;	// 超必殺技タイマー
		/// <summary>
		/// The three buddy gauges are replaced in IPlayerParameter.Initialize by the objects
		/// returned from playerBasic.BuddyAttackRatioParameter.
		/// </summary>
		[SerializeField] private RatioParameter m_buddyAAttack;			// 忍法ゲージ
        [SerializeField] private RatioParameter m_buddyBAttack;         // 忍法ゲージ
        [SerializeField] private RatioParameter m_buddyCAttack;         // 忍法ゲージ


        ///////////////////////////////////////////////////////////////
        // スキルパラメータ

        const int kSkillWorkMax = 16;

        //専用武器スキル
        Dictionary<int, List<DataTableSkill.ID>> m_weaponSkill = new Dictionary<int, List<DataTableSkill.ID>> { { 1, new List<DataTableSkill.ID>() }, { 2, new List<DataTableSkill.ID>() } };
        //超必殺パターン
        Dictionary<int, List<DataTableSkill.ID>> m_specialSkill = new Dictionary<int, List<DataTableSkill.ID>> { { 11, new List<DataTableSkill.ID>() }, { 12, new List<DataTableSkill.ID>() }, { 13, new List<DataTableSkill.ID>() }, { 21, new List<DataTableSkill.ID>() }, { 22, new List<DataTableSkill.ID>() }, { 23, new List<DataTableSkill.ID>() }, { 31, new List<DataTableSkill.ID>() }, { 32, new List<DataTableSkill.ID>() }, { 33, new List<DataTableSkill.ID>() } };

        /// <summary>
        /// While true, IDetailEffect.Update empties the wet accumulator every frame;
        /// IDetailEffect.ReStartInitialize resets it to false.
        /// </summary>
        public bool isWetZone { get; set; } = false; //水場ゾーンにいるか

        [SerializeField] private RecoveryParameter m_conditionStun;		// 状態異常スタン
        [SerializeField] private RecoveryParameter m_conditionFire;     // 状態異常炎上
        [SerializeField] private RecoveryParameter m_conditionIce;      // 状態異常氷上
        [SerializeField] private RecoveryParameter m_conditionElectric; // 状態異常電上

        [SerializeField] private float m_defenseStunRatio;               // 攻撃を受けた際のスタン値倍率
		[SerializeField] private float m_defenseFireRatio;               // 攻撃を受けた際の状態異常値炎倍率
		[SerializeField] private float m_defenseIceRatio;                // 攻撃を受けた際の状態異常値氷倍率
		[SerializeField] private float m_defenseElectricRatio;           // 攻撃を受けた際の状態異常値電倍率

		[SerializeField] private float m_attack;				        // valueToA
		[SerializeField] private float m_attackPhysics;                	// 攻撃
		[SerializeField] private float m_attackStun;            	   	// スタン値
		[SerializeField] private float m_attackFire;	                // 状態異常値炎
		[SerializeField] private float m_attackIce;                     // 状態異常値氷
		[SerializeField] private float m_attackElectric;                // 状態異常値電

		[SerializeField] private bool m_fakeStun;						// スタン状況を偽る（スーパーアーマー中などで使用）
		/// <summary>
		/// Recomputed by the super armor skill check on every IPlayerParameter.Update, so a value
		/// set from outside lasts only until the next update.
		/// </summary>
		[SerializeField] private bool m_forceSuperArmor;				// スーパーアーマー強制発動

		[SerializeField] private RatioParameter m_damage;               // ダメージ（演出用蓄積）	※(GTM-286)
		[SerializeField] private RatioParameter m_dirt;                 // 汚れ（演出用蓄積）		※(GTM-286)
		[SerializeField] private RecoveryParameter m_wet;               // 濡れ（演出用蓄積）		※(GTM-286)
		[SerializeField] private RatioParameter m_sweatTimer;           // 発汗タイマー（演出用蓄積）※(GTM-286)


		/// <summary>
		/// Not serialized; assign it through specialSkillBuddy so that the change event is raised.
		/// </summary>
		private BuddyType m_specialSkillBuddy;
		/// <summary>
		/// Invoked only through a null-conditional call, so nothing is raised while no handler
		/// object is assigned.
		/// </summary>
		[System.NonSerialized] private CommonEvents.BuddyChangedEvent m_specialSkillBuddyChangedEvent;


		// パラメータ初期化
		void IActorParameter.Initialize(ActorCartridge.Actor actor, in DataTableActorParameter.DataPack data)
		{
			// Stored first because IDetailEffect.Update does nothing while actor is null.
			this.actor = actor;

			// 武器レベルは ゲーム起動してから変化しないとして、一度使った情報を使い回す
			DataTableWeaponLevel.DataPack weaponLevelData = this.GetEquipWeaponData();

			// HP starts full at the weapon level's hitPoint.
			hp.Initialize(weaponLevelData.hitPoint);
			// hpMax gets both max and value of hp.max / 200, so a hitPoint of 600 gives 3.
			hpMax.Initialize(hp.max / kHPGaugeMax);
        }

        //====================================================================
        void IPlayerParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
			// Rebuilds the skill buckets and availability flags before the gauges are set up.
			initilaizeSkill();

			// WK テーブルとパラメータデータの初期化
			SaveDataOrganizer saveDataOrganizer			= Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance;
			ParameterPlayerBasic playerBasicParameter	= saveDataOrganizer.saveData.playerBasic;

			// Bパラメータ
			specialSkillCharge.Initialize(Constants.kSpecialSkillMaxCharge);
			// The charge keeps its capacity of Constants.kSpecialSkillMaxCharge but starts empty.
			specialSkillCharge.Zero();

			// 超必特効カウンター
			specialSkillTimer.Initialize(30.0f);
			// Max 30 and value 0, so specialSkillElementType reports Normal until the timer value
			// is raised.
			specialSkillTimer.Zero();

			// HP回復タイマー
			hpRecoverTimer.Initialize(0.5f);
			// Max 0.5 and value 0; IPlayerParameter.Update keeps counting it down and it stays
			// clamped at zero.
			hpRecoverTimer.Zero();

			{
				SoundPlayerGF sound = Rensaren.GameFrame.CartridgeBase<SoundPlayerGF>.Instance;

				// Resets the sound selector label to the no-attribute entry on every player
				// initialization.
				sound.RequestChangeSelectorLabel(DataTableSESelectorLabel.ID.AttackAttribute_None);
			}

			// Sパラメータ
			for (int i = 0; i < 3; i++)
			{
				// Casting 0 to 2 gives the three buddy types handled by the switch below.
				BuddyType type = (BuddyType)i;
				RatioParameter ratioParameter = playerBasicParameter.BuddyAttackRatioParameter(type);
				// Capacity is 100 per opened bar, so 3 open bars give 300; Zero then empties the
				// gauge and keeps that max.
				ratioParameter.Initialize(kBuddyGaugeMaxPointsPerBar * playerBasicParameter.CalcBuddyGaugeOpenBarCount(type));
                ratioParameter.Zero();
				switch (type)
				{
					case BuddyType.A:
						// The field holds the object returned by playerBasic, so changes made
						// through buddyAAttack act on that same object.
						m_buddyAAttack = ratioParameter;
						break;
					case BuddyType.B:
						m_buddyBAttack = ratioParameter;
						break;
					case BuddyType.C:
						m_buddyCAttack = ratioParameter;
						break;
				}

			}

			canTriggerLoyaltySkill = true;
        }

		void IBattleOffenseParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
			// 武器レベルは ゲーム起動してから変化しないとして、一度使った情報を使い回す
			DataTableWeaponLevel.DataPack weaponLevelData = this.GetEquipWeaponData();

			// Attack values are copied once from the weapon level row and refreshed only when this
			// Initialize runs again.
			m_attack			= weaponLevelData.attackPoint;
			m_attackPhysics		= weaponLevelData.attackPhysicsPoint;
			m_attackStun		= weaponLevelData.attackStunPoint;
			m_attackFire		= weaponLevelData.attackFirePoint;
			m_attackIce			= weaponLevelData.attackIcePoint;
			m_attackElectric	= weaponLevelData.attackElectricPoint;
        }

        //------------------------------------------------------
        [System.Diagnostics.Conditional("APP_DEBUG")]
        public void Puts()
		{
        }

        void IBattleDefenseParameter.Initialize(in DataTableActorParameter.DataPack data)
        {
			// All four conditions start full at 100; the burning damage in the defense Update
			// applies only after conditionFire reaches zero.
			conditionStun.Initialize(100.0f);
			conditionFire.Initialize(100.0f);
			conditionElectric.Initialize(100.0f);
			conditionIce.Initialize(100.0f);

			// Each condition gets its own player timing from Constants as its zeroKeepTimerMax.
			conditionStun.zeroKeepTimerMax = Constants.kConditionStunTimePlayer;
			conditionFire.zeroKeepTimerMax = Constants.kConditionFireTimePlayer;
			conditionIce.zeroKeepTimerMax = Constants.kConditionIceTimePlayer;
			conditionElectric.zeroKeepTimerMax = Constants.kConditionElectricTimePlayer;

			// Both flags start cleared; forceSuperArmor is then rewritten by the skill check on
			// each player update.
			fakeStun = false;
			forceSuperArmor = false;
        }

		void IActorParameter.ReStartInitialize()
        {
			// Only HP is refilled; hpMax keeps its value.
			hp.Full();
		}

		void IPlayerParameter.ReStartInitialize()
        {
			// Gauges are emptied but keep their max, so opened buddy bars survive a restart.
			m_specialSkillCharge.Zero();
            m_specialSkillTimer.Zero();
            m_buddyAAttack.Zero();
            m_buddyBAttack.Zero();
            m_buddyCAttack.Zero();

            // The callback is dropped without being invoked, so a pending special-skill end notice
            // is discarded.
            spSkillEndCallBack = null;
			canTriggerLoyaltySkill = true;
		}

        void IBattleOffenseParameter.ReStartInitialize()
        {
        }

        void IBattleDefenseParameter.ReStartInitialize()
        {
			// Same refill as FallReStartInitialize.
			conditionStun.Full();
			conditionFire.Full();
			conditionIce.Full();
			conditionElectric.Full();
		}

		// 現在の属性
		DamageProcessing.ElementType IBattleOffenseParameter.ElementType => BattleOffenseParameterHelper.ElementType(this);

		/// <summary>
		/// Applies skill effects first, then advances the special-skill timer and the HP recovery
		/// timer.
		/// </summary>
		void IPlayerParameter.Update(float deltaTime)
		{
			// スキルの更新
			updateSkill(deltaTime);

			// 必殺技は残り時間分だけ効果を発揮
			if (!m_specialSkillTimer.IsZero())
			{
				// The setter clamps at zero, so 0.5 s remaining with a 1.0 s frame ends at 0 and
				// the next Update fires the end callback.
				m_specialSkillTimer.t -= deltaTime;
			}
			else
            {
				// Fires at most once per assignment, because the callback is cleared right after
				// and later zero-timer frames find it null.
				spSkillEndCallBack?.Invoke(this.specialSkillBuddy);
				spSkillEndCallBack = null;
			}

            // Clamped at zero by the setter; nothing here refills it.
            m_hpRecoverTimer.t -= deltaTime;
		}

		RatioParameter IPlayerParameter.hpRecoverTimer => m_hpRecoverTimer;

		void IBattleOffenseParameter.Update(float deltaTime)
        {
        }

		void IBattleDefenseParameter.Update(float deltaTime)
		{
			// Every condition recovers with the same rate argument.
			conditionStun.RecoveryUpdate(deltaTime, kConditionFireRatio);

			conditionFire.RecoveryUpdate(deltaTime, kConditionFireRatio);

			conditionIce.RecoveryUpdate(deltaTime, kConditionFireRatio);
			conditionElectric.RecoveryUpdate(deltaTime, kConditionFireRatio);

			// Burning drains HP only while conditionFire is at zero and HP is still above zero.
			if(conditionFire.IsZero() && !hp.IsZero()) { 
				float value = hp.t;
				// The loss per frame is a share of max HP plus a flat amount, and both are scaled
				// by deltaTime.
				value -= (hp.max * Constants.kConditionFireDamageRatioPerSec * deltaTime);
				value -= Constants.kConditionFireDamagePerSec * deltaTime;
				// The floor of 1 keeps burning from reaching zero HP: hp.t 3 with a frame loss of
				// 5 gives -2, which is raised to 1.
				if(value < 1.0f)
				{
					value = 1.0f;
				}
				hp.t = value;
			}
		}

		void IActorParameter.Update(float deltaTime)
        {
        }

		/// <summary>
		/// The method is an explicit implementation, so it is reached through a cast to the
		/// interface.
		/// </summary>
		void IDetailEffect.Initialize(in DataTableActorParameter.DataPack data)
        {
			((IDetailEffect)this).ReStartInitialize();
		}

		void IDetailEffect.Update(float deltaTime)
        {
			// Effects are written to the actor's SecondaryAnimation, so nothing can happen until
			// IActorParameter.Initialize has stored the actor.
			if (this.actor == null)
			{
				return;
			}

			// Wet recovers with a zero rate argument, and the sweat timer counts down clamped at
			// zero.
			this.m_wet.RecoveryUpdate(deltaTime, 0.0f);

			this.m_sweatTimer.t -= deltaTime;

			SecondaryAnimation secondaryAnimation = this.actor.secondaryAnimation;

            // HP満タン(1.0)からHPがなくなるまで(0.0)の比率に合わせて表示を変えます
            float hpRatio = this.hp.ratio;
			// For example, HP 50 of 100 gives 0.5, which is above 1/3 but not above 2/3, so the
			// face is Serious with default tears.
			if (hpRatio > kHpRatioLow)
			{
				secondaryAnimation.effectFacialExpression	= SecondaryAnimation.EffectFacialExpression.Fun;
				secondaryAnimation.effectTear				= SecondaryAnimation.EffectTear.Default;
			}
			else if (hpRatio > kHpRatioHight)
			{
				secondaryAnimation.effectFacialExpression	= SecondaryAnimation.EffectFacialExpression.Serious;
				secondaryAnimation.effectTear				= SecondaryAnimation.EffectTear.Default;
			}
			else
			{
				secondaryAnimation.effectFacialExpression	= SecondaryAnimation.EffectFacialExpression.Weary;
				secondaryAnimation.effectTear				= SecondaryAnimation.EffectTear.Low;
			}

			// 被ダメージ率が高いほど、よりダメージがわかるようにします
			float damage = this.damage.ratio;
			// A full damage accumulator (ratio 1) gives Default, and lower ratios give Low and
			// then High, so the damage shown grows as damage.t falls.
			if (damage > kHpRatioLow)
			{
				secondaryAnimation.effectDamage = SecondaryAnimation.EffectDamage.Default;
			}
			else if (damage > kHpRatioHight)
			{
				secondaryAnimation.effectDamage = SecondaryAnimation.EffectDamage.Low;
			}
			else
			{
				secondaryAnimation.effectDamage = SecondaryAnimation.EffectDamage.High;
			}

			// 汚れ発生率に合わせて、頬の汚れ具合で「汚れ」を表現します
			float dirt = this.dirt.ratio;
			// Dirt works the same way: ratio 1 gives Default and ratio 0.2 gives High.
			if (dirt > kHpRatioLow)
			{
				secondaryAnimation.effectDirt = SecondaryAnimation.EffectDirt.Default;
			}
			else if (dirt > kHpRatioHight)
			{
				secondaryAnimation.effectDirt = SecondaryAnimation.EffectDirt.Low;
			}
			else
			{
				secondaryAnimation.effectDirt = SecondaryAnimation.EffectDirt.High;
			}

			{

				// Water drains wet only while it is not already empty, the actor is not in an air
				// act, and the ground is of the Water type.
				if (!m_wet.IsZero() && !actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir))
                {
					if(DataTableStageGroundType.ID.Water == actor.controller.GetStageGroundType())
					{
						// On an act's first frame, dodges and landings empty wet at once; any
						// other act takes half of max, so from 100 two such acts reach 0.
						if (actor.actPlayback.isActFirst)
						{
							if(actor.actPlayback.activeActID == DataTableAct.ID.DODGE_F)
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
						// ダウン時の減少挙動
						else if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown))
						{
							// Down empties wet and restarts its zero-keep timer.
							m_wet.t = 0;
							m_wet.zeroKeepTimerInitialize();
						}
						// 死亡時の減少挙動
						else if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
						{
							m_wet.t = 0;
							m_wet.zeroKeepTimerInitialize();
						}
						// 待機モーション更新時
						else if (actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift))
						{
							// Drains 60 × 0.25 = 15 per second, so a full 100 empties after about
							// 6.7 seconds of Idle_Shift frames.
							m_wet.t -= deltaTime * kWetTimer * 0.25f;
						}
					}
				}
			}

			// 水場にいるときは濡れ状態を無効化
			if (isWetZone)
			{
				// Runs after the water logic above, so while isWetZone is true wet is forced empty
				// every frame.
				m_wet.t = 0;
				m_wet.zeroKeepTimerInitialize();
			}

			// キャラクタが全身びしょぬれ表現（汗やべたつきよりも優先されます）
			if (m_wet.IsZero())
            {
				// Empty wet takes priority, and sweat shows only after the sweat timer has run
				// down from 300.
				secondaryAnimation.effectSweat = SecondaryAnimation.EffectSweat.Wet;
			}
			// 全身に汗をかいている表現
			else if (m_sweatTimer.IsZero())
            {
				secondaryAnimation.effectSweat = SecondaryAnimation.EffectSweat.Sweat;
			}
			// 何も無い通常状態
			else
			{
				secondaryAnimation.effectSweat = SecondaryAnimation.EffectSweat.Default;
			}
        }

		void IDetailEffect.ReStartInitialize()
		{
			// Damage and dirt are sized and filled to hp.max, so they start at ratio 1, which
			// selects the Default damage and dirt effects.
			this.m_damage.Initialize(this.hp.max);
			this.m_dirt.Initialize(this.hp.max);

			// Wet starts full at 100 and the sweat timer starts full at 300, so neither effect
			// shows right after a restart.
			this.m_wet.Initialize(kWet);
			this.m_wet.zeroKeepTimerMax = kWetTimer;
			this.m_sweatTimer.Initialize(kSweatTime);

			this.isWetZone = false;
		}

		/// <summary>
		/// Refills the same four conditions as the defense restart and leaves HP unchanged.
		/// </summary>
		public void FallReStartInitialize()
        {
			conditionStun.Full();
			conditionFire.Full();
			conditionIce.Full();
			conditionElectric.Full();
		}

		public RatioParameter hp => m_hp;

		public RatioParameter hpMax => m_hpMax;

		public RatioParameter hpRecoverTimer => m_hpRecoverTimer;

		/// <summary>
		/// The weapon bucket has only the keys 1 and 2, matching the weaponEquip values that
		/// initilaizeSkill can add.
		/// </summary>
		void ClearWeaponSkillIDTable()
		{
			m_weaponSkill[(int)1].Clear();
			m_weaponSkill[(int)2].Clear();
        }

		/// <summary>
		/// The nine keys combine a tens digit for buddy (1 to 3) and a ones digit for level (1 to
		/// 3); clearing before a rebuild keeps IDs from being added twice.
		/// </summary>
		void ClearSpecialSkillIDTable()
		{
			m_specialSkill[11].Clear();
			m_specialSkill[12].Clear();
			m_specialSkill[13].Clear();

			m_specialSkill[21].Clear();
			m_specialSkill[22].Clear();
			m_specialSkill[23].Clear();

			m_specialSkill[31].Clear();
			m_specialSkill[32].Clear();
			m_specialSkill[33].Clear();

		}

		public RatioParameter buddyAAttack => m_buddyAAttack;

        public RatioParameter buddyBAttack => m_buddyBAttack;

        public RatioParameter buddyCAttack => m_buddyCAttack;

        public RatioParameter specialSkillCharge => m_specialSkillCharge;

		public RatioParameter specialSkillTimer => m_specialSkillTimer;

		public RecoveryParameter avoid => m_avoid;

		public RecoveryParameter parry => m_parry;

		public RecoveryParameter conditionStun => m_conditionStun;

		public RecoveryParameter conditionFire => m_conditionFire;

		public RecoveryParameter conditionIce => m_conditionIce;

		public RecoveryParameter conditionElectric => m_conditionElectric;

		public float defenseStunRatio => m_defenseStunRatio;

		public float defenseFireRatio => m_defenseFireRatio;

		public float defenseIceRatio => m_defenseIceRatio;

		public float defenseElectricRatio => m_defenseElectricRatio;

		public float attack => m_attack;

		public float attackPhysics => m_attackPhysics;

		public float attackStun => m_attackStun;

		public float attackFire => m_attackFire;

		public float attackIce => m_attackIce;

		public float attackElectric => m_attackElectric;

		public bool fakeStun
		{
			get => m_fakeStun;
			set => m_fakeStun = value;
		}

		public bool forceSuperArmor
		{
			get => m_forceSuperArmor;
			set => m_forceSuperArmor = value;
		}

		public RatioParameter dirt => m_dirt;

		public RatioParameter damage => m_damage;

		public RecoveryParameter wet => m_wet;

		public RatioParameter sweatTimer => m_sweatTimer;

		public ActorCartridge.Actor actor { get; set; }

		public System.Action<BuddyType> spSkillEndCallBack { get; set; } = null;

		public float stamina { get; set; }
		public float staminaRatio { get; set; }

		public bool canTriggerLoyaltySkill { get; set; } = false;		// ロイヤリティスキルがトリガイベント用のスキルを持っているか

		public BuddyType specialSkillBuddy
		{
			get => m_specialSkillBuddy;
			set
			{
				m_specialSkillBuddy = value;
				// Raised on every assignment, even when the value does not change.
				m_specialSkillBuddyChangedEvent?.Invoke(m_specialSkillBuddy);
			}
		}

		public CommonEvents.BuddyChangedEvent SpecialSkillBuddyChangedEvent => m_specialSkillBuddyChangedEvent;

		public DamageProcessing.ElementType specialSkillElementType
		{
			get
			{
				// Normal whenever the special-skill timer is empty; otherwise specialSkillBuddy
				// picks the element.
				if (this.m_specialSkillTimer.IsZero())
				{
					return DamageProcessing.ElementType.Normal;
				}
				else
				{
					switch (this.specialSkillBuddy)
					{
						case BuddyType.A: return DamageProcessing.ElementType.Fire;
						case BuddyType.B: return DamageProcessing.ElementType.Electric;
						case BuddyType.C: return DamageProcessing.ElementType.Ice;
						// 使用不可能
						default: return DamageProcessing.ElementType.Normal;
					}
				}
			}
		}

		public SpecialSkillLevel specialSkillLevel
		{
			get
			{
				// Reads GameManager.activeBuddy, not specialSkillBuddy, and returns the highest
				// available HenshinMode level for that buddy, or NONE.
				var pbp = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;

				switch (Rensaren.GameFrame.CartridgeBase<GameManager>.Instance.activeBuddy)
				{
					case BuddyType.A:
						if (pbp.IsSkillAvailable(DataTableSkill.ID.FireLv3_HenshinMode))
						{
							return SpecialSkillLevel.LV03;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.FireLv2_HenshinMode))
						{
							return SpecialSkillLevel.LV02;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.FireLv1_HenshinMode))
						{
							return SpecialSkillLevel.LV01;
						}
						break;

					case BuddyType.B:
						if (pbp.IsSkillAvailable(DataTableSkill.ID.ElectricLv3_HenshinMode))
						{
							return SpecialSkillLevel.LV03;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.ElectricLv2_HenshinMode))
						{
							return SpecialSkillLevel.LV02;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.ElectricLv1_HenshinMode))
						{
							return SpecialSkillLevel.LV01;
						}
						break;

					case BuddyType.C:
						if (pbp.IsSkillAvailable(DataTableSkill.ID.IceLv3_HenshinMode))
						{
							return SpecialSkillLevel.LV03;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.IceLv2_HenshinMode))
						{
							return SpecialSkillLevel.LV02;
						}
						else if (pbp.IsSkillAvailable(DataTableSkill.ID.IceLv1_HenshinMode))
						{
							return SpecialSkillLevel.LV01;
						}
						break;
				}

				return SpecialSkillLevel.NONE;
			}
		}

		//-------------------------------------------------------------
		//
		// 現在データ部

		// 装備している武器の情報を返します
		DataTableWeaponLevel.DataPack GetEquipWeaponData()
		{
			// The row is chosen by the active weapon's currentLevel.
			DataTableWeaponLevel weaponLevelTable = Rensaren.GameFrame.CartridgeBase<DataTable>.Instance.GetTable<DataTableWeaponLevel>();
			Weapon weapon = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.activeWeapon;
			return weaponLevelTable.Data(weapon.currentLevel);
		}

		void initilaizeSkill()
        {
			var dt = Rensaren.GameFrame.CartridgeBase<DataTable>.Instance;
			var st = dt.GetTable<DataTableSkill>();
			var pbp = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;

			// The save data's skill state is refreshed from the equipped weapon before the flags
			// below are rebuilt.
			pbp.SkillUpdateFromWeaponEquip();

			ClearWeaponSkillIDTable();
			ClearSpecialSkillIDTable();
			foreach (var st_pair in st.dictionary())
			{
				var id = st_pair.Key;
				ref var dp = ref st.Data(id);
				// Every skill is disabled first, so only the rules below can enable one.
				pbp.SetSkillAvailable(id, false);

                // special and weaponEquip must be 0 or one of the dictionary keys; any other value
                // makes the Dictionary indexer throw KeyNotFoundException.
                if (0 != dp.special) { m_specialSkill[dp.special].Add(id); }
                if (0 != dp.weaponEquip) { m_weaponSkill[dp.weaponEquip].Add(id); }

				// General skills, with neither a special nor a weapon category, are enabled when
				// opened; special skills stay disabled until EnableSpecialSkill.
				if (dp.special == 0 && dp.weaponEquip == 0 && pbp.IsSkillOpen(id))
                {
					pbp.SetSkillAvailable(id, true);
				}
			}

			// Only the weapon skills in the active weapon's weaponType bucket are enabled, and
			// only when opened.
			var weaponType = dt.GetTable<DataTableWeapon>().Data(pbp.activeWeapon.weaponID).weaponType;
            foreach (var id in m_weaponSkill[weaponType])
			{
				if (pbp.IsSkillOpen(id))
				{
					pbp.SetSkillAvailable(id, true);
				}
			}
		}

		void IPlayerParameter.EnableSpecialSkill()
		{
			var gm = Rensaren.GameFrame.CartridgeBase<GameManager>.Instance;
			var pbp = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;

            // The category is (buddy + 1) × 10 + (level + 1); cast values 1 and 2 give 2 × 10 + 3
            // = 23.
            var cat = ((int)gm.activeBuddy + 1) * 10 + ((int)this.specialSkillLevel + 1);
			foreach (var id in m_specialSkill[cat])
			{
				if (pbp.IsSkillOpen(id))
				{
					pbp.SetSkillAvailable(id, true);
				}
			}
		}

		void IPlayerParameter.DisableSpecialSkill()
		{
			var gm = Rensaren.GameFrame.CartridgeBase<GameManager>.Instance;
			var pbp = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;
			// Disables all nine categories whatever the active buddy or opened state.
			for (int i = 1; i <= 3; i++)
			{
				for (int d = 1; d <= 3; d++)
				{
					var cat = i * 10 + d;
                    foreach (var id in m_specialSkill[cat])
                    {
						pbp.SetSkillAvailable(id, false);
					}
				}
			}
		}

		void updateSkill(float deltaTime)
		{
			// Does nothing while the DataTable singleton is not instanced.
			if (!Rensaren.GameFrame.CartridgeBase<DataTable>.isInstancing)
			{
				return;
			}
			var gm = Rensaren.GameFrame.CartridgeBase<GameManager>.Instance;
			var pbp = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;
			var st = Rensaren.GameFrame.CartridgeBase<DataTable>.Instance.GetTable<DataTableSkill>();

			// (int)buddy is used as the row index into the two static tables, so it must be 0 to
			// 2.
			var buddy = gm.activeBuddy;

			//忍法ゲージ上昇スキル
			if (hp.IsZero() == false)
			{
				float value = 0.0f;

				// Only the highest available level counts: with level 3 unavailable and level 2 at
				// arg00 10, the gauge gains 10 per second, about 0.16 at a deltaTime of 0.016,
				// clamped at max.
				var idz1 = kBuddyGaugeAddSkill[(int)buddy, 0];
				var idz2 = kBuddyGaugeAddSkill[(int)buddy, 1];
				var idz3 = kBuddyGaugeAddSkill[(int)buddy, 2];
				if (pbp.IsSkillAvailable(idz3)) { value += st.Data(idz3).arg00; }
				else if (pbp.IsSkillAvailable(idz2)) { value += st.Data(idz2).arg00; }
				else if (pbp.IsSkillAvailable(idz1)) { value += st.Data(idz1).arg00; }

                if (value != 0)
                {
                    switch (buddy)
					{
						case BuddyType.A: buddyAAttack.t += value * deltaTime; break;
						case BuddyType.B: buddyBAttack.t += value * deltaTime; break;
						case BuddyType.C: buddyCAttack.t += value * deltaTime; break;
					}
				}
			}
			//HP回復スキル
			if (hp.IsZero() == false)
			{
				float value = 0.0f;

				// HP recovery checks the Ice skills whatever the active buddy, and each buddy case
				// adds the same amount.
				var idz1 = DataTableSkill.ID.IceLv1_HPRecovery;
				var idz2 = DataTableSkill.ID.IceLv2_HPRecovery;
				var idz3 = DataTableSkill.ID.IceLv3_HPRecovery;
				if (pbp.IsSkillAvailable(idz3)) { value += st.Data(idz3).arg00; }
				else if (pbp.IsSkillAvailable(idz2)) { value += st.Data(idz2).arg00; }
				else if (pbp.IsSkillAvailable(idz1)) { value += st.Data(idz1).arg00; }

				if (value != 0)
				{
					switch (buddy)
					{
						case BuddyType.A: hp.t += value * deltaTime; break;
						case BuddyType.B: hp.t += value * deltaTime; break;
						case BuddyType.C: hp.t += value * deltaTime; break;
					}
				}
			}
			//コンディション維持スキル
			{
				// If any level is available, all four conditions are refilled every frame, so none
				// can stay at zero.
				var idz1 = kConditionProtect[(int)buddy, 0];
				var idz2 = kConditionProtect[(int)buddy, 1];
				var idz3 = kConditionProtect[(int)buddy, 2];
				if (pbp.IsSkillAvailable(idz3) ||
					pbp.IsSkillAvailable(idz2) ||
					pbp.IsSkillAvailable(idz1))
				{
					conditionStun.Full();
					conditionFire.Full();
					conditionIce.Full();
					conditionElectric.Full();
				}
			}
			//スーパーアーマースキル
			{
				// Checks the Fire super armor skills whatever the active buddy, and writes
				// forceSuperArmor every frame either way.
				var idz1 = DataTableSkill.ID.FireLv1_SuperArmor;
				var idz2 = DataTableSkill.ID.FireLv2_SuperArmor;
				var idz3 = DataTableSkill.ID.FireLv3_SuperArmor;
				if (pbp.IsSkillAvailable(idz3) ||
					pbp.IsSkillAvailable(idz2) ||
					pbp.IsSkillAvailable(idz1))
				{
					forceSuperArmor = true;
				}
				else
				{
					forceSuperArmor = false;
				}
			}
		}

		/// <summary>
		/// Rows are indexed by (int)BuddyType in fire, electric and ice order, and columns by level
		/// 1 to 3.
		/// </summary>
		static DataTableSkill.ID[,] kBuddyGaugeAddSkill =
{
			{
				DataTableSkill.ID.FireLv1_ShinobiAttackBoost,
				DataTableSkill.ID.FireLv2_ShinobiAttackBoost,
				DataTableSkill.ID.FireLv3_ShinobiAttackBoost
			},
			{
				DataTableSkill.ID.ElectricLv1_ShinobiAttackBoost,
				DataTableSkill.ID.ElectricLv2_ShinobiAttackBoost,
				DataTableSkill.ID.ElectricLv3_ShinobiAttackBoost
			},
			{
				DataTableSkill.ID.IceLv1_ShinobiAttackBoost,
				DataTableSkill.ID.IceLv2_ShinobiAttackBoost,
				DataTableSkill.ID.IceLv3_ShinobiAttackBoost
			}
		};

		/// <summary>
		/// Same layout as kBuddyGaugeAddSkill, used by the condition protect check.
		/// </summary>
		static DataTableSkill.ID[,] kConditionProtect =
		{
			{
				DataTableSkill.ID.FireLv1_ConditionProtect,
				DataTableSkill.ID.FireLv2_ConditionProtect,
				DataTableSkill.ID.FireLv3_ConditionProtect
			},
			{
				DataTableSkill.ID.ElectricLv1_ConditionProtect,
				DataTableSkill.ID.ElectricLv2_ConditionProtect,
				DataTableSkill.ID.ElectricLv3_ConditionProtect
			},
			{
				DataTableSkill.ID.IceLv1_ConditionProtect,
				DataTableSkill.ID.IceLv2_ConditionProtect,
				DataTableSkill.ID.IceLv3_ConditionProtect
			}
		};
	}
}
