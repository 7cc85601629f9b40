/*
 * Drives the status-condition effects for enemy actors. FirstInitializeTask builds a
 * TrackingController sized from the inherited stateEffectList and a ConditionEffectController that
 * is given this object and the same tracker, so both use one tracking list. Update reads the
 * actor's fire, electric, ice and stun flags and requests a play or a stop for each condition.
 * Once the actor is dead it stops all four and returns before tracking is updated. OnRemove clears
 * the tracker's references, and the enemy subclasses call these base methods first and then add
 * their own effects.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;

/// <summary>
/// Subclasses reach the tracker and the condition controller only through the protected read-only
/// properties, and both are set only by FirstInitializeTask.
/// </summary>
public abstract class ActorEffectEnemyBase : ActorEffectBase
{
    /// <summary>追従エフェクトの管理クラス</summary>
    TrackingController m_trackingController;
    /// <summary>状態異常エフェクトの管理クラス</summary>
    ConditionEffectController m_conditionEffectController;

    /// <summary>追従エフェクトの管理クラス</summary>
    protected TrackingController trackingController => m_trackingController;
    /// <summary>状態異常エフェクトの管理クラス</summary>
    protected ConditionEffectController conditionEffectController => m_conditionEffectController;

    /// <summary>
    /// 初回初期化
    /// </summary>
    public override async UniTask FirstInitializeTask(Actor actor)
    {
        await base.FirstInitializeTask(actor);

        var dataTableConditionEffect = DataTable.Instance.GetTable<DataTableConditionEffect>();
        m_trackingController = new();
        // The condition controller receives the same tracker instance that Update later advances
        // with UpdateTracking.
        m_conditionEffectController = new(dataTableConditionEffect, this, m_trackingController);

        // Sized from stateEffectList.Count as it stands after the base first initialization has
        // been awaited.
        m_trackingController.Initialize(stateEffectList.Count);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize(Actor actor, bool fromPool)
    {
        base.Initialize(actor, fromPool);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update(Actor actor, float deltaTime)
    {
        base.Update(actor, deltaTime);

        // The controllers exist only after FirstInitializeTask reaches its assignments, so until
        // then Update does the base update and nothing more.
        if (m_conditionEffectController == null)
        {
            return;
        }

        // On a dead actor all four condition effects are stopped whatever the flags say, and the
        // early return also skips UpdateTracking for that frame.
        if(actor.actPlayback.isState(ActPlaybackState.State.Dead))
        {
            // Fire, electric and ice sit on the CHEST bone, moved down by conditionEffectYOffset;
            // an offset of 0.5 gives (0, -0.5, 0). Stun uses stunEffectNode raised 0.3 units.
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionStun, actor, actor.stunEffectNode, UnityEngine.Vector3.up * 0.3f);
            return;
        }

        // Each condition is checked on its own every frame and becomes either a play or a stop
        // request, so several conditions can be shown at once.
        if (actor.parameter.isConditionFire)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }

        if (actor.parameter.isConditionElectric)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }

        if (actor.parameter.isConditionIce)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, UnityEngine.Vector3.up * (-actor.conditionEffectYOffset));
        }

        if (actor.parameter.isConditionStun)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionStun, actor, actor.stunEffectNode, UnityEngine.Vector3.up * 0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionStun, actor, actor.stunEffectNode, UnityEngine.Vector3.up * 0.3f);
        }

        // Moves the tracked effects after this frame's play and stop requests have been made.
        m_trackingController.UpdateTracking();
    }

    /// <summary>
    /// Empty and does not call base, so ActorEffectBase.LateUpdate does not run for enemies;
    /// subclasses that call base.LateUpdate end up here.
    /// </summary>
    public override void LateUpdate(Actor actor, float deltaTime)
    {
    }

    /// <summary>
    /// 削除
    /// </summary>
    public override void OnRemove(Actor actor, bool isSystemRemove)
    {
        base.OnRemove(actor, isSystemRemove);

        // Runs after the base removal. The tracker object itself is kept, because Initialize does
        // not rebuild it, so only its stored references are cleared.
        m_trackingController.ClearReferences();
    }
}
