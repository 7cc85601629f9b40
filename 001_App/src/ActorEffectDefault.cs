/*
 * Provides an IActorEffect that plays no effects. FirstInitializeTask creates an empty state
 * effect dictionary and then awaits UniTask.DelayFrame on the Update timing, while Initialize,
 * Update and LateUpdate change nothing.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System.Collections.Generic;
using UnityEngine;
using static App.ActPlaybackEffect;

public class ActorEffectDefault : IActorEffect
{
    /// <summary>
    /// ステートごとのエフェクトのリスト
    /// </summary>
    private Dictionary<int, PooledEffectController> m_stateEffectList = null;

    public async UniTask FirstInitializeTask(Actor actor)
    {
        m_stateEffectList = new Dictionary<int, PooledEffectController>();

        await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
    }

    public void Initialize(Actor actor, bool fromPool)
    {
    }

    public void Update(Actor actor, float deltaTime)
    {
        if (actor.actorType == DataTableActorType.ID.PLAYER
            || actor.actorType == DataTableActorType.ID.BUDDY
            || actor.actorType == DataTableActorType.ID.ENEMY)
        {
        }
    }

    public void LateUpdate(Actor actor, float deltaTime)
    {
    }

    public void OnRemove(Actor actor, bool isSystemRemove)
    {
        // Removing a handler that was never added leaves the event unchanged, so this does not
        // throw when Initialize subscribed nothing.
        actor.onRemoveActor -= OnRemove;
    }
}
