/*
 * Cross-fades the actor's main or sub Animator to a state when an act reaches an entry. The
 * entry's stateID, cast to int, is passed as the Animator state hash, together with the fade time,
 * the layer and the start offset. The call is skipped for an empty ID, a missing Animator or
 * controller, or an inactive actor.
 */
using System;
using UnityEngine;
using App.ActorCartridge;

namespace App
{
	/// <summary>
	/// アニメーション再生
	/// </summary>
	public class ActPlaybackAnimation : ActPlaybackBase<ActPlaybackAnimation.Parameter>
	{
		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			/// <summary>
			/// 再生するステート
			/// </summary>
			public AnimatorStateID stateID;
			/// <summary>
			/// クロスフェード時間（秒）
			/// </summary>
			public float transitionDuration;
			/// <summary>
			/// 再生するレイヤー
			/// </summary>
			public int layer;
			/// <summary>
			/// ステートの開始位置（秒）
			/// </summary>
			public float fixedTimeOffset;
			/// <summary>
			/// サブアニメーターで再生する
			/// </summary>
			public bool useSubAnimator;

			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;

			/// <summary>
			/// Defaults: no state, a 0.1 s cross-fade, layer 0, playback from the start of the
			/// state, and the main animator.
			/// </summary>
			public void Initialize()
			{
				this.stateID = AnimatorStateID.NONE;
				this.transitionDuration = 0.1f;
				this.layer = 0;
				this.fixedTimeOffset = 0.0f;
				this.useSubAnimator = false;
			}

			public double startTime => this.systemData.start;
			public void SetSystemData(double start, double end, int trackIndex)
			{
				this.systemData.SetData(start, end, trackIndex);
			}
			public int CompareTo(Parameter b)
			{
				return this.systemData.CompareTo(b.systemData);
			}
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataAnimation);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// Both NONE and a raw 0 mean "no state", because a 0 hash would not name any real
			// Animator state.
			if (current.stateID == AnimatorStateID.NONE || current.stateID == 0)
			{
				return;
			}

			Animator animator = current.useSubAnimator ? this.actor.animatorSub : this.actor.animator;
			// アニメーターが無い、コントローラーが無い、非アクティブのアクターは再生しない
			if (animator == null || animator.runtimeAnimatorController == null || !this.actor.IsActive())
			{
				return;
			}

			// CrossFadeInFixedTime takes the fade time and the offset in seconds, not as a
			// normalized fraction of the clip.
			animator.CrossFadeInFixedTime((int)current.stateID, current.transitionDuration, current.layer, current.fixedTimeOffset);
		}

		protected override void OnExit()
		{
			// 終了時ノータッチ
		}
	}
}
