/*
 * Actor hooks, each given the actor: an awaitable first initialization, a pool-aware Initialize
 * and three delta-time update stages.
 */
using Cysharp.Threading.Tasks;

namespace App.ActorCartridge
{
	public interface IActorBrain
	{
		UniTask FirstInitializeTask(Actor actor);

		void Initialize(Actor actor, bool fromPool);

		void PreFixedUpdate(Actor actor, float deltaTime);

		void FixedUpdateLast(Actor actor, float deltaTime);

		void Update(Actor actor, float deltaTime);
	}
}
