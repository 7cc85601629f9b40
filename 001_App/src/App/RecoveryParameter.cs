/*
 * Holds a bounded value t in 0..max with two regeneration timers. Setting t clamps it, reports
 * changes through innerSetter, restarts the regeneration delay when t drops, and restarts the zero
 * timer when t lands on zero. RecoveryUpdate, called repeatedly with elapsed time, either counts
 * time spent at zero and refills completely at zeroKeepTimerMax, or waits out recoveryLockTimerMax
 * before adding to t.
 */
using System;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 回復系パラメータクラス
    /// </summary>
    [Serializable]
    public class RecoveryParameter
    {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public RecoveryParameter()
        {
            // The defaults are full at 1 of 1, a one-second delay before regeneration, and a
            // 15-second wait at zero before a full refill.
            m_t = 1.0f;                    // t
            m_max = 1.0f;                  // max

            m_recoveryLockTimer = 0.0f;    // recoveryLockTimer
            m_zeroKeepTimer = 0.0f;        // zeroKeepTimer

            m_recoveryLockTimerMax = 1.0f; // recoveryLockTimerMax
            m_zeroKeepTimerMax = 15.0f;    // zeroKeepTimerMax
        }

        /// <summary>
        /// フルセットコンストラクタ
        /// </summary>
        /// <param name="t"></param>
        /// <param name="max"></param>
        /// <param name="recoveryLockTime">ゼロ以下から回復が始まるまでのウェイト</param>
        /// <param name="zeroKeepTime">ゼロにいるときに満タンにもどるまでの時間</param>
        public RecoveryParameter(float t, float max, float recoveryLockTime, float zeroKeepTime)
        {
            // t is stored unclamped here; only the t setter clamps it to 0..max.
            m_t = t;                            // t
            m_max = max;                        // max
            m_recoveryLockTimer = 0.0f;         // recoveryLockTimer
            m_zeroKeepTimer = 0.0f;             // zeroKeepTimer
            m_recoveryLockTimerMax = recoveryLockTime;  // recoveryLockTimerMax
            m_zeroKeepTimerMax = zeroKeepTime;    // zeroKeepTimerMax
        }

        /// <summary>
        /// 値 setter/getter
        /// 値が変化したら回復系の処理が動く
        /// </summary>
        public float t
        {
            get { return m_t; }
            set
            {
                // 値が変わってなければ何もしない
                if (value == m_t)  
                {
                    return;    
                }

                // The no-change test compares the raw value before clamping. With t 10 and max 10,
                // setting 12 passes the test, clamps back to 10 and changes nothing. Setting 3
                // gives a delta of -7 and restarts the regeneration delay.
                float deltaValue = value - m_t;

                innerSetter(Mathf.Clamp(value, 0.0f, m_max),
                            m_max);

                // tが減少する値だったらロックタイマーを初期値に
                if (deltaValue < 0.0f)
                {
                    // Any decrease restarts the delay, even one that does not reach zero, so
                    // regeneration waits the full recoveryLockTimerMax after the latest drop.
                    m_recoveryLockTimer = 0.0f;
                }

                // tが０になったら計測開始
                if (IsZero() == true)
                {
                    // Landing on zero restarts the zero timer, for example when setting -5 clamps
                    // to 0. Setting zero again while already at zero returns early and leaves the
                    // timer running.
                    m_zeroKeepTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// 最大値　setter/getter
        /// 値が変化しても回復系の処理は動かない
        /// </summary>
        public float max
        {
            get { return m_max; }
            // Changing max leaves t and both timers as they are; t is not clamped to the new max.
            set { innerSetter(m_t, value); }
        }

        /// <summary>
        /// ０〜１の割合　渡すより参照される割合
        /// </summary>
        public float ratio
        {
            // With a max of zero, this float division gives infinity or NaN.
            get { return m_t / m_max; }
        }

        /// <summary>
        /// 回復ロックタイマー
        /// <summary>
        public float recoveryLockTimer
        {
            get { return m_recoveryLockTimer; }
        }

        /// <summary>
        /// 回復ロックタイマー最大値
        /// <summary>
        public float recoveryLockTimerMax
        {
            get { return m_recoveryLockTimerMax; }
        }
        
        /// <summary>
        /// ゼロパラメータの計測されているか
        /// <summary>
        public float zeroKeepTimer
        {
            get { return m_zeroKeepTimer; }
            set
            {
                m_zeroKeepTimer = value;
            }
        }

        /// <summary>
        /// ゼロパラメータの計測時間
        /// <summary>
        public float zeroKeepTimerMax
        {
            get { return m_zeroKeepTimerMax; }
            set
            {
                m_zeroKeepTimerMax = value;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_max"></param>
        public void Initialize(float _max)
        {
            // Sets both t and max to _max, making the value full, without going through the t
            // setter's timer logic.
            innerSetter(_max, _max);
        }

        /// <summary>
        /// ゼロ判定
        /// </summary>
        /// <returns></returns>
        public bool IsZero()
        {
            if (m_t <= 0) { return true; }
            else { return false; }
        }

        /// <summary>
        /// 満タン判定
        /// </summary>
        /// <returns></returns>
        public bool IsFull()
        {
            if (m_t >= m_max) { return true; }
            else { return false; }
        }

        /// <summary>
        /// 満タンにする
        /// </summary>
        public void Full()
        {
            // Goes through the t setter, so clamping and change notification apply. An increase
            // never restarts the delay.
            this.t = m_max;
        }

        /// <summary>
        /// ゼロにする
        /// </summary>
        public void Zero()
        {
            this.t = 0.0f;
        }

        /// <summary>
        /// 内部のメンバーセット関数
        /// 値に変更があったらデリゲート呼び出し
        /// </summary>
        /// <param name="_t"></param>
        /// <param name="_max"></param>
        private void innerSetter(float _t, float _max)
        {
            // The callback fires only when t or max actually differs, and it receives the new
            // values.
            if (_t != m_t || _max != m_max)
            {
                m_t = _t;
                m_max = _max;

                if (m_onValueChange != null)
                {
                    m_onValueChange(m_t, m_max);
                }
            }
        }

        //================================================
        /// <summary>
        /// @brief ゼロパラメータの計測状態初期化
        /// </summary>
        public void zeroKeepTimerInitialize()
        {
            // 計測状態初期化
            m_zeroKeepTimer = 0;
        }


        /// <summary>
        /// When not at zero, the delay timer fills toward recoveryLockTimerMax, and once it is full
        /// recoveryPerSec is added to m_t on every call, clamped to max. That addition writes m_t
        /// directly, so it skips both innerSetter's callback and the t setter's timer resets. For
        /// example, with a one-second delay and steps of 0.1, regeneration resumes ten calls after
        /// a drop.
        /// </summary>
        public void RecoveryUpdate(float deltaTime, float recoveryPerSec)
        {
            // At zero, the zero timer replaces regeneration, and clamping lets the timer equal
            // zeroKeepTimerMax exactly, which the equality test relies on. With the default of 15
            // and steps of 0.1, the value stays at 0 for about 150 calls and is then refilled in
            // one step. The delay timer is then set to its maximum, so regeneration is immediately
            // active afterwards.
            if (IsZero() == true)
            {
                // ゼロ計測中
                m_zeroKeepTimer = Mathf.Clamp(m_zeroKeepTimer + deltaTime, 0, m_zeroKeepTimerMax);

                // ゼロパラメータだったら最大値を強制的に設定して満タンに
                if (m_zeroKeepTimer == m_zeroKeepTimerMax)
                {
                    // 体力回復
                    Full();

                    // ディレイ更新
                    m_recoveryLockTimer = m_recoveryLockTimerMax;
                }

                // ここから処理しない
                return;
            }


            // ディレイ待ち
            m_recoveryLockTimer = Mathf.Clamp(m_recoveryLockTimer + deltaTime, 0.0f, m_recoveryLockTimerMax);

            // ディレイここまで
            if (m_recoveryLockTimer == m_recoveryLockTimerMax)
            {
                // 指定の速度
                m_t = Mathf.Clamp(m_t + recoveryPerSec, 0.0f, m_max);
            }
        }

        #region Paramater

        // 本体
        [SerializeField]
        private float m_t;

        // 最大値
        [SerializeField]
        private float m_max;

        // 回復関係
        private System.Action<float, float> m_onValueChange; // 内部で使用している関数ポインタ

        // 回復ロックタイマー関係
        private float m_recoveryLockTimer;
        /// <summary>
        /// The delay counts up from 0 after a decrease, and regeneration is active only while it
        /// equals this maximum.
        /// </summary>
        private float m_recoveryLockTimerMax;

        // ゼロ時の強制回復に使用する時間計測
        private float m_zeroKeepTimer;
        private float m_zeroKeepTimerMax;
        #endregion
    };
}
