// Stand-in for UniTask's async method builders (Cysharp.Threading.Tasks.CompilerServices), so that
// `async UniTask`, `async UniTask<T>` and `async UniTaskVoid` methods compile and run.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
	// Boxes the state machine once, at its first pending await; every later await resumes the same box.
	internal sealed class StateMachineBox
	{
		IAsyncStateMachine stateMachine;
		void Run() => stateMachine.MoveNext();

		// `slot` is the builder's own field, which lives inside the state machine: it is set before the
		// state machine is copied into the box, so the box's builder shares it.
		public static Action Get<TStateMachine>(ref TStateMachine stateMachine, ref Action slot) where TStateMachine : IAsyncStateMachine
		{
			if (slot == null)
			{
				// A new box is made for each async call and is never reused, unlike UniTask, which
				// takes its state-machine runners from a pool and returns them once the task
				// completes.
				var box = new StateMachineBox();
				slot = box.Run;
				box.stateMachine = stateMachine;
			}
			return slot;
		}
	}

	public struct AsyncUniTaskMethodBuilder
	{
		Promise promise;
		Action moveNext;

		public static AsyncUniTaskMethodBuilder Create() => default;
		public UniTask Task => new UniTask(promise);
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetResult() => promise?.SetResult();
		public void SetException(Exception exception) => (promise ??= new Promise()).SetException(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise();
			awaiter.OnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise();
			awaiter.UnsafeOnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));
		}
	}

	public struct AsyncUniTaskMethodBuilder<T>
	{
		Promise<T> promise;
		Action moveNext;
		T result;

		public static AsyncUniTaskMethodBuilder<T> Create() => default;
		public UniTask<T> Task => promise == null ? new UniTask<T>(result) : new UniTask<T>(promise);
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetResult(T value) { if (promise == null) result = value; else promise.SetResult(value); }
		public void SetException(Exception exception) => (promise ??= new Promise<T>()).SetException(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise<T>();
			awaiter.OnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise<T>();
			awaiter.UnsafeOnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));
		}
	}

	public struct AsyncUniTaskVoidMethodBuilder
	{
		Action moveNext;

		public static AsyncUniTaskVoidMethodBuilder Create() => default;
		public UniTaskVoid Task => default;
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetResult() { }
		public void SetException(Exception exception) => UniTaskScheduler.Publish(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
			=> awaiter.OnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
			=> awaiter.UnsafeOnCompleted(StateMachineBox.Get(ref stateMachine, ref moveNext));
	}
}
