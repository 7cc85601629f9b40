/// <summary>
/// Panel that preloads sprites for a serialized list of supported screen title IDs and applies them
/// to its child UXScreenTitle on request. The async init waits for the DataTable cartridge, creates
/// the child title and waits until it is created. It then builds an asset manager each for the
/// icon, belt and localized title sprites, limited to the supported IDs, and waits until all three
/// report initialized. SetScreenTitleID reads from those managers, so it needs that init to have
/// finished, and it remembers the last accepted ID so that relocalization can apply it again.
/// </summary>
public sealed class UXScreenTitlePanel: UXSlavePanel, IUXRelocalizable // 章タイトルのユーティリティパネルのつもり
{
    [UnityEngine.SerializeField]
    private App.DataTableScreenTitle.ID[] m_supportedScreenTitleIDArray;   //ここのItem0を前提にする

    [UnityEngine.SerializeField]
    private UXScreenTitle m_screenTitle;

    /// <summary>
    /// Starts at NONE. A reapply before any accepted SetScreenTitleID passes NONE, which is applied
    /// only if NONE is in the supported array and is otherwise logged and ignored.
    /// </summary>
    private App.DataTableScreenTitle.ID m_eCachedScreenTitleID = App.DataTableScreenTitle.ID.NONE;

    // | For content management |
    private DataTableAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID> m_iconSpriteManager = null;
    private DataTableAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID> m_beltSpriteManager = null;
    private DataTableLocalizedAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID> m_titleSpriteManager = null;

    // | IUXRelocalizable |
    public async Cysharp.Threading.Tasks.UniTask RequestRelocalize(System.Threading.CancellationToken _cancellationToken) {
        // Only the title sprite manager is relocalized, and then the cached ID is pushed to the
        // child again.
        await m_titleSpriteManager.RequestRelocalize(_cancellationToken);
        ReapplyScreenTitleID();     // ★おそらく効かないけど一応
    }

    public void SetScreenTitleID(App.DataTableScreenTitle.ID _eScreenTitleID)
    {
        // An ID outside the supported array is logged and leaves both the child's sprites and the
        // cached ID unchanged.
        if (false == System.Linq.Enumerable.Contains(m_supportedScreenTitleIDArray, _eScreenTitleID))
        {
            UnityEngine.Debug.LogError($"Unsupported _eScreenTitleID: {_eScreenTitleID}!"); return;
        }

        m_screenTitle.SetSpritesManual
        (
            m_iconSpriteManager.GetAsset(_eScreenTitleID),
            m_beltSpriteManager.GetAsset(_eScreenTitleID),
            m_titleSpriteManager.GetAsset(_eScreenTitleID)
        );

        // The ID is cached only after its sprites are applied, so it always holds the last
        // accepted ID.
        m_eCachedScreenTitleID = _eScreenTitleID;
    }

    private void ReapplyScreenTitleID()
    {
        SetScreenTitleID(m_eCachedScreenTitleID);
    }

    // | UXSlavePanel |
    protected override System.Func<System.Threading.CancellationToken, Cysharp.Threading.Tasks.UniTask> AsyncInitFunc => AsyncInit;
    private async Cysharp.Threading.Tasks.UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
    {
        // DataTableの有効性の判定や可否
        System.Func<bool> checkIfActive = () => { return Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing; };
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(checkIfActive);
        App.Core.DataTable dataTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance;
        App.DataTableScreenTitle screenTitleTable = dataTable.GetTable<App.DataTableScreenTitle>();

        m_screenTitle.Create();
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { return m_screenTitle.IsCreated; });

        // All three managers share this predicate, and it reads the serialized array each time it
        // runs.
        System.Func<App.DataTableScreenTitle.ID, bool> isSupportedID = (App.DataTableScreenTitle.ID _eID) => { return System.Linq.Enumerable.Contains(m_supportedScreenTitleIDArray, _eID); };

        // Each manager gets a lambda that maps an ID to its own address in the screen title table
        // captured above.
        m_iconSpriteManager = new DataTableAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID>(
            isSupportedID,
            (App.DataTableScreenTitle.ID _eID) => { return screenTitleTable.Data(_eID).iconAssetAddress; }
        );
        m_beltSpriteManager = new DataTableAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID>(
            isSupportedID,
            (App.DataTableScreenTitle.ID _eID) => { return screenTitleTable.Data(_eID).beltAssetAddress; }
        );
        m_titleSpriteManager = new DataTableLocalizedAssetManager<UnityEngine.Sprite, App.DataTableScreenTitle.ID>(
            isSupportedID,
            (App.DataTableScreenTitle.ID _eID) => { return (App.DataTableLocalizedAsset.ID)screenTitleTable.Data(_eID).textLocalizedAssetID; }
        );

        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { return m_iconSpriteManager.IsAsyncInit; });
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { return m_beltSpriteManager.IsAsyncInit; });
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { return m_titleSpriteManager.IsAsyncInit; });
    }
    protected override void DoDispose()
    {
        base.DoDispose();

        // The array is cleared first. The child and each manager are disposed only if present, so
        // disposing before the async init has built the managers just skips them.
        m_supportedScreenTitleIDArray = null;

        if(null != m_screenTitle)
        {
            m_screenTitle.Dispose();
            m_screenTitle = null;
        }

        if(null != m_iconSpriteManager)
        {
            m_iconSpriteManager.Dispose();
            m_iconSpriteManager = null;
        }

        if (null != m_beltSpriteManager)
        {
            m_beltSpriteManager.Dispose();
            m_beltSpriteManager = null;
        }

        if (null != m_titleSpriteManager)
        {
            m_titleSpriteManager.Dispose();
            m_titleSpriteManager = null;
        }
    }

}
