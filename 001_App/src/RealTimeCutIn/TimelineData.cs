/*
 * Loads a timeline data prefab as an Addressables asset, without instantiating it, and exposes its
 * RealTimeCutInTimelineDataContainer. IsReady becomes true only when both the asset and the
 * component are found, and Release drops them and clears IsReady.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RealTimeCutIn
{
    /// <summary>
    /// リアルタイムカットインのタイムラインをDataコンテナにして保持する。
    /// </summary>
    internal class TimelineData : RuntimeDataBase
    {
        /// <summary>
        /// ランタイムでロードしたオブジェクト。
        /// </summary>
        private GameObject m_obj;

        /// <summary>
        /// 再生に使用するデータコンテナ。
        /// </summary>
        private RealTimeCutInTimelineDataContainer m_container;

        /// <summary>
        /// データコンテナ。（読み取り専用）
        /// </summary>
        public RealTimeCutInTimelineDataContainer Container { get => m_container; }

        /// <summary>
        /// セットアップ処理。
        /// </summary>
        public async UniTaskVoid SetupAsync(string addr)
        {
            // Releasing first lets the same object be set up again for another address.
            Release();

            // バイナリのロード
            m_obj = await Addressables.LoadAssetAsync<GameObject>(addr);
            if (m_obj == null) return;

            m_container = m_obj.GetComponent<RealTimeCutInTimelineDataContainer>();
            // A prefab without the container component leaves IsReady false while m_obj stays
            // loaded.
            if (m_container == null) return;

            this.IsReady = true;
        }

        /// <summary>
        /// リリース。
        /// </summary>
        public override void Release()
        {
            m_container = null;

            CutinUtils.Utils.Release(ref m_obj);

            IsReady = false;
        }
    }
}   // RealTimeCutIn
