/*
 * Starts its gimmick only after a layout message arrives. MessageReciver, registered with the
 * layout in AIInitialize, sets isExecute, and AIUpdate then waits delayStartTime in IDLE before
 * requesting EX_PHASE000. It holds that act for delayEndTime and then returns to IDLE.
 * checkDelayTime counts up for the start delay and down for the end delay.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

/// <summary>
/// 条件成立時にのみギミックを起動する
/// </summary>
internal class ActorBrainGimmickMarker : AIGimmickLayoutBase
{
    private bool isExecute;
    private float checkDelayTime;

    private LayoutParameterGimmickMarker layout
    {
        get => this.actor.layoutParameter as LayoutParameterGimmickMarker;
    }

    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);

        isExecute = false;
        checkDelayTime = 0f;

        this.layout.StartReciveMessage(this.actor,
            MessageReciver);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        switch (this.actor.actPlayback.activeActID)
        {
            case DataTableAct.ID.IDLE:
                {
                    if (this.isExecute == false)
                    {
                        break;
                    }

                    // Counting resumes from the value left by the last countdown, which ends at or
                    // just below zero.
                    this.checkDelayTime += deltaTime;

                    if (this.checkDelayTime < this.layout.data.delayStartTime)
                    {
                        break;
                    }

                    this.actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000);
                    break;
                }
            case DataTableAct.ID.EX_PHASE000:
                {
                    if (this.actor.actPlayback.isActFirst)
                    {
                        // Reloaded on the first step of the act, so the end delay restarts each
                        // time the phase is entered.
                        this.checkDelayTime = this.layout.data.delayEndTime;
                    }

                    this.checkDelayTime -= deltaTime;

                    if (this.checkDelayTime <= 0f)
                    {
                        // A message received while this act runs is also cleared here.
                        this.isExecute = false;

                        this.actor.actPlayback.RequestAct(DataTableAct.ID.IDLE);
                    }
                    break;
                }
        }
    }

    private void MessageReciver()
    {
        this.isExecute = true;
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }
}
