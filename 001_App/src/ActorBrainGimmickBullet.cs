/*
 * Bullet gimmick brain that only hits while it moves at BORDER_VELOCITY (10) or faster. The idle
 * and throw callbacks set isExecute from the current speed. While the flag is set, each update
 * sweeps ahead with IsEndThrow, and collision events check the other actor's group. Either path
 * requests EX_TOUCH and clears the flag. Damage from actors outside the target groups is refused.
 */
using UnityEngine;
using Rensaren.Core;
using App;
using App.ActorCartridge;
using App.Gimmick;

/// <summary>
/// 弾
/// </summary>
public class ActorBrainGimmickBullet : AIGimmickLayoutBase
{
    private readonly float BORDER_VELOCITY = 10.0f;

    protected App.LayoutParameterGimmickBullet layout;
    private bool isExecute;

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickBullet;

        base.AIInitialize(fromPool);
        this.actor.onActorEventEnter += OnActorEventEnter;
        this.actor.onDamageEnter += OnDamageGimmickEnter;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        if (false == this.isExecute)
        {
            return;
        }

        if (this.IsActorRayCastHit())
        {
            this.OnHitAction();
        }
    }

    protected override void IdleGimmick(float deltaTime)
    {
        if (this.IsOverSpeedBorder() == false)
        {
            this.isExecute = false;
            return;
        }

        this.isExecute = true;
    }

    protected override void ThrowGimmick(float deltaTime)
    {
        if (false == this.isThrow)
        {   //初回だけ行う
            // isThrow keeps the result of IsStartThrow, so a start that fails because the gimmick
            // is no longer carried is retried on the next call.
            this.isThrow = AIGimmickThrowCarryUtility.IsStartThrow(this.actor);

            this.isExecute = false;
            return;
        }

        if (this.IsOverSpeedBorder() == false)
        {
            // Too slow to count as a hit but already touching something, so the throw is ended
            // early.
            if (this.IsActorRayCastHit())
            {
                this.actor.actPlayback.RequestAct(App.DataTableAct.ID.EX_THROW_END, false);    //近距離制限
            }

            this.isExecute = false;
            return;
        }

        this.isExecute = true;
    }

    /// <summary>
    /// 設定速度以上か
    /// </summary>
    private bool IsOverSpeedBorder()
    {
        return this.actor.unityRigidbody.velocity.magnitude >= this.BORDER_VELOCITY;
    }

    /// <summary>
    /// Rayが、ヒットするか
    /// </summary>
    private bool IsActorRayCastHit()
    {
        return AIGimmickThrowCarryUtility.IsEndThrow(this.actor);
    }
    
    private void OnActorEventEnter(Actor actor, Collider collider, Actor otherActor)
    {
        // Events are ignored while the bullet is slower than the border or when they come from
        // groups it does not target.
        if (false == this.isExecute || false == this.isHitTargetActor(otherActor.actorType))
        {
            return;
        }

        this.OnHitAction();
    }

    /// <summary>
    /// ヒットするかのチェック
    /// </summary>
    private bool isHitTargetActor(DataTableActorType.ID actorType)
    {
        // Actor types not listed in the switch keep the Player group.
        var layerG = App.LayoutParameterGimmickBullet.LayerGroupBit.Player;
        switch (actorType)
        {
            case DataTableActorType.ID.ENEMY:
                layerG = App.LayoutParameterGimmickBullet.LayerGroupBit.Enemy;
                break;
            case DataTableActorType.ID.BUDDY:
                layerG = App.LayoutParameterGimmickBullet.LayerGroupBit.Buddy;
                break;
            case DataTableActorType.ID.PLAYER:
                layerG = App.LayoutParameterGimmickBullet.LayerGroupBit.Player;
                break;
            case DataTableActorType.ID.GIMMICK:
            case DataTableActorType.ID.GIMMICK_ATTACK:
            case DataTableActorType.ID.GIMMICK_ATTACKWEAPON:
                layerG = App.LayoutParameterGimmickBullet.LayerGroupBit.Gimmick;
                break;
        }

        var myBit = this.layout.bulletGimmickSetting.GetTargetLayerGroupBit();

        // Matches when the actor's group bit is in the layout's target set; e.g. Enemy against a
        // Player|Enemy target set gives a non-zero AND.
        return (layerG & myBit) != 0;
    }

    private void OnHitAction()
    {
        this.actor.actPlayback.RequestAct(App.DataTableAct.ID.EX_TOUCH, false);
        // Clearing the flag stops repeated hits until a speed check sets it again.
        this.isExecute = false;
    }

    private bool OnDamageGimmickEnter(Actor actor, AttackCollider attack)
    {
        // 当たる相手のグループ以外からの攻撃は受けない
        return !this.isHitTargetActor(attack.actor.actorType);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
        actor.onActorEventEnter -= OnActorEventEnter;
        actor.onDamageEnter -= OnDamageGimmickEnter;
    }
}
