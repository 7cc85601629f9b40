/*
 * Keeps an electric aura and a dark aura for one boss enemy on top of the base condition effects.
 * The public Play and Stop methods drive each aura and keep a flag per aura, so a start is sent
 * only when the aura is not marked as playing and a stop only when it is. Started auras are
 * tracked to the SPINE bone cached in Initialize. Initialize and OnRemove both stop the two auras.
 */
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using UnityEngine;

public class ActorEffectEnemyKenshin : ActorEffectEnemyBase
{
    private const DataTableEffect.ID effId_ELEC = DataTableEffect.ID.EFF_AURA_BOSS2_ELECTRIC;
    private const DataTableEffect.ID effId_DARK = DataTableEffect.ID.EFF_AURA_DARK;

    bool  isPlayEffELEC;
    bool  isPlayEffDARK;
    Transform bone;

    public void PlayElec()
    {
        isPlayEffELEC = PlayInternal( effId_ELEC, isPlayEffELEC );
    }

    public void PlayDark()
    {
        isPlayEffDARK = PlayInternal( effId_DARK, isPlayEffDARK );
    }


    public void StopElec()
    {
        isPlayEffELEC = StopInternal( effId_ELEC, isPlayEffELEC );
    }

    public void StopDark()
    {
        isPlayEffDARK = StopInternal( effId_DARK, isPlayEffDARK );
    }

    /// <summary>
    /// Returns the new flag: true only when an effect was started now. If it was already playing,
    /// or if ValidatePlayEffect returned null, the input flag comes back unchanged, so a failed
    /// start is tried again on the next call.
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

    /// <summary>
    /// Sends a stop and returns false only when the flag is set, so no stop request goes out for an
    /// aura this class has not marked as playing.
    /// </summary>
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
        RegisterEffectId( effId_ELEC );
        RegisterEffectId( effId_DARK );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize( Actor actor, bool fromPool )
    {
        base.Initialize( actor, fromPool );
        bone = actor.boneCollection.GetBone( DataTableBoneCollection.ID.SPINE );
        StopDark();
        StopElec();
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
        StopElec();
    }
}
