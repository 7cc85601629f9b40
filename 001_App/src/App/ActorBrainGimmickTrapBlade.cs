/*
 * Blade trap that reuses the keyframe mover of ActorBrainMovePositionGimmick and supplies only its
 * layout.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using App.ActorCartridge;
using App.Core;

namespace App
{
	/// <summary>
	/// ノンプレイヤギミック：TrapBladeクラス
	/// </summary>
	public class ActorBrainGimmickTrapBlade : ActorBrainMovePositionGimmick
	{
		public override void AIInitialize(bool fromPool)
		{
			// Must come before base.AIInitialize, which reads the keyframe list through this
			// layout.
			this.layout = this.actor.layoutParameter as LayoutParameterGimmickTrapBlade;
			
			base.AIInitialize(fromPool);
		}
	}
}
