/*
 * Holds at most one Addressables scene, loaded additively. RequestLoadScene starts a
 * fire-and-forget load that first releases the previous scene and unused assets, waits for the new
 * handle, stores the scene and handle, optionally activates the scene, then raises
 * OnLoadCompleteEvent. IsLoading and IsReadyToActivate track progress, and GetScene answers only
 * once loading has ended. Dispose refuses while a load runs, otherwise clears listeners and
 * releases the scene.
 */
using System;
using static CommonEvents;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public sealed class SubSceneLoader : IDisposable
{
    private Scene? m_scene = null;
    private AsyncOperationHandle<SceneInstance> m_handle;
    private string m_sCachedSceneKey = string.Empty;
    private BasicEvent m_onLoadCompleteEvent = new BasicEvent();

    public Scene? GetScene()
    {
        // Logs and returns null while loading or when the last load produced no valid scene.
        if (IsLoading || !m_scene.HasValue)
        {
            // should not be null!
            Debug.LogError("m_scene not loaded!");
            return null;
        }

        return m_scene;
    }

    /// <summary>
    /// Calls Addressables.UnloadScene without waiting for it; only Dispose uses this path.
    /// </summary>
    private void UnloadSceneSynchronous()
    {
        if (m_scene.HasValue == true)
        {
            m_scene = null;
        }

        if (m_handle.IsValid())
        {
            Addressables.UnloadScene(m_handle);
        }
    }

    private async UniTask UnloadSceneAsynchronous()
    {
        if (m_scene.HasValue == true)
        {
            m_scene = null;
        }

        if (m_handle.IsValid())
        {
            await Addressables.UnloadSceneAsync(m_handle);
        }
    }

    private bool m_bIsLoading = false;
    private bool m_bIsReadyToActivate = false;

    public bool IsLoading
    {
        get { return m_bIsLoading; }
    }

    public bool IsReadyToActivate
    {
        get { return m_bIsReadyToActivate; }
    }

    public bool RequestLoadScene(string _sSceneKey, bool _bDelayActivation = false)
    {
        if (string.IsNullOrEmpty(_sSceneKey))
        {
            Debug.LogError("Empty _sSceneKey!");
            return false;
        }

        // don't need to reload
        if (_sSceneKey == m_sCachedSceneKey)
        {
            return true;
        }

        if (IsLoading)
        {
            Debug.LogError("Requested load during loading!");
            return false;
        }

        // True only means the load started; completion is signalled by OnLoadCompleteEvent, and
        // the wait can be cancelled through the app-wide token.
        AsyncLoad(_sSceneKey, Rensaren.GameFrame.GameFrame.appCancelToken, _bDelayActivation).Forget();

        return true;
    }

    private void DoStartLoadScene()
    {
        m_bIsLoading = true;
        m_bIsReadyToActivate = false;
    }

    private async UniTask DoEndLoadScene(AsyncOperationHandle<SceneInstance> _sceneHandle, bool _bDelayActivation)
    {
        m_scene = _sceneHandle.Result.Scene;

        // A failed load logs and leaves m_scene null, yet the handle is still kept and the
        // completion event still fires.
        if (!(m_scene?.IsValid() ?? false))
        {
            Debug.LogError($"Load failed at m_sCachedSceneKey: " + m_sCachedSceneKey + "!");
            m_scene = null;
        }

        m_handle = _sceneHandle;

        m_bIsReadyToActivate = true;

        // A delayed load was started with activateOnLoad false, so activation happens here, before
        // IsLoading clears and listeners run.
        if (_bDelayActivation)
        {
            await m_handle.Result.ActivateAsync();
        }

        m_bIsLoading = false;

        m_onLoadCompleteEvent.Invoke();
    }

    private async UniTask AsyncLoad(string _sSceneKey, System.Threading.CancellationToken _cancellationToken, bool _bDelayActivation)
    {
        DoStartLoadScene();

        // Releasing the old handle before loading keeps a single scene held; UnloadUnusedAssets
        // then frees assets it left behind.
        await UnloadSceneAsynchronous();
        await Resources.UnloadUnusedAssets();

        m_sCachedSceneKey = _sSceneKey;

        var sceneHandle = Addressables.LoadSceneAsync(_sSceneKey, UnityEngine.SceneManagement.LoadSceneMode.Additive, activateOnLoad: !_bDelayActivation);
        await UniTask.WaitUntil(() => sceneHandle.IsDone, cancellationToken: _cancellationToken);

        await DoEndLoadScene(sceneHandle, _bDelayActivation);
    }

    public BasicEvent OnLoadCompleteEvent
    {
        get { return m_onLoadCompleteEvent; }
    }

    public void Dispose()
    {
        if (IsLoading)
        {
            Debug.LogError("Requested Dispose during loading!");
            return;
        }
        
        // After Dispose, OnLoadCompleteEvent returns null.
        m_sCachedSceneKey = null;

        if (m_onLoadCompleteEvent != null)
        {
            m_onLoadCompleteEvent.RemoveAllListeners();
            m_onLoadCompleteEvent = null;
        }

        UnloadSceneSynchronous();
        m_scene = null;
    }
}
