using Rensaren.GameFrame;
using UnityEngine;

namespace App {
	/// <summary>
	/// 攻撃対象の情報
	/// </summary>
	public class ActorColliderInfo : GameFrameBehaviour {
		/// <summary>
		/// アクター
		/// </summary>
		[SerializeField]
		private ActorCartridge.Actor m_actor;

		/// <summary>
		/// アクター
		/// </summary>
		public ActorCartridge.Actor actor {
			// The actor reference is set in the inspector or by code. It may be null if it was
			// never assigned.
			get { return this.m_actor; }
			set { this.m_actor = value; }
		}
	}
}
