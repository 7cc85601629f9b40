using UnityEngine;

namespace RealTimeCutIn
{
    /// <summary>
    /// リアルタイムカットインのデータコンテナ。
    /// </summary>
    public abstract class RuntimeDataBase
    {
        /// <summary>
        /// 再生準備が完了しているか。
        /// </summary>
        public bool IsReady { get; protected set; }

        /// <summary>
        /// Only subclasses create instances; IsReady starts false.
        /// </summary>
        protected RuntimeDataBase()
        {
        }

        /// <summary>
        /// リリース。
        /// </summary>
        public abstract void Release();
    }
}   // RealTimeCutIn
