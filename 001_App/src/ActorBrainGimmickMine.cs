/*
 * Arms a mine. AIInitialize subscribes to the actor's onActorEventEnter and OnRemoveActor
 * unsubscribes. An enter event from any actor other than a BUDDY, while the mine is in IDLE,
 * requests EX_PHASE000.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

/// <summary>
/// マインギミック
/// </summary>
public class ActorBrainGimmickMine : AIGimmickLayoutBase
{
    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);

        this.actor.onActorEventEnter += this.OnActorEventEnter;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);

        actor.onActorEventEnter -= this.OnActorEventEnter;
    }

    private void OnActorEventEnter(Actor actor, UnityEngine.Collider collider, Actor otherActor)
    {
        if (actor.actPlayback.activeActID != DataTableAct.ID.IDLE || otherActor.actorType == DataTableActorType.ID.BUDDY)
        {
            return;
        }

        actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000);
    }
}
