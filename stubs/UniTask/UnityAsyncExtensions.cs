// Stand-in for UniTask's support of the engine's AsyncOperation (Cysharp.Threading.Tasks): lets `await` take one,
// resuming at once when it is done, else at the first Update after it is.
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	public static class UnityAsyncExtensions
	{
		public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
			=> (asyncOperation == null || asyncOperation.isDone ? UniTask.CompletedTask : UniTask.WaitUntil(() => asyncOperation.isDone)).GetAwaiter();
	}
}
