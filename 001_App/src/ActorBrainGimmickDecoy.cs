/*
 * Decoy gimmick brain that adds each frame's deltaTime to its lifetime and, once the lifetime
 * reaches Constants.kGimmickDecoyLifeTime, requests the DEAD_F act.
 */
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.Gimmick;

/// <summary>
/// デコイギミック
/// </summary>
public class ActorBrainGimmickDecoy : AIGimmickLayoutBase
{
    public static float ATTRACT_LENGTH = 60.0f;

    private float lifeTime { get; set; }

    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);
        this.lifeTime = 0.0f;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        // While DEAD_F is already active, the else branch runs, so the timer keeps counting
        // instead of requesting DEAD_F again.
        if (this.lifeTime >= App.Constants.kGimmickDecoyLifeTime && this.actor.actPlayback.activeActID != App.DataTableAct.ID.DEAD_F)
        {
            this.actor.actPlayback.RequestAct(App.DataTableAct.ID.DEAD_F, false);
        }
        else
        {
            this.lifeTime += deltaTime;
        }
    }

    protected override void OnRemoveActor(Actor actor,bool isSystemRemove)
    {
        base.OnRemoveActor(actor,isSystemRemove);
    }
}
