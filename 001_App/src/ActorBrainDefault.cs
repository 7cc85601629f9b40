/*
 * Brain that leaves its actor alone: apart from the one-frame wait in FirstInitializeTask, every
 * IActorBrain callback has an empty body, so nothing here moves or changes the actor.
 */
using Rensaren.Core;
using App.ActorCartridge;
using App.Core;

/// <summary>
/// 無何もしないアクタ
/// </summary>
public class ActorBrainDefault : IActorBrain
{
    public async Cysharp.Threading.Tasks.UniTask FirstInitializeTask(global::App.ActorCartridge.Actor actor)
    {
        // UniTaskのバグで、同期でタスクが完了してしまうものは第一回目のループがスキップされるため、強制で１フレーム待機させる
        await Cysharp.Threading.Tasks.UniTask.DelayFrame(0,
            Cysharp.Threading.Tasks.PlayerLoopTiming.Update, System.Threading.CancellationToken.None);
    }
    
    public void Initialize(Actor actor, bool fromPool)
    {
    }

    public void PreFixedUpdate(Actor actor, float deltaTime)
    {
    }

    public void FixedUpdateLast(Actor actor, float deltaTime)
    {
    }

    public void Update(Actor actor, float deltaTime)
    {
    }
}
