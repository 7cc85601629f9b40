/*
 * Keeps three two-component axis values, each a struct stored in a fixed array; callers write X
 * and Y through the shared array, ResetBuffer zeroes every entry, and the before and after passes
 * go to each element in index order.
 */
using System;
using UnityEngine;

namespace Rensaren.GameFrame.Cartridge
{
    public class GFCInputAxis
    {
        internal void updateBefore()
        {
            for (int i = 0; i < m_axisBuffer.Length; ++i)
            {
                m_axisBuffer[i].UpdateBefore();
            }
        }

        internal void updateAfter()
        {
            for (int i = 0; i < m_axisBuffer.Length; ++i)
            {
                m_axisBuffer[i].UpdateAfter();
            }
        }

        internal void ResetBuffer()
        {
            for (int i = 0; i < m_axisBuffer.Length; ++i)
            {
                // Indexing the array reaches the stored struct itself, so Reset changes the
                // element in place rather than a copy.
                m_axisBuffer[i].Reset();
            }
        }

        internal AxisBuffer[] axisBuffer { get { return m_axisBuffer; } }
        /// <summary>
        /// Three entries, all Vector2.zero until written.
        /// </summary>
        private AxisBuffer[] m_axisBuffer = new AxisBuffer[3];


        [Serializable]
        public struct AxisBuffer
        {
            public Vector2 status;      // 状態X,Y
            public void Reset()
            {
                status = Vector2.zero;
            }

            public void SetBufferX(float t)
            {
                status.x = t;
            }
            public void SetBufferY(float t)
            {
                status.y = t;
            }

            public void UpdateBefore()
            {
            }
            public void UpdateAfter()
            {
            }
        }
    }
}
