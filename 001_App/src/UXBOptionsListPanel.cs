/*
 * Options list panel that includes the controller force-feedback element and leaves out the BGM
 * change elements. Create(master) stores the root UI controller, whose key sprites are refreshed
 * when the panel closes with changed key data. RequestSetInitialContentTypeIsGame raises a flag
 * only for the length of SetInitialContentTypeIsGame, so the base class refreshes the help bar
 * profile during that call alone. Async initialization creates the screen title and finishes only
 * once the title reports that it is created.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using UnityEngine;


public sealed class UXBOptionsListPanel : UXBaseOptionsListPanel
{
    #region Private Fields

    [SerializeField] private UXScreenTitle m_screenTitle;

    private bool m_bShouldRefreshHelpBarProfileOnSetContentType = false;
    private UXBRootUIController m_master;

    #endregion

    #region UXBaseOptionsListPanel

    protected override bool IncludeControllerForceFeedbackElement
    {
        get
        {
            return true;
        }
    }

    protected override bool IncludeChangeBGMOptionElements
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// The flag is cleared straight after the call, so content-type changes made anywhere else
    /// leave the help bar profile untouched.
    /// </summary>
    public void RequestSetInitialContentTypeIsGame(bool _bIsGame)
    {
        m_bShouldRefreshHelpBarProfileOnSetContentType = true;
        SetInitialContentTypeIsGame(_bIsGame);
        m_bShouldRefreshHelpBarProfileOnSetContentType = false;
    }

    protected override bool ShouldRefreshHelpBarProfileOnSetContentType
    {
        get
        {
            return m_bShouldRefreshHelpBarProfileOnSetContentType;
        }
    }

    protected override void DoOnCloseCompletedWithKeyDataDirty()
    {
        base.DoOnCloseCompletedWithKeyDataDirty();
        // Uses the stored master, so Create(UXBRootUIController) must have run before the panel
        // closes.
        m_master.RequestKeySpriteRefresh();
    }

    #endregion

    #region UI Base

    public void Create(UXBRootUIController _master)
    {
        m_master = _master;
        Create();
    }

    protected override Func<CancellationToken, UniTask> AsyncInitFunc
    {
        get
        {
            return AsyncInit;
        }
    }

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        m_screenTitle.Create();
        await UniTask.WaitUntil(() => m_screenTitle.IsCreated);
    }

    #endregion

    #region Destructor/Dispose

    protected override void DoDispose()
    {
        if (null != m_screenTitle)
        {
            m_screenTitle.Dispose();
            m_screenTitle = null;
        }
        
        m_master = null;

        base.DoDispose();
    }

    #endregion
}
