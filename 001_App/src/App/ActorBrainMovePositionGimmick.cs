/*
 * Moves the actor's rigidbody along a looping list of keyframes from the layout, relative to its
 * pose at init. AIInitialize builds the cumulative end time of each keyframe's wait-plus-ease
 * segment. Each AIUpdate wraps the timer past one full loop and finds the current segment. It
 * fires departure or arrival acts, then either holds the keyframe pose during the wait or eases
 * toward the next keyframe. The timer advances only after a frame's pose has been applied.
 */
using UnityEngine;
using App.ActorCartridge;
using System;
using System.Collections.Generic;
using Rensaren.Core;
using App.Gimmick;
using App.Core;

namespace App
{
	/// <summary>
	/// ノンプレイヤギミック：MovePositionクラス
	/// </summary>
	public class ActorBrainMovePositionGimmick : ActorBrainExecute
	{
		/// <summary>
		/// Null when the layout is not a LayoutParameterMovePositionGimmick.
		/// </summary>
		private LayoutParameterMovePositionGimmick layoutMovePosition => this.layout as LayoutParameterMovePositionGimmick;

		// トータル時間
		private float totalTime = 0;
		// 各キーフレームのインデックスのタイミング
		private List<float> keyframeTimes;
		/// <summary>
		/// The index whose departure act last fired. An arrival is noticed when the current index
		/// differs from it.
		/// </summary>
		private int retentionIndex = -1;
		private float timer = 0;
		/// <summary>
		/// True from a keyframe's departure until the arrival at the next one.
		/// </summary>
		private bool bDeparture = false;
		/// <summary>
		/// Keyframe positions and eularAngle values are offsets from this pose captured at init.
		/// </summary>
		private Vector3 m_firstPosition;
		private Vector3 m_firstAngle;
		//-------------------------------
		// System中でコールされるメソッド.

		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);
			this.retentionIndex = -1;
			this.timer = 0;
			this.bDeparture = false;
			this.m_firstPosition = this.actor.transform.position;
			Vector3 angle = this.actor.transform.rotation.eulerAngles;
			this.m_firstAngle = angle;
			this.keyframeTimes = new List<float>(this.layoutMovePosition.data.movePositions.Count);
			// The lambda reads keyframeTimes and totalTime when it is called, so it sees the
			// values the loop below fills in.
			this.isExecuteIndividualFunc = () => this.keyframeTimes.Count >= 2 && this.totalTime > 0;
			this.totalTime = 0;
			// それぞれのキーフレのインデックスにくるトータル時間を求める
			for (int i = 0; i < this.layoutMovePosition.data.movePositions.Count; i++)
			{
				this.totalTime += this.layoutMovePosition.data.movePositions[i].waitTime;
				this.totalTime += this.layoutMovePosition.data.movePositions[i].easeTime;
				// Example: keyframes (wait 1, ease 2) and (wait 0.5, ease 1.5) give keyframeTimes
				// [3, 5] and totalTime 5.
				this.keyframeTimes.Add(this.totalTime);
			}
		}

		//-------------------------------
		// Update.

		public override void AIUpdate(float deltaTime)
		{
			base.AIUpdate(deltaTime);

			if (!this.IsExecute)
			{
				// The timer does not advance while execution is off.
				return;
			}
			// 1周以上したのであればtimerをループ用に戻す
			bool isLoop = false;
			while (this.timer > this.totalTime)
			{
				// Example: timer 5.2 with totalTime 5 becomes 0.2. CountLoopTime is called once
				// for each wrap.
				this.timer -= this.totalTime;
				isLoop = true;
				this.CountLoopTime();
			}
			// 最後のキーフレのインデックスにリセット
			int index = this.layoutMovePosition.data.movePositions.Count - 1;
			// タイマーが各キーフレのインデックスに満たない場合はそこが今のキーフレ_
			for (int i = 0; i < this.layoutMovePosition.data.movePositions.Count; i++)
			{
				// 今始点がどのインデックスにいるか求める
				if (this.timer <= this.keyframeTimes[i])
				{
					// This is the first keyframe whose end time is at least the timer. With [3,
					// 5], a timer of 3.4 gives index 1; when nothing matches, the last index
					// stays.
					index = i;
					break;
				}
			}

			// 始点のキーフレ
			LayoutParameterMovePositionGimmick.MovePosition currentKeyFrame = this.layoutMovePosition.data.movePositions[index];
			// 終点のキーフレ，(++index % count)とすることで終点が始点になってもオッケー
			int nextIndex = (index + 1) % this.layoutMovePosition.data.movePositions.Count;
			// From the last keyframe the actor eases back toward keyframe 0.
			LayoutParameterMovePositionGimmick.MovePosition nextKeyFrame = this.layoutMovePosition.data.movePositions[nextIndex];
			// 始点のインデックスのタイミング
			float currentKeyFrameTime = (index > 0) ? (this.keyframeTimes[index - 1]) : 0f;
			// 始点から終始点のタイミングまでの時間
			float time = this.timer - currentKeyFrameTime;

			//---------------------------------
			// 始点の時だけ始点アクションを使う．
			// isLoop は設定ミスで次始点へ飛び越えた際の対処
			if (isLoop || (this.bDeparture && this.retentionIndex != index))
			{
				// 現在時刻が始点なら
				if (currentKeyFrame.arrivalAction != DataTableAct.ID.NONE
					&& currentKeyFrame.arrivalAction != DataTableAct.ID.END)
				{
					// NONE and END mean no act.
					this.actor.actPlayback.RequestAct(currentKeyFrame.arrivalAction);
				}
				// Clearing this lets the departure branch run for the new keyframe on a later
				// frame. Arrival and departure never fire in the same frame.
				this.bDeparture = false;
				this.CheckInvalidLoopInterruption(currentKeyFrame);
			}
			else
			{
				// The departure fires once per keyframe, on the first frame after its wait ends.
				if (!this.bDeparture && time >= currentKeyFrame.waitTime)
				{
					if (currentKeyFrame.departureAction != DataTableAct.ID.NONE
						&& currentKeyFrame.departureAction != DataTableAct.ID.END)
					{
						this.actor.actPlayback.RequestAct(currentKeyFrame.departureAction);
					}
					this.bDeparture = true;
					this.retentionIndex = index;
				}
			}

			// time is the seconds since this segment began. For example, timer 3.4 in a segment
			// that starts at 3 gives 0.4, which is under a wait of 0.5, so the actor holds its
			// pose.
			if (time < currentKeyFrame.waitTime)
			{
				//---------------------------------
				// 待機時は始点の座標にいる．
                Vector3 offset = Quaternion.Euler(currentKeyFrame.rotationAngles) * currentKeyFrame.rotationOffset;
                this.actor.unityRigidbody.MovePosition(m_firstPosition + currentKeyFrame.position+ offset);
				this.actor.unityRigidbody.MoveRotation(Quaternion.Euler(currentKeyFrame.eularAngle + m_firstAngle));
            }
			else
			{
				//---------------------------------
				// 元基準レートを求める
				// スタート時点の反映
				if (currentKeyFrame.easeTime > 0)
				{
					// One rate, built from the seconds past the wait and the easeTime, drives the
					// position, rotation and offset eases together.
					var baseRate = Tweening.Clamp01(time - currentKeyFrame.waitTime, currentKeyFrame.easeTime);

					var basePos = Tweening.Ease(currentKeyFrame.easeType, baseRate, currentKeyFrame.position, nextKeyFrame.position);
					var baseRotateRate = Tweening.Ease(currentKeyFrame.easeType, baseRate, 0f, 1f);
					var startBaseRotation = Quaternion.Euler(currentKeyFrame.eularAngle + m_firstAngle);
					var nextBaseRotation = Quaternion.Euler(nextKeyFrame.eularAngle + m_firstAngle);
					var baseRotation = Quaternion.Slerp(startBaseRotation, nextBaseRotation, baseRotateRate);

					// 表示側の反映
					var basePointOffset = Tweening.Ease(currentKeyFrame.easeType, baseRate, currentKeyFrame.rotationOffset, nextKeyFrame.rotationOffset);
					var basePointRollRate = Tweening.Ease(currentKeyFrame.easeType, baseRate, 0f, 1f);
					var startRotation = Quaternion.Euler(currentKeyFrame.rotationAngles);
					var nextRotation = Quaternion.Euler(nextKeyFrame.rotationAngles);
					// The eased offset is turned by the slerped rotationAngles and then added to
					// the eased base position and the start position.
					basePointOffset = Quaternion.Slerp(startRotation, nextRotation, basePointRollRate) * basePointOffset;
					actor.unityRigidbody.MovePosition(basePos + basePointOffset + m_firstPosition);
					actor.unityRigidbody.MoveRotation(baseRotation);
				}
				else
				{
					// With no ease time, the actor jumps straight to the next keyframe's pose for
					// the rest of the segment.
					var offset = Quaternion.Euler(nextKeyFrame.rotationAngles) * nextKeyFrame.rotationOffset;
					actor.unityRigidbody.MovePosition(nextKeyFrame.position + offset + m_firstPosition);
					actor.unityRigidbody.MoveRotation(Quaternion.Euler(nextKeyFrame.eularAngle + m_firstAngle));
				}

				// This is set only while moving, so during a wait the collider and renderer keep
				// whatever state the last move left.
				if(currentKeyFrame.warp)
                {
					this.actor.SetColliderIsTrigger(true);

					if (this.actor.mainRenderer != null)
					{
						this.actor.mainRenderer.enabled = false;
					}
				}
				else
                {
					this.actor.SetColliderIsTrigger(false);

					if (this.actor.mainRenderer != null)
					{
						this.actor.mainRenderer.enabled = true;
					}
				}
			}

			// メインにするタイマを回す
			this.timer += deltaTime;
		}

		//-------------------------------
		// Update.

		public void Update(Actor actor, float deltaTime)
		{
			
			
		}
	}
}
