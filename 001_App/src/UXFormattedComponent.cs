/*
 * Base life cycle for UI components that are registered with a launcher. Registration hands the
 * update hooks to Entry and runs Create on initialize unless a subclass opts out. Create caches
 * references once, calls OnCreate, and then either marks the component created at once or, when
 * AsyncInitFunc is supplied, only after that task finishes. Destroying or disposing the component
 * both run DoDispose.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;

using UpdateAction = System.Action<float>;

/// <summary>
/// Base for UI components with a create, reference caching and dispose life cycle.
/// </summary>
public abstract class UXFormattedComponent : Rensaren.GameFrame.LauncherCartridgeBase<UXFormattedComponent>, IDisposable
{
    /*===========================================================================================*/
    #region Fields, Properties & Events

    private bool m_bIsCreated = default;
    public bool IsCreated => m_bIsCreated;

    private bool m_bIsInitLoading = default;
    public bool IsInitLoading => m_bIsInitLoading;

    /// <summary>
    /// Guards CacheReferences so OnCacheReferences runs at most once, whether it is reached through
    /// Create or through RequestCacheReferences.
    /// </summary>
    private bool m_bHasCachedReferences = default;

    /// <summary>
    /// Override FixedUpdateAction
    /// </summary>
    protected virtual UpdateAction FixedUpdateAction => null;

    /// <summary>
    /// Override UpdateAction
    /// </summary>
    protected virtual UpdateAction UpdateAction => null;

    /// <summary>
    /// Override LateUpdateAction
    /// </summary>
    protected virtual UpdateAction LateUpdateAction => null;

    /// <summary>
    /// Subclasses return false to defer Create until someone calls it explicitly.
    /// </summary>
    protected virtual bool RunCreateOnAwake => true;

    protected virtual Func<CancellationToken, UniTask> AsyncInitFunc => null;

    #endregion // Fields, Properties & Events

    /*===========================================================================================*/
    #region LauncherCartridgeBase Implementation

    /// <summary>
    /// Register method
    /// </summary>
    public sealed override void Register()
    {
        // The overridable update actions are read here, once at registration, so they must already
        // return their final values at that point.
        Entry(null, Initialize, null, FixedUpdateAction, null, null, null, UpdateAction, LateUpdateAction);
    }

    private void Initialize(bool fromPool)
    {
        if ( RunCreateOnAwake )
            Create();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DoDispose();
    }

    #endregion // LauncherCartridgeBase Implementation

    /*===========================================================================================*/
    #region ClassMethods & InstanceMethods

    public void Create()
    {
        // Makes Create idempotent once creation has finished.
        if ( m_bIsCreated )
            return;

        CacheReferences();
        OnCreate();

        // With an async init, IsCreated stays false and IsInitLoading stays true until the task
        // completes under the application cancel token.
        if ( null != AsyncInitFunc )
        {
            StartingTask(Rensaren.GameFrame.GameFrame.appCancelToken).Forget();
            return;
        }

        m_bIsCreated = true;
    }

    protected virtual void OnCreate()
    {
    }

    private async UniTaskVoid StartingTask(CancellationToken _cancellationToken)
    {
        m_bIsInitLoading = true;
        await AsyncInitFunc(_cancellationToken);
        m_bIsInitLoading = false;
        // Set only after the awaited init returns; if the await throws or is cancelled, both flags
        // keep their loading values.
        m_bIsCreated = true;
    }

    protected void CacheReferences()
    {
        if ( m_bHasCachedReferences )
            return;

        OnCacheReferences();
        m_bHasCachedReferences = true;
    }

    protected virtual void OnCacheReferences()
    {
    }

    public void RequestCacheReferences()
    {
        CacheReferences();
    }

    public void Dispose()
    {
        DoDispose();
    }

    protected virtual void DoDispose()
    {
    }

    #endregion // ClassMethods & InstanceMethods
}
