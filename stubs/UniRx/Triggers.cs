// Stand-in for UniRx's triggers (UniRx.Triggers): ObservableDestroyTrigger disposes what AddTo hands it when its
// GameObject is destroyed (at once if it already is).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
	[DisallowMultipleComponent]
	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool destroyed;

		internal void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose();
			else disposables.Add(disposable);
		}

		void OnDestroy()
		{
			if (destroyed) return;
			destroyed = true;
			foreach (var d in disposables.ToArray()) d.Dispose();
			disposables.Clear();
		}
	}
}
