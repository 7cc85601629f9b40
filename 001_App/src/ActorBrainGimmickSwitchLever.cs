/*
 * Runs a damage-sensing switch. SensingType reports Damage to ActorBrainSwitchGimmick, and one
 * handler, attached to both onActionON and onActionOFF, maps each switch change to an act. The
 * layout and both handlers are in place before base.AIInitialize runs, and OnRemoveActor detaches
 * the handlers.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

/// <summary>
/// ダメージを受けたときにのみギミックを起動する
/// </summary>
public class ActorBrainGimmickSwitchLever : ActorBrainSwitchGimmick
{
    protected override SwitchSensingType SensingType
    {
        get
        {
            return SwitchSensingType.Damage;
        }
    }

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as LayoutParameterGimmickSwitchLever;

        this.onActionON += MyExecuteAction;
        this.onActionOFF += MyExecuteAction;

        base.AIInitialize(fromPool);
    }

    private void MyExecuteAction(Actor otherActor, StatusToSwitch status, bool isInitialize)
    {
        // For normal changes ON plays EX_PHASE000 and OFF plays EX_PHASE0000; when isInitialize is
        // true, ON uses EX_CASE01 and OFF uses EX_PHASE001 instead.
        DataTableAct.ID actId = status == StatusToSwitch.ON ? DataTableAct.ID.EX_PHASE000 : DataTableAct.ID.EX_PHASE0000;

        if (isInitialize)
        {
            actId = status == StatusToSwitch.ON ? DataTableAct.ID.EX_CASE01 : DataTableAct.ID.EX_PHASE001;
        }

        this.actor.actPlayback.RequestAct(actId);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);

        this.onActionON -= MyExecuteAction;
        this.onActionOFF -= MyExecuteAction;
    }
}
