/*
 * Adds no behavior of its own: initialization, update and removal each forward straight to
 * AIGimmickLayoutBase.
 */
using Cysharp.Threading.Tasks;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

/// <summary>
/// シールドギミック
/// </summary>
public class ActorBrainGimmickShiled : AIGimmickLayoutBase
{
    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }
}
