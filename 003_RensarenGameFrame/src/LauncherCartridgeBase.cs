/*
 * Base for MonoBehaviour cartridges that hook into a Launcher's phase streams. Awake finds the
 * Launcher, registers this cartridge and calls the subclass's Register. Entry subscribes each
 * non-null callback to its matching entry-point stream and keeps every subscription so OnDestroy
 * can dispose it. Phase callbacks run only while the component is active and enabled, and only
 * after the initialize stream has completed. CacheInitialize reruns the stored initialize callback
 * with true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Rensaren.GameFrame.Cartridge;

namespace Rensaren.GameFrame
{
    using LauncherOrganizer = Cartridge.LauncherOrganizer;

    /// <summary>
    /// Launcherカートリッジ
    /// </summary>
    [RequireComponent(typeof(Launcher))]
    public abstract class LauncherCartridgeBase<T> : MonoBehaviour, ILauncherCartridge where T : ILauncherCartridge
    {
        /// <summary>
        /// 保持配列
        /// </summary>
        private List<IDisposable> m_entryFuncDiposer = new List<IDisposable>(10);

        /// <summary>
        /// Updaterの実行状態
        /// </summary>
        private bool m_register_update;

        /// <summary>
        /// 初期化用 Action
        /// </summary>
        private Action<bool> m_initialize;

        /// <summary>
        /// Launcher
        /// </summary>
        [SerializeField] 
        protected ILauncher m_launcher;

        //--------------------------------------------------------
        /**
         * カートリッジ登録開始
         */
        public abstract void Register();

        //--------------------------------------------------------
        /**
         * Launcher コンポーネント取得
         */
        public ILauncher launcher => m_launcher;

        //--------------------------------------------------------
        /**
         * ランチャーランチャー UserEntry のLoop ポイント
         */
        public LancherEntryPoints entryPoints => launcher.entryPoints;

        //--------------------------------------------------------
        /**
         * 起動時処理
         */
        protected virtual void Awake()
        {
            // Launcher取得
            if (m_launcher == null)
            {
                // RequireComponent makes Unity keep a Launcher on this object, so GetComponent is
                // expected to find one here.
                m_launcher = GetComponent<Launcher>();
            }

            // カートリッジ登録
            m_launcher.RegisterCartridge<LauncherCartridgeBase<T>>(this);
            // カートリッジ登録開始
            Register();
        }

        //--------------------------------------------------------
        /**
         * LauncherCartridgeEntry
         * @firstTimeInitialize       : 最初のみ呼び出し
         * @initialize                : 最初とスリープからの復帰時に呼び出し
         * @preFixedUpdate            : FixedUpdate前
         * @fixedUpdate               : FixedUpdate時
         * @lateFixedUpdate           : FixedUpdate後
         * @fixedUpdateLast           : FixedUpdateの固定Tick中での最終Update
         * @preUpdate                 : Updateエントリポイント
         * @update                    : 通常のUpdate
         * @lateUpdate                : LateUpdate
         */
        protected void Entry(
            Action<Unit> firstTimeInitialize = null,
            Action<bool> initialize = null,
            Action<float> preFixedUpdate = null,
            Action<float> fixedUpdate = null,
            Action<float> lateFixedUpdate = null,
            Action<float> fixedUpdateLast = null,
            Action<float> preUpdate = null,
            Action<float> update = null,
            Action<float> lateUpdate = null)
        {
            // 最初だけ実行する初期化
            firstTimeInitialize?.Invoke(Unit.Default);
            // 初期化コールバック
            m_entryFuncDiposer.Add(entryPoints.onInitialize.Subscribe(_=>
            {
                // Whatever bool the stream pushes, the callback receives false; only
                // CacheInitialize passes true.
                initialize?.Invoke(false);
            }, _enableUpdateRegister));

            // Kept so CacheInitialize can call it again later, apart from the stream.
            m_initialize = initialize;

            // FixedUpdateの前Update
            if (preFixedUpdate != null)
            {
                // Each phase subscription is filtered by isUpdaterExec. Nothing runs until the
                // onInitialize stream completes and _enableUpdateRegister sets the flag, and
                // callbacks pause while the component is disabled.
                m_entryFuncDiposer.Add(
                    entryPoints.onPreFixedUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(preFixedUpdate)
                );
            }

            // FixedUpdateの実行
            if (fixedUpdate != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onFixedUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(fixedUpdate)
                );
            }

            // FixedUpdateの後Update
            if (lateFixedUpdate != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onLateFixedUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(lateFixedUpdate)
                );
            }

            // FixedUpdateの最終Update
            if (fixedUpdateLast != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onFixedUpdateLast
                    .Where(_ => isUpdaterExec)
                    .Subscribe(fixedUpdateLast)
                );
            }

            // UpdateFunctionRegisterのUpdate前に実行する
            if (preUpdate != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onPreUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(preUpdate)
                );
            }

            // UpdateFunctionRegisterのUpdate
            if (update != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(update)
                );
            }

            // UpdateFunctionRegisterのUpdateの後
            if (lateUpdate != null)
            {
                m_entryFuncDiposer.Add(
                    entryPoints.onLateUpdate
                    .Where(_ => isUpdaterExec)
                    .Subscribe(lateUpdate)
                );
            }


            // LauncherOrganizerが存在すれば更新を通知
            if (LauncherOrganizer.isInstancing)
            {
                // Lets an existing organizer react to this launcher's changed entry points; when
                // none is instanced, nothing is notified.
                LauncherOrganizer.Instance.EntryPointModify(launcher);
            }
        }

        //--------------------------------------------------------
        /**
         * 初期化処理
         * スリープから復帰されるため初期化処理を遅延させます
         */
        public void CacheInitialize()
        {
            // Does nothing when Entry has not been called or was given no initialize callback.
            m_initialize?.Invoke(true);
        }

        //--------------------------------------------------------
        /**
         * 終了処理
         */
        protected virtual void OnDestroy()
        {
            // Disposing each subscription detaches the callbacks from the launcher's streams
            // before the cartridge is deregistered.
            for (int i = 0; i < m_entryFuncDiposer.Count; ++i)
            {
                if (m_entryFuncDiposer[i] != null)
                    m_entryFuncDiposer[i].Dispose();
            }

            // カートリッジ登録解除
            m_launcher.DeregisterCartridge<LauncherCartridgeBase<T>>(this);
        }

        //--------------------------------------------------------
        /**
         * Updateの実行許可
         */
        private void _enableUpdateRegister()
        {
            // Reached only through the onInitialize completion callback, and nothing in this class
            // resets the flag, so updates stay allowed once enabled.
            m_register_update = true;
        }

        //--------------------------------------------------------
        /**
         * updaterの実行状態取得
         */
        private bool isUpdaterExec => isActiveAndEnabled && m_register_update;

        /// <summary>
        /// The explicit implementation forwards Unity's isActiveAndEnabled to the interface.
        /// </summary>
        bool ILauncherCartridge.isActiveAndEnabled => isActiveAndEnabled;
    }
}
