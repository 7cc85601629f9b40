/*
 * A fixed-size ring buffer: once it is full, each Add overwrites the oldest slot, and
 * GetFromIndex(0) returns the newest item.
 */
namespace Rensaren.Core
{
    public class RotateBuffer<T> where T : new()
    {
        int m_current;

        int m_length;

        T[] m_buffer;

        int m_bufferMax = 30;

        public RotateBuffer(int num)
        {
            m_bufferMax = num;
            m_buffer = new T[num];
        }

        public void Add(T data)
        {
            m_buffer[m_current] = data;
            m_current++;

            m_current %= m_bufferMax;

            m_length++;
            // The length stops at capacity, while m_current keeps wrapping around.
            if (m_length >= m_bufferMax)
            {
                m_length = m_bufferMax;
            }
        }

        /// <summary>
        /// バッファの最大値を返す
        /// </summary>
        public int GetMax()
        {
            return m_bufferMax;
        }

        /// <summary>
        /// 現在のインデックスを返す
        /// </summary>
        public int GetCurrentIndex()
        {
            return m_current;
        }

        /// <summary>
        /// バッファーに入っている長さ
        /// </summary>
        public int GetLength()
        {
            return m_length;
        }

        /// <summary>
        /// 指定された追加順で取得する
        /// データがなければ既定値を返す
        /// </summary>
        public T GetFromIndex(int idx)
        {
            // Counts back from the newest item. With capacity 3, adding a, b, c, d leaves the
            // array as [d, b, c] with m_current at 1, so idx 0 gives d and idx 1 wraps -1 to 2 and
            // gives c. An idx from length up to capacity minus 1 lands on an unfilled slot holding
            // default(T).
            int ind = m_current - 1 - idx;

            if (ind < 0)
            {
                ind += m_bufferMax;
            }

            return m_buffer[ind];
        }
    }
}
