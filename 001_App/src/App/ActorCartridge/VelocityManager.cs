/*
 * Produces a combined velocity from a fixed number of motion entries. Each ConstantVelocity either
 * eases a displacement toward a target vector over a duration or carries a velocity that decays
 * with drag. Its Update returns how far it moves in that step. VelocityManager keeps the entries
 * in a struct array changed in place and fills the first finished slot on Register. Its Update
 * adds each running entry's displacement divided by deltaTime, giving a velocity. ForceEnd and
 * AllUnRegister end entries by setting their duration to zero.
 */
using UnityEngine;
using static Rensaren.Core.Tweening;

namespace App.ActorCartridge
{
    /// <summary>
    /// イージングで移動するための構造体
    /// </summary>
    public struct ConstantVelocity
    {
        public EaseType m_easeType;
        /// <summary>
        /// In easing mode, the total offset to cover; in inertia mode, the current velocity.
        /// </summary>
        public Vector3 m_vector0;
        /// <summary>
        /// Only x is used, holding the drag for inertia mode.
        /// </summary>
        public Vector3 m_vector1;
        public float m_time;
        public float m_duration;

        /// <summary>
        /// 方向指定イージング
        /// </summary>
        /// <param name="easeType"></param>
        /// <param name="duration"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ConstantVelocity Easing(EaseType easeType, float duration, Vector3 target)
        {
            // Here m_vector0 is the whole displacement over the duration, not a velocity.
            return new ConstantVelocity
            {
                m_easeType = easeType,
                m_vector0 = target,
                m_vector1 = Vector3.zero,
                m_time = 0f,
                m_duration = duration,
            };
        }

        /// <summary>
        ///m_vectorにかかる空気抵抗
        /// </summary>
        /// <param name="force"></param>
        /// <param name="drag"></param>
        /// <returns></returns>
        public static ConstantVelocity Force(Vector3 force, float drag)
        {
            // m_time stays 0 and m_duration 1, so the entry counts as running until the decay sets
            // m_duration to 0.
            return new ConstantVelocity
            {
                m_easeType = EaseType.Inertia,
                m_time = 0f,
                m_duration = 1f,
                m_vector0 = force,
                m_vector1 = new Vector3(drag, 0f, 0f),
            };
        }

        public float time
        {
            get { return m_time; }
        }
        public float timeMax
        {
            get { return m_duration; }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <returns></returns>
        public Vector3 Update(float deltaTime)
        {
            if (m_easeType == EaseType.Inertia)
            {
                float drag = m_vector1.x;
                // Decays the velocity by a share that depends on drag; with drag 0.1 about
                // 10 percent is lost per 1/60 second, scaled to the frame time.
                m_vector0 *= Mathf.Pow(Mathf.Clamp01(1f - drag), deltaTime * ConstSettings.UnitFrameRate);
                // Ends the entry once speed falls below 0.01, since 0.01 squared is 0.0001.
                if (m_vector0.sqrMagnitude < 0.0001f)
                {
                    m_duration = 0f;
                }
                // Returns this step's displacement, matching what the easing branch returns.
                return m_vector0 * deltaTime;
            }
            else
            {
                // The eased offset before the step is subtracted from the one after it, so across
                // the run the deltas add up to the eased offset at the end minus that at the
                // start. Capping m_time at m_duration stops the last step from overshooting.
                float startTime = Rensaren.Core.Tweening.Clamp01(m_time, m_duration);
                m_time += deltaTime;
                if (m_time >= m_duration)
                {
                    m_time = m_duration;
                }
                float endTime = Rensaren.Core.Tweening.Clamp01(m_time, m_duration);
                return Rensaren.Core.Tweening.Ease(m_easeType, endTime, Vector3.zero, m_vector0 ) - Rensaren.Core.Tweening.Ease(m_easeType, startTime, Vector3.zero, m_vector0);
            }
        }

        /// <summary>
        /// 完了チェック
        /// </summary>
        /// <returns></returns>
        public bool IsDone()
        {
            // A default entry has both fields at 0 and so counts as done, which leaves a new array
            // fully free.
            return m_time >= m_duration;
        }

        /// <summary>
        /// 処理終了
        /// </summary>
        public void ForceEnd()
        {
            m_duration = 0f;
        }
    }

    public class VelocityManager
    {
        int m_cvNum;
        ConstantVelocity[] m_cv;

        /// <summary>
        /// Defaults to 8 entries; Register fails once all of them are running.
        /// </summary>
        public VelocityManager(int cvNum = 8)
        {
            m_cvNum = cvNum;
            m_cv = new ConstantVelocity[m_cvNum];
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
            for (int i = 0; i < m_cvNum; i++)
            {
                if (m_cv[i].IsDone() == false)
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
        public Vector3 Update(float deltaTime)
        {
            // 全部まわして足す。
            Vector3 velocity = Vector3.zero;
            for (int i = 0; i < m_cvNum; i++)
            {
                if (m_cv[i].IsDone() == false)
                {
                    // Dividing the step's displacement by deltaTime turns it into a velocity: 0.2
                    // units moved in 0.05 seconds gives 4 units per second.
                    velocity += m_cv[i].Update(deltaTime) / deltaTime;
                }
            }
            return velocity;
        }

        /// <summary>
        /// 速度情報を登録
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        public bool Register(ConstantVelocity cv)
        {
            for (int i = 0; i < m_cvNum; i++)
            {
                // 完了したのに良ければ、そこに入れる。
                if (m_cv[i].IsDone())
                {
                    // Overwrites the first finished entry; running entries are never replaced.
                    m_cv[i] = cv;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 登録している速度情報をすべて解除
        /// </summary>
        public void AllUnRegister()
        {
            for (int i = 0; i < m_cvNum; i++)
            {
                m_cv[i].ForceEnd();
            }
        }
    }
}
