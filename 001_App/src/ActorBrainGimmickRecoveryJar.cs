/*
 * Heals the player and the active buddy while the jar's EX_PHASE000 runs. EXPhase000Gimmick calls
 * RecoveryUpdate, which acts every CONSUME_INTERVAL_TIME, lowers totalRecoveryPercent by 3.5, and
 * heals both by INTERVAL_RECOVERY_RATIO of their max HP when the player is within RECOVERY_RADIUS.
 * AIInitialize caches the player and resets the timer, the remaining amount and the one-time sound
 * flag.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;
using Rensaren.GameFrame;

/// <summary>
/// 効果範囲内にいるキャラを継続的に回復させる回復壷ギミック。
/// </summary>
public class ActorBrainGimmickRecoveryJar : AIGimmickLayoutBase
{
	/// <summary> 回復効果範囲、壷から何m以内を回復するか </summary>
	private readonly float RECOVERY_RADIUS = 3.0f;
	/// <summary> update毎の回復消費までの時間 </summary>
	private readonly float CONSUME_INTERVAL_TIME = 0.1f;
	/// <summary> update毎の回復値 </summary>
	private readonly float INTERVAL_RECOVERY_RATIO = 0.035f;
	/// <summary> 回復100%の時の回復消費量 </summary>
	private readonly float TOTAL_RECOVERY_PERCENT = 210.0f;

	/// <summary>
	/// Countdown to the next tick; it starts at CONSUME_INTERVAL_TIME, so the first heal comes
	/// after 0.1 s of EX_PHASE000 updates.
	/// </summary>
	private float intervalTime = 0.0f;
	/// <summary> 100%分の回復値 </summary>
	private float totalRecoveryPercent;
	/// <summary> update毎の回復値消費 </summary>
	private readonly float CONSUME_INTERVAL_RECOVERY_PERCENT = 3.5f;

	private App.ActorCartridge.Actor player;

	private LayoutParameterGimmickRecoveryJar layout
	{
		get => this.actor.layoutParameter as LayoutParameterGimmickRecoveryJar;
	}

	private bool m_firstSE = false;
	
	public override void AIInitialize(bool fromPool)
	{
		player = CartridgeBase<WorldObjects>.Instance.player;

		this.intervalTime = this.CONSUME_INTERVAL_TIME;
		this.totalRecoveryPercent = this.TOTAL_RECOVERY_PERCENT;

		base.AIInitialize(fromPool);

		this.m_firstSE = false;
	}

	public override void AIUpdate(float deltaTime)
	{
		base.AIUpdate(deltaTime);
	}

	protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
	{
		base.OnRemoveActor(actor, isSystemRemove);
	}

	protected override void EXPhase000Gimmick(float deltaTime)
	{
		base.EXPhase000Gimmick(deltaTime);
		this.RecoveryUpdate(deltaTime);
	}
	
	// 回復アップデート
	private void RecoveryUpdate(float deltaTime)
	{
		// 回復アップデート更新は、設定間隔毎にのみ行う
		this.intervalTime -= deltaTime;
		if (this.intervalTime > 0)
		{
			return;
		}

		// 回復値が0を下回る時は、0にクランプ
		this.totalRecoveryPercent -= this.CONSUME_INTERVAL_RECOVERY_PERCENT;
		// Starting from 210, 60 ticks of 3.5 bring it to zero, about 6 s at one tick per 0.1 s.
		if (this.totalRecoveryPercent <= 0)
		{
			this.totalRecoveryPercent = 0;
		}

		// 次の回復時間に移行
		this.intervalTime = this.CONSUME_INTERVAL_TIME;

		// 回復範囲内の場合、回復を行う
		var distanceVec = player.transform.position - actor.transform.position;
		// Squared distances avoid a square root: within 3 m means a sqrMagnitude of at most 9.
		var recoveryRange = RECOVERY_RADIUS * RECOVERY_RADIUS;
		if (distanceVec.sqrMagnitude <= recoveryRange)
		{
			RecoveryPlayerHP(INTERVAL_RECOVERY_RATIO);
			RecoveryBuddyHP(INTERVAL_RECOVERY_RATIO);
		}
	}
	
	// プレイヤーの回復
	private void RecoveryPlayerHP(float ratio)
	{
		if (player == null)
		{
			return;
		}

		var damage = player.parameter.detailEffectParameter.damage;
		var hp = player.parameter.actorParameter.hp;

		if (hp.IsZero() || player.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
		{
			return;
		}

		// SE再生が重複するため、1回のみ再生する
		if (!this.m_firstSE)
		{
			var position = player.transform.position;
			CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_RECOVERY,
				position, new bool?(false), new float?(1.0f),
				DataTableSESelectorLabel.ID.NONE, null);

			this.m_firstSE = true;
		}

		// With a max of 1000 and a ratio of 0.035, each tick adds 35 to hp.t; damage.t gets the
		// same share of damage.max.
		hp.t += hp.max * ratio;
		damage.t += damage.max * ratio;

		// 状態異常自体の解消
		var condition = player.parameter.battleDefenseParameter;
		// Each tick also refills the stun, fire, electric and ice conditions and starts the
		// condition HP recovery.
		condition.conditionStun.Full();
		condition.conditionFire.Full();
		condition.conditionElectric.Full();
		condition.conditionIce.Full();
		player.parameter.StartConditionHpRecover();
	}
	
	private void RecoveryBuddyHP(float ratio)
	{
		var gameManager = CartridgeBase<GameManager>.Instance;
		var worldObjects = CartridgeBase<WorldObjects>.Instance;
		Actor buddy = null;

		// Only buddy A, B or C is healed; any other activeBuddy value heals no buddy.
		switch (gameManager.activeBuddy)
		{
			case BuddyType.A:
				buddy = worldObjects.buddyA;
				break;
			case BuddyType.B:
				buddy = worldObjects.buddyB;
				break;
			case BuddyType.C:
				buddy = worldObjects.buddyC;
				break;
			default:
				return;
		}

		if (buddy == null)
		{
			return;
		}
		var hp = buddy.parameter.actorParameter.hp;

		hp.t += hp.max * ratio;
	}
}
