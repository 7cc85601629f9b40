using UnityEngine;
using App;
using App.ActorCartridge;
using App.LayoutParameterQuaternion;
using App.LayoutParameterVector3;
using App.DataTableAct;
using App.DataTableTranslate;
using App.AIBuddy;
using App.DataTableMessage;
using App.DataTableCollider;
using Rensaren.Core;
using App.Gimmick;

public class ActorBrainGimmickBall : ActorBrainMovePositionGimmick
{
    public override void AIInitialize(bool fromPool)
    {
        // The layout is set before the base initialization, which may read it.
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickBall; 

        base.AIInitialize(fromPool);
    }
}
