// Stand-in for UniRx's operators and Subscribe helpers (namespace UniRx), handing on to System.Reactive.
using System;
using System.Collections;
using Rx = System.Reactive.Linq.Observable;
using UnityEngine;

namespace UniRx
{
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
			=> System.ObservableExtensions.Subscribe(source, onNext);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
			=> System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
			=> System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
	}

	public static class Observable
	{
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
		public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));

		// Each subscription runs the coroutine on the engine's frames, then sends Unit and completes.
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
			=> Rx.Create<Unit>(observer =>
			{
				bool stopped = false;
				MainThreadDispatcher.Instance.StartCoroutine(Run(coroutine(), observer, () => stopped));
				return System.Reactive.Disposables.Disposable.Create(() => stopped = true);
			});

		static IEnumerator Run(IEnumerator coroutine, IObserver<Unit> observer, Func<bool> stopped)
		{
			while (!stopped())
			{
				bool more;
				try { more = coroutine.MoveNext(); }
				catch (Exception e) { observer.OnError(e); yield break; }
				if (!more) { observer.OnNext(Unit.Default); observer.OnCompleted(); yield break; }
				yield return coroutine.Current;
			}
		}
	}

	// The hidden object that runs FromCoroutine's coroutines; made again after the world is reset.
	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		public static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}
	}
}
