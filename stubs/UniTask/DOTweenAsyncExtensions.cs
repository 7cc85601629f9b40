// Stand-in for UniTask's DOTween support (Cysharp.Threading.Tasks): lets `await` take a tween, resuming at the first
// Update after the tween stops being active (completed or killed).
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
	public static class DOTweenAsyncExtensions
	{
		public static UniTask.Awaiter GetAwaiter(this Tween tween)
			=> (tween == null || !tween.active ? UniTask.CompletedTask : UniTask.WaitUntil(() => !tween.active)).GetAwaiter();
	}
}
