/*
 * Breakable-object brain. A received message requests the DEAD_F act. On removal, the actor sends
 * its layout's message unless the ID is NONE, Mission_EventDummy or 0. The damage handler added in
 * AIInitialize returns false for every attack and is removed together with the actor.
 */
using App;
using App.ActorCartridge;
using Rensaren.Core;
using App.Gimmick;

/// <summary>
/// 破壊オブジェクトギミック用ブレイン
/// </summary>
public class ActorBrainGimmickBrokenObjects : AIGimmickLayoutBase
{
    private App.LayoutParameterGimmickBrokenObjects layout;

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickBrokenObjects;

        base.AIInitialize(fromPool);
        this.actor.onDamageEnter += OnDamageGimmickEnter;
        this.layout.StartReciveMessage(actor, MessageReciver, false, null);
    }

    private void MessageReciver()
    {
        this.actor.actPlayback.RequestAct(App.DataTableAct.ID.DEAD_F, false);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor,bool isSystemRemove)
    {
        base.OnRemoveActor(actor,isSystemRemove);

        if (this.layout.sendMessageID != App.DataTableMessage.ID.NONE && this.layout.sendMessageID != App.DataTableMessage.ID.Mission_EventDummy && this.layout.sendMessageID != 0)
        {
            this.layout.SendMessage();
        }
        // Pairs with the subscription in AIInitialize, so each initialisation leaves one handler
        // attached.
        actor.onDamageEnter -= OnDamageGimmickEnter;
    }

    private bool OnDamageGimmickEnter(Actor actor, AttackCollider attack)
    {
        return false;
    }
}
