/*
 * Hurts the player on a timer while the player is inside this gimmick's event area. Enter and exit
 * events, plus the player's own removal, switch isDamageAreaEnter on and off. AIUpdate then counts
 * intervalTime down. Each time it runs out, the area takes a layout-given ratio of the maximum off
 * either the player's HP or one of four status gauges, chosen by the layout's damage type.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using App.ActorCartridge;
using App.Core;

namespace App
{
	/// <summary>
	/// ノンプレイヤギミック：TrapDamageAreaクラス
	/// </summary>
	public class ActorBrainGimmickTrapDamageArea : App.Gimmick.AIGimmickLayoutBase
	{
		private LayoutParameterGimmickTrapDamageArea layout = null;

		/// <summary>
		/// Cached at init. The event handlers fetch it again if it is still null.
		/// </summary>
		private Actor player = null;
		/// <summary>
		/// Starts at 0, so the first tick lands on the first update after the player enters.
		/// </summary>
		private float intervalTime = 0;
		private bool isDamageAreaEnter = false;

		public override void AIInitialize(bool fromPool)
		{
			this.layout = this.actor.layoutParameter as LayoutParameterGimmickTrapDamageArea;
			player = WorldObjects.Instance.player;
			intervalTime = 0;
			isDamageAreaEnter = false;

			this.actor.onActorEventEnter += this.OnActorEventEnter;
			this.actor.onActorEventExit += this.OnActorEventExit;

			base.AIInitialize(fromPool);
		}

        public override void AIUpdate(float deltaTime)
        {
            base.AIUpdate(deltaTime);

			if (!isDamageAreaEnter)
			{
				return;
			}
			DamageUpdate(deltaTime);
		}

        private void OnActorEventEnter(Actor actor, Collider collider, Actor otherActor)
		{
			if(player == null)
            {
				player = WorldObjects.Instance.player;
			}
			// Only the player counts; any other actor entering or leaving is ignored.
			if (otherActor != player)
			{
				return;
			}

			// If the player is removed while inside, ActorVanishExit ends the damage as if the
			// player had left.
			otherActor.onRemoveActor += ActorVanishExit;
			isDamageAreaEnter = true;
		}
		private void OnActorEventExit(Actor actor, Collider collider, Actor otherActor)
		{
			if (player == null)
			{
				player = WorldObjects.Instance.player;
			}

			if (otherActor != player)
			{
				return;
			}

			ExitActor(otherActor);
		}

		private void ActorVanishExit(Actor otherActor, bool isSystemRemove)
		{
			ExitActor(otherActor);
		}

		private void ExitActor(Actor otherActor)
        {
			otherActor.onRemoveActor -= ActorVanishExit;
			isDamageAreaEnter = false;
			// Setting this back to 0 makes re-entry damage at once instead of waiting out the old
			// interval.
			intervalTime = 0;
		}

		private void DamageUpdate(float deltaTime)
		{
			this.intervalTime -= deltaTime;
			if(this.intervalTime > 0)
            {
				return;
            }
			// The interval is set afresh, not added to, so overshoot is dropped. With
			// consumeIntervalTime 1 and 0.016 s frames, the first tick drops the value to -0.016,
			// deals damage and resets it to 1.
			this.intervalTime = this.layout.data.consumeIntervalTime;

			this.DamagePlayerHP(this.layout.data.intervalRecoveryRatio,this.layout.data.dmgType);
		}

		private void DamagePlayerHP(float ratio, LayoutParameterGimmickTrapDamageArea.DamageType type)
        {
			// No damage while the player is missing or in the dead state.
			if (player == null || player.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
			{
				return;
			}

			RecoveryParameter recovery = null;
			switch (type)
			{
				case LayoutParameterGimmickTrapDamageArea.DamageType.Normal:
					RatioParameter hp = this.player.parameter.actorParameter.hp;
					if (hp.IsZero())
					{
						return;
					}

					// Example: max 100, ratio 0.1 and t 5 gives -5, which is then raised to 1. So
					// this area never brings HP below 1.
					hp.t -= hp.max * ratio;

					if (hp.t <= 1)
                    {
						hp.t = 1;
                    }

					// Returns so the HP case skips the status-gauge code below.
					return;
				case LayoutParameterGimmickTrapDamageArea.DamageType.Stun:
					recovery = this.player.parameter.battleDefenseParameter.conditionStun;
					break;
				case LayoutParameterGimmickTrapDamageArea.DamageType.Fire:
					recovery = this.player.parameter.battleDefenseParameter.conditionFire;
					break;
				case LayoutParameterGimmickTrapDamageArea.DamageType.Ice:
					recovery = this.player.parameter.battleDefenseParameter.conditionIce;
					break;
				case LayoutParameterGimmickTrapDamageArea.DamageType.Electric:
					recovery = this.player.parameter.battleDefenseParameter.conditionElectric;
					break;
				default:
					break;
			}
			// Stops if IsZero reports true for the chosen gauge.
			if (recovery.IsZero())
			{
				return;
			}

			recovery.t -= recovery.max * ratio;

			// The gauge is floored at 0, in the same way HP is floored at 1 above.
			if(recovery.t <= 0)
			{
				recovery.t = 0;
			}
		}

	}
}
