/*
 * Opens a box when the player touches it and keeps boxes that share a GUID in step. A touch sends
 * the layout's GUID message and, if the layout holds no money, the get-item message; money is
 * instead paid out once the act playback reaches InnerState00. Boxes that hear the GUID remove
 * themselves if the item is already gotten, or open too.
 */
using App;
using App.ActorCartridge;
using App.Core;
using App.Gimmick;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Events;

public class ActorBrainGimmickItemBox : AIGimmickLayoutBase
{
    private LayoutParameterGimmickItemBox layout;
    bool isExecuted; // アイテム獲得かどうか
    bool isPopMoney;

    public override void AIInitialize(bool fromPool)
    {
        layout = actor.layoutParameter as LayoutParameterGimmickItemBox;
        base.AIInitialize(fromPool);

        isExecuted = false;
        isPopMoney = false;

        // メッセージ受信準備
        layout.StartGuidOnlyReciveMessage(actor, MessageGUIDReciver);
        actor.onActorEventEnter += OnActorEventEnter;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        // Once another box of the same item takes it, this box removes itself unless it has opened.
        if (!isExecuted && layout.IsGottenItem)
        {
            CartridgeBase<ActorManager>.Instance.RemoveActor(actor, false);
            return;
        }

        if (isPopMoney && actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
        {
            isPopMoney = false;
            AddMoney(actor, layout.data.moneyNum).Forget();
        }
    }

    private void OnActorEventEnter(Actor actor, Collider collider, Actor otherActor)
    {
        // Ignores touches once opened and touches by anything but the player.
        if (isExecuted || otherActor.actorType != DataTableActorType.ID.PLAYER)
        {
            return;
        }

        // A money amount of zero or less means the box gives the item instead.
        if (layout.data.moneyNum <= 0)
        {
            // レイアウトにアイテム入れてない場合はもらえるようにする
            layout.SendGetItemMessage();
        }
        else
        {
            // もらってた時は手持ち金に加算
            isPopMoney = true;
        }

        // アクティブ状態へ
        layout.SendGUIDMessage();
        // Sets isExecuted, so later touches and GUID messages are ignored.
        SetRequestAct();
    }

    private void MessageGUIDReciver()
    {
        if (isExecuted)
        {
            return;
        }

        // 別の宝箱からメッセージがきた場合
        if (layout.IsGottenItem)
        {
            CartridgeBase<ActorManager>.Instance.RemoveActor(actor, false);
            return;
        }

        // アクティブ状態へ
        SetRequestAct();
    }

    private void SetRequestAct()
    {
        isExecuted = true;
        actor.actPlayback.RequestAct(DataTableAct.ID.EX_PHASE000);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }

    async UniTask AddMoney(Actor position, int addMoney)
    {
        // One drop per 100, capped at 9, plus a final drop; each drop but the last is worth 100
        // and the last takes the rest. E.g. 350 gives 100, 100, 100 and 50; 1500 gives nine of 100
        // and one of 600.
        int dropCount = addMoney / 100;
        if (dropCount > 9)
        {
            dropCount = 9;
        }

        for (int i = 0, totalDrops = dropCount + 1; i < totalDrops; i++)
        {
            int getMoney = 100;
            if (i == (totalDrops - 1))
            {
                getMoney = addMoney;
            }
            addMoney -= 100;

            CartridgeBase<EffectPlayer>.Instance.PlayGoldEffect
            (
                position.transform.position,
                CartridgeBase<BattleUIManager>.Instance.missionGoldCounter.DropEffectTargetPos,
                1,
                (add) =>
                {
                    // Money is added through each effect's callback, with the amount it passes
                    // back.
                    CartridgeBase<GameManager>.Instance.MoneyInGame += add;
                },
                getMoney
            );

            // Drops are spaced 10 ms apart on FixedUpdate timing.
            await UniTask.Delay(10, false, PlayerLoopTiming.FixedUpdate);
        }
    }
}
