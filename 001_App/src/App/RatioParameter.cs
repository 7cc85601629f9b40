/*
 * Holds a value with a maximum for gauges, timers and accumulators. Every write goes through one
 * setter, which applies an optional floor expressed as a ratio of max and calls the change
 * callback only when the value or max actually changes.
 */
using UnityEngine;

namespace App
{
	/// <summary>
	/// 比率集計をしたいときに使うシリアライズ用パラメータ
	/// </summary>
	[System.Serializable]
	public class RatioParameter
	{
		[SerializeField] private float m_t;
		[SerializeField] private float m_max;
		/// <summary>
		/// -1 means no floor; any other value is a floor ratio.
		/// </summary>
		[SerializeField] private float m_limitRatio;
		public RatioParameter()
		{
			// m_limitRatio is still 0 here, so the floor check runs with a floor of 0 and changes
			// nothing.
			innerSetter(1.0f, 1.0f);
			ClearRatioLimit();
		}
		public RatioParameter(float t, float max)
		{
			innerSetter(t, max);
			ClearRatioLimit();
		}

		// 値が変わったら呼ばれるコールバックをセットする
		public void SetValueChangeCallback(System.Action<float, float> valueChange)
		{
			m_onValueChange = valueChange;
		}

		public float t
		{
			get => m_t;
			set
			{
                // Clamped to 0 to max before the floor applies: with max 100, setting 120 stores
                // 100.
                innerSetter(Mathf.Clamp(value, 0.0f, m_max), m_max);
            }
		}

		public float max
		{
			get => m_max;
			set
			{
                // The value is not clamped again, so lowering max below t leaves t above it.
                innerSetter(m_t, value);
            }
		}

		public float ratio
		{
			// Value over max: 30 of 120 gives 0.25.
			get => m_t / m_max;
		}

		public void Initialize(float _max)
        {
            innerSetter(_max, _max);
        }

		public bool IsZero()
		{
			if(m_t <= 0.0f)
			{
				return true;
			}
			return false;
		}

        public bool IsFull()
        {
            if (m_t >= m_max)
			{
				return true;
			}
            return false;
        }

		public void Full()
        {
            innerSetter(m_max, m_max);
        }

        public void Zero()
		{
            innerSetter(0.0f, m_max);
        }

		// 最小値を制限できます（無敵状態中の被ダメージ計算で使いたい）
		public void SetRatioLimit(float limitRatio)
		{
			m_limitRatio = limitRatio;
        }

        /// <summary>
        /// 最小値を制限できます（無敵状態中の被ダメージ計算で使いたい
		/// 最小値1.0HP なので無敵状態中は「HPを０にしてゲームオーバー」を避けられます
        /// </summary>
		public void SetRatioLimitTo1HP()
        {
			// Max 200 gives 0.005, a floor of exactly 1.
			float limitRatio = MathUtils.DivideByZeroSafe(1.0f, this.max);
			this.SetRatioLimit(limitRatio);
		}

		public float GetRatioLimit()
        {
            return m_limitRatio;
        }

		// 最小値制限を解除したい
		public void ClearRatioLimit()
		{
			m_limitRatio = -1.0f;
		}

		// パラメータ設定時に最小値制限をかけるかどうか
		public bool IsRatioLimit()
		{
			// Compares the current ratio with the stored limit ratio.
			if( ratio <= m_limitRatio)
			{
				return true;
			}
			return false;
		}

		// 制限モードが有効か
		public bool IsExecRatioLimit()
		{
			if(m_limitRatio != -1.0f)
			{
				return true;
			}
			return false;
		}

		// 一気に値を設定したいときに
        void innerSetter(float _t, float _max)
		{
			// Returns without calling the callback when neither value nor max changes.
			if((m_t != _t)
				||(m_max != _max))
            {
				m_max = _max;
				if (this.IsExecRatioLimit())
				{
					m_t = _t;
					// With limit 0.005 and max 200, any value below 1 is raised to 1.
					if (m_t < (m_limitRatio * m_max))
					{
						m_t = m_limitRatio * m_max;
					}
				}
				else
				{
					m_t = _t;
				}
				m_onValueChange?.Invoke(m_t, m_max);
            }
        }

		// 値が変化した時に呼ばれるコールバック関数パラメータ
		private System.Action<float, float> m_onValueChange = null;
	}
}
