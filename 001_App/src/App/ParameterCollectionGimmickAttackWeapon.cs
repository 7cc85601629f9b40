/*
 * Weapon version of the gimmick attack parameters, with hit points and attack values taken from a
 * weapon-specific difficulty calculation for the owning actor. The actor initialization computes
 * and stores that result and seeds hp, and the offense initialization then copies the attack
 * figures from it, so it must run afterwards. Unlike the plain version, the actor and every attack
 * value are exposed through public setters, so other code can change them after setup. No
 * initializer fills the two skill ratio values.
 */
using System;
using UnityEngine;

namespace App
{
	/// <summary>
	/// ギミック攻撃用パラメーター
	/// </summary>
	[Serializable]
	public class ParameterCollectionGimmickAttackWeapon : IGimmickParameter, IActorParameter, IBattleOffenseParameter
	{
		[SerializeField] RatioParameter m_hp = new RatioParameter();
		[SerializeField] RatioParameter m_hpMax = new RatioParameter();

		[SerializeField] float m_attack;
		[SerializeField] float m_attackPhysics;
		/// <summary>
		/// Neither skill ratio is assigned by any initializer in this class. Each keeps its
		/// serialized value until a caller uses its setter.
		/// </summary>
		[SerializeField] float m_attackSkillRatio;
		[SerializeField] float m_attackPhysicsSkillRatio;
		[SerializeField] float m_attackStun;

		[SerializeField] float m_attackFire;
		[SerializeField] float m_attackIce;
		[SerializeField] float m_attackElectric;

		/// <summary>
		/// Public and settable, so outside code can read or replace the owning actor.
		/// </summary>
		public ActorCartridge.Actor actor{ get; set; }

		GimmickDifficultyParameter difficultyParameter{ get; set; }

		public RatioParameter hp => m_hp;
		public RatioParameter hpMax => m_hpMax;

		public float gimmickDummy{ get; set; }

		void IActorParameter.Initialize( ActorCartridge.Actor actor, in DataTableActorParameter.DataPack data )
		{
			this.actor = actor;

			// Uses the weapon calculation, which takes only the actor. The plain gimmick version
			// calls Calculate with an extra flag instead.
			difficultyParameter = GimmickDifficultyParameter.CalculateWeapon( actor );

			hp.Initialize( difficultyParameter.hitPoint );
			hpMax.Initialize( 1f );
		}

		void IGimmickParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
		}

		void IBattleOffenseParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
			// Writes go through the public setters, so any attack values set from outside before
			// this call are overwritten by the difficulty result.
			attack = difficultyParameter.attack;

			attackPhysics = difficultyParameter.attackPhysicsPoint;
			attackStun = difficultyParameter.attackStunPoint;

			attackFire = difficultyParameter.attackFirePoint;
			attackIce = difficultyParameter.attackIcePoint;
			attackElectric = difficultyParameter.attackElectricPoint;
		}

		DamageProcessing.ElementType IBattleOffenseParameter.ElementType => BattleOffenseParameterHelper.ElementType( this );

		void IActorParameter.ReStartInitialize()
		{
			// Only hp is refilled on restart. Attack values, including any changed through the
			// setters, stay as they are.
			hp.Full();
		}

		void IBattleOffenseParameter.ReStartInitialize()
		{
		}

		void IGimmickParameter.ReStartInitialize()
		{
		}

		void IGimmickParameter.Update( float deltaTime )
		{
		}

		void IBattleOffenseParameter.Update( float deltaTime )
		{
		}

		void IActorParameter.Update( float deltaTime )
		{
		}

		/// <summary>
		/// Because restarts never reset these values, a change made through a setter stays in force
		/// until it is set again or the offense initialization runs.
		/// </summary>
		public float attack
		{
			get => m_attack;
			set => m_attack = value;
		}

		public float attackPhysics
		{
			get => m_attackPhysics;
			set => m_attackPhysics = value;
		}

		public float attackSkillRatio
		{
			get => m_attackSkillRatio;
			set => m_attackSkillRatio = value;
		}

		public float attackPhysicsSkillRatio
		{
			get => m_attackPhysicsSkillRatio;
			set => m_attackPhysicsSkillRatio = value;
		}

		public float attackStun
		{
			get => m_attackStun;
			set => m_attackStun = value;
		}

		public float attackFire
		{
			get => m_attackFire;
			set => m_attackFire = value;
		}

		public float attackIce
		{
			get => m_attackIce;
			set => m_attackIce = value;
		}

		public float attackElectric
		{
			get => m_attackElectric;
			set => m_attackElectric = value;
		}
	}
}
