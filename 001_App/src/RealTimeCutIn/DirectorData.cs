/*
 * Loads a cut-in director prefab through Addressables, instantiates it under the world cut-in
 * root, and exposes its RealTimeCutInDirectorController once it is ready. Setup starts the load
 * and returns at once, so callers poll IsReady. SetupAsync sets IsReady only after the controller
 * is initialized, and Release clears it.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RealTimeCutIn
{
    /// <summary>
    /// リアルタイムカットインのディレクターをDataコンテナにして保持する。
    /// </summary>
    public class DirectorData : RuntimeDataBase
    {
        /// <summary>
        /// ランタイムでロードしたオブジェクト。
        /// </summary>
        private GameObject m_obj;

        /// <summary>
        /// 再生に使用するリアルタイムカットインディレクターコントローラー。
        /// </summary>
        private RealTimeCutInDirectorController m_controller;

        /// <summary>
        /// リアルタイムカットインディレクターコントローラー。（読み取り専用）
        /// </summary>
        public RealTimeCutInDirectorController Controller { get => m_controller; }

        /// <summary>
        /// セットアップ処理。
        /// </summary>
        public void Setup(string addr)
        {
            // Setup returns before the instance exists, so Controller stays null until IsReady
            // becomes true.
            SetupAsync(addr).Forget();
        }

        /// <summary>
        /// セットアップ処理。
        /// </summary>
        private async UniTaskVoid SetupAsync(string address)
        {
            // Any previous instance is released first, so calling Setup again replaces the
            // director rather than adding a second one.
            Release();

            // バイナリのロード
            m_obj = await Addressables.InstantiateAsync(address);
            // If instantiation fails, the method returns here and IsReady stays false.
            if (m_obj == null) return;
            // When WorldObjects reports isInstancing as false, one frame passes before its
            // cutinRoot is read below.
            if (CartridgeBase<WorldObjects>.isInstancing == false) await UniTask.DelayFrame(0);

            // ディレクター生成
            m_obj.name = "RealTimeCutIn_Director";
            m_obj.transform.SetParent(CartridgeBase<WorldObjects>.Instance.cutinRoot.transform);
            m_obj.SetActive(false);
            m_controller = m_obj.GetComponent<RealTimeCutInDirectorController>();
            m_controller.Initialize();

            this.IsReady = true;
        }

        /// <summary>
        /// リリース。
        /// </summary>
        public override void Release()
        {
            m_controller = null;

            CutinUtils.Utils.ReleaseInstance(ref m_obj);

            IsReady = false;
        }
    }
}   // RealTimeCutIn
