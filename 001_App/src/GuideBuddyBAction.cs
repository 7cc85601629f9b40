/*
 * Each late update sphere-casts from the in-game camera along its view direction and takes the
 * nearest hit, skipping actors that are dead, are buddies or are the player. The buddy-action
 * trigger pane is marked executable only when that nearest hit is an actor whose spec allows grab
 * or attract; otherwise the pane is cleared and hitActor is null. Enabling or disabling the guide
 * switches the pane's buddy-action mode.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Rensaren.Core;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Launcher))]
public sealed class GuideBuddyBAction : GuideBuddyBase
{
    public const float kGuidePermitLength = 16.5f; 

    /// <summary>
    /// Cast distance actually used, serialized per instance and defaulting to the constant.
    /// </summary>
    [SerializeField]
    private float kGuidePermitLengthRuntime = GuideBuddyBAction.kGuidePermitLength; 

    private WorldObjects m_wo;

    public App.ActorCartridge.Actor hitActor
    {
        get;
        set;
    }

    protected override void OnInitialize()
    {
        // static query
        m_wo = WorldObjects.Instance;
    }


    protected override void OnLateUpdate()
    {
        // main camera から forward 方向にレイを飛ばし
        Vector3 currentCameraPos = inGameCamera.transform.position;
        Vector3 currentCameraDir = inGameCamera.transform.forward;
        Vector3 currentPlayerPos = m_wo.player.transform.position;

        LayerMask layerMask = 525185;

        // The returned count indexes RayCast3D's shared work array, which is read next; the single
        // out hit is discarded.
        var hitCount = RayCast3D.SphereCast(
            out RayCast3D.HitInfo _,
            currentCameraPos,
            0.5f,
            currentCameraDir,
            kGuidePermitLengthRuntime,
            layerMask,
            0f,
            true
            );

        var resultList = RayCast3D.RaycastWorkArray();

        var minLength = float.MaxValue;
        var minIndex = -1;
        ActorColliderInfo hitActorInfo = null;
        for(int i = 0; i < hitCount; i++)
        {
            ref var hit = ref resultList[i];
            var hitActorColliderInfo = hit.collider.GetComponent<ActorColliderInfo>();
            // Colliders without ActorColliderInfo still compete on distance, so a nearer non-actor
            // hit wins and the null check below then leaves no target.
            if(hitActorColliderInfo != null)
            {
                if( hitActorColliderInfo.actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead)
                    || hitActorColliderInfo.actor.actorType == DataTableActorType.ID.BUDDY
                    || hitActorColliderInfo.actor.actorType == DataTableActorType.ID.PLAYER
                    )
                {
                    continue;
                }
            }

            // Comparing squared distances gives the same ordering without a square root.
            var length = (currentCameraPos - hit.point).sqrMagnitude;
            if(length < minLength)
            {
                minLength = length;
                minIndex = i;
                hitActorInfo = hitActorColliderInfo;
            }
        }

        // Cleared every frame before any early return, so the pane is executable only while a
        // valid target is found this frame.
        SetDisable();
        hitActor = null;
        if (minIndex == -1)
        {
            return;
        }
        if (hitActorInfo == null)
        {
            return;
        }
        // 味方アクション が 取れるアクター
        var canGrab = hitActorInfo.actor.isSpec(App.ActorCartridge.Actor.Spec.AppGrab);
        var canAttract = hitActorInfo.actor.isSpec(App.ActorCartridge.Actor.Spec.AppAttract);
        // spec 的に
        if(!canGrab && !canAttract)
        {
            // やらない
            return;
        }

        hitActor = hitActorInfo.actor;
        SetEnable();
    }

    protected override void OnEnableGuide()
    {
        BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = true;
    }

    protected override void OnDisableGuide()
    {
        BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
    }

    private void SetDisable()
    {
        BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
    }

    private void SetEnable()
    {
        BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = true;
    }
}
