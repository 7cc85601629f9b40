/*
 * Ball gimmick brain; it only binds the actor's ball layout parameters to the inherited layout
 * before the base move-position initialisation runs.
 */
using UnityEngine;
using App;
using App.ActorCartridge;
using App.AIBuddy;
using Rensaren.Core;
using App.Gimmick;

public class ActorBrainGimmickBall : ActorBrainMovePositionGimmick
{
    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickBall; 

        base.AIInitialize(fromPool);
    }
}
