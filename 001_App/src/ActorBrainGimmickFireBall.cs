/*
 * Implements every IActorBrain hook as a no-op; FirstInitializeTask only awaits
 * UniTask.DelayFrame(0), and Initialize and the update callbacks leave the actor untouched.
 */
using App;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;

public class ActorBrainGimmickFireBall : IActorBrain
{
	public async UniTask FirstInitializeTask(Actor actor)
	{
		await UniTask.DelayFrame(0);
	}

	public void Initialize(Actor actor, bool fromPool)
	{
	}

	public void PreFixedUpdate(Actor actor, float deltaTime)
	{
	}

	public void FixedUpdateLast(Actor actor, float deltaTime)
	{
	}

	public void Update(Actor actor, float deltaTime)
	{
	}
}
