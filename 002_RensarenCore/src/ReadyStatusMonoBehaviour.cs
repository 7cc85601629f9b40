/*
 * Base MonoBehaviour holding a ready flag for IReadyStatus. The flag starts false, SetReady sets
 * it and ResetReady clears it; subclasses may override all three.
 */
using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// 事前処理を終えたか
    /// </summary>
    public abstract class ReadyStatusMonoBehaviour<T> : MonoBehaviour, IReadyStatus
    {
        public virtual bool IsReady()
        {
            return m_isReady;
        }

        public virtual void SetReady()
        {
            m_isReady = true;
        }

        public virtual void ResetReady()
        {
            m_isReady = false;
        }

        private bool	m_isReady;
    }
}
