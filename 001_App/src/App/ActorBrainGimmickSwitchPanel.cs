/*
 * Switch gimmick sensed through actor events that plays a board act each time the switch turns on
 * or off. It hooks one handler to both switch callbacks before the base setup runs, so the base's
 * first OFF call already reaches it.
 */
using App.ActorCartridge;
using UnityEngine;

namespace App
{
	//スイッチギミックの基底クラスを使用する
	public class ActorBrainGimmickSwitchPanel : ActorBrainSwitchGimmick
	{
		protected override SwitchSensingType SensingType => SwitchSensingType.Event;

		//---

		public override void AIInitialize(bool fromPool)
		{
			this.layout = this.actor.layoutParameter as LayoutParameterGimmickSwitchPanel;
			// The same handler serves both directions; the status argument picks the act.
			this.onActionON += this.MyExecuteAction;
			this.onActionOFF += this.MyExecuteAction;
			base.AIInitialize(fromPool);
		}

		private void MyExecuteAction(Actor otherActor, StatusToSwitch status, bool isInitialize)
		{
			// isInitialize is true only for the base's first OFF call in AIInitialize, so that
			// call plays BOARD_INIT_OFF instead of BOARD_OFF.
			DataTableAct.ID actID = status == StatusToSwitch.ON ? DataTableAct.ID.BOARD_ON : DataTableAct.ID.BOARD_OFF;
			if(isInitialize)
			{
				actID = status == StatusToSwitch.ON ? DataTableAct.ID.BOARD_INIT_ON : DataTableAct.ID.BOARD_INIT_OFF;
			}

			this.actor.actPlayback.RequestAct(actID);
		}

		//-------------------------------
		// System中でコールされるメソッド.

		protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
		{
			base.OnRemoveActor(actor, isSystemRemove);

			// Removing both handlers stops a pooled reuse, which subscribes again in AIInitialize,
			// from running MyExecuteAction twice per change.
			this.onActionON -= this.MyExecuteAction;
			this.onActionOFF -= this.MyExecuteAction;
		}
	}
}
