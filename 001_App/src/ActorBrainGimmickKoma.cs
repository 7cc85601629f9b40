/*
 * Drives a rolling piece. IDLE launches it forward and caps its speed at kMaxSpeed while
 * sphere-casting below it, and a hit switches to EX_PHASE000, where the heading curves every step.
 * In EX_CARRY the actor is removed once its carrier leaves the BUDDY_ATTACK_01 acts.
 * PreFixedUpdate does all the per-step work, and direction and angle carry over between steps and
 * phases.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;

public class ActorBrainGimmickKoma : IActorBrain
{
	public async UniTask FirstInitializeTask(Actor actor)
	{
		await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
	}

	public void Initialize(Actor actor, bool fromPool)
	{
		// The bone is looked up only once per instance, so a pooled actor reuses the cached
		// Transform.
		if(rotationNode == null)
		{
			rotationNode = actor.boneCollection.GetBone(DataTableBoneCollection.ID.MESH_ITEM);
		}

		// ロール回転の角度は、変化しなくなるまで回り続けるので
        // Initialize時にロール回転の角度を初期化しておいたほうがバグが少ない
		angle = 0;
		// The integer overload of Random.Range excludes its maximum, so the roll is 5 to 9
		// degrees.
		zRotation = Random.Range(5, 10);
	}

	public void PreFixedUpdate(Actor actor, float deltaTime)
	{
		// 駒モデルの回転をRigidbodyの回転に干渉させないように
		// LateFixedUpdateLastではなくActBrainでやる
		// EX_CARRY中は放物線回転をするのでRigidbodyの回転に干渉してしまうためnull
		if (actor.actPlayback.activeActID != DataTableAct.ID.EX_CARRY && rotationNode != null)
		{
			rotationNode.rotation = Quaternion.Euler(0, yRotation, 0);
			// 360 * 30 degrees per second is 30 turns a second; the node is set before the
			// increment, so it shows the previous step's angle.
			yRotation += deltaTime * 360 * 30;
		}

		switch (actor.actPlayback.activeActID)
		{
			case DataTableAct.ID.IDLE:
				if (actor.actPlayback.isActFirst)
				{
					actor.unityRigidbody.velocity = Vector3.zero;
					actor.unityRigidbody.AddForce(actor.transform.forward * kMaxSpeed, ForceMode.Impulse);
					direction = actor.transform.forward;
				}

				// 地形チェック
				RayCast3D.HitInfo hitInfo;
				if (0 < RayCast3D.SphereCast(out hitInfo, actor.unityRigidbody.position + Vector3.up * kRayLength, kRadius, Vector3.down * (kRayLength + 0.2f), collisionLayerMask, 0, true))
				{
					actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000);
				}

				// At 25 units per second squared, a 0.02 step adds 0.5 along direction; the check
				// below caps the speed at kMaxSpeed (10).
				actor.unityRigidbody.velocity += direction * 25 * deltaTime;
				if (actor.unityRigidbody.velocity.sqrMagnitude > 10 * 10)
				{
					actor.unityRigidbody.velocity = actor.unityRigidbody.velocity.normalized * kMaxSpeed;
				}

				break;
			case DataTableAct.ID.EX_PHASE000:
				if (actor.actPlayback.isActFirst)
				{
					// The float overload gives a turn rate between 190 and 210 degrees per second,
					// applied below as angle * deltaTime.
					angle = Random.Range(180f + 10f, 180f + 30f);
					// On entry the heading jumps 120 degrees about the vertical before the
					// continuous turn starts.
					direction = Quaternion.Euler(0, 120, 0) * direction;
				}

				direction = Quaternion.Euler(0, angle * deltaTime, 0) * direction;
				actor.unityRigidbody.velocity += direction * 20 * deltaTime;
				if (actor.unityRigidbody.velocity.sqrMagnitude > 10 * 10)
				{
					actor.unityRigidbody.velocity = actor.unityRigidbody.velocity.normalized * kMaxSpeed;
				}

				// Faces the body along the heading, rolled about it by zRotation degrees.
				actor.transform.rotation = Quaternion.LookRotation(direction, Quaternion.AngleAxis(zRotation, direction) * Vector3.up);
				break;
			case DataTableAct.ID.EX_CARRY:
				var deleteBaggage = false;
				// The piece is dropped when it has no carrier or the carrier is in none of the
				// three BUDDY_ATTACK_01 acts; the carrier's baggage link is cleared before the
				// actor is removed.
				if (actor.baggageOwnerActor == null)
				{
					deleteBaggage = true;
				}
				// Skillキャンセル時の保険
				else if (actor.baggageOwnerActor.actPlayback.activeActID != DataTableAct.ID.BUDDY_ATTACK_01 && actor.baggageOwnerActor.actPlayback.activeActID != DataTableAct.ID.BUDDY_ATTACK_01_Level2 && actor.baggageOwnerActor.actPlayback.activeActID != DataTableAct.ID.BUDDY_ATTACK_01_Level3)
				{
					deleteBaggage = true;
				}

				if (deleteBaggage == true)
				{
					actor.baggageOwnerActor?.UnsetBaggage();
					CartridgeBase<ActorManager>.Instance.RemoveActor(actor);
				}

				break;
		}
	}

	public void FixedUpdateLast(Actor actor, float deltaTime)
	{
	}

	public void Update(Actor actor, float deltaTime)
	{
	}

	private static readonly LayerMask collisionLayerMask = 524801;

	private Vector3 direction;
	private float angle;
	private float yRotation;
	private float zRotation;
	private Transform rotationNode;

	private const float kMaxSpeed = 10.0f;      // 転がる速度
	private const float kRayLength = 1.0f;      // redRayの長さ
	private const float kRadius = 0.2f;         // red球の大きさ,
}
