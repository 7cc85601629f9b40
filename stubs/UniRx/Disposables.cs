// Stand-in for UniRx's AddTo (namespace UniRx): ties a subscription's life to a GameObject's, or to a
// CompositeDisposable, which hands on to System.Reactive's.
using System;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public static class DisposableExtensions
	{
		// Disposed when the GameObject is destroyed; a null or destroyed one disposes it at once.
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			trigger.AddDisposableOnDestroy(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			return AddTo(disposable, gameObjectComponent.gameObject);
		}

		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}

	public sealed class CompositeDisposable
	{
		readonly System.Reactive.Disposables.CompositeDisposable m_disposables = new System.Reactive.Disposables.CompositeDisposable();

		public void Add(IDisposable item) => m_disposables.Add(item);
		// Disposes and removes every item; the container stays usable.
		public void Clear() => m_disposables.Clear();
	}
}
