/*
 * Each frame this turns the actor to face its rigidbody velocity and adds a growing roll; while
 * MOVE plays, it spends an optional travel budget and raycasts along its step. An exhausted budget
 * requests EXPLOSION_DMG. A hit stops the body, turns gravity off and requests the ground-touch
 * act, or EXPLOSION_DMG when none is set. lastActId and lastpos are rewritten at the end of every
 * Update, so act changes and travel are measured from frame to frame.
 */
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using App;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Rensaren.Core;
using DG.Tweening;
using UnityEngine;

public class ActorBrainGimmickDrill : IActorBrain
{
    private float angleRoll = 0;

    private enum PhaseType
    {
        IDLE,
        MOVE,
        EXPLOSION,
        EXPLOSION_DMG
    }

    /// <summary>
    /// Indexes actIDs with the integer EnumUtils.EnumToInt gives for the phase, so actIDs must
    /// follow PhaseType order: MOVE plays EX_PHASE000 and EXPLOSION_DMG plays EX_PHASE002.
    /// </summary>
    private App.DataTableAct.ID ActID<T>(T type) where T : System.Enum => actIDs[EnumUtils.EnumToInt<T>(type)];
    private bool IsActiveAct<T>(in Actor actor, T type) where T : System.Enum => actor.actPlayback.activeActID == ActID<T>(type);
    /// <summary>
    /// True only on the first Update after the active act changes, because lastActId is copied from
    /// activeActID at the end of each Update.
    /// </summary>
    private bool IsTriggerAct(in Actor actor) => actor.actPlayback.activeActID != lastActId;
    private bool IsTriggerAct<T>(in Actor actor, T type) where T : System.Enum
    {
        if (!IsTriggerAct(actor)) return false;
        return IsActiveAct<T>(actor, type);
    }
    App.DataTableAct.ID[] actIDs = new App.DataTableAct.ID[]
    {
        App.DataTableAct.ID.IDLE,
        App.DataTableAct.ID.EX_PHASE000,
        App.DataTableAct.ID.EX_PHASE001,
        App.DataTableAct.ID.EX_PHASE002
    };
    App.DataTableAct.ID lastActId = App.DataTableAct.ID.NONE;
    Vector3 lastpos = Vector3.zero;
    /// <summary>
    /// Travel left before MOVE ends itself; zero or below, including the default -1, means no
    /// limit.
    /// </summary>
    private float remainMovingDistance = -1;

    public async UniTask FirstInitializeTask(Actor actor)
    {
        await UniTask.DelayFrame(0);
    }

    public void Initialize(Actor actor, bool fromPool)
    {
        actor.actPlayback.RequestAct(App.DataTableAct.ID.IDLE);
        actor.unityRigidbody.velocity = Vector3.zero;
        lastActId = App.DataTableAct.ID.IDLE;
        angleRoll = 0.0f;
        lastpos = Vector3.zero;
        remainMovingDistance = -1;
    }

    public void PreFixedUpdate(Actor actor, float deltaTime)
    {
    }

    public void FixedUpdateLast(Actor actor, float deltaTime)
    {
    }

    public void Update(Actor actor, float deltaTime)
    {
        const float rollSpeed = 15317.917f;

        // 向き合わせ
        if (actor.unityRigidbody.velocity.sqrMagnitude > 0)
        {
            Vector3 direction = actor.unityRigidbody.velocity.normalized;
            actor.transform.rotation = Quaternion.FromToRotation(actor.transform.forward, direction) * actor.transform.rotation;
        }

        // 回転制御
        if (deltaTime > 0)
        {
            // Each frame subtracts rollSpeed times deltaTime from the running angle, and the whole
            // accumulated angle, in degrees, is applied about local forward after facing.
            angleRoll += -rollSpeed * deltaTime;
            actor.transform.rotation *= Quaternion.AngleAxis(angleRoll, Vector3.forward);
        }

        // 距離制限をセット
        if (IsTriggerAct(actor, PhaseType.MOVE))
        {
            lastpos = actor.transform.position;
        }

        if (IsActiveAct(actor, PhaseType.MOVE))
        {
            // 移動距離をチェック
            if (remainMovingDistance > 0)
            {
                // Subtracts only this frame's displacement, since lastpos is updated every frame;
                // e.g. a budget of 5 moving 0.5 per frame reaches zero on the tenth frame.
                remainMovingDistance -= (actor.transform.position - lastpos).magnitude;
                if (remainMovingDistance <= 0)
                {
                    actor.actPlayback.RequestAct(ActID(PhaseType.EXPLOSION_DMG));
                }
            }
            // 当たり判定
            if (actor.actPlayback.requestActID == App.DataTableAct.ID.NONE)
            {
                // The collision check runs only when no act is pending, so an explosion requested
                // above in the same frame is not replaced by a hit act.
                const int HitLayer = 524801;

                var b0 = lastpos;
                // The ray starts at the last position and spans this frame's travel plus one more
                // step at the current velocity.
                var b1 = actor.transform.position - lastpos + actor.unityRigidbody.velocity * deltaTime;

                if (0 < RayCast3D.Raycast(out var hit, b0, b1, HitLayer))
                {
                    actor.SetUnityUseGravity(false);
                    actor.unityRigidbody.velocity = Vector3.zero;
                    var hitType = actor.actPlayback.groundTouchActID != App.DataTableAct.ID.NONE
                        ? actor.actPlayback.groundTouchActID
                        : ActID(PhaseType.EXPLOSION_DMG);

                    actor.actPlayback.RequestAct(hitType);
                }
            }
        }
        lastpos = actor.transform.position;

        lastActId = actor.actPlayback.activeActID;
    }

    /// <summary>
    /// Initialize resets the budget to -1, so a limit set before it is lost.
    /// </summary>
    public void SetMovingDistnce(float dist)
    {
        remainMovingDistance = dist;
    }
}
