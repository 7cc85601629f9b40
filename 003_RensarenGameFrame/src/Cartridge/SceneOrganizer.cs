/*
 * Switches the main chapter scene and tracks additive sub scenes through Addressables. Update
 * picks up a request made by RequestChapterScene or RequestChapterSceneFromName and starts
 * SceneChange while no switch is running. SceneChange announces the change on onSceneChange,
 * unloads every sub scene recorded by LoadSubScene and waits for them. It then loads the requested
 * chapter in Single mode and stores it as the active scene. m_isChanging brackets that sequence,
 * so a request arriving meanwhile waits for the next switch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UniRx;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// シーンの管理
    /// </summary>
    [Serializable]
    public class SceneOrganizer : CartridgeBase<SceneOrganizer>
    {
        #region classes and structs

        #endregion classes and structs

        #region Property

        /// <summary>
        /// シーンが切り替わった時のイベント
        /// </summary>
        public IObservable<Unit> onSceneChange { get { return m_sceneChange; } }
        #endregion Property

        #region DATA

        /// <summary>
        /// Fires at the start of each switch, before any scene is unloaded.
        /// </summary>
        Subject<Unit> m_sceneChange = new Subject<Unit>();

        SceneInstance m_active;                                     // アクティブシーン
        readonly List<SceneInstance> m_subScenes = new List<SceneInstance>();       // 追加シーン群

        AssetReference m_requestChapter;                               // リクエストしてあるチャプター
        bool m_isChanging;                                             // シーン切り替え中
        ChapterScenes m_chapterScenes;
        #endregion DATA

        #region CartridgeBase

        public override void Entry(GameFrame gameFrame)
        {
            gameFrame.entryPoints.onUpdate.Subscribe(deltaTime => Update(deltaTime));

            m_chapterScenes = gameFrame.setting.chapterScenes;

            SetReady();
        }

        public override void Remove()
        {
        }
        #endregion CartridgeBase

        #region Public Methods

        /// <summary>
        /// 切り替え先を予約する（setting参照）
        /// </summary>
        public void RequestChapterScene(AssetReference ar)
        {
            // This only stores the request; the switch happens on the next Update tick with no
            // switch running, and a later call before then replaces it.
            m_requestChapter = ar;
        }

        /// <summary>
        /// Nameからの切り替え
        /// </summary>
        /// <param name="chapterName"></param>
        public void RequestChapterSceneFromName(string chapterName)
        {
            var tgtchapter = GetChapterAssetReferenceFromName(chapterName);
            RequestChapterScene(tgtchapter);
        }

        /// <summary>
        /// チャプターネームからアセットリファレンスを取得
        /// </summary>
        /// <param name="chapterName"></param>
        /// <returns></returns>
        public AssetReference GetChapterAssetReferenceFromName(string chapterName)
        {
            return m_chapterScenes.GetFromName(chapterName);
        }

        /// <summary>
        /// サブシーンのロード
        /// </summary>
        /// <param name="subScene"></param>
        /// <param name="Completed"></param>
        public void LoadSubScene(AssetReference subScene, Action<AsyncOperationHandle<SceneInstance>> Completed = null)
        {
            // Additive mode keeps the current chapter loaded; the scene joins m_subScenes only in
            // the Completed callback, so SceneChange unloads only sub scenes whose load has
            // finished.
            Addressables.LoadSceneAsync(subScene, UnityEngine.SceneManagement.LoadSceneMode.Additive, true, 100).Completed +=
                (handle) =>
                {
                    m_subScenes.Add(handle.Result);

                    if (Completed != null)
                    {
                        Completed.Invoke(handle);
                    }
                };
        }

        /// <summary>
        /// サブシーンの名前でのロード
        /// </summary>
        /// <param name="chapterName"></param>
        /// <param name="Completed"></param>
        public void LoadSubSceneFromName(string chapterName, Action<AsyncOperationHandle<SceneInstance>> Completed = null)
        {
            var tgtchapter = GetChapterAssetReferenceFromName(chapterName);
            LoadSubScene(tgtchapter, Completed);
        }

        /// <summary>
        /// サブシーンのアンロード
        /// </summary>
        /// <param name="scene"></param>
        public void UnloadSubScene(SceneInstance scene)
        {
            // Removing the scene from the list first keeps a later switch from unloading it a
            // second time.
            m_subScenes.Remove(scene);
            Addressables.UnloadSceneAsync(scene, true);
        }

        #endregion Public Methods

        #region Configure

        /// <summary>
        /// シーンを切り替える
        /// </summary>
        /// <param name="token"></param>
        async UniTaskVoid SceneChange(CancellationToken token)
        {
            // Taking and clearing the request before the first await means Update sees no request
            // on later ticks, while a new request made during the switch is kept for the next one.
            var requestChapter = m_requestChapter; // リクエストシーンをキャッシュ
            m_requestChapter = null;                // リクエストクリア
            // Set before any await, so Update cannot start a second switch on the same tick.
            m_isChanging = true;
            try
            {

            // シーン切り替わったイベント
            m_sceneChange.OnNext(Unit.Default);

            /// シーンの終了
            {
                // Counts pending unloads down from the number of sub scenes, so with none the wait
                // below ends at once; with two sub scenes the counter goes 2, 1, 0 as each
                // Completed callback runs.
                var sscount = m_subScenes.Count;
                foreach (var s in m_subScenes)
                {
                    var unloadHandle = Addressables.UnloadSceneAsync(s);
                    unloadHandle.Completed +=
                        (handle) =>
                        {
                            --sscount;
                        };
                }

                // サブシーン待つ
                await UniTask.WaitWhile(() => sscount != 0);
                // Cleared only after every unload has completed.
                m_subScenes.Clear();

                // チャプターを入れ替え
                var ch = Addressables.LoadSceneAsync(requestChapter, UnityEngine.SceneManagement.LoadSceneMode.Single, true, 100);
                // m_active is assigned in this callback, while the wait below polls IsDone.
                ch.Completed += (handle) =>
                {
                    m_active = handle.Result;
                };

                // チャプター待ち
                await UniTask.WaitWhile(() => !ch.IsDone);
            }

            await UniTask.DelayFrame(0);
            }
            finally
            {
                // Runs even if a step throws, so a failed switch does not block later requests.
                m_isChanging = false;
            }
        }

        void Update(float deltaTime)
        {
            // A non-null request triggers one fire-and-forget switch on this tick once no switch is running.
            if (m_requestChapter != null && !m_isChanging)
            {
                SceneChange(GameFrame.appCoreCancelToken).Forget();
            }
        }
        #endregion Configure
    }
}
