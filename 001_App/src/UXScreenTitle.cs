/*
 * Shows a screen title built from an icon, an optional belt and a localized title image, each an
 * addressable sprite image component. OnCreate creates the three image components, but only once
 * the DataTable cartridge is instancing. The async init then looks up the serialized ID in the
 * screen title table, starts every needed load and waits until each one finishes. SetSpritesManual
 * lets a caller push sprites directly, and disposal disposes the images and clears the references.
 */
using App;
public class UXScreenTitle : UXFormattedComponent // 章タイトルなどに表示するやつ
{
    // | For Setting Up |
    [UnityEngine.SerializeField]
    private App.DataTableScreenTitle.ID m_screenTitleID = App.DataTableScreenTitle.ID.NONE;

    public void SetSpritesManual(UnityEngine.Sprite _iconSprite, UnityEngine.Sprite _beltSprite, UnityEngine.Sprite _titleSprite)
    {
        m_iconImage.Sprite = _iconSprite;
        // A null belt sprite leaves the belt's current sprite in place, while the icon and title
        // are overwritten even with null.
        if (null != _beltSprite)
        { m_beltImage.Sprite = _beltSprite; }
        m_titleImage.Sprite = _titleSprite;
    }

    // | For Core Elements |
    [UnityEngine.SerializeField]
    private UXAddressableSpriteImage m_iconImage;

    [UnityEngine.SerializeField]
    private UXAddressableSpriteImage m_beltImage;
    [UnityEngine.SerializeField]
    private UXLocalizedAddressableSpriteImage m_titleImage;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_beltGameObject;    // 不使用の場合に非表示にしておく用

    /// <summary>
    /// Hides the belt's container object when the table row has no belt asset.
    /// </summary>
    private bool IsBeltActive { 
        get {
            return m_beltGameObject.activeSelf;
        } 
        set {
            m_beltGameObject.SetActive ( value );
        }
    }

    // | For Miscellaneous Settings |
    protected override bool RunCreateOnAwake => false;

    // | UXFormattedComponent |
    protected override void OnCreate()
    {
        base.OnCreate();

        // Without the DataTable cartridge, OnCreate logs and returns before creating any image, so
        // the images are never created.
        if (!Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing)
        {
            UnityEngine.Debug.LogError("DataTable is necessary!"); return;
        }

        m_iconImage.Create();
        m_beltImage.Create();
        m_titleImage.Create();
    }

    // | UXSlaveAsyncInitializableUXComponent |
    // 必須の非同期初期化
    protected override System.Func<System.Threading.CancellationToken, Cysharp.Threading.Tasks.UniTask> AsyncInitFunc => AsyncInit;
    private async Cysharp.Threading.Tasks.UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
    {
        // With NONE, no table lookup or load happens and the init completes at once.
        if (App.DataTableScreenTitle.ID.NONE == m_screenTitleID) { return; }

        App.DataTableScreenTitle titleTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableScreenTitle>();
        App.DataTableScreenTitle.DataPack dataPackOfThisChapter = titleTable.Data(m_screenTitleID);

        // The belt counts as present only when its address is not empty. An empty address hides
        // the belt object and skips both the belt's load and its wait.
        bool bHasBeltSprite = string.Empty != dataPackOfThisChapter.beltAssetAddress;
        IsBeltActive = bHasBeltSprite;

        m_iconImage.LoadSpriteAtAddress(dataPackOfThisChapter.iconAssetAddress);
        if(bHasBeltSprite)
        { 
            m_beltImage.LoadSpriteAtAddress(dataPackOfThisChapter.beltAssetAddress);
        }
        // The table's localized asset field is cast to the localized asset ID enum.
        m_titleImage.LoadLocalizedSprite((App.DataTableLocalizedAsset.ID)dataPackOfThisChapter.textLocalizedAssetID);

        // All loads start before any wait, so the three requests run together, and each IsLoading
        // is then polled in turn.
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { 
            return !m_iconImage.IsLoading; 
        });
        if(bHasBeltSprite)
        { 
            await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => {
                return !m_beltImage.IsLoading;
            });
        }
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { 
            return !m_titleImage.IsLoading; 
        });
    }
    protected override void DoDispose()
    {
        base.DoDispose();

        if (null != m_iconImage)
        {
            m_iconImage.Dispose();
            m_iconImage = null;
        }

        if (null != m_beltImage)
        {
            m_beltImage.Dispose();
            m_beltImage = null;
        }

        if (null != m_titleImage)
        {
            m_titleImage.Dispose();
            m_titleImage = null;
        }

        m_beltGameObject = null;
    }
}
