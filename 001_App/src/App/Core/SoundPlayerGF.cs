/*
 * Creates a sound player once boot loading finishes, then forwards sound-effect, sheet-loading,
 * snapshot and BGM requests to it. Entry starts an async setup that waits for
 * PersistentUIControllerGF.IsBootMinimalLoadComplete, builds a "SoundPlayer" GameObject under the
 * game frame, checks once per Update until the component reports IsSetUp, and then calls SetReady.
 * While no player exists, most wrappers return null, false, 0 or NONE instead of forwarding. The
 * sheet load, unload and check methods have no such guard, so they need setup to have reached the
 * component creation. Play calls are also refused while the player is loading, and sound-effect
 * plays are refused while the static EnableSERequests flag is off.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.Core
{
    public sealed class SoundPlayerGF : CartridgeBase<SoundPlayerGF>
    {
        // MEMO: SE一斉停止時にガードをかける為
        private static bool s_bEnableSERequests = true;
        
        /// <summary>
        /// Null until SetUpTask adds the component. The null checks throughout the class cover that
        /// window.
        /// </summary>
        private SoundPlayer m_soundPlayer;
        
        // ==========================================================================

        public override void Entry(GameFrame _gameFrame)
        {
            // Entry returns at once. Other code learns that setup is complete only when SetUpTask
            // later calls SetReady.
            SetUpTask(_gameFrame, GameFrame.appCoreCancelToken).Forget();
        }

        private async UniTaskVoid SetUpTask(GameFrame _gameFrame, CancellationToken _ctoken)
        {
            // The condition is checked once per Update frame, so creating the player waits for the
            // minimal boot load.
            await UniTask.WaitUntil(
                () => PersistentUIControllerGF.IsBootMinimalLoadComplete,
                PlayerLoopTiming.Update);
            
            // サウンドプレイヤーの生成
            var go = new GameObject(name: "SoundPlayer");
            // The field is assigned here, before IsSetUp becomes true, so from this point the
            // null-guarded wrappers already forward calls to a player that may still be setting
            // up.
            m_soundPlayer = go.AddComponent<SoundPlayer>();
            go.transform.SetParent(_gameFrame.transform);
            
            // セットアップ完了待ち
            while (!m_soundPlayer.IsSetUp)
            {
                // A zero-frame delay yields until the next Update, so the loop checks IsSetUp once
                // per frame instead of blocking the main thread.
                await UniTask.DelayFrame(delayFrameCount: 0, PlayerLoopTiming.Update);
            }
            
            // Reached only after the player reports IsSetUp, so being ready implies the component
            // exists and has finished setup.
            SetReady();
        }

        /// <summary>
        /// Does nothing, so the SoundPlayer GameObject parented under the game frame is not
        /// destroyed here.
        /// </summary>
        public override void Remove()
        {
        }

        private SoundPlayer player
        {
            get => m_soundPlayer;
        }

        // ==========================================================================
        // MEMO: プレイヤーの基本機能

        private bool CannotPlay
        {
            // Treats a missing player as blocked. Play requests made during a data load therefore
            // return null rather than waiting for the load to finish.
            get      
            {
                if(null == player) return true;

                // データロード中はSEを再生しないようにする
                return player.IsLoading;
            }
        }
        
        /// <summary>
        /// No null check. Calling this before SetUpTask creates the component dereferences a null
        /// player.
        /// </summary>
        public void RequestLoadSESheets(params string[] _seSheetNameArray)
        {
            player.RequestLoadSESheets(_seSheetNameArray);
        }
        
        public void RequestLoadSESheets(params DataTableSESheet.ID[] _sheetIDArray)
        {
            player.RequestLoadSESheets(_sheetIDArray);
        }

        public bool AreSESheetsLoaded(params string[] _seSheetNameArray)
        {
            return player.AreSESheetsLoaded(_seSheetNameArray);
        }
        
        public bool AreSESheetsLoaded(params DataTableSESheet.ID[] _sheetIDArray)
        {
            return player.AreSESheetsLoaded(_sheetIDArray);
        }

        /// <summary>
        /// Unlike CannotPlay, a missing player reports false here, meaning not loading rather than
        /// blocked.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if (null == player)
                {
                    return false;
                }

                return player.IsLoading;
            }
        }

        /// <summary>
        /// Forwards without a null guard, like the other sheet methods, so it also requires the
        /// player to exist.
        /// </summary>
        public bool CheckCanUnloadSESheets(params string[] _seSheetNameArray)
        {
            return player.CheckCanUnloadSESheets(_seSheetNameArray);
        }
        
        public bool CheckCanUnloadSESheets(params DataTableSESheet.ID[] _seSheetNameArray)
        {
            return player.CheckCanUnloadSESheets(_seSheetNameArray);
        }
        
        public void RequestUnloadSESheets(params string[] _seSheetNameArray)
        {
            player.RequestUnloadSESheets(_seSheetNameArray);
        }
        
        public void RequestUnloadSESheets(params DataTableSESheet.ID[] _sheetIDArray)
        {
            player.RequestUnloadSESheets(_sheetIDArray);
        }

        /// <summary>
        /// Same precondition as the other sheet methods: the player must already be created.
        /// </summary>
        public bool CheckCanUnloadAllNonBGMSESheets()
        {
            return player.CheckCanUnloadAllNonBGMSESheets();
        }
        
        public void RequestUnloadAllNonBGMSESheets()
        {
            player.RequestUnloadAllNonBGMSESheets();
        }

        /// <summary>
        /// Silently skipped before the player exists, so a volume change requested that early is
        /// not applied by this call.
        /// </summary>
        public void RequestReflectSystemVolume()
        {
            if(null == player) return;

            player.RequestReflectSystemVolume();
        }

        // ==========================================================================
        // MEMO: SE再生系

        public static bool EnableSERequests
        {
            get => s_bEnableSERequests;
            // Any caller can flip this for the whole game. While it is false, both
            // PlaySEFromTableID overloads return null without reaching the player.
            set => s_bEnableSERequests = value;
        }
        
        public CriAtomSourceController PlaySEFromTableID(
            DataTableSE.ID _eTableId,
            bool? _bOverrideLoop = null,
            float? _fOverridePitch = null,
            DataTableSESelectorLabel.ID _eSelectorLabelID = DataTableSESelectorLabel.ID.NONE,
            LipSyncController _lipSyncController = null)
        {
            // A null return covers both refusals, a missing or loading player and disabled SE
            // requests, so callers must handle a null controller.
            if (CannotPlay) return null;
            if (!EnableSERequests) return null;
            
            // Passes no position. The overload below forwards the caller's Vector3 instead, and
            // the other arguments are identical.
            return player.PlaySEFromTableID(_eTableId, _vPos: null, _bOverrideLoop, _fOverridePitch, _eSelectorLabelID, _lipSyncController);
        }
        
        public CriAtomSourceController PlaySEFromTableID(
            DataTableSE.ID _eTableId,
            Vector3 _vPos,
            bool? _bOverrideLoop = null,
            float? _fOverridePitch = null,
            DataTableSESelectorLabel.ID _eSelectorLabelID = DataTableSESelectorLabel.ID.NONE,
            LipSyncController _lipSyncController = null)
        {
            // Same two gates as the overload without a position, in the same order.
            if (CannotPlay) return null;
            if (!EnableSERequests) return null;
            
            return player.PlaySEFromTableID(_eTableId, _vPos: _vPos, _bOverrideLoop, _fOverridePitch, _eSelectorLabelID, _lipSyncController);
        }

        public void StopSEFromTableID(DataTableSE.ID _eTableId)
        {
            // Stopping and the pause queries below only need the player to exist. They are not
            // blocked by loading or by EnableSERequests.
            if(null == player) return;

            player.StopSEFromTableID(_eTableId);
        }

        public void StopAllSE() 
        {
            if(null == player) return;

            player.StopAllSE();
        }
        
        public bool IsPlayingSEFromTableID(DataTableSE.ID _eTableId)
        {
            if(null == player) return false;

            return player.IsPlayingSEFromTableID(_eTableId);
        }

        public bool IsSEPausedFromTableID(DataTableSE.ID _eTableId)
        {
            if(null == player) return false;

            return player.IsSEPausedFromTableID(_eTableId);
        }
        
        public void SetSEPausedFromTableID(DataTableSE.ID _eTableId, bool _bIsPaused)
        {
            if(null == player) return;

            player.SetSEPausedFromTableID(_eTableId, _bIsPaused);
        }

        public void RequestTransitionToSnapshot(DataTableSESnapshot.ID _eSnapshotID, float _fTransitionDurationSecs)
        {
            // Snapshot requests are dropped, not queued, when no player exists yet.
            if(null == player) return;

            player.RequestTransitionToSnapshot(_eSnapshotID, _fTransitionDurationSecs);
        }

        public void RequestChangeSnapshotInstant(DataTableSESnapshot.ID _eSnapshotID)
        {
            if(null == player) return;

            player.RequestChangeSnapshotInstant(_eSnapshotID);
        }
        
        public void RequestChangeSelectorLabel(DataTableSESelectorLabel.ID _eSelectorLabelID)
        {
            if(null == player) return;

            player.RequestChangeSelectorLabel(_eSelectorLabelID);
        }

        public void RequestClearSelectorLabels()
        {
            if(null == player) return;

            player.RequestClearSelectorLabels();
        }

        // ==========================================================================
        // MEMO: BGM再生系

        public CriAtomSourceController PlayBGMFromTableID(DataTableBGM.ID _eTableId, bool? _bOverrideLoop = null, float? _fOverridePitch = null)
        {
            // BGM is gated only by CannotPlay. EnableSERequests does not apply here.
            if (CannotPlay) return null;
            
            return player.PlayBGMFromTableID(_eTableId, _bOverrideLoop, _fOverridePitch);
        }

        public CriAtomSourceController PlayBGMFromTableIDIfNotPlaying(DataTableBGM.ID _eTableId, bool? _bOverrideLoop = null, float? _fOverridePitch = null)
        {
            if (CannotPlay) return null;
            // Returns null both when the BGM is already playing and when playback is blocked.
            // GetPlayingBGMFromTableID can fetch the controller that is already running.
            if (IsPlayingBGMFromTableID(_eTableId)) return null;
            
            return player.PlayBGMFromTableID(_eTableId, _bOverrideLoop, _fOverridePitch);
        }

        public CriAtomSourceController GetPlayingBGMFromTableID(DataTableBGM.ID _eTableId)
        {
            if(null == player) return null;

            return player.GetPlayingBGMFromTableID(_eTableId);
        }

        public float GetBGMDynamicVolume(DataTableBGM.ID _eTableId)
        {
            // default for float is 0, so a missing player reads as zero dynamic volume.
            if(null == player) return default;

            return player.GetBGMDynamicVolume(_eTableId);
        }

        public float GetBGMDynamicVolumeFraction(DataTableBGM.ID _eTableId)
        {
            if(null == player) return default;

            return player.GetBGMDynamicVolumeFraction(_eTableId);
        }

        public void SetBGMDynamicVolume(DataTableBGM.ID _eTableId, float _fDynamicVolume)
        {
            if(null == player) return;

            player.SetBGMDynamicVolume(_eTableId, _fDynamicVolume);
        }

        public bool IsPlayingBGMFromTableID(DataTableBGM.ID _eTableId)
        {
            if(null == player) return false;

            return player.IsPlayingBGMFromTableID(_eTableId);
        }

        public bool IsPlayingMostRecentlyStartedBGM()
        {
            if(null == player) return false;

            return player.IsPlayingMostRecentlyStartedBGM();
        }

        public DataTableBGM.ID MostRecentlyStartedBGMID
        {
            get
            {
                // NONE doubles as the answer when no player exists yet.
                if(null == player) return DataTableBGM.ID.NONE;

                return player.MostRecentlyStartedBGMID;
            }
        }
        public bool IsFadeOutNextBGM() 
        {
            if(null == player) return false;
            
            // True when the player holds a queued follow-up BGM id other than NONE, that is, a
            // fade-out was requested with a next BGM.
            return DataTableBGM.ID.NONE != player.eFadeOutNextBGMID;
        }

        public void StopBGMFromTableID(DataTableBGM.ID _eTableId)
        {
            if(null == player) return;

            // Always passes true as the player's second argument, so callers of this wrapper
            // cannot choose another value.
            player.StopBGMFromTableID(_eTableId, true);
        }

        public void StopAllBGM()
        {
            if(null == player) return;

            player.StopAllBGM();
        }

        /// <summary>
        /// With the defaults NONE and 0, the fade-out queues no following BGM and no wait.
        /// </summary>
        public void RequestFadeOutBGM(DataTableBGM.ID _eTargetBGMID, float _fFadeOutDurationSecs, DataTableBGM.ID _eNextBGMID = DataTableBGM.ID.NONE, float _fNextWaitDurationSecs = 0.0f)
        {
            if(null == player) return;

            player.RequestFadeOutBGM(_eTargetBGMID, _fFadeOutDurationSecs, _eNextBGMID, _fNextWaitDurationSecs);
        }
        
        /// <summary>
        /// Unlike RequestFadeOutBGM, the next BGM id has no default here, and the target is
        /// whichever BGM the player last started.
        /// </summary>
        public void RequestFadeMostRecentlyStartedBGMIntoNextBGM(float _fFadeOutDurationSecs, DataTableBGM.ID _eNextBGMID, float _fNextWaitDurationSecs = 0.0f)
        {
            if(null == player) return;

            player.RequestFadeMostRecentlyStartedBGMIntoNextBGM(_fFadeOutDurationSecs, _eNextBGMID, _fNextWaitDurationSecs);
        }

        public bool IsFadingOutBGM(DataTableBGM.ID _eTableId)
        {
            if(null == player) return false;

            return player.IsFadingOutBGM(_eTableId);
        }

        public void RequestEndAutoFollowAll()
        {
            // Like the other requests, this is ignored rather than deferred when the player has
            // not been created.
            if(null == player) return;

            player.RequestEndAutoFollowAll();
        }
    }
}
