// Stand-in for UniTask's DOTween support (Cysharp.Threading.Tasks): lets `await` take a tween, resuming at the first
// Update after the tween stops being active (completed or killed). ToUniTask also watches a cancellation token: the
// tween is killed at the cancel, and with a "...CancelAwait" behaviour the await throws OperationCanceledException.
using System;
using System.Threading;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
	public enum TweenCancelBehaviour
	{
		Kill,
		KillAndCancelAwait,
	}

	public static class DOTweenAsyncExtensions
	{
		public static UniTask.Awaiter GetAwaiter(this Tween tween)
			=> (tween == null || !tween.active ? UniTask.CompletedTask : UniTask.WaitUntil(() => !tween.active)).GetAwaiter();

		public static async UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill, CancellationToken cancellationToken = default)
		{
			if (tween != null && tween.active)
			{
				using (cancellationToken.Register(() => tween.Kill()))
				{
					await UniTask.WaitUntil(() => !tween.active);
				}
			}
			if (cancellationToken.IsCancellationRequested && tweenCancelBehaviour == TweenCancelBehaviour.KillAndCancelAwait)
			{
				throw new OperationCanceledException(cancellationToken);
			}
		}
	}
}
