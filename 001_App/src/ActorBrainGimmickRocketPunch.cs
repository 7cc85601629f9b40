/*
 * Implements IActorBrain with no effect on the actor: FirstInitializeTask awaits DelayFrame(0) at
 * Update timing, and PreFixedUpdate switches on the active act with no cases.
 */
using App.ActorCartridge;
using Cysharp.Threading.Tasks;

public class ActorBrainGimmickRocketPunch : IActorBrain
{
	public async UniTask FirstInitializeTask(Actor actor)
	{
		await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
	}

	public void Initialize(Actor actor, bool fromPool)
	{
	}

	public void PreFixedUpdate(Actor actor, float deltaTime)
	{
		switch (actor.actPlayback.activeActID)
		{

		}
	}

	public void FixedUpdateLast(Actor actor, float deltaTime)
	{
	}

	public void Update(Actor actor, float deltaTime)
	{
	}
}
