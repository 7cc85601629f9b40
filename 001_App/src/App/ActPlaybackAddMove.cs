/*
 * Starts an extra eased movement on the actor partway through an act. When the act reaches an
 * entry, OnEvent turns the entry's offset into world space if it is local. It then registers an
 * easing velocity with the actor's velocity manager. Nothing is undone on exit, so a registered
 * move finishes even after the act ends.
 */
using System;
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;

namespace App
{
	/// <summary>
	/// 追加移動：アクトの途中で一定時間かけてアクターを移動させる
	/// </summary>
	public class ActPlaybackAddMove : ActPlaybackBase<ActPlaybackAddMove.Parameter>
	{
		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			/// <summary>
			/// 移動量（isLocal ならアクターの向き基準）
			/// </summary>
			public Vector3 move;
			/// <summary>
			/// 移動にかける時間（秒）
			/// </summary>
			public float duration;
			/// <summary>
			/// 移動のイージング
			/// </summary>
			public Tweening.EaseType easeType;
			/// <summary>
			/// アクターの向き基準で移動する
			/// </summary>
			public bool isLocal;

			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;

			/// <summary>
			/// Default values: no movement, zero duration, linear easing, and motion relative to
			/// the actor's facing.
			/// </summary>
			public void Initialize()
			{
				this.move = Vector3.zero;
				this.duration = 0.0f;
				this.easeType = Tweening.EaseType.Linear;
				this.isLocal = true;
			}

			public double startTime => this.systemData.start;
			public void SetSystemData(double start, double end, int trackIndex)
			{
				this.systemData.SetData(start, end, trackIndex);
			}
			/// <summary>
			/// Entries are ordered by their system data; SortByStartTime in
			/// ActPlaybackScriptableObject relies on startTime for the same ordering.
			/// </summary>
			public int CompareTo(Parameter b)
			{
				return this.systemData.CompareTo(b.systemData);
			}
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataAddMove);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// With no controller there is no velocity manager to register with, and a zero offset
			// would move nothing, so both cases do nothing.
			if (this.actor.controller == null || current.move == Vector3.zero)
			{
				return;
			}

			// The actor's rotation maps a local offset into world space. For example, with the
			// actor yawed 90° and move (0,0,1), the world move is (1,0,0).
			Vector3 move = current.isLocal ? this.actor.transform.rotation * current.move : current.move;

			// 時間 0 は 1 ステップで移動しきる
			float duration = current.duration > 0.0f ? current.duration : Time.fixedDeltaTime;

			// The velocity manager runs the whole move. This method only starts it and keeps no
			// handle to it.
			this.actor.controller.velocityManager.Register(ConstantVelocity.Easing(current.easeType, duration, move));
		}

		protected override void OnExit()
		{
			// 終了時ノータッチ：登録済みの移動は最後まで行う
		}
	}
}
