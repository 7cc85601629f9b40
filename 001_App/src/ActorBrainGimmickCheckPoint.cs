/*
 * Checkpoint brain that reacts to its layout message only once: the first message requests the
 * EX_PHASE000 act, and later messages are ignored until AIInitialize clears the flag.
 */
using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.Core;
using App.Gimmick;

/// <summary>
/// チェックポイント用Brain
/// </summary>
public class ActorBrainGimmickCheckPoint : AIGimmickLayoutBase
{
    private App.LayoutParameterGimmickCheckPoint layout;
    private bool isExecuted;

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickCheckPoint;

        base.AIInitialize(fromPool);
        isExecuted = false;
        this.layout.StartReciveMessage(actor, MessageReciver, false, null);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    private void MessageReciver()
    {
        if (this.isExecuted)
        {
            return;
        }

        SetRequestAct();
    }

    private void SetRequestAct()
    {
        // The flag is set before the request, so messages arriving while the act plays are
        // ignored.
        this.isExecuted = true;
        this.actor.actPlayback.RequestAct(App.DataTableAct.ID.EX_PHASE000, false);
    }

    protected override void OnRemoveActor(Actor actor,bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }
}
