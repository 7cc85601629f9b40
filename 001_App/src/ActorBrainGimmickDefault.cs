using UnityEngine;
using Rensaren.Core;
using App.ActorCartridge;
using App.DataTableAbility;
using App.DataTableCollider;
using App.AISubstance;
using App.DataTableActAction;
using App.DataTableWeapon;
using App.DataTableWeaponPart;
using App.DataTableTranslate;
using App.DataTableTranslateData;
using App.DataTableExtraAction;
using App.SystemFlag;
using App.DataTableGround;
using App.DataTableActionFX;
using App.DataTableUI;
using App.DataTableActorType;
using App.DataTableAct;
using App.DataTableSE;
using App.DataTableVoice;
using App.Gimmick;
using HUD = App.HUD;

/// <summary>
/// ギミック一般用Brain
/// </summary>
public class ActorBrainGimmickDefault : AIGimmickLayoutBase
{
    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        var actID = this.actor.actPlayback.activeActID;

        // Nothing is done for any act; the early return is the whole update.
        if(actID != App.DataTableAct.ID.IDLE)
        {
            return;
        }
    }
}
