// Stand-in for UniRx's subjects and Unit (namespace UniRx): each hands on to its System.Reactive twin.
using System;

namespace UniRx
{
	/// <summary>
	/// Unlike UniRx's Unit, this one defines no == or != operators, and its ToString gives the type
	/// name rather than "()".
	/// </summary>
	public struct Unit
	{
		public static readonly Unit Default = default;
	}

	public sealed class Subject<T> : IObserver<T>, IObservable<T>
	{
		readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
		public bool HasObservers => inner.HasObservers;
		public void OnNext(T value) => inner.OnNext(value);
		public void OnError(Exception error) => inner.OnError(error);
		public void OnCompleted() => inner.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}

	public sealed class AsyncSubject<T> : IObserver<T>, IObservable<T>
	{
		readonly System.Reactive.Subjects.AsyncSubject<T> inner = new System.Reactive.Subjects.AsyncSubject<T>();
		public void OnNext(T value) => inner.OnNext(value);
		public void OnError(Exception error) => inner.OnError(error);
		public void OnCompleted() => inner.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}
}
