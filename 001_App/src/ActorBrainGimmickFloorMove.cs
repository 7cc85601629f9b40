/*
 * Sets layout from the actor's layout parameter as LayoutParameterFloorMove, then runs the base
 * AIInitialize.
 */
using App;
public class ActorBrainGimmickFloorMove : ActorBrainMovePositionGimmick
{
    public override void AIInitialize(bool fromPool)
    {
        layout = actor.layoutParameter as LayoutParameterFloorMove;
        base.AIInitialize(fromPool);
    }
}
