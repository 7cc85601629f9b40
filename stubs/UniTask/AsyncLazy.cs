// Stand-in for UniTask's AsyncLazy<T> (Cysharp.Threading.Tasks): runs its factory at the first await and hands the
// same result to every await after.
using System;

namespace Cysharp.Threading.Tasks
{
	public class AsyncLazy<T>
	{
		Func<UniTask<T>> factory;
		UniTask<T> task;

		public AsyncLazy(Func<UniTask<T>> taskFactory) { factory = taskFactory; }

		public UniTask<T>.Awaiter GetAwaiter()
		{
			if (factory != null)
			{
				var f = factory;
				factory = null;
				task = Shared(f());
			}
			return task.GetAwaiter();
		}

		// A task whose outcome any number of awaits may read.
		static UniTask<T> Shared(UniTask<T> source)
		{
			var awaiter = source.GetAwaiter();
			if (awaiter.IsCompleted)
			{
				try { return new UniTask<T>(awaiter.GetResult()); }
				catch (Exception e) { var failed = new Promise<T>(); failed.SetException(e); return new UniTask<T>(failed); }
			}
			var promise = new Promise<T>();
			awaiter.OnCompleted(() =>
			{
				try { promise.SetResult(awaiter.GetResult()); }
				catch (Exception e) { promise.SetException(e); }
			});
			return new UniTask<T>(promise);
		}
	}
}
