/*
 * Holds a gimmick's hit points and its attack values per element, all derived from a difficulty
 * calculation for the owning actor. The actor initialization runs that calculation, keeps the
 * result and seeds hp. The offense initialization then copies the attack figures from that stored
 * result, so it relies on the actor step having run first. A restart refills hp and leaves the
 * attack values as they were.
 */
using System;
using UnityEngine;

namespace App
{
	/// <summary>
	/// ギミック攻撃用パラメーター
	/// </summary>
	[Serializable]
	public class ParameterCollectionGimmickAttack : IGimmickParameter, IActorParameter, IBattleOffenseParameter
	{
		[SerializeField] RatioParameter m_hp = new RatioParameter();
		[SerializeField] RatioParameter m_hpMax = new RatioParameter();

		[SerializeField] float m_attack;
		[SerializeField] float m_attackPhysics;
		[SerializeField] float m_attackStun;
		[SerializeField] float m_attackFire;
		[SerializeField] float m_attackIce;
		[SerializeField] float m_attackElectric;

		/// <summary>
		/// Kept so other members of this collection can refer back to the actor it was initialized
		/// for.
		/// </summary>
		ActorCartridge.Actor actor{ get; set; }

		/// <summary>
		/// Stored result of the difficulty calculation. The offense initialization receives only a
		/// data pack, so it reads its attack figures from here.
		/// </summary>
		GimmickDifficultyParameter difficultyParameter{ get; set; }

		public RatioParameter hp => m_hp;
		public RatioParameter hpMax => m_hpMax;

		public float gimmickDummy{ get; set; }

		void IActorParameter.Initialize( ActorCartridge.Actor actor, in DataTableActorParameter.DataPack data )
		{
			this.actor = actor;

			difficultyParameter = GimmickDifficultyParameter.Calculate( actor, true );

			hp.Initialize( difficultyParameter.hitPoint );
			// hpMax is fixed at 1 whatever the difficulty, while hp starts from the computed hit
			// points.
			hpMax.Initialize( 1f );
		}

		void IGimmickParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
		}

		void IBattleOffenseParameter.Initialize( in DataTableActorParameter.DataPack data )
		{
			// The data pack is ignored. Every attack value comes from difficultyParameter, which
			// only the actor initialization sets, so calling this earlier copies whatever
			// difficultyParameter holds by default.
			m_attack = difficultyParameter.attack;

			m_attackPhysics = difficultyParameter.attackPhysicsPoint;
			m_attackStun = difficultyParameter.attackStunPoint;

			m_attackFire = difficultyParameter.attackFirePoint;
			m_attackIce = difficultyParameter.attackIcePoint;
			m_attackElectric = difficultyParameter.attackElectricPoint;
		}

		/// <summary>
		/// Element selection is left to a shared helper, which is handed this whole collection.
		/// </summary>
		DamageProcessing.ElementType IBattleOffenseParameter.ElementType => BattleOffenseParameterHelper.ElementType( this );

		void IActorParameter.ReStartInitialize()
		{
			// Only hp is reset here. The attack values from the first initialization carry over
			// unchanged.
			hp.Full();
		}

		void IGimmickParameter.ReStartInitialize()
		{
		}

		void IBattleOffenseParameter.ReStartInitialize()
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

		public float attack => m_attack;

		public float attackPhysics => m_attackPhysics;
		public float attackStun => m_attackStun;

		public float attackFire => m_attackFire;
		public float attackIce => m_attackIce;
		public float attackElectric => m_attackElectric;
	}
}
