/*
 * Drives homing for actors held in a fixed pool of slots. Register fills the first finished slot
 * with a target chosen by the parameter's target mode, and Update advances every unfinished slot
 * once per call. Each slot steers its actor toward the target's mid-body point by turning either
 * the rigidbody velocity or the transform rotation by a capped angle per call. A slot ends when
 * its time reaches its duration or when an actor, transform or rigidbody it needs is gone, and
 * ForceEnd or AllUnRegister free slots early. Slots are structs in an array, so they are changed
 * in place through their index.
 */
using System;
using UnityEngine;

namespace App.ActorCartridge
{
    public class HomingManager
    {
        #region Type
        /// <summary>
        /// One homing slot. A default value, with time 0 and duration 0, counts as done, so a new
        /// array starts with every slot free.
        /// </summary>
        public struct Work
        {
            public ActPlaybackHoming.HomingParameter homingParameter;
            public Actor targetActor;
            public Actor mine;
            public float time;
            public float duration;

            public bool IsDone()
            {
                return time >= duration;
            }
            public void Update(float deltaTime)
            {
                time += deltaTime;

                // Time is advanced before this check, so the call that reaches duration ends the
                // slot without steering. The null checks end the slot once either actor or a
                // component it needs has gone.
                if (time >= duration || targetActor == null || targetActor.transform == null || mine == null || mine.transform == null || mine.unityRigidbody == null)
                {
                    ForceEnd();
                    return;
                }

                // Aims at half the target's body height above its position rather than at its
                // feet.
                var pos = targetActor.transform.position + Vector3.up * targetActor.bodyInformation.height * 0.5f;

                Vector3 direction = pos - mine.transform.position;
                var directionNormarize = direction.normalized;

                var rigidbody = mine.unityRigidbody;
                if (rigidbody != null && homingParameter.homingMode == ActPlaybackHoming.HomingParameter.HomingMode.Velocity) // ベクトルホーミング
                {
                    var velocityNormalize = rigidbody.velocity.normalized;
                    // Steers only while the target lies within validAngle of the current velocity
                    // direction; outside that cone the velocity is left unchanged.
                    if (Vector3.Angle(directionNormarize, velocityNormalize) < homingParameter.validAngle) // 有効角度以内
                    {
                        // 角度計算
                        float angle = homingParameter.homingAngle * ConstSettings.UnitFrameRate * deltaTime;
                        Quaternion qTo = Quaternion.FromToRotation(velocityNormalize, directionNormarize);



                        // RotateTowards from identity caps the correction at angle degrees, which
                        // scales with deltaTime. With a 30 degree gap and an angle of 5, only 5
                        // degrees are applied this call. Only the direction is rotated, so the
                        // speed is kept.
                        Quaternion q = Quaternion.RotateTowards(Quaternion.identity, qTo, angle);
                        // ベクトルと角度から向きを変えるクォータニオンを計算し掛ける
                        rigidbody.velocity = q * rigidbody.velocity;
                    }
                }
                else if (homingParameter.homingMode == ActPlaybackHoming.HomingParameter.HomingMode.Rotation)
                {
                    // 現在向いている方向
                    var currentForward = mine.transform.forward;
                    if (Vector3.Angle(directionNormarize, currentForward) < homingParameter.validAngle) // 有効角度以内
                    {
                        // 角度計算
                        float angle = homingParameter.homingAngle * ConstSettings.UnitFrameRate * deltaTime;
                        Quaternion qTo = Quaternion.FromToRotation(currentForward, directionNormarize);



                        // The same capped turn as in velocity mode, applied to the transform's
                        // rotation instead, so the actor faces further toward the target and its
                        // velocity is untouched.
                        Quaternion q = Quaternion.RotateTowards(Quaternion.identity, qTo, angle);
                        // ベクトルと角度から向きを変えるクォータニオンを計算し掛ける
                        mine.transform.rotation = q * mine.transform.rotation;
                    }
                }
            }

            public void ForceEnd()
            {
                // A duration of 0 makes IsDone true at once, since time is never below 0. Clearing
                // both actors drops the references the slot held.
                duration = 0f;
                targetActor = null;
                mine = null;
            }
        }
        #endregion Type

        int m_workNum;
        Work[] m_work;

        /// <summary>
        /// The slot count is fixed here. With the default of 1, only one homing can run at a time.
        /// </summary>
        public HomingManager(int workNum = 1)
        {
            m_workNum = workNum;
            m_work = new Work[m_workNum];
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            AllUnRegister();
        }

        /// <summary>
        /// 実行中カウント
        /// </summary>
        /// <returns></returns>
        public int ExecCount()
        {
            int count = 0;
            for (int i = 0; i < m_workNum; i++)
            {
                if (m_work[i].IsDone() == false)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <returns></returns>
        public bool Update(float deltaTime)
        {
            bool bHoming = false;
            for (int i = 0; i < m_workNum; i++)
            {
                if (m_work[i].IsDone() == false)
                {
                    m_work[i].Update(deltaTime);
                    // Returns true when at least one slot was running at the start of this call,
                    // even if that slot ended during it.
                    bHoming = true;
                }
            }
            return bHoming;
        }

        /// <summary>
        /// アクター登録
        /// </summary>
        /// <param name="actor"></param>
        /// <returns></returns>
        public bool Register(Actor actor, in ActPlaybackHoming.HomingParameter homingParameter)
        {
            for (int i = 0; i < m_workNum; i++)
            {
                // 空いてる場所なら登録してみる
                if (m_work[i].IsDone())
                {
                    m_work[i].targetActor = null;
                    if (homingParameter.targetMode == ActPlaybackHoming.HomingParameter.TargetMode.Target)
                    {
                        if (actor.ownerActor == null)
                        {
                            return false;
                        }

                        // In Target mode the target comes from the AIEnemyBase brain of the
                        // actor's owner. Without an owner, or with another brain type, nothing is
                        // registered.
                        if (!(actor.ownerActor.brain.brainClass is App.AIEnemy.AIEnemyBase))
                        {
                            // 取得できなかったら登録できない
                            return false;
                        }

                        var aiEnemy = actor.ownerActor.brain.brainClass as App.AIEnemy.AIEnemyBase;
                        m_work[i].targetActor = aiEnemy.targetActor;

                    }
                    else if (homingParameter.targetMode == ActPlaybackHoming.HomingParameter.TargetMode.TargetEnemy)
                    {
                        // TargetEnemy uses whatever the player's AI brain currently targets, and
                        // fails when it has none.
                        App.AICore.AIBase aiPlayer = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.player.brain.brainClass as App.AICore.AIBase;
                        if (aiPlayer.targetActor == null)
                        {
                            return false;
                        }
                        m_work[i].targetActor = aiPlayer.targetActor;
                    }
                    else
                    {
                        // プレイヤーを追跡
                        m_work[i].targetActor = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.player;
                    }

                    m_work[i].homingParameter = homingParameter;
                    m_work[i].time = 0f;
                    // The duration comes from homingParameter.time. A value of 0 or less leaves
                    // the slot counting as done, so it is never updated even though true is
                    // returned.
                    m_work[i].duration = homingParameter.time;
                    m_work[i].mine = actor;


                    return true;
                }
            }

            // Every slot is busy.
            return false;
        }

        /// <summary>
        /// 登録しているホーミング情報をすべて解除
        /// </summary>
        public void AllUnRegister()
        {
            for (int i = 0; i < m_workNum; i++)
            {
                m_work[i].ForceEnd();
            }
        }
    }
}
