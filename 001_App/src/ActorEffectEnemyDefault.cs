/*
 * Enemy effect with no extra behaviour: every override only forwards to ActorEffectEnemyBase, so
 * actors using it get the shared condition effects and tracking, and its LateUpdate reaches the
 * base's empty body.
 */
using App.ActorCartridge;
using Cysharp.Threading.Tasks;

public class ActorEffectEnemyDefault : ActorEffectEnemyBase
{
    /// <summary>
    /// 初回初期化
    /// </summary>
    public override async UniTask FirstInitializeTask(Actor actor)
    {
        await base.FirstInitializeTask(actor);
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
