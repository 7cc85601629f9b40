/*
 * Drives the buddy actor's condition and water-surface effects each frame from its parameter flags
 * and ground type. FirstInitializeTask loads the base data, registers the water effect and builds
 * the condition controller, which registers the condition ids; only then does it size the tracking
 * list from the registered count. Update waits until that setup exists. During exit or death it
 * stops all condition effects; otherwise it plays or stops each condition, keeps the water effect
 * at the feet on the water surface, and moves tracked effects last.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

public class ActorEffectBuddy : ActorEffectBase
{
    public override async UniTask FirstInitializeTask(Actor actor)
    {
        await base.FirstInitializeTask(actor);

        RegisterEffectId(actorEffectData.floorWater);

        DataTableConditionEffect dataTableConditionEffect = CartridgeBase<DataTable>.Instance.GetTable<DataTableConditionEffect>();
        m_trackingController = new TrackingController();
        m_conditionEffectController = new ConditionEffectController(dataTableConditionEffect, this, m_trackingController);

        // Runs after both registrations, so the capacity counts the water id plus each distinct
        // condition main, start and finish id; water plus only fire with all three effects gives
        // 4.
        m_trackingController.Initialize(stateEffectList.Count);
    }
    public override void Initialize(Actor actor, bool fromPool)
    {
        base.Initialize(actor, fromPool);
    }

    public override void Update(Actor actor, float deltaTime)
    {
        // Null until FirstInitializeTask has finished, so frames before that do nothing.
        if(m_trackingController == null)
        {
            return;
        }

        base.Update(actor, deltaTime);

        // During the exit act or death, every condition effect is stopped and the frame ends
        // before the water and tracking steps; ice stops at the ROOT bone with no offset, which
        // only changes where its finish effect appears.
        if (actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_EXIT || actor.actPlayback.isState(ActPlaybackState.State.Dead))
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.ROOT, Vector3.zero);
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionStun, actor, DataTableBoneCollection.ID.HEAD, Vector3.up * 0.3f);
            return;
        }

        // Play and stop are called every frame; the active checks in the controller make repeated
        // calls start or stop an effect only once.
        if (actor.parameter.isConditionFire)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }

        if (actor.parameter.isConditionElectric)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }

        if (actor.parameter.isConditionIce)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * -0.3f);
        }

        if (actor.parameter.isConditionStun)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionStun, actor, DataTableBoneCollection.ID.HEAD, Vector3.up * 0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionStun, actor, DataTableBoneCollection.ID.HEAD, Vector3.up * 0.3f);
        }

        var type = actor.controller.GetStageGroundType();
        if (actor.controller.GetStageGroundType() == DataTableStageGroundType.ID.Water)
        {
            // Plays under the world root at local zero; its real position is set below.
            ValidatePlayEffect(actorEffectData.floorWater, CartridgeBase<WorldObjects>.Instance.worldObjectRoot.transform);
        }
        else
        {
            ValidateStopEffect(actorEffectData.floorWater);
        }

        // Null once ValidateStopEffect has unbound the water effect, so the effect is moved only
        // while bound.
        if (stateEffectList[actorEffectData.floorWater] != null)
        {
            //水面エフェクトの位置をプレイヤーエフェクトの足に追従させる
            stateEffectList[actorEffectData.floorWater].transform.position = actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT).position;
            // Looked up once and cached; the lookup is retried on later frames while it is still
            // null.
            if (m_groundWaterTransform == null)
            {
                m_groundWaterTransform = actor.controller.GetStageGroundWaterTransform();
            }

            if (m_groundWaterTransform != null)
            {
                var position = stateEffectList[actorEffectData.floorWater].transform.position;
                // Takes X and Z from the root bone and Y from the water surface: root (2,0.1,5)
                // with water at y 0.4 gives (2,0.4,5).
                position.y = m_groundWaterTransform.position.y;
                stateEffectList[actorEffectData.floorWater].transform.position = position;
            }
        }

        //状態異常エフェクトをアクターに追従させる
        m_trackingController.UpdateTracking();
    }

    public override void OnRemove(Actor actor, bool isSystemRemove)
    {
        base.OnRemove(actor, isSystemRemove);
        // Tracking slots are emptied after base OnRemove has returned the instances to the pool.
        m_trackingController.ClearReferences();
    }

    private Transform m_groundWaterTransform = null;
    private TrackingController m_trackingController = null;
    private ConditionEffectController m_conditionEffectController = null;
}
