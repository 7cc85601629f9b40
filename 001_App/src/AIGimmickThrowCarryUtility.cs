/*
 * Helper routines for a gimmick actor that another actor carries: they detect when the carry ends,
 * start a throw, and test whether a thrown gimmick has struck something. IsEndCarry and
 * IsStartThrow both use the same carry test: the actor is still baggage and its owner is in the
 * ActTypeCarry state. Both then detach the gimmick through EndCarry and set its rigidbody
 * velocity. IsEndThrow is polled during flight; it sweeps a sphere along the current velocity and
 * filters the hits.
 */
using UnityEngine;
using App.ActorCartridge;
using static App.ActPlaybackState;
using Rensaren.Core;
using App;
using App.Core;

/// <summary>
/// G持ち系のギミック用ユーティリティ
/// </summary>
public class AIGimmickThrowCarryUtility
{
    //投げる距離の上限
    private static readonly float LimitThrowDistance = 15.0f;

    /// <summary>
    /// 持ち―状態を終了させる
    /// </summary>
    /// <param name="actor"></param>
    public static EndCarryState IsEndCarry(Actor actor)
    {
        // The carry is over when the actor is no longer baggage or its owner has left
        // ActTypeCarry; because || short-circuits, the owner is only read when IsBaggage is true.
        var isRelease =
            actor.IsBaggage() == false
            || actor.baggageOwnerActor.actPlayback.isState(State.ActTypeCarry) == false;
        if (isRelease)
        {
            var resultState = EndCarryState.DROP;
            // An owner in InnerState00 turns the release into a PUT instead of a DROP; the null
            // check is needed because isRelease can be true through IsBaggage alone, without the
            // owner ever being checked.
            if (actor.baggageOwnerActor != null && actor.baggageOwnerActor.actPlayback.isState(State.InnerState00))
            {
                resultState = EndCarryState.PUT;
            }
            // The result state is chosen before detaching, while the owner link is still being
            // read.
            EndCarry(actor);
            actor.unityRigidbody.velocity = new Vector3(
                UnityEngine.Random.Range(-1.0f, 1.0f),
                0.1f,
                UnityEngine.Random.Range(-1.0f, 1.0f));
            return resultState;
        }
        else
        {
            return EndCarryState.CARRY;    
        }
    }

    /// <summary>
    /// ギミック持ち終了(Unsetのエイリアス)
    /// </summary>
    /// <param name="actor"></param>
    private static void EndCarry(Actor actor)
    {
        // Detaching means asking the owner to drop its baggage; with no owner there is nothing to
        // undo.
        if (actor.baggageOwnerActor != null)
        {
            actor.baggageOwnerActor.UnsetBaggage();
        }
    }

    /// <summary>
    /// テトラ系スロー開始
    /// </summary>
    /// <param name="actor"></param>
    /// <returns></returns>
    public static bool IsStartThrow(Actor actor)
    {
        // Same carry test as IsEndCarry; if the gimmick is not held by a carrying owner, no throw
        // starts and nothing is changed.
        if (actor.IsBaggage() == false
            || actor.baggageOwnerActor.actPlayback.isState(State.ActTypeCarry) == false)
        {
            return false;
        }

        var actPos = actor.transform.position;

        Vector3 throwPos = App.AIBuddy.AIBuddyC.CalcGimmickThrowPosition(actor);
        var dist = (throwPos - actor.transform.position).magnitude;
        if (dist >= LimitThrowDistance)
        {
            dist = LimitThrowDistance;
        }

        //到達地点を求め、そこから算出
        var vec = App.Vector3Utils.CalcFiringDirection(
            actPos,
            throwPos,
            30.0f /* 角速度（単位：度/秒） */,
            1.0f    /* 出力値0に近づく閾値。大きくするとより近いところを最高地点に指定が可能に。*/,
            false);

        // Detach first, then reset the local rotation and hand the solved launch velocity to
        // physics.
        EndCarry(actor);
        actor.transform.localRotation = Quaternion.identity;
        actor.unityRigidbody.velocity = vec;

        return true;
    }

    /// <summary>
    /// 地面もしくは障害物に触れたか
    /// </summary>
    /// <returns></returns>
    public static bool IsEndThrow(Actor myGimmickActor)
    {
        //ギミックの半径で、ギミックの向いている方向にRayを飛ばし、触れるまで調べる
        //(レイヤー SYSTEM OBJECT OBSTACLE)
        //かつ　Actorは　敵でなければ

        RayCast3D.HitInfo hitInfo;
        // The sweep follows the direction of travel; at zero velocity, normalized yields a zero
        // vector.
        var dir = myGimmickActor.unityRigidbody.velocity.normalized;
        // Sweeps a sphere of the body radius one unit ahead against the layer mask; the return
        // value is the hit count, and the hits themselves are read from the shared work array
        // below.
        var hit = RayCast3D.SphereCast(
            out hitInfo,
            myGimmickActor.transform.position,
            myGimmickActor.bodyInformation.radius,
            dir,
            1.0f,
            (LayerMask)525185,
            0,
            false);

        if (hit <= 0)
        {
            return false;
        }

        RaycastHit[] workArray = RayCast3D.RaycastWorkArray();
        var hitIndex = -1;
        for (var i = 0; i < hit; ++i)
        {
            // Pushing-layer hits whose rigidbody belongs to a non-enemy actor are ignored; a
            // Pushing hit with no actor still counts.
            if (workArray[i].collider.gameObject.layer == (int)App.ConstSettings.LayerNo.Pushing)
            {
                var otherActor = workArray[i].rigidbody?.GetComponent<Actor>();
                if (otherActor != null && otherActor.actorType != App.DataTableActorType.ID.ENEMY)
                {
                    continue;
                }
            }

            // On the physics-gimmick layers, the owner is found through ActorColliderInfo first
            // and then the rigidbody, so the gimmick's own colliders can be skipped.
            if (workArray[i].collider.gameObject.layer == (int)App.ConstSettings.LayerNo.PhysicsGimmick ||
                workArray[i].collider.gameObject.layer == (int)App.ConstSettings.LayerNo.PhysicsGimmickNoRide)
            {
                var otherActor = workArray[i].collider.GetComponent<ActorColliderInfo>()?.actor;
                if (otherActor == null)
                {
                    otherActor = workArray[i].rigidbody?.GetComponent<Actor>();
                }

                if (myGimmickActor == otherActor)
                {
                    continue;
                }
            }

            // The first hit that passes both filters ends the throw.
            hitIndex = i;
            break;
        }

        //レイヤーの判定外の場合
        if (hitIndex == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Results of IsEndCarry: CARRY while the gimmick is still held, DROP or PUT once it is
    /// released.
    /// </summary>
    public enum EndCarryState
    {
        DROP  = -1,
        CARRY = 0,
        PUT   = 1
    }
}
