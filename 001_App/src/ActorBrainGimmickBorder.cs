/*
 * Brain that caches the actor's direct children on initialisation and shows or hides all of them
 * when a message arrives: message ID 0 deactivates them, and any other ID activates them.
 */
using UnityEngine;
using App.ActorCartridge;
using Rensaren.Core;
using App.Gimmick;

/// <summary>
/// 押したら境界を変形するギミック用ブレイン
/// </summary>
public class ActorBrainGimmickBorder : AIGimmickLayoutBase
{
    private App.LayoutParameterBorder layout;

    private enum BorderRequest{FALSE,TRUE,}

    private GameObject[] childs;

    public override void AIInitialize(bool fromPool)
    {
        this.layout = this.actor.layoutParameter as App.LayoutParameterBorder;
        
        base.AIInitialize(fromPool);
        // Only direct children are cached, and only once, so children added later are not toggled.
        this.childs = new GameObject[this.actor.transform.childCount];
        for (int i = 0; i < childs.Length; i++)
        {
            this.childs[i] = this.actor.transform.GetChild(i).gameObject;
        }
        this.layout.StartReciveMessages(actor, MessageReciver);
    }

    private void MessageReciver(int id)
    {
        SetChildActive(id == 0 ? false : true);
    }

    private void SetChildActive(bool isActive)
    {
        for (int i = 0; i < childs.Length; i++)
        {
            // Children destroyed since caching compare equal to null in Unity and are skipped.
            if(this.childs[i] == null || this.childs[i].gameObject == null)
            {
                continue;
            }
            this.childs[i].gameObject.SetActive(isActive);
        }
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }
}
