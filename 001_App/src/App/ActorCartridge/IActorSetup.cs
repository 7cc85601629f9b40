/*
 * Awaitable actor setup, busy and weapon-visibility flags, equipment clearing and a per-tick
 * update.
 */
using Cysharp.Threading.Tasks;

namespace App.ActorCartridge
{
	public interface IActorSetup
	{
		UniTask SetupTask(Actor actor);

		bool isBusy { get; set; }

		bool visibleWeapon { get; set; }

		void ClearEquip(Actor actor);

		void Update(float deltaTime);
	}
}
