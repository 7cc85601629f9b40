/*
 * Two-state switch that flips between ON and OFF on trigger-area events, damage hits or a received
 * message. It reports each change through onActionON/onActionOFF and the layout's send-message
 * fields. SensingType chooses which actor events are subscribed in AIInitialize and removed in
 * OnRemoveActor. With event sensing and auto-off, actors inside are tracked so the switch stays ON
 * until the last one leaves; otherwise each trigger toggles. ExecuteAction is where status,
 * callbacks and messages change. Once the layout reports that sending has ended, further sensed
 * changes are blocked.
 */
using UnityEngine;
using App.ActorCartridge;
using System.Collections.Generic;

namespace App
{
	//感知プルダウン用
	public class ActorBrainSwitchGimmick : App.Gimmick.AIGimmickLayoutBase
	{
		public enum StatusToSwitch
		{
			OFF = 0,
			ON,
		}
		public enum SwitchSensingType
		{
			Event,
			Damage,
		}
		/// <summary>
		/// Arguments: the other actor (null for init and message toggles), the new status, and
		/// isInitialize, which is true only for the first OFF.
		/// </summary>
		public System.Action<Actor, StatusToSwitch, bool> onActionON;
		public System.Action<Actor, StatusToSwitch, bool> onActionOFF;

		protected LayoutParameterSwitchGimmick layout = null;
		/// <summary>
		/// Read in both AIInitialize and OnRemoveActor, so it must return the same value both times
		/// for the unsubscribe to match.
		/// </summary>
		protected virtual SwitchSensingType SensingType => SwitchSensingType.Event;
		
		/// <summary>
		/// Created only for Event sensing with auto-off. ENTER_ACTOR_NUM is just its starting
		/// capacity.
		/// </summary>
		private List<Actor> enterActorList = null;
		private readonly int ENTER_ACTOR_NUM = 6;

		private bool isExecute = false;
		private StatusToSwitch currStatus = StatusToSwitch.OFF;
		protected StatusToSwitch CurrStatus => currStatus;

		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);
			this.isExecute = true;
			
			// Subclasses assign layout before calling this, because it is used here.
			this.layout.StartGuidOnlyReciveMessage(this.actor, this.MessageReciver);
			this.currStatus = StatusToSwitch.OFF;
			// The first OFF sends no message, leaves the stop counts alone and gives callbacks
			// isInitialize true.
			this.ExecuteAction(null, this.currStatus, false, false);
			switch (SensingType)
			{
				case SwitchSensingType.Event:
					this.actor.onActorEventEnter += this.OnActorEventEnter;

					// Without auto-off, exits are not subscribed, and only entries toggle the
					// switch.
					if(!this.layout.switchGimmickSetting.m_autoOffSwitch)
                    {
						break;
                    }
					this.enterActorList = new List<Actor>(ENTER_ACTOR_NUM);
					this.actor.onActorEventExit += this.OnActorEventExit;
					break;
				case SwitchSensingType.Damage:
					this.actor.onDamageEnter += this.OnDamageGimmickEnter;
					break;
				default:
					break;
			}
		}

		public override void AIUpdate(float deltaTime)
		{
            base.AIUpdate(deltaTime);
		}

        protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
		{
            base.OnRemoveActor(actor, isSystemRemove);
			this.currStatus = StatusToSwitch.OFF;

			switch (SensingType)
			{
				case SwitchSensingType.Event:
					actor.onActorEventEnter -= this.OnActorEventEnter;
					if (this.layout.switchGimmickSetting.m_autoOffSwitch)
					{
						// Mirrors the condition under which the exit handler was added.
						actor.onActorEventExit -= this.OnActorEventExit;
					}
					break;
				case SwitchSensingType.Damage:
					actor.onDamageEnter -= this.OnDamageGimmickEnter;
					break;
				default:
					break;
			}

			if (enterActorList != null)
			{
				for (int i = 0; i < enterActorList.Count; i++)
				{
					// Detaches from the removal event of every actor still tracked.
					enterActorList[i].onRemoveActor -= this.ActorVanishExit;
				}
				enterActorList.Clear();
				enterActorList = null;
			}
		}
		//-------------------------------
		// System中でコールされるメソッド.

		private void MessageReciver() 
		{ 
			// Toggles only when IsMissionRespawn is true. It calls ExecuteAction directly, so the
			// isExecute and target checks do not apply, and no message is sent.
			if(! MissionUnitility.IsMissionRespawn())
            {
				return;
            }

			var status = currStatus == StatusToSwitch.ON ? StatusToSwitch.OFF : StatusToSwitch.ON;
			this.ExecuteAction(null, status, false);
		}
		//---

		private void OnActorEventEnter(Actor actor, Collider collider, Actor otherActor)
		{
			var status = StatusToSwitch.ON;
			// With auto-off, an entry always asks for ON; otherwise each entry toggles.
			if (!this.layout.switchGimmickSetting.m_autoOffSwitch)
            {
				status = currStatus == StatusToSwitch.ON ? StatusToSwitch.OFF : StatusToSwitch.ON;
			}

			this.OnActionEvent(otherActor, status);
		}
		private void OnActorEventExit(Actor actor, Collider collider, Actor otherActor)
		{
			this.OnActionEvent(otherActor, StatusToSwitch.OFF);
		}

		private void ActorVanishExit(Actor otherActor, bool isSystemRemove)
		{
			// A tracked actor being removed counts as leaving.
			this.OnActionEvent(otherActor, StatusToSwitch.OFF);
			otherActor.onRemoveActor -= this.ActorVanishExit;
		}

		//---

		private bool OnDamageGimmickEnter(Actor actor, AttackCollider attack)
		{
			var status = currStatus == StatusToSwitch.ON ? StatusToSwitch.OFF : StatusToSwitch.ON;

			// The attacker is passed on so the target-layer filter is applied to it.
			this.OnActionEvent(attack.actor, status);
			return false;
		}

		//-------------------------------

		private bool isHitTargetActor(DataTableActorType.ID actorType)
		{
			// Actor types not listed fall back to the Player bit.
			var dataTableActorType = LayoutParameterSwitchGimmick.LayerGroupBit.Player;
			switch (actorType)
			{
				case DataTableActorType.ID.BUDDY:
					dataTableActorType = LayoutParameterSwitchGimmick.LayerGroupBit.Buddy;
					break;
				case DataTableActorType.ID.ENEMY:
					dataTableActorType = LayoutParameterSwitchGimmick.LayerGroupBit.Enemy;
					break;
				case DataTableActorType.ID.GIMMICK_ATTACK:
				case DataTableActorType.ID.GIMMICK:
				case DataTableActorType.ID.GIMMICK_ATTACKWEAPON:
					dataTableActorType = LayoutParameterSwitchGimmick.LayerGroupBit.Gimmick;
					break;
				case DataTableActorType.ID.PLAYER:
					dataTableActorType = LayoutParameterSwitchGimmick.LayerGroupBit.Player;
					break;
				default:
					break;
			}

			var targetLayerGroupBit = this.layout.switchGimmickSetting.GetTargetLayerGroupBit();
			// Example: with targets Player and Enemy, a BUDDY gives the Buddy bit, the AND is 0,
			// and the actor is ignored.
			return (dataTableActorType & targetLayerGroupBit) != 0;
		}

		private void OnActionEvent(Actor otherActor, StatusToSwitch status)
		{
			// Requests for the current status (except ON entries that must still be tracked for
			// auto-off) and any request after sending has ended are ignored.
			if (!isExecute || (status == currStatus && !(status == StatusToSwitch.ON
				&& this.SensingType == SwitchSensingType.Event
				&& this.layout.switchGimmickSetting.m_autoOffSwitch))) { return; }

			switch (status)
			{
				case StatusToSwitch.OFF:
					{
						// OFF条件
						if(!this.isHitTargetActor(otherActor.actorType))
                        {
							return;
						}

						if(this.SensingType == SwitchSensingType.Event 
							&& this.layout.switchGimmickSetting.m_autoOffSwitch)
                        {
							// Example: two actors enter, so the list holds 2. When one leaves it
							// holds 1 and nothing happens; when the second leaves it holds 0 and
							// OFF runs.
							if (enterActorList.Contains(otherActor))
							{
								otherActor.onRemoveActor -= this.ActorVanishExit;
								enterActorList.Remove(otherActor);
							}
							if (enterActorList.Count > 0)
							{ 
								return;
							}
						}
						else if(!this.layout.switchGimmickSetting.m_autoOffSwitch
							&& this.isActiveActIDStatus(status))
                        {
							// Without auto-off, the change is skipped when the current act already
							// stands for the wanted state.
							return;
                        }
					}
					break;
				case StatusToSwitch.ON:
					{
						// ON条件
						if (!this.isHitTargetActor(otherActor.actorType))
						{
							return;
						}

						if (this.SensingType == SwitchSensingType.Event 
							&& this.layout.switchGimmickSetting.m_autoOffSwitch)
                        {
							// Entrants are added only once, and only the first one turns the
							// switch ON; later ones are just recorded.
							if (!this.enterActorList.Contains(otherActor))
							{
								otherActor.onRemoveActor += this.ActorVanishExit;
								this.enterActorList.Add(otherActor);
							}
							if (this.enterActorList.Count > 1 || currStatus == StatusToSwitch.ON)
							{
								return;
							}
						}
						else if(!this.layout.switchGimmickSetting.m_autoOffSwitch
							&& this.isActiveActIDStatus(status))
                        {
							return;
                        }
					}
					break;
				default:
					break;
			}

			// Messages go out only when IsMissionRespawn is false. isCount keeps its default of
			// true, so callbacks get isInitialize false.
			ExecuteAction(otherActor, status, !MissionUnitility.IsMissionRespawn());
			
		}

		//---

		private bool isActiveActIDStatus(StatusToSwitch status)
        {
			// EX_PHASE000/001 count as already ON, and EX_PHASE002/003 and IDLE as already OFF;
			// any other act never blocks a change.
			switch (actor.actPlayback.activeActID)
			{
				case DataTableAct.ID.EX_PHASE000:
				case DataTableAct.ID.EX_PHASE001:
					if (status == StatusToSwitch.ON)
					{
						return true;
					}
					break;
				case DataTableAct.ID.EX_PHASE002:
				case DataTableAct.ID.EX_PHASE003:
				case DataTableAct.ID.IDLE:
					if (status == StatusToSwitch.OFF)
					{
						return true;
					}
					break;
			}

			return false;
		}

		//---

		private void ExecuteAction(Actor otherActor ,StatusToSwitch status, bool isSendMessage ,bool isCount = true)
		{
			var action = status == StatusToSwitch.ON ? this.onActionON : this.onActionOFF;

			// ON needs both isEndSendMessage and isEndONSendMessage to be false; OFF checks only
			// isEndOFFSendMessage.
			if (((!this.layout.isEndSendMessage) && status == StatusToSwitch.ON && !this.layout.isEndONSendMessage)
				|| (status == StatusToSwitch.OFF && !this.layout.isEndOFFSendMessage))
			{
				var messageId = (status == StatusToSwitch.ON)
					? this.layout.switchGimmickSetting.m_ONSendMessageID
					: this.layout.switchGimmickSetting.m_OFFSendMessageID;

				// The ID is changed even when nothing is sent, so sendMessageID follows the latest
				// status.
				this.layout.ChangeSendMessageId(messageId);

				if (isSendMessage)
				{
					// NONE, Mission_EventDummy and END are never sent.
					if(this.layout.sendMessageID != DataTableMessage.ID.NONE
					&& this.layout.sendMessageID != DataTableMessage.ID.Mission_EventDummy
					&& this.layout.sendMessageID != DataTableMessage.ID.END)
                    {
						this.layout.SendMessage();
						this.layout.SendGUIDMessage();
					}
				}

				if (isCount)
				{
					// The stop counts go down by one per counted change and never below 0; the
					// first OFF is not counted.
					if (status == StatusToSwitch.ON && this.layout.ONSendMessageStopNum > 0)
					{
						this.layout.ONSendMessageStopNum--;
					}
					else if (status == StatusToSwitch.OFF && this.layout.OFFSendMessageStopNum > 0)
					{
						this.layout.OFFSendMessageStopNum--;
					}
				}

			}
			// Callbacks run whether or not the message block ran.
			action?.Invoke(otherActor, status, !isCount);
			// Updated after the callbacks, so code that reads CurrStatus inside them still sees
			// the old status.
			this.currStatus = status;

			// After this, OnActionEvent ignores every request.
			if (this.layout.isEndSendMessage)
			{
				this.isExecute = false;
			}
		}
	}
}
