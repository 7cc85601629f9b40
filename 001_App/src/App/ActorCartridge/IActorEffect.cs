using Cysharp.Threading.Tasks;
using UnityEngine;

namespace App.ActorCartridge
{
	/// <summary>
	/// Every method except OnRemove runs at the early point of the cycle. OnRemove runs last.
	/// </summary>
	public interface IActorEffect
	{
		/// <summary>
		/// OnInstance後の１回目限定
		/// Cycle:ExecutionOrder.Early
		/// </summary>
		UniTask FirstInitializeTask(Actor actor);

		/// <summary>
		/// Cycle:ExecutionOrder.Early
		/// </summary>
		void Initialize(Actor actor, bool fromPool);

		/// <summary>
		/// Cycle:ExecutionOrder.Early
		/// </summary>
		void Update(Actor actor, float deltaTime);

		/// <summary>
		/// Cycle:ExecutionOrder.Early
		/// </summary>
		void LateUpdate(Actor actor, float deltaTime);

		/// <summary>
		/// Cycle:ExecutionOrder.Last
		/// </summary>
		void OnRemove(Actor actor, bool isSystemRemove);
	}
}
