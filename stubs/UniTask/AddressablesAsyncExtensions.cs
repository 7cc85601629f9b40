// Stand-in for UniTask's Addressables support (Cysharp.Threading.Tasks): lets `await` take an
// AsyncOperationHandle<T>, giving its Result or throwing its OperationException; WithCancellation stops waiting at a cancel.
using System;
using System.Threading;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
	public static class AddressablesAsyncExtensions
	{
		public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => Task(handle).GetAwaiter();

		public static UniTask<T> WithCancellation<T>(this AsyncOperationHandle<T> handle, CancellationToken cancellationToken)
			=> Task(handle).WithCancellation(cancellationToken);

		static UniTask<T> Task<T>(AsyncOperationHandle<T> handle)
		{
			if (!handle.IsValid()) return new UniTask<T>(handle.Result);
			var promise = new Promise<T>();
			handle.Completed += h =>
			{
				if (h.Status == AsyncOperationStatus.Failed) promise.SetException(h.OperationException ?? new Exception("Addressables operation failed"));
				else promise.SetResult(h.Result);
			};
			return new UniTask<T>(promise);
		}
	}
}
