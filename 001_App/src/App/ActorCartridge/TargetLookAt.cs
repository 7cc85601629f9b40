/*
 * Computes a per-call facing rotation for an actor during one action. Initialize caches the actor,
 * its WorldObject and the WorldObjects cartridge, and it must run before Register. Register picks
 * a target for the action now running and records a time limit and turn rate. Update hands back
 * the rotation through an out parameter and never sets the transform itself. Control ends when the
 * timer runs out, the running action changes, a new action is requested, or a non-player has no
 * target. Players can also be turned by lock-on or, when enabled, by the left stick within an
 * angle budget.
 */
using UnityEngine;
using Rensaren.GameFrame;

using App.Core;
using App.AICore;

namespace App.ActorCartridge
{
    /// <summary>
    /// 進行方向を変える
    /// </summary>
    public class TargetLookAt
    {
        /// <summary>
        /// 登録アクター
        /// </summary>
        Actor m_targetActor;
        /// <summary>
        /// ワールド
        /// </summary>
        WorldObjects m_wos;
        /// <summary>
        /// ワールドオブジェクト
        /// </summary>
        WorldObject m_wo;

        /// <summary>
        /// 1フレームに回転する角度
        /// </summary>
        float m_degreePerFrame = 0f;

        /// <summary>
        /// Rotation at the moment of Register; the stick turn measures how far the actor has
        /// already turned from it.
        /// </summary>
        Quaternion m_firstRotation;
        /// <summary>
        /// Total degrees the stick turn may use over one registration.
        /// </summary>
        float m_maxAngle;
        bool m_bEnableStickDirection = false;

        Actor m_actor;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="actor"></param>
        public void Initialize(Actor actor)
        {
            m_actor = actor;
            m_wo = m_actor.GetComponent<WorldObject>();

            m_wos = GameFrame.GetCartridge<WorldObjects>();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="duration">有効時間</param>
        /// <param name="degreePerFrame">1フレームに回転する角度</param>
        /// <param name="length">ターゲット探索の距離</param>
        /// <param name="angle">ターゲット探索の角度</param>
        /// <returns></returns>
        public void Register(float duration, float degreePerFrame, float length, float angle, bool bEnableStickDirection)
        {

            // Registration is skipped when Initialize has not cached the objects used below.
            if (m_wos == null || m_wo == null || m_actor == null || m_actor.actPlayback == null || m_actor.transform == null)
            {
                return;
            }

            m_degreePerFrame = degreePerFrame;
            m_timer = duration;
            // The act running now. Update hands control back once a different act is active.
            m_execAction = m_actor.actPlayback.activeActID;

            m_firstRotation = m_actor.transform.rotation;
            // Counts the fixed time units in duration and multiplies by degreePerFrame. For
            // example, a duration covering 30 units with degreePerFrame 4 gives 120 degrees.
            m_maxAngle = (duration / ConstSettings.FixedTimeUnit) * degreePerFrame;

            m_bEnableStickDirection = bEnableStickDirection;


            if (m_wos != null && m_actor != null && m_wo != null)
            {

                // プレイヤー
                if (m_wo.objectType == DataTableWorldObject.ID.PLAYER)
                {

                    // ロックオン
                    ActorBrainPlayer playerBrain = (ActorBrainPlayer)m_actor.brain.brainClass;
                    // A player's lock-on target takes priority over every other choice.
                    if(playerBrain.isLockOn)
                    {
                        m_targetActor = playerBrain.lockOnTarget;
                        return;
                    }

                    ActorBrainPlayer player = (ActorBrainPlayer)m_actor.brain.brainClass;


                    // パリィ系なら崇高
                    if (m_actor.actPlayback.activeActID == DataTableAct.ID.PARRY_ATTACK_HIGH ||
                        m_actor.actPlayback.activeActID == DataTableAct.ID.PARRY_ATTACK_LOW ||
                        m_actor.actPlayback.activeActID == DataTableAct.ID.DODGE_ATTACK)
                    {
                        Actor parryActor = player.lastParryActor;
                        if (parryActor != null && parryActor.worldObject.IsActive() && !parryActor.parameter.actorParameter.hp.IsZero())
                        {
                            m_targetActor = parryActor;
                            return;
                        }
                    }


                    // 攻撃ヒット
                    Actor lastAttackActor = player.lastAttackActor;
                    // The next choice is the actor the player last attacked, under the same active
                    // and hp check.
                    if (lastAttackActor != null && lastAttackActor.worldObject.IsActive() && !lastAttackActor.parameter.actorParameter.hp.IsZero())
                    {
                        m_targetActor = lastAttackActor;
                        return;
                    }

                    // 探索
                    SearchRange searchRange = new SearchRange(m_actor.transform.position, m_actor.transform.forward, angle, -1f, 2f, length, 0f);
                    float searchHeight = 2f;
                    m_targetActor = searchRange.SearchTarget(m_wos.enemyList, searchHeight, null, null);
                    return;
                }
                else if (m_wo.objectType == DataTableWorldObject.ID.ENEMY)
                {
                    AIBase ai = m_actor.brain.brainClass as AIBase;
                    // An idle enemy keeps its AI target only when it is closer than length.
                    // Squared distances are compared: with length 5, a target at distance 4 gives
                    // 16 < 25 and is kept, while one at 6 gives 36 and is dropped.
                    if (m_actor.actPlayback.activeActID == DataTableAct.ID.IDLE && ai.targetActor != null)
                    {
                        // ターゲットがいるけど遠かったらなし
                        if ((ai.targetActor.transform.position - m_actor.transform.position).sqrMagnitude < length * length)
                        {
                            m_targetActor = ai.targetActor;
                        }
                        else
                        {
                            m_targetActor = null;
                        }
                    }
                    else
                    {
                        // In any other act the AI target is used whatever its distance, and it may
                        // be null.
                        m_targetActor = ai.targetActor;
                    }

                    return;
                }
            }

            // Object types other than player and enemy get no target.
            m_targetActor = null;
        }

        /// <summary>
        /// Starts below zero so Update does nothing until Register has run. After that it counts
        /// down, and once it is negative the first check in Update ends control on the next call.
        /// </summary>
        float m_timer = -1f;
        DataTableAct.ID m_execAction;

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public bool Update(float deltaTime, out Quaternion rotation)
        {
            if (m_timer < 0f || m_actor == null)
            {
                rotation = Quaternion.identity;
                return false;
            }

            // 実行中のアクションが変わったら終了
            if (m_execAction != m_actor.actPlayback.activeActID)
            {
                rotation = Quaternion.identity;
                return false;
            }

            //タイムアウトか、ターゲットが存在しないなら制御を戻す
            if (m_targetActor == null && m_actor.actorType != DataTableActorType.ID.PLAYER)
            {
                rotation = Quaternion.identity;
                return false;
            }

            // 行動が変わろうとしたら制御を戻す
            if (m_actor.actPlayback.requestActID != DataTableAct.ID.NONE)
            {
                rotation = Quaternion.identity;
                return false;
            }

            m_timer -= deltaTime;

            // ロックオン
            if (m_actor.actorType == DataTableActorType.ID.PLAYER)
            {
                // ロックオン
                ActorBrainPlayer player = (ActorBrainPlayer)m_actor.brain.brainClass;
                if (player.isLockOn)
                {
                    // The lock-on direction is flattened onto the horizontal plane so the actor
                    // only yaws.
                    Vector3 nomDir = new Vector3(player.lockOnTargetDirection.x, 0f, player.lockOnTargetDirection.z);
                    Quaternion lockOnTargetRotation = Quaternion.LookRotation(nomDir.normalized, Vector3.up);

                    // A step limit of 180 degrees covers any angle between two rotations, so the
                    // actor faces the lock-on direction at once.
                    rotation = Quaternion.RotateTowards(m_actor.transform.rotation, lockOnTargetRotation, 180f);
                    return true;
                }
                // ホッピングのスティックの方向に回転する。
                else if (m_bEnableStickDirection == true && player.stickLCameraAxisDirectionPower > player.stickLCameraAxisDirectionThreshold)
                {
                    // How far the actor has already turned since Register.
                    float degreeDiff = Quaternion.Angle(m_firstRotation, m_actor.transform.rotation);


                    Vector3 dir = player.stickLCameraAxisDirection;
                    Quaternion stickRot = Quaternion.LookRotation(dir.normalized, Vector3.up);
                    float degreeDiff2 = Quaternion.Angle(m_firstRotation, stickRot);



                    // The step is limited to what is left of m_maxAngle. With a budget of 120
                    // degrees and 45 already turned, up to 75 degrees can be turned this call.
                    rotation = Quaternion.RotateTowards(m_actor.transform.rotation, stickRot, m_maxAngle - degreeDiff);
                    return true;
                }
            }

            // プレイヤー
            Vector3 execDirection = Vector3.zero;
            if (m_targetActor != null)
            {
                // Uses rigidbody positions and drops the height difference so the turn stays
                // horizontal.
                execDirection = m_targetActor.unityRigidbody.position - m_actor.unityRigidbody.position;
                execDirection.y = 0f;
                execDirection = execDirection.normalized;
            }
            else
            {
                // With no target, the wanted direction is the current forward, so the rotation
                // stays as it is.
                execDirection = m_actor.transform.forward;
            }

            Quaternion lookRotation = Quaternion.LookRotation(execDirection, Vector3.up);

            // Converts deltaTime into a count of fixed time units so the turn rate does not depend
            // on frame length. A frame lasting two units turns twice m_degreePerFrame.
            float frameCounter = deltaTime / ConstSettings.FixedTimeUnit;
            rotation = Quaternion.RotateTowards(m_actor.transform.rotation, lookRotation, m_degreePerFrame * frameCounter);


            return true;
        }

        /// <summary>
        /// Editor用
        /// </summary>
        public void DrawGizmos()
        {
            // アクターがいない場合は無視してください。
            if (m_actor == null)
            {
                return;
            }

            // プレイヤーは処理しない。
            if (m_wos.player == m_actor)
            {
                return;
            }
        }
    }
}
