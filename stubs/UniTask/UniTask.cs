// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable tasks that the async methods of the
// project return; they complete on the stand-in engine's frames (see PlayerLoopHelper.cs).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	// The shared state of a task that completes later: result or exception, and what resumes then.
	internal class Promise
	{
		Action continuation;
		ExceptionDispatchInfo error;
		public bool IsCompleted { get; private set; }

		public void SetResult() { IsCompleted = true; var c = continuation; continuation = null; c?.Invoke(); }
		public void SetException(Exception e) { error = ExceptionDispatchInfo.Capture(e); SetResult(); }
		public void SetCanceled(CancellationToken token) => SetException(new OperationCanceledException(token));
		/// <summary>
		/// Continuations pile up, and one added after completion runs at once, so a task here may
		/// be awaited any number of times, even after it has completed. UniTask does not support a
		/// second await on one of its own pooled tasks.
		/// </summary>
		public void OnCompleted(Action c) { if (IsCompleted) c(); else continuation += c; }
		public void ThrowIfFailed() => error?.Throw();
	}

	internal sealed class Promise<T> : Promise
	{
		public T Result;
		public void SetResult(T result) { Result = result; SetResult(); }
	}

	[AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
	public readonly partial struct UniTask
	{
		readonly Promise promise;   // null: already completed
		internal UniTask(Promise promise) { this.promise = promise; }

		public Awaiter GetAwaiter() => new Awaiter(promise);

		public static UniTask CompletedTask => default;
		public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

		// Starts the async method and lets it run on by itself.
		public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			readonly Promise promise;
			internal Awaiter(Promise promise) { this.promise = promise; }
			public bool IsCompleted => promise == null || promise.IsCompleted;
			public void GetResult() => promise?.ThrowIfFailed();
			public void OnCompleted(Action continuation) { if (promise == null) continuation(); else promise.OnCompleted(continuation); }
			public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
		}
	}

	[AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder<>))]
	public readonly struct UniTask<T>
	{
		readonly Promise<T> promise;   // null: completed with result
		readonly T result;
		internal UniTask(Promise<T> promise) { this.promise = promise; result = default; }
		internal UniTask(T result) { promise = null; this.result = result; }

		public Awaiter GetAwaiter() => new Awaiter(this);

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			readonly UniTask<T> task;
			internal Awaiter(UniTask<T> task) { this.task = task; }
			public bool IsCompleted => task.promise == null || task.promise.IsCompleted;
			public T GetResult()
			{
				if (task.promise == null) return task.result;
				task.promise.ThrowIfFailed();
				return task.promise.Result;
			}
			public void OnCompleted(Action continuation) { if (task.promise == null) continuation(); else task.promise.OnCompleted(continuation); }
			public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
		}
	}

	// Returned by `async UniTaskVoid` methods: nothing to await; their exceptions are logged.
	[AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskVoidMethodBuilder))]
	public readonly struct UniTaskVoid
	{
		public void Forget() { }
	}

	public static class UniTaskExtensions
	{
		// The task's outcome, or OperationCanceledException as soon as the token is canceled (the task itself runs on).
		public static UniTask WithCancellation(this UniTask task, CancellationToken cancellationToken)
		{
			var awaiter = task.GetAwaiter();
			if (awaiter.IsCompleted || !cancellationToken.CanBeCanceled) return task;
			var promise = new Promise();
			Watch(promise, cancellationToken);
			awaiter.OnCompleted(() =>
			{
				if (promise.IsCompleted) return;
				try { awaiter.GetResult(); promise.SetResult(); }
				catch (Exception e) { promise.SetException(e); }
			});
			return new UniTask(promise);
		}

		public static UniTask<T> WithCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken)
		{
			var awaiter = task.GetAwaiter();
			if (awaiter.IsCompleted || !cancellationToken.CanBeCanceled) return task;
			var promise = new Promise<T>();
			Watch(promise, cancellationToken);
			awaiter.OnCompleted(() =>
			{
				if (promise.IsCompleted) return;
				try { promise.SetResult(awaiter.GetResult()); }
				catch (Exception e) { promise.SetException(e); }
			});
			return new UniTask<T>(promise);
		}

		static void Watch(Promise promise, CancellationToken token)
		{
			if (token.IsCancellationRequested) { promise.SetCanceled(token); return; }
			token.Register(() => { if (!promise.IsCompleted) promise.SetCanceled(token); });
		}

		public static void Forget<T>(this UniTask<T> task)
		{
			var awaiter = task.GetAwaiter();
			void Observe()
			{
				try { awaiter.GetResult(); }
				catch (Exception e) { UniTaskScheduler.Publish(e); }
			}
			if (awaiter.IsCompleted) Observe(); else awaiter.OnCompleted(Observe);
		}

		// Without a handler, cancellation is dropped and other exceptions are logged, as UniTask does.
		public static void Forget(this UniTask task, Action<Exception> exceptionHandler = null)
		{
			var awaiter = task.GetAwaiter();
			void Observe()
			{
				try { awaiter.GetResult(); }
				catch (Exception e)
				{
					if (exceptionHandler == null) UniTaskScheduler.Publish(e);
					else try { exceptionHandler(e); } catch (Exception e2) { UniTaskScheduler.Publish(e2); }
				}
			}
			if (awaiter.IsCompleted) Observe(); else awaiter.OnCompleted(Observe);
		}
	}

	internal static class UniTaskScheduler
	{
		public static void Publish(Exception e)
		{
			// Unlike UniTask's scheduler, this one has no UnobservedTaskException event and no
			// PropagateOperationCanceledException switch, so canceled exceptions are always
			// dropped and every other exception is always logged.
			if (!(e is OperationCanceledException)) Debug.LogException(e);
		}
	}
}

namespace System.Runtime.CompilerServices
{
	// net48 lacks this attribute; the compiler finds it by name.
	[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, Inherited = false)]
	internal sealed class AsyncMethodBuilderAttribute : Attribute
	{
		/// <summary>
		/// The compiler reads the builder type from the attribute's argument in source, so the
		/// ignored parameter still picks the builder. Unlike the .NET attribute, this one keeps no
		/// BuilderType property.
		/// </summary>
		public AsyncMethodBuilderAttribute(Type builderType) { }
	}
}
