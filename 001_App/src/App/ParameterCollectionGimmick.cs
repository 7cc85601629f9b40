/*
 * Holds a gimmick actor's hit points. IActorParameter.Initialize sizes them from
 * GimmickDifficultyParameter.Calculate, and IActorParameter.ReStartInitialize refills them. The
 * gimmick-specific initialize, restart and update members, and IActorParameter.Update, have empty
 * bodies.
 */
using App.ActorCartridge;
using UnityEngine;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;

namespace App
{
	//================================================================================From IActorParameter
	[System.Serializable]
	public class ParameterCollectionGimmick
		: IGimmickParameter
		, IActorParameter
	{
		#region Field
		//================================================================================
		[SerializeField] private RatioParameter m_hp = new RatioParameter();
		/// <summary>
		/// IActorParameter.Initialize always sets this up with 1.0, whatever the difficulty holds.
		/// </summary>
		[SerializeField] private RatioParameter m_hpMax = new RatioParameter();

		//========================================
		#endregion

		#region IActorParameter
		//================================================================================
		///* @brief   初期化
		// * @param   w_actor  アクター
		// * @param   w_data  キャラクターパラメータの情報
		// */
		void IActorParameter.Initialize( Actor actor, in DataTableActorParameter.DataPack data )
		{
			this.actor = actor;

			// The result is cached in difficultyParameter, and only its hitPoint is read here.
			difficultyParameter = GimmickDifficultyParameter.Calculate( actor, true );
			m_hp.Initialize( difficultyParameter.hitPoint );
			m_hpMax.Initialize( 1.0f );
		}
		#endregion

		#region IGimmickParameter
		//================================================================================
		///* @brief   初期化
		// * @param   w_data  キャラクターパラメータの情報
		// */
		void IGimmickParameter.Initialize( in DataTableActorParameter.DataPack data )
		{

		}

		public RatioParameter hp { get { return m_hp; } }
		public RatioParameter hpMax { get { return m_hpMax; } }
		#endregion

		#region ReStartInitialize
		void IActorParameter.ReStartInitialize()
		{
			// A restart refills hp without recalculating the difficulty.
			hp.Full();
		}

		void IGimmickParameter.ReStartInitialize()
		{

		}
		#endregion

		#region DifficultyParameter
		/// <summary>
		/// Set only by IActorParameter.Initialize; until then it holds the default value.
		/// </summary>
		private GimmickDifficultyParameter difficultyParameter { get; set; }
		#endregion

		#region Update
		//================================================================================
		///* @brief   更新
		// * @param   w_deltaTime   変化量
		// */
		void IGimmickParameter.Update( float deltaTime )
		{

		}

		///* @brief   更新
		// * @param   w_deltaTime   変化量
		// */
		void IActorParameter.Update( float deltaTime )
		{

		}
		#endregion

		#region properties Templete (IBattleDefenseParameter)
		/// <summary>
		/// Only IActorParameter.Initialize assigns this; it is the actor passed to the difficulty
		/// calculation.
		/// </summary>
		private App.ActorCartridge.Actor actor { get; set; }
		//================================================================================

		public float gimmickDummy { get; set; }
		#endregion

	}
}
