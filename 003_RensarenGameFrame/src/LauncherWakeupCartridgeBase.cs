/*
 * Base for wake-up cartridges that register themselves with the Launcher on the same object during
 * Awake; OnDestroy is an empty virtual hook for subclasses.
 */
using UnityEngine;


namespace Rensaren.GameFrame
{
    /// <summary>
    /// ウェイクアップLauncherカートリッジ
    /// </summary>
    [RequireComponent(typeof(Launcher))]
    public abstract class LauncherWakeupCartridgeBase<T> : MonoBehaviour, ILauncherWakeupCartridgeBase where T : ILauncherWakeupCartridgeBase
    {
        /// <summary>
        /// Launcher
        /// </summary>
        [SerializeField]
        protected ILauncher m_launcher;

        //--------------------------------------------------------
        /**
         * 起動時処理
         */
        protected virtual void Awake()
        {
            // Launcher取得
            if (m_launcher == null)
            {
                // Registration sits inside the null check, so a cartridge whose launcher field is
                // already set is not registered here.
                m_launcher = GetComponent<Launcher>();
                // カートリッジ登録
                m_launcher.RegisterWakeupCartridge<LauncherWakeupCartridgeBase<T>>(this);
            }
        }

        //--------------------------------------------------------
        /**
         * 終了処理
         */
        protected virtual void OnDestroy()
        {
        }

        bool ILauncherWakeupCartridgeBase.isActiveAndEnabled => isActiveAndEnabled;
    }
}
