/*
 * Game-frame cartridge that builds the app's persistent UI in a fixed start-up order and then
 * marks itself ready. Entry starts an async setup that first waits for the data table and builds
 * key-sprite and font-language controllers from it. It relocalizes early when the saved language
 * is not the default. It then creates a PersistentUIController object under the game frame and
 * waits for its loading UI and full preload before calling SetReady. The static accessors return
 * the PersistentUIController only when both the cartridge and the controller report ready, and
 * null otherwise; Remove disposes the three controllers in reverse order of creation.
 */
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System.Threading;
using UnityEngine;

namespace App.Core
{
	public sealed class PersistentUIControllerGF : CartridgeBase<PersistentUIControllerGF>
		, IUXRelocalizable		// [UX] [29026]
	{
        #region Fields

        /// <summary>
        /// Shared scratch builder exposed through WorkStringBuilder; it is created at the start of
        /// SetUpTask, so it is unset before Entry runs.
        /// </summary>
        Utf16ValueStringBuilder m_workStringBuilder;
        KeySpriteController m_keySpriteController;
        FontLanguageController m_fontLanguageController;
        PersistentUIController m_persistentUIController;

        #endregion

        #region Initialization

        /// <summary>
        /// Returns at once; setup continues in the background under the app-core cancel token, and
        /// readiness is signalled only by SetReady at its end.
        /// </summary>
        public override void Entry(GameFrame _gameFrame)
		{
			SetUpTask(_gameFrame, GameFrame.appCoreCancelToken).Forget();
        }

        async UniTaskVoid SetUpTask(GameFrame _gameFrame, CancellationToken _cancellationToken)
		{
			m_workStringBuilder = ZString.CreateStringBuilder();

            // Both controllers below are built from the data table, so they must wait for its
            // singleton to exist.
            await UniTask.WaitUntil(() => DataTable.isInstancing);
            DataTable dataTable = DataTable.Instance;

            m_keySpriteController = new KeySpriteController(dataTable);

            m_fontLanguageController = new FontLanguageController(this, dataTable);

			// The language check below reads the save data singleton, so setup also waits for that
			// instance.
			await UniTask.WaitUntil(() => SaveDataOrganizer.isInstancing);
            if (! SaveDataOrganizer.Instance.IsActiveLanguageDefault)
            {
                // NOTE: Relocalize non-default language ASAP ...
                await m_fontLanguageController.RequestRelocalize(_cancellationToken);
            }

            // Parenting the new object to the game frame's transform makes it part of the frame's
            // object hierarchy, so it is destroyed along with the frame.
            var go = new GameObject("PersistentUIController");

            m_persistentUIController = go.AddComponent<PersistentUIController>();
            go.transform.SetParent(_gameFrame.transform);

            // IsSetUp is polled after Create, before the loading UI is requested.
            m_persistentUIController.Create(this);
            await UniTask.WaitUntil(() => m_persistentUIController.IsSetUp);

            // The loading UI is loaded and awaited on its own before the rest of the preload is
            // requested.
            await m_persistentUIController.DoPreLoadLoadingUI(_cancellationToken);

            m_persistentUIController.RequestPreLoadAll();

            // If this wait is cancelled it throws, so SetReady is never reached and the cartridge
            // stays not ready.
            await UniTask.WaitUntil(() => m_persistentUIController.IsFullyLoaded, PlayerLoopTiming.Update, _cancellationToken);

            SetReady();
        }

        /// <summary>
        /// Disposes in reverse of creation order: the UI controller first, then the font and
        /// key-sprite controllers. Each field is nulled so a second Remove skips it. The UI
        /// controller check uses Unity's object truth test, which is also false for a destroyed
        /// object.
        /// </summary>
        public override void Remove()
		{
            if (m_persistentUIController)
            {
                m_persistentUIController
                    .Dispose();
                m_persistentUIController = null;
            }

            if (null != m_fontLanguageController)
            {
                m_fontLanguageController
                    .Dispose();
                m_fontLanguageController = null;
            }

            if (null != m_keySpriteController)
            {
                m_keySpriteController
                    .Dispose();
                m_keySpriteController = null;
            }

            if (m_workStringBuilder.Length > 0)
            {
                m_workStringBuilder
                    .Dispose();
            }
		}

        #endregion

        #region Properties

        public Utf16ValueStringBuilder WorkStringBuilder
        {
            get
            {
                return m_workStringBuilder;
            }
        }

        void ClearStringBuilder()
        {
            m_workStringBuilder.Clear();
        }

        public KeySpriteController KeySpriteController
        {
            get
            {
                return m_keySpriteController;
            }
        }

        public FontLanguageController FontLanguageController
        {
            get
            {
                return m_fontLanguageController;
            }
        }

        #endregion

        #region IUXRelocalizable

        public bool IsLocalizationDirty { get; set; } = false;

        /// <summary>
        /// Fonts are relocalized and awaited first, and only then is the persistent UI relocalized.
        /// </summary>
        public async UniTask RequestRelocalize(CancellationToken _cancellationToken)
        {
            await m_fontLanguageController
                .RequestRelocalize(_cancellationToken);

            await PersistentUIController
                .RequestRelocalize(_cancellationToken);
        }

        #endregion

        #region Singletons and Instance

        public PersistentUIController PersistentUIController
        {
            get
            {
                return m_persistentUIController;
            }
        }

        /// <summary>
        /// Walks the readiness chain in order: cartridge instance exists, cartridge IsReady, UI
        /// controller assigned, UI controller IsSetUp. The first failing step returns null and logs
        /// an error only when asked to.
        /// </summary>
        static PersistentUIController TryToObtainInstance(bool _bLogErrorsOnFailure)
        {
            PersistentUIControllerGF uiGF = PersistentUIControllerGF.Instance;
            if (null == uiGF)
            {
                if (_bLogErrorsOnFailure)
                {
                    Debug.LogError("Race condition: Instance not created yet!");
                }
                return null;
            }
            else if (! uiGF.IsReady())
            {
                if (_bLogErrorsOnFailure)
                {
                    Debug.LogError("Race condition: Instance IsReady() failed!");
                }
                return null;
            }

            PersistentUIController persistentUI = uiGF.m_persistentUIController;

            if (null == persistentUI)
            {
                if (_bLogErrorsOnFailure)
                {
                    Debug.LogError("Race condition: m_persistentUIController not created yet!");
                }
                return null;
            }
            else if (! persistentUI.IsSetUp)
            {
                if (_bLogErrorsOnFailure)
                {
                    Debug.LogError("Race condition: m_persistentUIController not IsSetUp!");
                }
                return null;
            }

            return uiGF.m_persistentUIController;
        }

        /// <summary>
        /// Logs an error when not ready; TryObjectInstance gives the same result silently, for
        /// polling.
        /// </summary>
        public static PersistentUIController ObjectInstance
        {
            get
            {
                return TryToObtainInstance(true);
            }
        }

        public static PersistentUIController TryObjectInstance
        {
            get
            {
                return TryToObtainInstance(false);
            }
        }

        /// <summary>
        /// Goes through the logging path, so each false result also writes an error.
        /// </summary>
        public static bool IsInstanceReady
        {
            get
            {
                return null != TryToObtainInstance(true);
            }
        }

        #endregion

        #region External wait helpers

        /// <summary>
        /// Lets other code wait for the full preload. It waits for the cartridge's IsReady,
        /// requests the preload again, then waits for IsFullyLoaded, all under the caller's token.
        /// </summary>
        public static async UniTask AwaitPreLoadAll(CancellationToken _cancellationToken)
        {
            PersistentUIControllerGF uiGF = GameFrame.GetCartridge<PersistentUIControllerGF>();
            await UniTask.WaitUntil(() => uiGF.IsReady(), PlayerLoopTiming.Update, _cancellationToken);

            var persistentUI = PersistentUIControllerGF.Instance.PersistentUIController;
            persistentUI.RequestPreLoadAll();

            await UniTask.WaitUntil(() => persistentUI.IsFullyLoaded, PlayerLoopTiming.Update, _cancellationToken);
        }

        #endregion

        #region Utility

        static bool IsChapterBoot
        {
            get
            {
                // Exact, case-sensitive comparison with the active scene's name.
                return "ChapterBoot" == GameManager.GetActiveSceneName();
            }
        }

        /// <summary>
        /// Outside the ChapterBoot scene this is always true. Inside it, the result stays false
        /// until the cartridge instance exists, its UI controller object is alive, and that
        /// controller reports its loading screen loaded.
        /// </summary>
        public static bool IsBootMinimalLoadComplete
        {
            get
            {
                if (! IsChapterBoot)
                {
                    return true;
                }
                else if (! PersistentUIControllerGF.isInstancing)
                {
                    return false;
                }

                var uiGf = PersistentUIControllerGF.Instance;
                if (! uiGf.m_persistentUIController)
                {
                    return false;
                }

                return uiGf.m_persistentUIController.IsLoadingScreenLoaded;
            }
        }

        #endregion
    }
}
