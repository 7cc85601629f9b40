// Stand-in for UniTask's player-loop runner (Cysharp.Threading.Tasks): waits are queued per
// PlayerLoopTiming and run when the stand-in engine (StandIn.Engine) starts the category of that
// name, or finishes it for a "Last..." timing. The queues (and posted actions) are emptied by StandIn.Engine.Resetting.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using StandIn;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	public enum PlayerLoopTiming
	{
		FixedUpdate,
		Update,
		LastUpdate,
		LastPostLateUpdate,
	}

	internal static class PlayerLoopHelper
	{
		// Each item returns true to stay queued for the next run of its timing.
		static readonly Dictionary<PlayerLoopTiming, List<Func<bool>>> queues = new Dictionary<PlayerLoopTiming, List<Func<bool>>>();

		static PlayerLoopHelper()
		{
			Engine.CategoryStarting += category => Run(category.Name);
			Engine.CategoryFinished += category => Run("Last" + category.Name);
			Engine.Resetting += () => { queues.Clear(); while (posted.TryDequeue(out _)) { } };
		}

		// Actions posted from any thread (a finalizer's, say), queued at the next run of any timing.
		static readonly ConcurrentQueue<(PlayerLoopTiming timing, Action action)> posted = new ConcurrentQueue<(PlayerLoopTiming, Action)>();

		public static void Post(PlayerLoopTiming timing, Action action) => posted.Enqueue((timing, action));

		public static void Add(PlayerLoopTiming timing, Func<bool> moveNext)
		{
			if (!queues.TryGetValue(timing, out var queue)) queues[timing] = queue = new List<Func<bool>>();
			queue.Add(moveNext);
		}

		// Items added while a queue runs wait for its next run, as in the engine's next frame.
		static void Run(string timingName)
		{
			while (posted.TryDequeue(out var item))
			{
				var action = item.action;
				Add(item.timing, () => { action(); return false; });
			}
			if (!Enum.TryParse(timingName, out PlayerLoopTiming timing) || !queues.TryGetValue(timing, out var running)) return;
			var added = queues[timing] = new List<Func<bool>>();
			var kept = new List<Func<bool>>();
			foreach (var moveNext in running)
			{
				try { if (moveNext()) kept.Add(moveNext); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (!queues.TryGetValue(timing, out var current) || current != added) return; // reset while running
			kept.AddRange(added);
			queues[timing] = kept;
		}
	}

	public readonly partial struct UniTask
	{
		public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Wait(predicate, timing, cancellationToken);

		public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Wait(() => !predicate(), timing, cancellationToken);

		// Counts the engine's frames: 0 ends at the timing's next run, n ends n frames after the call's frame.
		public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
		{
			if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount));
			int start = Time.frameCount;
			return Wait(() => Time.frameCount - start >= delayFrameCount, delayTiming, cancellationToken);
		}

		// Runs the action on the engine's loop at the timing's next run; callable from any thread.
		public static void Post(Action action, PlayerLoopTiming timing = PlayerLoopTiming.Update)
			=> PlayerLoopHelper.Post(timing, action);

		// Waits for the timing's next run.
		public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Wait(() => true, timing, cancellationToken);

		// The end of the frame: after the frame's last player-loop category.
		public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default)
			=> Wait(() => true, PlayerLoopTiming.LastPostLateUpdate, cancellationToken);

		// Counts time at the timing's runs: scaled game time, or real time when ignoreTimeScale.
		public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

		public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
		{
			if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan));
			float seconds = (float)delayTimeSpan.TotalSeconds;
			float start = ignoreTimeScale ? Time.unscaledTime : Time.time;
			return Wait(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) - start >= seconds, delayTiming, cancellationToken);
		}

		// The condition is first checked at the timing's next run, never at the call.
		static UniTask Wait(Func<bool> done, PlayerLoopTiming timing, CancellationToken token)
		{
			var promise = new Promise();
			if (token.IsCancellationRequested) { promise.SetCanceled(token); return new UniTask(promise); }
			PlayerLoopHelper.Add(timing, () =>
			{
				if (token.IsCancellationRequested) { promise.SetCanceled(token); return false; }
				bool finished;
				try { finished = done(); }
				catch (Exception e) { promise.SetException(e); return false; }
				if (!finished) return true;
				promise.SetResult();
				return false;
			});
			return new UniTask(promise);
		}
	}
}
