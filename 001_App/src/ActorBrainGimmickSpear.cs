/*
 * Moves a launched projectile through four phases, each mapped to an act ID in actIDs. In IDLE it
 * can turn toward the player and waits for Fire, which sets a target and requests RUSH. In RUSH it
 * flies along its facing at its current speed until a short forward raycast hits, then requests
 * VANISH1, and both VANISH phases hold it still. Update does all the work, using the actor stored
 * by Initialize, and records the act it saw so the next Update can detect a transition.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using UnityEngine;

public class ActorBrainGimmickSpear : IActorBrain
{
	/// <summary>
	/// Indexed by (int)PhaseType; the isHomingOnPhaseRUSH setter rewrites the RUSH slot, so with
	/// homing off RUSH and VANISH0 both map to EX_PHASE001.
	/// </summary>
	private DataTableAct.ID[] actIDs = new DataTableAct.ID[]
	{
			DataTableAct.ID.IDLE,           // PhaseType.IDLE = 0
            DataTableAct.ID.EX_PHASE000,    // PhaseType.RUSH = 1
		DataTableAct.ID.EX_PHASE001,    // PhaseType.VANISH0 = 2
		DataTableAct.ID.EX_PHASE002,    // PhaseType.VANISH1 = 3
    };

	/// <summary>
	/// Act seen at the end of the previous Update; it is NONE after Initialize, so the first Update
	/// always counts as a transition.
	/// </summary>
	private DataTableAct.ID lastActId = DataTableAct.ID.NONE;

	private Actor actor;
	private float moveTotalTime;
	private float moveElapsedTime;

	private const float LookAtDegreePerFrame = 2f;

	// ターゲットと行き先
	private Vector3 targetPosition { get; set; } = Vector3.zero; // ターゲット
	private Vector3 targetDirection { get; set; } = Vector3.zero;    // ターゲット位置にくるための移動方向
	private Vector3 targetOffset { get; set; } = Vector3.zero;   // ターゲット位置へのオフセット

	public void InitializeMoveType(DataTableAct.ID initializeActID)
	{
		// 引数で受け取ったACTID で　ホーミング対象か　みたいなフラグを制御したいのだ
		switch (initializeActID)
		{
			case DataTableAct.ID.EX_PHASE000:
				{
					isLookAtOnPhaseIDLE = true;
					isHomingOnPhaseRUSH = false;
					break;
				}
			case DataTableAct.ID.EX_PHASE001:
				{
					isLookAtOnPhaseIDLE = false;
					isHomingOnPhaseRUSH = true;
					break;
				}
			case DataTableAct.ID.EX_PHASE002:
				{
					isLookAtOnPhaseIDLE = false;
					isHomingOnPhaseRUSH = false;
					break;
				}
			default:
				{
					isLookAtOnPhaseIDLE = true;
					isHomingOnPhaseRUSH = true;
					break;
				}
		}
	}

	public bool isHomingOnPhaseRUSH
	{
		get
		{
			// Homing is read from which act the RUSH slot holds rather than from a separate field.
			return ActID(PhaseType.RUSH) == DataTableAct.ID.EX_PHASE000;
		}
		private set
		{
			actIDs[(int)PhaseType.RUSH] = value ? DataTableAct.ID.EX_PHASE000 : DataTableAct.ID.EX_PHASE001;
		}
	}

	/// <summary> 打ち出し要求 </summary>
	private bool triggerFire { get; set; }

	/// <summary> 打ち出しを要求し、offsetを設定する </summary>
	public void Fire(Vector3 offset)
	{
		// The request waits until an Update finds the actor in IDLE; only the x and y of the
		// offset are used.
		triggerFire = true;
		targetOffset = offset;
	}

	public void VanishForce()
	{
		// Requested with force set, unlike the request that ends RUSH on a hit.
		RequestAct(PhaseType.VANISH1, true);
	}

	// PhaseTypeに対応するActIDを取得するのだ
	private DataTableAct.ID ActID(PhaseType type)
	{
		return actIDs[(int)type];
	}

	// actor.actPlayback.activeActIDが指定したActIDだったら、trueを返すのだ
	// 現在のActIDが知りたい場合に使うのだ
	private bool IsActiveAct(PhaseType type)
	{
		return actor.actPlayback.activeActID == ActID(type);
	}

	// アクト遷移した次のフレームならtrue
	private bool IsTriggerAct()
	{
		return actor.actPlayback.activeActID != lastActId;
	}

	// actor.actPlayback.activeActIDが指定したActIDかつアクト遷移した次のフレームだったらtrueを返すのだ
	private bool IsTriggerAct(PhaseType type)
	{
		if (!IsTriggerAct())
		{
			return false;
		}
		return IsActiveAct(type);
	}

	// actor.actPlayback.requestActIDが指定したActIDだったら、trueを返すのだ
	private bool IsRequestAct(DataTableAct.ID id)
	{
		return actor.actPlayback.requestActID == id;
	}

	// actor.actPlayback.requestActIDが指定したActIDだったら、trueを返すのだ
	private bool IsRequestAct(PhaseType type)
	{
		return IsRequestAct(ActID(type));
	}

	// 指定したアクトへ遷移要求するのだ
	private void RequestAct(DataTableAct.ID id, bool force = false)
	{
		actor.actPlayback.RequestAct(id, force);
	}

	// 指定したアクトへ遷移要求するのだ
	private void RequestAct(PhaseType type, bool force = false)
	{
		RequestAct(ActID(type), force);
	}

	// Rigidbodyの速度を指定速度に直接変更するのだ
	private void SetRigidVelocity(Vector3 v)
	{
		actor.unityRigidbody.velocity = v;
	}

	// Rigidbodyの速度を指定速度へ補間して変更するのだ
	private void SetRigidVelocity(Vector3 v, float step)
	{
		actor.unityRigidbody.velocity = Vector3.Lerp(actor.unityRigidbody.velocity, v, step);
	}

	// ActPlaybackの速度を指定速度に直接変更するのだ
	private void SetActVelocity(Vector3 v)
	{
		actor.actPlayback.actVelocity = v;
	}

	// ActPlaybackの速度を指定速度へ補間して変更するのだ
	private void SetActVelocity(Vector3 v, float step)
	{
		actor.actPlayback.actVelocity = Vector3.Lerp(actor.actPlayback.actVelocity, v, step);
	}

	// 現在のRigidbodyの速度を取得するのだ
	private Vector3 rigidVelocity
	{
		get
		{
			return actor.unityRigidbody.velocity;
		}
	}

	// 現在のActPlaybackの速度を取得するのだ
	private Vector3 actVelocity
	{
		get
		{
			return actor.actPlayback.actVelocity;
		}
	}

	// 自身の現在の座標を取得するのだ、見やすいようにするだけ
	private Vector3 myPosition
	{
		get
		{
			return actor.transform.position;
		}
	}

	// 自身の現在の向きを取得するのだ、見やすいようにするだけ
	private Vector3 myForward
	{
		get
		{
			return actor.transform.forward;
		}
	}

	// 現在のActIDを取得するのだ、見やすいようにするだけ
	private DataTableAct.ID activeActID
	{
		get
		{
			return actor.actPlayback.activeActID;
		}
	}

	public async UniTask FirstInitializeTask(Actor actor)
	{
		await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
	}

	public void Initialize(Actor actor, bool fromPool)
	{
		// idle時に向きを変えてrush時にそこに向かうような動きをする
		isLookAtOnPhaseIDLE = true;
		isHomingOnPhaseRUSH = true;

		// referenceをとっておく
		this.actor = actor;

		// 最後に遷移したActID
		lastActId = DataTableAct.ID.NONE;

		// 打ち出し不可に設定（誤作動対策なのだ）
		triggerFire = false;
	}

	/// <summary> IDLE中にプレイヤーの方を見るか </summary>
	public bool isLookAtOnPhaseIDLE { get; private set; } = true;

	public void PreFixedUpdate(Actor actor, float deltaTime)
	{
	}

	public void FixedUpdateLast(Actor actor, float deltaTime)
	{
	}

	private void LookAtPlayer(float deltaTime)
	{
		// Aims at a point 1.2 units above the player's position.
		Vector3 direction = (WorldObjects.Instance.player.transform.position + Vector3.up * 1.2f - myPosition).normalized; // 自分からプレイヤーへ向かう方向ベクトル
		float y = direction.y;
		direction.y = 0;
		float xz = direction.magnitude;

		// 角度は直線でなく回転で補間する
		Quaternion rotVertical = Quaternion.LookRotation(direction / xz, Vector3.up);
		// rotVertical turns to the horizontal heading and rotHorizon adds the pitch within that
		// frame, so the result is yaw followed by pitch.
		Quaternion rotHorizon = Quaternion.LookRotation(Vector3.forward * xz + Vector3.up * y, Vector3.right);
		var rot = rotVertical * rotHorizon;

		// タイムスケール対策
		float scale = deltaTime / App.ConstSettings.FixedTimeUnit;
		// Turns at most 2 degrees per fixed time unit; a step of twice FixedTimeUnit allows 4
		// degrees.
		actor.transform.rotation = Quaternion.RotateTowards(actor.transform.rotation, rot, LookAtDegreePerFrame * scale);
	}

	public void Update(Actor actor, float deltaTime)
	{
		if (IsActiveAct(PhaseType.IDLE))
		{
			if (isLookAtOnPhaseIDLE)
			{
				this.LookAtPlayer(deltaTime);
			}

			// 打ち出し要求があれば実行
			if (this.triggerFire)
			{
				this.targetPosition = WorldObjects.Instance.player.transform.position;

				// オフセットを作る
				Vector3 sideVec = this.actor.transform.right;
				// ホーミング設定
				if (isHomingOnPhaseRUSH)
				{
					Vector3 distVec = (this.targetPosition - this.myPosition).normalized;
					// Cross(up, distVec) has a length equal to distVec's horizontal part, so
					// offset x shrinks as the target lies more steeply above or below; an exactly
					// horizontal distVec keeps transform.right.
					if (Vector3.Dot(Vector3.up, distVec) != 0)
					{
						sideVec = Vector3.Cross(Vector3.up, distVec);
					}
				}
				else
				{
					// ホーミングしない場合は正面方向の同じ距離をターゲットにする
					this.targetPosition = this.myPosition + this.myForward * (this.targetPosition - this.myPosition).magnitude;
				}

				// オフセットを加味してターゲット位置を作る
				this.targetPosition += sideVec * this.targetOffset.x + Vector3.up * this.targetOffset.y;

				// ターゲットに向かうベクトル
				this.targetDirection = (this.targetPosition - this.actor.transform.position).normalized;

				// アクト遷移
				RequestAct(ActID(PhaseType.RUSH));

				triggerFire = false;
			}
		}
		else if (IsActiveAct(PhaseType.RUSH))
		{
			var speed = rigidVelocity.magnitude;
			if (IsTriggerAct())
			{
				actor.ClearRuntimeSpec(Actor.Spec.VelocityManager);
				// Rushアクトに遷移したタイミングだけ初期化
				moveTotalTime = (targetPosition - myPosition).magnitude / speed;
				moveElapsedTime = 0;
			}
			else
			{
				// Rushアクト続行中は経過時間だけ更新
				moveElapsedTime += deltaTime;
			}

			var vec = myForward;
			// Each step keeps the current speed but points it along the facing, so the heading
			// follows only the rotation.
			this.SetRigidVelocity(vec * speed);

			int layer = 524801;

			RayCast3D.HitInfo hit;
			// The ray starts one unit behind the actor and is 1.2 long, so it covers from 1 behind
			// to 0.2 ahead of the position.
			if (0 < RayCast3D.Raycast(out hit, myPosition - vec, vec, 1.2f, layer, 0f, true))
			{
				// 地面や壁にヒットしたら止まって消える
				SetRigidVelocity(Vector3.zero);
				RequestAct(ActID(PhaseType.VANISH1));
			}
		}
		else if (IsActiveAct(PhaseType.VANISH0))
		{
			SetRigidVelocity(Vector3.zero);
		}
		else if (IsActiveAct(PhaseType.VANISH1))
		{
			SetRigidVelocity(Vector3.zero);
		}

		// 最後に遷移したアクトとして記録
		lastActId = activeActID;
	}

	private enum PhaseType
	{
		IDLE = 0,
		RUSH,
		VANISH0,
		VANISH1,
	}
}
