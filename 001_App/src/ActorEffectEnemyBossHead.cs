/*
 * Adds a blood effect for the last boss head enemy on top of the base condition effects. The
 * effect ID is registered at first initialization. Each Update, the effect is requested and
 * tracked to the ROOT_POSITION bone while the AIEnemyBossLastHead brain reports IsFree and the
 * character controller is grounded, and it is stopped otherwise.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.AIEnemy;

public class ActorEffectEnemyBossHead : ActorEffectEnemyBase
{
    private const DataTableEffect.ID BLOOD_EFF_ID = DataTableEffect.ID.EFF_BLOOD;
    /// <summary>
    /// 初回初期化
    /// </summary>
    public override async UniTask FirstInitializeTask( Actor actor )
    {
        await base.FirstInitializeTask( actor );
        RegisterEffectId( DataTableEffect.ID.EFF_BLOOD );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize( Actor actor, bool fromPool )
    {
        base.Initialize( actor, fromPool );
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update( Actor actor, float deltaTime )
    {
        base.Update( actor, deltaTime );
        // With any other brain class only the base update runs, and the blood effect is neither
        // played nor stopped on that frame.
        if( actor.brain.brainClass is not AIEnemyBossLastHead head )
        {
            return;
        }

        if( head.IsFree && actor.controller.characterController.isGround )
        {
            // The cast to Transform selects the overload that takes a Transform. The returned
            // object is tracked with a zero offset, so it follows ROOT_POSITION.
            var go = ValidatePlayEffect( DataTableEffect.ID.EFF_BLOOD, (UnityEngine.Transform)null);
            if( go != null )
            {
                trackingController.AddTrackingEffectObject( go, actor.boneCollection.GetBone( DataTableBoneCollection.ID.ROOT_POSITION ), UnityEngine.Vector3.zero );
            }
        }
        else
        {
            ValidateStopEffect( DataTableEffect.ID.EFF_BLOOD );
        }
    }

    /// <summary>
    /// lastUpdate
    /// </summary>
    public override void LateUpdate(Actor actor, float deltaTime)
    {
        base.LateUpdate(actor, deltaTime);
    }

    /// <summary>
    /// オンリムーブ
    /// </summary>
    public override void OnRemove(Actor actor, bool isSystemRemove)
    {
        base.OnRemove(actor, isSystemRemove);
    }
}
