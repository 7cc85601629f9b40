/*
 * Spawn-point brain. On its layout message, it registers its own GameObject with GameManager as
 * the spawn point, or, for PLAYER_REVIVE actors, as a revive point. The actor is stored in
 * Initialize because the message callback receives no arguments. OnRemoveActor undoes both the
 * message subscription and the removal subscription.
 */
using App.ActorCartridge;
using App.Core;
using Rensaren.GameFrame;
using App;

public class ActorBrainPlayerSpawn : IActorBrain
{
    //手動で状態を切り替える
    private LayoutParameterPlayerSpawn layout;
    private Actor actor_;

    public async Cysharp.Threading.Tasks.UniTask FirstInitializeTask(global::App.ActorCartridge.Actor actor)
    {
        // UniTaskのバグで、同期でタスクが完了してしまうものは第一回目のループがスキップされるため、強制で１フレーム待機させる
        await Cysharp.Threading.Tasks.UniTask.DelayFrame(0,
            Cysharp.Threading.Tasks.PlayerLoopTiming.Update, System.Threading.CancellationToken.None);
    }
    
    public void Initialize(Actor actor, bool fromPool)
    {
        layout = actor.layoutParameter as LayoutParameterPlayerSpawn;
        layout.StartReciveMessage(actor, MessageReciver, false, null);
        actor.onRemoveActor += OnRemoveActor;
        actor_ = actor;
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

    /// <summary>
    /// メッセージを受け取ったら復活ポイント（再開ポイント）に自身を指定する
    /// </summary>
    private void MessageReciver()
    {
        GameManager gameManager = CartridgeBase<GameManager>.Instance;

        // For revive points, a reload with respawn moves the spawn here only when spawnStartPoint
        // is set. A reload without respawn moves the spawn here and refreshes only the revive
        // point. All other cases refresh with a possible backup.
        if(actor_.actorID == App.DataTableActor.ID.PLAYER_REVIVE)
        {
            if(MissionUnitility.IsMissionReload())
            {
                if(MissionUnitility.IsMissionRespawn())
                {
                    //再出撃のスタートポイントが優先される
                    if(gameManager.spawnStartPoint)
                    {
                        gameManager.spawn = layout.gameObject;
                    }
                }
                else
                {
                    //ミッションリロードの設置ポイントが優先される
                    gameManager.spawn = layout.gameObject;
                    //再出撃地点だけを設定
                    this.RefreshRevivePointReference(false);
                    return;
                }
            }
            
            //更新があれば、上書き
            this.RefreshRevivePointReference(true);
            return;
        }

        // A plain spawn point always takes over and clears spawnStartPoint, so a later respawn no
        // longer prefers the start point.
        gameManager.spawn = layout.gameObject;
        //再出撃で設置ポイントを上書きする。
        gameManager.spawnStartPoint = false;
    }
    
    
    /// <summary>
    /// このメソッドはランタイムでの変えるのはバグのもと。使わないように
    /// </summary>
    private void RefreshRevivePointReference(bool _bTrySetNewContinuePoint)
    {
        //アクティブになるCP座標
        GameManager gameManager = CartridgeBase<GameManager>.Instance;
        var g = gameManager;

        var nowReviveValue = g.reviveValue;
        var nowLayoutValue = layout.ReviveValue;
        // スポーンの更新
        if (g.reviveValue <=  layout.ReviveValue)
        {
            // The revive point moves here when its value is at least the stored one, so equal
            // values also take over; e.g. stored 2 and layout 3 leaves 3 stored.
            gameManager.revivePoint = this.layout.gameObject;
            gameManager.reviveValue = layout.ReviveValue;
        }

        //チェックポイントの岩が更新された(数値があがった)ときに、状態を保存する
        if(_bTrySetNewContinuePoint)
        {
            // A backup needs a strict increase measured before the update above: stored 2 with
            // layout 3 backs up, equal values do not, and no backup happens during a reload.
            if(nowReviveValue < nowLayoutValue)
            {
                //リロードじゃないなら
                if(!MissionUnitility.IsMissionReload())
                {
                    MissionUnitility.BackupMissionReviveInfo();
                }
            }
        }

        
    }

    private void OnRemoveActor(Actor actor,bool isSystemRemove)
    {
        layout.InnerRemoveMessageReciver(actor,isSystemRemove);
        actor.onRemoveActor -= OnRemoveActor;
    }
}
