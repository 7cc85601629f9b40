/*
 * Keeps one dark aura for a boss enemy on top of the base condition effects. PlayDark and StopDark
 * share a flag, so the effect is started only when it is not marked as playing and stopped only
 * when it is. A started aura is tracked to the SPINE bone cached in Initialize, and both
 * Initialize and OnRemove call StopDark.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using UnityEngine;

public class ActorEffectEnemyShingen : ActorEffectEnemyBase
{
    private const DataTableEffect.ID effId_DARK = DataTableEffect.ID.EFF_AURA_DARK;

    bool  isPlayEffDARK;
    Transform bone;

    public void PlayDark()
    {
        isPlayEffDARK = PlayInternal( effId_DARK, isPlayEffDARK );
    }

    public void StopDark()
    {
        isPlayEffDARK = StopInternal( effId_DARK, isPlayEffDARK );
    }

    /// <summary>
    /// Returns true only when a new start succeeded; otherwise the flag is returned unchanged, so a
    /// null result leaves the aura marked as not playing.
    /// </summary>
    private bool PlayInternal( DataTableEffect.ID id, bool isPlaying )
    {
        if( isPlaying == false )
        {
            var go = ValidatePlayEffect( id, (Transform)null );
            if( go != null )
            {
                trackingController.AddTrackingEffectObject( go, bone, UnityEngine.Vector3.zero );
                return true;
            }
        }
        return isPlaying;
    }

    private bool StopInternal( DataTableEffect.ID id, bool isPlaying )
    {
        if( isPlaying )
        {
            ValidateStopEffect( id );
            return false;
        }
        return isPlaying;
    }

    /// <summary>
    /// 初回初期化
    /// </summary>
    public override async UniTask FirstInitializeTask( Actor actor )
    {
        await base.FirstInitializeTask( actor );
        RegisterEffectId( effId_DARK );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize( Actor actor, bool fromPool )
    {
        base.Initialize( actor, fromPool );
        // The SPINE bone cached here is the tracking target that PlayInternal uses, so PlayDark
        // depends on Initialize having run first.
        bone = actor.boneCollection.GetBone( DataTableBoneCollection.ID.SPINE );
        StopDark();
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update( Actor actor, float deltaTime )
    {
        base.Update( actor, deltaTime );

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
        StopDark();
    }
}
