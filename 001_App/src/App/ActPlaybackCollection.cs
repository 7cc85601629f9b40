/*
 * Holds one parameter array per playback kind for an act, and drives a fixed set of playback
 * handlers over those arrays. Entry gives the actor and the same collection to the state handler
 * first, then to the main group, then to the after group. Exit runs the handlers in that same
 * order. Per-frame updates are split into three calls: state events, the main group and the after
 * group. The caller chooses their order and must make all three calls for every handler to
 * advance.
 */
using System;
using UnityEngine;
using App.ActorCartridge;
using App.Core;

namespace App
{
	/// <summary>
	/// アクションPlayback用配列
	/// Inspector上で非常に大きなスペースをとる為、エディタ上ではpubicで、さわり禁止＝遷移アクションでの使用禁止です。
	/// </summary>
	[Serializable]
	public struct ActPlaybackDataCollection
	{
		[SerializeField] public ActPlaybackState.Parameter[]				dataState;
		[SerializeField] public ActPlaybackAnimation.Parameter[]			dataAnimation;
		[SerializeField] public ActPlaybackShift.Parameter[]				dataActShift;
		[SerializeField] public ActPlaybackEffect.Parameter[]				dataEffect;
		[SerializeField] public ActPlaybackAttackCollider.Parameter[]		dataAttackCollider;
		[SerializeField] public ActPlaybackAddMove.Parameter[]				dataAddMove;
		[SerializeField] public ActPlaybackLookAt.Parameter[]				dataLookAt;
		[SerializeField] public ActPlaybackSE.Parameter[]					dataSE;
		[SerializeField] public ActPlaybackComboShift.Parameter[]			dataComboShift;
		[SerializeField] public ActPlaybackGimmickSpwan.Parameter[]			dataGimmickSpwan;
		[SerializeField] public ActPlaybackSystemSwitch.Parameter[]			dataSystemSwitch;
		[SerializeField] public ActPlaybackInGameMessage.Parameter[] 		dataInGameMessage;
		[SerializeField] public ActPlaybackGroundTouch.Parameter[]			dataGroundTouch;
		[SerializeField] public ActPlaybackHoming.Parameter[]				dataHoming;


		/// <summary>
		/// 配列のクリア
		/// </summary>
		public void Clear()
		{
			// Array.Resize to length 0 swaps each field for a new empty array, even when the field
			// was null, so after Clear no array field is null.
			Array.Resize(ref this.dataState,				0);
			Array.Resize(ref this.dataAnimation,			0);
			Array.Resize(ref this.dataActShift,				0);
			Array.Resize(ref this.dataEffect,				0);
			Array.Resize(ref this.dataAttackCollider,		0);
			Array.Resize(ref this.dataAddMove,				0);
			Array.Resize(ref this.dataLookAt,				0);
			Array.Resize(ref this.dataSE,					0);
			Array.Resize(ref this.dataComboShift,			0);
			Array.Resize(ref this.dataGimmickSpwan,			0);
			Array.Resize(ref this.dataSystemSwitch,			0);
			Array.Resize(ref this.dataInGameMessage,		0);
			Array.Resize(ref this.dataGroundTouch,			0);
			Array.Resize(ref this.dataHoming,				0);
		}
	}

	/// <summary>
	/// Actのパースバック配列
	/// </summary>
	public class ActPlaybackCollection
	{
		/// <summary>
		/// The state handler sits outside both groups so that its events can be advanced on their
		/// own through PlaybackStateEventUpdate.
		/// </summary>
		private IActPlayback m_playbackState = new ActPlaybackState();

		/// <summary>
		/// Array order is the order in which Entry, Exit and PlaybackUpdate reach these handlers.
		/// </summary>
		private IActPlayback[] m_playbacks = new IActPlayback[]
		{
			new ActPlaybackAnimation(),
			new ActPlaybackShift(),
			new ActPlaybackAddMove(),
			new ActPlaybackSE(),
			new ActPlaybackComboShift(),
			new ActPlaybackSystemSwitch(),
			new ActPlaybackInGameMessage(),
			new ActPlaybackHoming(),
		};

		/// <summary>
		/// These handlers advance only through PlaybackUpdateAfter, never through PlaybackUpdate.
		/// </summary>
		private IActPlayback[] m_playbacksAfter = new IActPlayback[]
		{
			new ActPlaybackEffect(),
			new ActPlaybackAttackCollider(),
			new ActPlaybackLookAt(),
			new ActPlaybackGimmickSpwan(),
			new ActPlaybackGroundTouch(),
		};

		/// <summary>
		/// Actアセットを開始し、必要なデータを更新します。
		/// </summary>
		public void Entry(Actor actor, in ActPlaybackDataCollection dataCollection)
		{
			// Entry order is state first, then the main group, then the after group.
			this.m_playbackState.Entry(actor, dataCollection);

			foreach (var playback in this.m_playbacks)
			{
				playback.Entry(actor, dataCollection);
			}

			foreach (var playback in this.m_playbacksAfter)
			{
				playback.Entry(actor, dataCollection);
			}
		}

		/// <summary>
		/// Actアセットを終了し、必要なデータを解放/設定を復元します。
		/// </summary>
		public void Exit()
		{
			// Exit keeps the Entry order rather than reversing it.
			this.m_playbackState.Exit();

			foreach (var playback in this.m_playbacks)
			{
				playback.Exit();
			}

			foreach (var playback in this.m_playbacksAfter)
			{
				playback.Exit();
			}
		}

		/// <summary>
		/// Only the state handler advances here, so callers also need PlaybackUpdate and
		/// PlaybackUpdateAfter to move the other handlers to actTime.
		/// </summary>
		public void PlaybackStateEventUpdate(double actTime)
		{
			this.m_playbackState.PlaybackUpdate(actTime);
		}

		/// <summary>
		/// Actアセットの再生位置が変わったときに呼ばれます。
		/// </summary>
		public void PlaybackUpdate(double actTime)
		{
			foreach (var playback in this.m_playbacks)
			{
				playback.PlaybackUpdate(actTime);
			}
		}
		/// <summary>
		/// Advances the after group to actTime, separately from PlaybackUpdate.
		/// </summary>
		public void PlaybackUpdateAfter(double actTime)
		{
			foreach (var playback in this.m_playbacksAfter)
			{
				playback.PlaybackUpdate(actTime);
			}
		}
	}
}
