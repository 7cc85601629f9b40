/*
 * Pooled hit volume spawned for an actor's act. InitializeWork attaches it to a bone or to the
 * actor, poses it from a ColliderParameter and activates it. ColliderUpdate then ages it on each
 * tick and reports when it has expired, and ResetWork releases its list node and actor and
 * deactivates it for reuse. The parry properties compare the same age against the parameter's
 * parry window. If the object is destroyed while it still holds its list node, it removes itself
 * from the AttackColliderPool.
 */
using System.Collections.Generic;
using App.Core;
using CriWare;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.Core;
using Rensaren.GameFrame;

using UnityEngine;
using UniRx;

namespace App
{
  public class AttackCollider : GameFrameBehaviour
  {
    #region Datafield

    #region serialize
    /// <summary>
    /// The owning actor. InitializeWork sets it and ResetWork clears it to null, and a null actor
    /// makes IsOverLife report the collider as expired.
    /// </summary>
    [SerializeField] ActorCartridge.Actor m_actor = null;

    /// <summary>
    /// 自身が登録されているリストへのノード
    /// </summary>
    [SerializeField] LinkedListNode<AttackCollider> m_llnode = null;

    /// <summary>
    /// コライダーパラメータハンドル
    /// </summary>
    [SerializeField] ActPlaybackAttackCollider.ColliderParameter m_parameter = default;

    /// <summary>
    /// 残り生存時間
    /// </summary>
    [SerializeField] float m_life = 0.0f;

    /// <summary>
    /// カプセルコライダー
    /// </summary>
    [SerializeField] CapsuleCollider m_capsuleCollider = null;

    /// <summary>
    /// 球コライダー
    /// </summary>
    [SerializeField] SphereCollider m_sphereCollider = null;

    /// <summary>
    /// コライダーID
    /// </summary>
    [SerializeField] int m_colliderID = -1;

    /// <summary>
    /// 出現したきっかけのアクトID
    /// </summary>
    [SerializeField] DataTableAct.ID m_spawnActID = DataTableAct.ID.NONE;

    #endregion

    // 精度(浮動小数点誤差を吸収するための許容値)
    private const float kFloatPrecision = 1e-05f;

    /// <summary>
    /// ノードのゲッター
    /// </summary>
    public LinkedListNode<AttackCollider> llnode { get => m_llnode; }

    /// <summary>
    /// 球コライダーのセッター/ゲッター
    /// </summary>
    /// <value></value>
    public SphereCollider sphereCollider { set => m_sphereCollider = value; get => m_sphereCollider; }
    /// <summary>
    /// カプセルコライダーのセッター/ゲッター
    /// </summary>
    /// <value></value>
    public CapsuleCollider capsuleCollider { set => m_capsuleCollider = value; get => m_capsuleCollider; }

    /// <summary>
    /// コライダーパラメータのセッター/ゲッター
    /// </summary>
    /// <value></value>
    public ActPlaybackAttackCollider.ColliderParameter parameter { set => m_parameter = value; get => m_parameter; }

    /// <summary>
    /// アクターのゲッター
    /// </summary>
    public ActorCartridge.Actor actor { get => m_actor; }
    public int colliderID { get => m_colliderID; }

    #endregion

    /// <summary>
    /// 仕事の初期化
    /// </summary>
    /// <param name="node"></param>
    /// <param name="_actor"></param>
    /// <param name="parameter"></param>
    public void InitializeWork(LinkedListNode<AttackCollider> node, ActorCartridge.Actor _actor, in ActPlaybackAttackCollider.ColliderParameter parameter, int _colliderID)
    {
      // The act running at this moment is captured so that IsOverLife can later detect an act
      // change when actChangeDelete is set.
      m_llnode = node;
      m_actor = _actor;
      m_spawnActID = m_actor.actPlayback.activeActID;
      m_parameter = parameter;
      m_colliderID = _colliderID;

      // Age restarts at zero, so a reused pooled collider gets its full lifetime and parry window
      // again.
      m_life = 0.0f;

      BoneCollection boneCollection = m_actor.boneCollection;

      Transform t = null;

      // A bone ID of NONE attaches the collider to the actor root. An ID that the BoneCollection
      // lacks makes GetBone return null, and SetParent(null) then leaves the collider at the scene
      // root.
      if(parameter.boneID != DataTableBoneCollection.ID.NONE)
      {
        t = boneCollection.GetBone(parameter.boneID);
      }
      else
      {
        t = actor.transform;
      }

      this.transform.localScale = Vector3.one;
      this.transform.SetParent(t);
      // Zeroing the local position after parenting snaps the volume's origin onto the bone or
      // actor origin.
      this.transform.localPosition = Vector3.zero;

      // With worldRotation the euler angles are applied in world space, so the parent's facing is
      // ignored; otherwise they are relative to the parent.
      if(parameter.worldRotation)
      {
        this.transform.rotation = Quaternion.Euler(parameter.eulerAngle);      
      }
      else
      {
        this.transform.localRotation = Quaternion.Euler(parameter.eulerAngle);      
      }

      // SetParent keeps the world pose by default. A world-collision volume is therefore placed at
      // the bone once, then stays fixed in the world instead of following the actor.
      if(parameter.worldCollision)
      {
        this.transform.SetParent(CartridgeBase<WorldObjects>.Instance.worldObjectRoot.transform);
      }

      gameObject.SetActive(true);
    }

    /// <summary>
    /// 仕事の解雇
    /// </summary>
    public void ResetWork()
    {
      // Clearing the node marks the collider as no longer listed, so a later OnDestroy skips the
      // pool removal.
      m_llnode = default;
      m_actor = null;

      gameObject.SetActive(false);
    }

    /// <summary>
    /// @brief 生存判定
    /// </summary>
    /// <returns></returns>
    bool IsOverLife()
    {

      if (m_actor == null)
      {
        return true;
      }

      // The tolerance lets accumulated float time count as reaching the lifetime. With lifetime
      // 0.5 and five ticks of 0.1, m_life may sum to just under 0.5, yet adding 1e-5 still expires
      // it; a lifetime of zero or less expires on the first check.
      if (m_life + kFloatPrecision >= m_parameter.lifetime)
      {
        return true;
      }

      // With actChangeDelete, the collider also expires as soon as the actor plays a different act
      // from the one that spawned it.
      if(m_parameter.actChangeDelete)
      {
        if(m_spawnActID != m_actor.actPlayback.activeActID)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// コライダーの更新
    /// </summary>
    /// <param name="deltaTime"></param>
    /// <returns></returns>
    public bool ColliderUpdate(float deltaTime)
    {
      // Expiry is checked before aging, and on expiry m_life is left unchanged. The first call
      // after InitializeWork therefore sees age 0.
      if (IsOverLife())
      {
        return true;
      }

      m_life += deltaTime;

      return false;
    }

    /// <summary>
    /// 受け流し成功判定
    /// </summary>
    /// <value></value>
    public bool isParrySuccess
    {
      get
      {
        // The parry window covers the first parryTime seconds of age, with the same tolerance, so
        // parryTime 0.2 accepts ages up to about 0.2. A parryTime of exactly zero gives no window,
        // but unlike a negative value it does not mark the attack as unparryable.
        if (m_parameter.parryTime > 0.0f)
        {
          if (m_life + kFloatPrecision <= m_parameter.parryTime)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// パリィできない攻撃か判定
    /// </summary>
    /// <value></value>
    public bool isCanNotParryAttack
    {
      get
      {
        // Only a negative parryTime marks the attack as one that cannot be parried.
        if (m_parameter.parryTime < 0.0f)
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// ギズモ描画
    /// </summary>
    private void OnDrawGizmos()
    {
    }

    /// <summary>
    /// 当たり判定の消滅
    /// </summary>
    private void OnDestroy()
    {
      // The pool is asked to drop this collider only while the node is still held, which means
      // between InitializeWork and ResetWork.
      if (m_llnode != null)
      {
        CartridgeBase<AttackColliderPool>.Instance.RemoveCollider(this);
      }
    }


  }
}
