/*
 * Aims and launches the actor, driven by its act playback. In IDLE it holds still and turns toward
 * a point one unit above the target, or the player without one, measured from the owner's level
 * facing and applied to the rotation captured on entering IDLE. On entering MOVE it takes one
 * velocity from the velocity manager and forces it each frame, raycasting every step and
 * requesting the ground-touch act, or GROUND, on a hit. Any other act keeps the body stopped.
 */
using App;
using App.AICore;
using App.Gimmick;
using Rensaren.GameFrame;
using System;
using App.ActorCartridge;
using Rensaren.Core;

public class ActorBrainGimmickEnemyShuriken : AIGimmickBase
{
    private enum PhaseType
    {
        IDLE,
        MOVE,
        HIT,
        GROUND,
        VANISH
    }
    /// <summary>
    /// Indexes actIDs by the phase's EnumToInt value, so actIDs must follow PhaseType order: MOVE
    /// is EX_PHASE000 and GROUND is EX_PHASE002.
    /// </summary>
    private DataTableAct.ID ActID<T>(T type) where T : Enum => actIDs[EnumUtils.EnumToInt<T>(type)];
    private bool IsActiveAct<T>(T type) where T : Enum => actor.actPlayback.activeActID == ActID<T>(type);
    private bool IsTriggerAct() => actor.actPlayback.activeActID != lastActId;
    private bool IsTriggerAct<T>(T type) where T : Enum
    {
        if (!IsTriggerAct()) return false;
        return IsActiveAct<T>(type);
    }

    private bool IsRequestAct(App.DataTableAct.ID id) => actor.actPlayback.requestActID == id;
    private bool IsRequestAct<T>(T type) where T : Enum => IsRequestAct(ActID(type));


    private static App.DataTableAct.ID[] actIDs = new App.DataTableAct.ID[]
    {
        App.DataTableAct.ID.IDLE,
        App.DataTableAct.ID.EX_PHASE000,
        App.DataTableAct.ID.EX_PHASE001,
        App.DataTableAct.ID.EX_PHASE002,
        App.DataTableAct.ID.EX_PHASE003
    };

    App.DataTableAct.ID lastActId = App.DataTableAct.ID.NONE;
    UnityEngine.Vector3 lastpos = UnityEngine.Vector3.zero;
    UnityEngine.Vector3 velocity = UnityEngine.Vector3.zero;

    private UnityEngine.Quaternion baseRotation = UnityEngine.Quaternion.identity;

    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);

        actor.controller.targetLookAt.Initialize(targetActor ? targetActor : AIBase.info.player);
        actor.controller.velocityManager.Initialize();

        // Set to -1 so the first AIUpdate sees a change and counts as a trigger.
        lastActId = (App.DataTableAct.ID)(-1);
        lastpos = UnityEngine.Vector3.zero;
        velocity = UnityEngine.Vector3.zero;
        baseRotation = UnityEngine.Quaternion.identity;
    }

    public override void AIUpdate(float deltaTime)
    {
        if (IsActiveAct(PhaseType.IDLE))
        {
            if (IsTriggerAct())
            {
                // Captured once per IDLE entry, so the aim turn is applied to the same base each
                // frame instead of stacking.
                baseRotation = actor.transform.rotation;
            }

            var myPos = myPosition;
            var destPos = (targetActor != null ? targetPosition : AIBase.info.playerPosition) + UnityEngine.Vector3.up * 1.0f;

            var direction = (destPos - myPos).normalized;
            // Requires ownerActor; its forward is flattened onto the horizontal plane before the
            // turn toward the aim direction is measured.
            var fromDirection = UnityEngine.Vector3.ProjectOnPlane(actor.ownerActor.transform.forward, UnityEngine.Vector3.up).normalized;
            actor.transform.rotation = UnityEngine.Quaternion.FromToRotation(fromDirection, direction) * baseRotation;
            actor.unityRigidbody.velocity = UnityEngine.Vector3.zero;
        }
        else if (IsActiveAct(PhaseType.MOVE))
        {
            if (IsTriggerAct())
            {
                // Read once on entering MOVE; the same velocity then replaces the rigidbody's
                // velocity every frame.
                velocity = actor.controller.velocityManager.Update(1e-10f);
            }

            actor.unityRigidbody.velocity = velocity;

            // Skips the hit check while an act is already queued this frame.
            if (IsRequestAct(App.DataTableAct.ID.NONE))
            {
                const int HitLayer = 524801;

                var b0 = lastpos;
                // The ray runs from the previous position over this frame's travel plus the next
                // step; a positive return counts as a hit.
                var b1 = actor.transform.position - lastpos + actor.unityRigidbody.velocity * deltaTime;

                if (0 < RayCast3D.Raycast(out var hit, b0, b1, HitLayer))
                {
                    actor.unityRigidbody.velocity = UnityEngine.Vector3.zero;
                    var hitType = actor.actPlayback.groundTouchActID != App.DataTableAct.ID.NONE
                        ? actor.actPlayback.groundTouchActID
                        : ActID(PhaseType.GROUND);
                    actor.actPlayback.RequestAct(hitType);
                }
            }
        }
        else
        {
            actor.unityRigidbody.velocity = UnityEngine.Vector3.zero;
        }

        lastpos = actor.transform.position;

        lastActId = actor.actPlayback.activeActID;
    }
}
