/*
 * Tornado gimmick brain that, while its EX_PHASE000 act is in InnerState00, slides its transform
 * straight toward the player at a fixed speed. The other callbacks do nothing.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;

namespace App.ActorCartridge
{
	/// <summary>
	/// ノンプレイヤギミック：Tornadoクラス
	/// </summary>
	public class ActorBrainGimmickTornado : App.ActorCartridge.IActorBrain
	{
		/// <summary>
		/// Units per second. A 0.02 s step moves the tornado 0.06.
		/// </summary>
		private const float ATTACK_DIR_PLAYER_SPEED = 3.0f;

		//-------------------------------
		// System中でコールされるメソッド.

		public async UniTask FirstInitializeTask(Actor actor)
		{
			await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
		}

		public void Initialize(Actor actor, bool fromPool)
		{
			
		}
		
		public void PreFixedUpdate(Actor actor, float deltaTime)
		{
			switch(actor.actPlayback.activeActID)
            {
				case DataTableAct.ID.EX_PHASE000:
					if(!actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
                    {
						return;
                    }

					Actor player = Core.WorldObjects.Instance.player;
					// The direction is normalized, so the speed does not depend on the distance.
					// The transform is moved directly, not through a rigidbody.
					Vector3 dir = (player.transform.position - actor.transform.position).normalized;
					actor.transform.position += dir * deltaTime * ATTACK_DIR_PLAYER_SPEED;
					break;
				case DataTableAct.ID.IDLE:
					if(actor.actPlayback.isActFirst)
                    {
						
					}
					break;
				default:
					break;
            }
		}

		public void FixedUpdateLast(Actor actor, float deltaTime)
		{
			
		}
		//-------------------------------
		// Update.

		public void Update(Actor actor, float deltaTime)
		{
			
		}

	}
}
