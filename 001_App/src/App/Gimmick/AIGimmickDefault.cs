/*
 * A carriable gimmick AI that adds nothing to AIGimmickLayoutBase; both overrides simply call the
 * base.
 */
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.AICore;

namespace App.Gimmick
{
	/// <summary>
	/// 搬送できる
	/// </summary>
	public class AIGimmickDefault : AIGimmickLayoutBase
	{
		public override void AIInitialize(bool fromPool)
		{
			// 思考変更
			base.AIInitialize(fromPool);
		}

		public override void AIUpdate(float deltaTime)
		{
			base.AIUpdate(deltaTime);
		}
	}
}
