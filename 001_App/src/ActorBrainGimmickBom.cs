/*
 * Bomb gimmick brain that subscribes a damage handler in AIInitialize and unsubscribes it when the
 * actor is removed. The handler returns false for every attack, and the update only runs the base.
 */
using UnityEngine;
using App;
using App.ActorCartridge;
using Rensaren.Core;
using App.Gimmick;

/// <summary>
/// 爆弾ギミック
/// </summary>
public class ActorBrainGimmickBom : AIGimmickLayoutBase
{
    private App.LayoutParameterGimmickBom layout;

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterGimmickBom;

        base.AIInitialize(fromPool);
        this.actor.onDamageEnter += OnDamageGimmickEnter;
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor,bool isSystemRemove)
    {
        base.OnRemoveActor(actor,isSystemRemove);
        actor.onDamageEnter -= OnDamageGimmickEnter;
    }

    private bool OnDamageGimmickEnter(Actor actor, AttackCollider attack)
    {
        return false;
    }
}
