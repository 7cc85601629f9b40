/*
 * Every override forwards directly to AIGimmickLayoutBase, so the gimmick behaves exactly as the
 * base class defines.
 */
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

public class ActorBrainGimmickSpike : AIGimmickLayoutBase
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
