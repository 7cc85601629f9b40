/*
 * Removes a gimmick that falls out of the stage. Each initialize starts a UniTask that checks
 * every Update whether the actor's y is below -50. When it is, the actor is removed through
 * ActorManager if an instance exists, or its GameObject is destroyed otherwise. Removal cancels
 * this check before the base cleanup runs.
 */
using System;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.Core;

namespace App.Gimmick
{
	public class AIGimmickLayoutBase : AIGimmickBase
    {
		private readonly float StageYLimiit = -50f;

		private CancellationTokenSource m_fallCheckCancelToken;
        public override void AIInitialize(bool fromPool)
		{
            base.AIInitialize(fromPool);

            m_fallCheckCancelToken = new CancellationTokenSource();
            FallCheck(m_fallCheckCancelToken.Token).Forget();
        }

		protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
        {
            m_fallCheckCancelToken.Cancel();
            base.OnRemoveActor(actor, isSystemRemove);
        }

		async UniTaskVoid FallCheck(CancellationToken token)
		{
			bool bFall = false;
			await UniTask.WaitUntil(() =>
			{
				// The wait also ends when cancelled or when the actor is null. bFall then stays
				// false, so nothing is removed.
				if( token.IsCancellationRequested || actor == null)
				{
					return true;
				}

				bFall = myPosition.y < StageYLimiit;
				return bFall;
			}, PlayerLoopTiming.Update );

			if( bFall )
			{
				if(ActorManager.isInstancing)
				{
					ActorManager.Instance.RemoveActor(this.actor, false);
				}
				else
				{
					UnityEngine.Object.Destroy(this.actor.gameObject);
				}
			}

            return;
        }
	}
}
