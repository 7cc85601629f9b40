/*
 * Places a strike point on the ground. On the first step of EX_PHASE000 it casts a 0.1-radius
 * sphere downward from 10 units above the actor, with a length of 20. A hit snaps the actor to the
 * hit point and requests EX_PHASE001, and a miss requests EX_PHASE002, which this brain leaves
 * alone.
 */
using App;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using UnityEngine;

public class ActorBrainGimmickLightning : IActorBrain
{
	public async UniTask FirstInitializeTask(Actor actor)
	{
		await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
	}

	public void Initialize(Actor actor, bool fromPool)
	{
	}

	public void PreFixedUpdate(Actor actor, float deltaTime)
	{
		switch (actor.actPlayback.activeActID)
		{
			case DataTableAct.ID.EX_PHASE002:
				{
					break;
				}
			case DataTableAct.ID.EX_PHASE000:
				{
					if (actor.actPlayback.isActFirst)
					{
						RayCast3D.HitInfo hitInfo;
						Vector3 vec = -Vector3.up;
						Vector3 pos = actor.transform.position;
						pos.y += 10f;
						LayerMask layer = 524801;
						if (RayCast3D.SphereCast(out hitInfo, pos, 0.1f, vec, 20f, layer, 0f, false) > 0)
						{
							actor.transform.position = hitInfo.point;
							actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE001);
						}
						else
						{
							actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE002);
						}
					}
					break;
				}
		}
	}

	public void FixedUpdateLast(Actor actor, float deltaTime)
	{
	}

	public void Update(Actor actor, float deltaTime)
	{
	}
}
