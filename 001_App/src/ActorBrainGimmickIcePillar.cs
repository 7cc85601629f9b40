/*
 * Implements IActorBrain without changing the actor: PreFixedUpdate checks the active act against
 * EX_PHASE000 and EX_PHASE002, but both cases only break. The other hooks are empty, apart from
 * FirstInitializeTask awaiting UniTask.DelayFrame(0).
 */
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using App;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

public class ActorBrainGimmickIcePillar : IActorBrain
{
    public async UniTask FirstInitializeTask(Actor actor)
    {
        await UniTask.DelayFrame(0);
    }

    public void Initialize(Actor actor, bool fromPool)
    {
    }

    public void PreFixedUpdate(Actor actor, float deltaTime)
    {
        switch (actor.actPlayback.activeActID)
        {
            case App.DataTableAct.ID.EX_PHASE000:
            case App.DataTableAct.ID.EX_PHASE002:
                break;
        }
        return;
    }

    public void FixedUpdateLast(Actor actor, float deltaTime)
    {

    }

    public void Update(Actor actor, float deltaTime)
    {
    }
}
