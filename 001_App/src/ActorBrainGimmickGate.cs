/*
 * Switches a gate between two states through its act playback. AIInitialize and ResetRequestAct
 * request the act for the layout's default with RequestAct's second argument true: EX_PHASE001 for
 * ActionA, EX_PHASE003 for ActionB. Message ids received through the layout make plain requests:
 * EX_PHASE000 for ActionA, EX_PHASE002 for ActionB.
 */
using App;
using App.ActorCartridge;
using App.Gimmick;
using UnityEngine;

public class ActorBrainGimmickGate : AIGimmickLayoutBase
{
    LayoutParameterGimmickGate layout;

    /// <summary>
    /// Order matters: the integer casts map 0 to ActionB and 1 to ActionA, for message ids and for
    /// isDefaultGateActionA alike.
    /// </summary>
    private enum GateRequest
    {
        ActionB,
        ActionA
    }

    public override void AIInitialize(bool fromPool)
    {
        layout = actor.layoutParameter as LayoutParameterGimmickGate;
        base.AIInitialize(fromPool);

        // メッセージ受信準備
        layout.StartReciveMessages(actor, MessageReciver);

        // 初期設定
        SetRequestAct((GateRequest)(layout.data.isDefaultGateActionA ? 1 : 0), true);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }

    private void MessageReciver(int id)
    {
        // Ids other than 0 and 1 match no case and request nothing.
        SetRequestAct((GateRequest)id);
    }

    public void ResetRequestAct()
    {
        // Does nothing before AIInitialize sets layout, or when the layout is not a
        // LayoutParameterGimmickGate.
        if(layout == null)
        {
            return;
        }

        SetRequestAct((GateRequest)(layout.data.isDefaultGateActionA ? 1 : 0), true);
    }

    private void SetRequestAct(GateRequest request, bool isInitialize = false)
    {
        if (isInitialize)
        {
            switch (request)
            {
                case GateRequest.ActionB:
                    actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE003, true);
                    break;
                case GateRequest.ActionA:
                    actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE001, true);
                    break;
            }
        }
        else
        {
            switch (request)
            {
                case GateRequest.ActionB:
                    actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE002);
                    break;
                case GateRequest.ActionA:
                    actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000);
                    break;
            }
        }
    }
}
