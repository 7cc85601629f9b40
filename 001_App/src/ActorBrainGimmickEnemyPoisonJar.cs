/*
 * Moves the actor under extra gravity and drains the HP of the player and the active buddy while
 * the player is within DAMAGE_RADIUS. AsyncInitializeTask finds the player and the owner, reads
 * the tick interval and per-tick percent from the owner's enemy AI think parameters, then sets
 * isInitialized; AIUpdate does nothing before that. During EX_PHASE000 to EX_PHASE006, EXPhaseXXX
 * takes a one-off velocity on each act change, adds gravity and ticks DamageUpdate, which spends a
 * 100 percent budget one interval at a time.
 */
using Cysharp.Threading.Tasks;
using App;
using App.Gimmick;
using Rensaren.GameFrame;
using App.AIEnemy;
using App.ActorCartridge;
using App.Core;

public class ActorBrainGimmickEnemyPoisonJar : AIGimmickBase
{
    /// <summary>
    /// Compared squared against the player's offset, so a player exactly 2 units away is still hit.
    /// </summary>
    private readonly float DAMAGE_RADIUS = 2f;
    private float m_intervalTime = 0.1f;
    private float CONSUME_INTERVAL_TIME => m_intervalTime;

    private readonly float TOTAL_DAMAGE_PERCENT = 100;
    private float m_intervalDamagePercent = 2f;
    private float INTERVAL_DAMAGE_RATIO => m_intervalDamagePercent * 0.01f;

    private float CONSUME_INTERVAL_DAMAGE_PERCENT => m_intervalDamagePercent;

    App.ActorCartridge.Actor player = null;

    // ダメージ時間
    private float intervalTime = 0;

    // 飛び跳ね後のダメージ
    private float totalDAMAGEPercent;

    App.DataTableAct.ID lastActID = App.DataTableAct.ID.NONE;

    private bool isInitialized = false;

    public override void AIInitialize(bool fromPool)
    {
        isInitialized = false;
        // Fire-and-forget; isInitialized stays false until it finishes, which can take several
        // frames.
        AsyncInitializeTask().Forget();

        base.AIInitialize(fromPool);
        lastActID = App.DataTableAct.ID.NONE;
        // Only the share beyond Physics.gravity that mulGravity asks for; e.g. mulGravity 1.5
        // gives half of Physics.gravity, added each frame in EXPhaseXXX.
        gravity = UnityEngine.Physics.gravity * (actor.controller.mulGravity - 1.0f);
        velocityPower = UnityEngine.Random.Range(0.95f, 1.2f);

        actor.unityRigidbody.velocity = UnityEngine.Vector3.zero;
    }
    private async UniTaskVoid AsyncInitializeTask()
    {
        // Tries for up to ten frames; if no player appears it carries on with player still null.
        int safe = 10;

        while (safe-- > 0)
        {
            player = CartridgeBase<WorldObjects>.Instance.player;
            if (player != null) break;

            await UniTask.DelayFrame(0);
        }

        safe = 10;
        while (safe-- > 0)
        {
            if (actor.ownerActor != null) break;

            await UniTask.DelayFrame(0);
        }


        // Without an owner the lookup uses ENEMY_SYSTEM_NULL; the actor ID is cast straight to the
        // parameter ID, and when a lookup fails the 0.1 and 2 defaults stay.
        var spawnID = actor.ownerActor != null ? actor.ownerActor.actorID : DataTableActor.ID.ENEMY_SYSTEM_NULL;
        if (CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAIParameter>().TryGetData((DataTableEnemyAIParameter.ID)spawnID, out var DAIP))
        {
            // Only the first think entry is used: Attack03Params[0] is the tick interval in
            // deltaTime units and [1] the percent of max HP per tick.
            var thinkID = (DataTableEnemyAIThinkParameter.ID)DAIP.thinkParameterID[0];
            if (CartridgeBase<DataTable>.Instance.GetTable<DataTableEnemyAIThinkParameter>().TryGetData(thinkID, out var DAITP))
            {
                m_intervalTime = DAITP.Attack03Params[0];
                m_intervalDamagePercent = DAITP.Attack03Params[1];
            }
        }

        intervalTime = CONSUME_INTERVAL_TIME;
        totalDAMAGEPercent = TOTAL_DAMAGE_PERCENT;

        this.isInitialized = true;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        if (isInitialized == false)
            return;

        switch (activeActID)
        {
            case DataTableAct.ID.EX_PHASE000:   // 初期
            case DataTableAct.ID.EX_PHASE001:   // 障害物に当たっていない
            case DataTableAct.ID.EX_PHASE002:   // 障害物に当たっている
            case DataTableAct.ID.EX_PHASE003:   // 落下状態
            case DataTableAct.ID.EX_PHASE004:   // 落下状態(地面未接触)
            case DataTableAct.ID.EX_PHASE005:   // 落下状態(地面未接触)
            case DataTableAct.ID.EX_PHASE006:   // ダメージ
                EXPhaseXXX(deltaTime);
                break;
        }

        // Starting from NONE makes the first phase frame count as an act change in EXPhaseXXX.
        lastActID = activeActID;
    }


    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        actor.controller.velocityManager.Initialize();
        player = null;
        base.OnRemoveActor(actor, isSystemRemove);
    }

    protected void EXPhaseXXX(float deltaTime)
    {
        if (lastActID != activeActID)
        {
            // On each act change, the value velocityManager.Update returns for a near-zero step,
            // scaled by the random 0.95–1.2 velocityPower, becomes the rigidbody velocity; the
            // manager is then emptied so this happens once per act.
            actor.unityRigidbody.velocity = actor.controller.velocityManager.Update(1e-10f) * velocityPower;
            actor.controller.velocityManager.Initialize();
        }


        actor.unityRigidbody.velocity += gravity * deltaTime;

        DamageUpdate(deltaTime);
    }

    private UnityEngine.Vector3 gravity = UnityEngine.Physics.gravity;
    private float velocityPower = 1f;

    private void DamageUpdate(float deltaTime)
    {
        if (totalDAMAGEPercent <= 0)
            return;

        intervalTime -= deltaTime;
        if (intervalTime > 0)
            return;

        // The budget is spent every tick whether or not the player is in range; with the 2 percent
        // default that is 50 ticks, 5 seconds at 0.1 each.
        totalDAMAGEPercent -= CONSUME_INTERVAL_DAMAGE_PERCENT;

        // The last tick still deals the full ratio; e.g. 30 percent per tick gives four ticks, the
        // fourth clamped to 0.
        if (totalDAMAGEPercent <= 0)
            totalDAMAGEPercent = 0;

        intervalTime = CONSUME_INTERVAL_TIME;


        // Only the player's distance decides whether the buddy is hurt too.
        var relative = player.transform.position - this.actor.transform.position;
        var sqrDAMAGE_RADIUS = DAMAGE_RADIUS * DAMAGE_RADIUS;
        if (relative.sqrMagnitude > sqrDAMAGE_RADIUS)
            return;

        DamagePlayerHP(INTERVAL_DAMAGE_RATIO);
        DamageBuddyHP(INTERVAL_DAMAGE_RATIO);
    }

    private void DamagePlayerHP(float ratio)
    {
        if (player == null) return;
        var damageable = player.parameter.actorParameter.hp;
        if (damageable.IsZero() || player.actPlayback.isState(App.ActPlaybackState.State.ActTypeDead))
            return;

        // Removes ratio of max HP but never takes HP below 1, and a player at zero or dead is
        // skipped; e.g. max 500 and ratio 0.02 removes 10.
        if (damageable.t > 1)
        {
            damageable.t = UnityEngine.Mathf.Max(damageable.t - damageable.max * ratio, 1);
        }
    }

    private void DamageBuddyHP(float ratio)
    {
        var gameManager = CartridgeBase<GameManager>.Instance;
        var world = CartridgeBase<WorldObjects>.Instance;

        App.ActorCartridge.Actor target = null;
        // Only the buddy GameManager reports as active is hit; no dead-state check is made for it.
        switch (gameManager.activeBuddy)
        {
            case App.BuddyType.A: target = world.buddyA; break;
            case App.BuddyType.B: target = world.buddyB; break;
            case App.BuddyType.C: target = world.buddyC; break;
            default: return;
        }

        if (target == null) return;

        var damageable = target.parameter.actorParameter.hp;
        if (damageable.t > 1)
        {
            damageable.t = UnityEngine.Mathf.Max(damageable.t - damageable.max * ratio, 1);
        }
    }
}
