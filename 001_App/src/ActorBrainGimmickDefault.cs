/*
 * General gimmick brain that runs the base initialisation and update; beyond reading the active
 * act, it adds no behaviour of its own.
 */
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.Gimmick;

/// <summary>
/// ギミック一般用Brain
/// </summary>
public class ActorBrainGimmickDefault : AIGimmickLayoutBase
{
    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        var actID = this.actor.actPlayback.activeActID;

        if(actID != App.DataTableAct.ID.IDLE)
        {
            return;
        }
    }
}
