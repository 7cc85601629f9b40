/*
 * Gives gimmick actors their per-frame AI. AIUpdate runs the base update, then the winding pull,
 * then the handler for the actor's active act; subclasses can override the carry, throw, drop and
 * phase handlers. isCarry and isThrow mark the first frame of a carry or throw so its one-time
 * setup runs once, and both are cleared on initialize and on removal. SetWindingGimmick zeroes the
 * rigidbody drag and starts a timer; UpdateWindingGimmick restores the drag once the actor reaches
 * the player or the timeout passes. AIInitialize must run first, since it registers the think
 * modes and the removal handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rensaren.Core;
using App.AICore;
using App.ActorCartridge;
using Rensaren.GameFrame;

namespace App.Gimmick
{
	public abstract class AIGimmickBase : AIBase
	{
		protected bool isThrow;
		protected bool isCarry;

		private readonly Dictionary<ThinkMode, IThinkBase> baseDictionary;

		private const float EXECUTE_TIME_OUT = 0.6f;

		// 巻き込まれ
		private float nextPlayerLength;
		private float tmpDrag;
		private float tmpAngularDrag;
		private float executeTime;
		private bool isWindingMove;
		private Vector3 targetPoint;

		protected void AIGimmickAction(float deltaTime)
		{
			// Clearing isCarry as soon as the act leaves EX_CARRY makes the next carry run the
			// first-frame setup in CarryGimmick again.
			if(isCarry == true && actor.actPlayback.activeActID != DataTableAct.ID.EX_CARRY)
			{
				isCarry = false;
			}
			// Acts not listed here get no gimmick handling that frame.
			switch (actor.actPlayback.activeActID)
			{
				case DataTableAct.ID.IDLE:
					IdleGimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_CARRY:
					CarryGimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_DROP:
				case DataTableAct.ID.EX_CARRY_END:
					CarryEndGimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_THROW:
					ThrowGimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_THROW_END:
					ThrowEndGimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_PHASE000:
					EXPhase000Gimmick(deltaTime);
					break;
				case DataTableAct.ID.EX_PHASE001:
					EXPhase001Gimmick(deltaTime);
					break;
			}
		}

		protected void ResetAIGimmickAction()
		{
			// 持ち上げ
			isCarry = false;
			// 投げる
			isThrow = false;
		}

		protected virtual void IdleGimmick(float deltaTime) { }

		protected virtual void CarryGimmick(float deltaTime)
		{
			var state = AIGimmickThrowCarryUtility.IsEndCarry(actor);
			switch (state)
			{
				case AIGimmickThrowCarryUtility.EndCarryState.CARRY:
					break;
				case AIGimmickThrowCarryUtility.EndCarryState.DROP:
					actor.actPlayback.RequestAct(DataTableAct.ID.EX_DROP);
					break;
				case AIGimmickThrowCarryUtility.EndCarryState.PUT:
					actor.actPlayback.RequestAct(DataTableAct.ID.EX_CARRY_END);
					break;
			}

			// When a carry ends by DROP or PUT, scale goes back to one, and actors frozen on X and
			// Z get a rotation rebuilt from their forward and world up, which removes any roll.
			if (state != AIGimmickThrowCarryUtility.EndCarryState.CARRY)
			{
				// 持ち上げ状態終了時サイズ戻す
				actor.transform.localScale = Vector3.one;

				// もつ場合回転リセット
				if (actor.isSpec(Actor.Spec.FreezePositionX) && actor.isSpec(Actor.Spec.FreezePositionZ))
				{
					actor.transform.rotation = Quaternion.LookRotation(actor.transform.forward, Vector3.up);
				}
			}

			// On the first carry frame, linear velocity is zeroed and angular velocity is damped
			// with ExApplyDrag at 0.1. isThrow is also cleared so that a throw cut short by a
			// carry starts over.
			if (isCarry == false)
			{
				// 物理演算動きを止める
				actor.unityRigidbody.velocity = Vector3.zero;
				actor.unityRigidbody.angularVelocity = actor.unityRigidbody.angularVelocity.ExApplyDrag(0.1f, deltaTime);
				isCarry = true;
				isThrow = false;
			}
		}

		/// <summary>
		/// Keeps only the y and w terms of the local rotation and zeroes x and z, removing tilt
		/// about the other axes.
		/// </summary>
		protected virtual void CarryEndGimmick(float deltaTime)
		{
			// キャラが横回転してしまう対策
			actor.transform.localRotation = new Quaternion(0f, actor.transform.localRotation.y, 0f, actor.transform.localRotation.w);
		}

		protected virtual void ThrowGimmick(float deltaTime)
		{
			// 投げ状態になって1フレーム目
			if (isThrow == false)
			{
				// Later frames check IsEndThrow only after IsStartThrow has returned true, and
				// then request EX_THROW_END.
				isThrow = AIGimmickThrowCarryUtility.IsStartThrow(actor);
				return;
			}

			bool isEndTrow = AIGimmickThrowCarryUtility.IsEndThrow(actor);
			if (isEndTrow == false)
			{
				return;
			}

			// 投げ状態終了
			actor.actPlayback.RequestAct(DataTableAct.ID.EX_THROW_END);
		}

		protected virtual void ThrowEndGimmick(float deltaTime)
		{
			// Clearing isThrow makes the next EX_THROW start again from the IsStartThrow check.
			isThrow = false;
		}

		protected virtual void EXPhase000Gimmick(float deltaTime) { }

		protected virtual void EXPhase001Gimmick(float deltaTime) { }

		// -------- override -------- //

		public override AIType AIGeType()
		{
			return AIType.Gimmick;
		}

		public override void AIInitialize(bool fromPool)
		{
			// 派生クラスである各々の思考を取得
			if (fromPool == false)
			{
				// Pooled actors skip this step and keep the dictionary registered on their first
				// initialize.
				SetThinkModeDictionary(baseDictionary);
			}

			// 思考変更
			RequestThinkMode(ThinkMode.Entrance);

			// 個別リセット
			ResetAIGimmickAction();

			// This subscription is paired with the unsubscribe in OnRemoveActor, so each reuse
			// from the pool holds one subscription.
			actor.onRemoveActor += OnRemoveActor;
		}

		public override void AIUpdate(float deltaTime)
		{
			// 処理の流れで変わることを考慮しbase後
			base.AIUpdate(deltaTime);

			// 巻き込まれ
			UpdateWindingGimmick(deltaTime);

			// キャラごとの独自処理
			AIGimmickAction(deltaTime);
		}

		/// <summary>
		/// The actor parameter (the one being removed) hides the field. Any carrier still holding
		/// this actor is released.
		/// </summary>
		protected virtual void OnRemoveActor(Actor actor, bool isSystemRemove)
		{
			// 個別リセット
			ResetAIGimmickAction();

			// 持ち上げているアクターが居たら持つのをやめる
			if (actor.baggageOwnerActor != null)
			{
				actor.baggageOwnerActor.UnsetBaggage();
			}

			actor.onRemoveActor -= OnRemoveActor;
		}

		// ========= 巻き込まれ系アドオン ========= //
		public bool IsWindingMove => isWindingMove;

		public void SetWindingGimmick(Vector3 goal)
		{
			isWindingMove = true;
			targetPoint = goal;
			// The arrival distance is the sum of the two radii. For example, a player radius of
			// 0.5 plus an actor radius of 0.3 gives 0.8.
			nextPlayerLength = info.player.bodyInformation.radius + actor.bodyInformation.radius;
			tmpDrag = actor.unityRigidbody.drag;
			tmpAngularDrag = actor.unityRigidbody.angularDrag;
			actor.unityRigidbody.drag = 0f;
			actor.unityRigidbody.angularDrag = 0f;
			executeTime = 0f;
		}

		private void UpdateWindingGimmick(float deltaTime)
		{
			if (isWindingMove == false)
			{
				return;
			}

			executeTime += deltaTime;
			// With the 0.6 second limit at 60 frames per second, the pull lasts at most about 36
			// frames.
			bool isTimeOut = executeTime >= EXECUTE_TIME_OUT;
			// Arrival is checked before the timeout. On arrival, the velocity becomes a random
			// unit vector plus up: (0.6, 0, 0.8) becomes (0.6, 1, 0.8). A timeout restores only
			// the drag and leaves the velocity as it is.
			if ((targetPoint - actor.transform.position).magnitude <= nextPlayerLength)
			{
				actor.unityRigidbody.drag = tmpDrag;
				actor.unityRigidbody.angularDrag = tmpAngularDrag;
				actor.unityRigidbody.velocity = RandomUtils.RandomNormalizedVector3() + Vector3.up;
				actor.unityRigidbody.angularVelocity = Vector3.zero;
				ReleaseWindingGimmick();
			}
			else if (isTimeOut)
			{
				actor.unityRigidbody.drag = tmpDrag;
				actor.unityRigidbody.angularDrag = tmpAngularDrag;
				ReleaseWindingGimmick();
			}
		}

		private void ReleaseWindingGimmick()
		{
			isWindingMove = false;
			targetPoint = Vector3.zero;
			nextPlayerLength = 0f;
			tmpDrag = 0f;
			tmpAngularDrag = 0f;
			executeTime = 0f;
		}

		protected AIGimmickBase()
		{
			// All three registered modes have empty bodies, so switching between them changes no
			// behaviour.
			baseDictionary = new Dictionary<ThinkMode, IThinkBase>(16)
			{
				{ ThinkMode.Wait, new ThinkWait() },
				{ ThinkMode.Entrance, new ThinkEntrance() },
				{ ThinkMode.Trace, new ThinkTrace() },
			};
		}

		// ========= 思考クラス ========= //
		/// <summary>
		/// 待機
		/// </summary>
		private class ThinkWait : ThinkBase<AIGimmickBase>
		{
			public override void OnEntry(Action<IThinkBase> entryCallback) { }

			public override void OnUpdate(float deltaTime) { }

			public override void OnExit() { }
		}

		/// <summary>
		/// 登場
		/// </summary>
		private class ThinkEntrance : ThinkBase<AIGimmickBase>
		{
			public override void OnEntry(Action<IThinkBase> entryCallback) { }

			// 登場デモ終了まで処理なし
			public override void OnExit() { }

			// 登場デモ終了まで処理なし
			public override void OnUpdate(float deltaTime) { }
		}

		/// <summary>
		/// 追いかける
		/// </summary>
		private class ThinkTrace : ThinkBase<AIGimmickBase>
		{
			public override void OnEntry(Action<IThinkBase> entryCallback) { }

			public override void OnUpdate(float deltaTime) { }

			public override void OnExit() { }
		}
	}
}
