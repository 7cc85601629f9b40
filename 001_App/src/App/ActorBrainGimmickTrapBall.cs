/*
 * Trap ball gimmick brain that only stores its layout parameter and otherwise leaves setup, update
 * and removal to AIGimmickLayoutBase.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using App.ActorCartridge;
using App.Core;

namespace App
{
	/// <summary>
	/// ノンプレイヤギミック：TrapBallクラス
	/// </summary>
	public class ActorBrainGimmickTrapBall : App.Gimmick.AIGimmickLayoutBase
	{
		/// <summary>
		/// Set with an as cast, so it is null when the actor's layout parameter is another type.
		/// </summary>
		private LayoutParameterGimmickTrapBall layout = null;
		
		public override void AIInitialize(bool fromPool)
		{
			this.layout = this.actor.layoutParameter as LayoutParameterGimmickTrapBall;

			base.AIInitialize(fromPool);
		}

        public override void AIUpdate(float deltaTime)
        {
			base.AIUpdate(deltaTime);
		}

        protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
		{
            base.OnRemoveActor(actor, isSystemRemove);
		}
	}
}
