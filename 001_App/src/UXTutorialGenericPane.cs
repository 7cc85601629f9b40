/*
 * Fills a tutorial page pane from the tutorial page data table: a title, a detail text filled with
 * key sprite strings, and either a buffered sprite or a movie. RequestRefresh first decides which
 * page's data to use. It then writes the texts, switches the visible image object, and either
 * starts the sprite load or sets the movie ID. AsyncInit must finish before RequestRefresh or the
 * visibility properties are used, because it creates the child components and caches the two
 * GameObjects those properties toggle. DoDispose disposes the children and clears the references,
 * after which IsLoadingRefresh reports true.
 */
using Cysharp.Threading.Tasks;
using System.Threading;

using App;
using App.Core;

public sealed class UXTutorialGenericPane : UXFormattedComponent
{
    /// <summary>
    /// Both properties act on the GameObjects cached in AsyncInit. Before that those references are
    /// null, and any access throws.
    /// </summary>
    public bool IsBufferedImageActive { get { return m_bufferedImageGO.activeSelf; } set { m_bufferedImageGO.SetActive(value);} }
    public bool IsMovieImageActive { get{return m_movieImageGO.activeSelf; } set { m_movieImageGO.SetActive(value); } }

    /// <summary>
    /// Describes what branches when image request occurs.
    /// </summary>
    private enum ImageType : int
    {
        BufferedImage,
        MovieImage
    }
    /// <summary>
    /// The setter skips a value equal to the current one, so setting the type it already holds
    /// toggles nothing.
    /// </summary>
    private ImageType ActiveImageType
    {
        get { return m_eCachedActiveImageType; }
        set
        {
            if (value == m_eCachedActiveImageType)
                return;
            m_eCachedActiveImageType = value;
            ReflectActiveImageType();
        }
    }
    /// <summary>
    /// Keeps exactly one of the two image objects active for each supported type.
    /// </summary>
    private void ReflectActiveImageType()
    {
        switch (m_eCachedActiveImageType)
        {
            case ImageType.BufferedImage:
                IsBufferedImageActive = true;
                IsMovieImageActive = false;
                break;
            case ImageType.MovieImage:
                IsBufferedImageActive = false;
                IsMovieImageActive = true;
                break;
            default:
                UnityEngine.Debug.LogError($"Unsupported m_eCachedActiveImageType: {m_eCachedActiveImageType}!");
                break;
        }
    }
    
    [UnityEngine.SerializeField] private UXDataTableText m_titleText = null;
    [UnityEngine.SerializeField] private UXFormattedText m_detailText = null;

    [UnityEngine.SerializeField] private UXBufferedAddressableSpriteImage m_bufferedImage = null;
    /// <summary>
    /// Set in AsyncInit from m_bufferedImage and cleared in DoDispose.
    /// </summary>
    private UnityEngine.GameObject m_bufferedImageGO = null;

    [UnityEngine.SerializeField] private UXManaImage m_movieImage = null;
    /// <summary>
    /// Cached only after the movie image reports IsCreated.
    /// </summary>
    private UnityEngine.GameObject m_movieImageGO = null;

    /// <summary>
    /// Will instigate async operation dependent on State and current Type
    /// setting. The old sprite will be displayed until a new sprite has loaded
    /// so prior sprites will be retained if an error occurs.
    /// </summary>
    public void RequestRefresh(App.DataTableTutorialPage.ID _ePageID)
    {
        App.DataTableTutorialPage tableTutorialPage = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableTutorialPage>();

        // This first data pack is used only to test for the keyboard override; everything shown
        // comes from dataPackRefreshData.
        App.DataTableTutorialPage.DataPack dataPack = tableTutorialPage.Data(_ePageID);

        App.DataTableTutorialPage.ID eResolvedDataTablePageIDThroughOverride;
        // When the current input type is not gamepad and the page has a Steam keyboard override,
        // the override page's ID replaces the requested one, so that page's title, text and image
        // are shown instead. With a gamepad active, or with no override, the requested page is
        // shown.
        if (!Rensaren.GameFrame.CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.KeySpriteController.IsActiveInputUITypeGamePad && dataPack.HasSteamKeyboardOverride())
            eResolvedDataTablePageIDThroughOverride = (App.DataTableTutorialPage.ID)dataPack.steamOverrideID;
        else
            eResolvedDataTablePageIDThroughOverride = _ePageID;

        App.DataTableTutorialPage.DataPack dataPackRefreshData = tableTutorialPage.Data(eResolvedDataTablePageIDThroughOverride);

        // The title is assigned by text ID, while the detail text is localized here so that it can
        // be combined with key sprite strings.
        m_titleText.DataTableTextIDAsInt = dataPackRefreshData.titleTextID;

        KeySpriteController keySpriteController = Rensaren.GameFrame.CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.KeySpriteController;
        // The count sets how many key sprite strings are passed as format arguments, taken from
        // indices 0 to count - 1 in order. Counts from 0 to 7 are handled; any other count logs an
        // error and leaves the detail text as it was.
        int nContentKeyTypeCount = dataPackRefreshData.CalcTutorialPageDefaultKeyTypeCount();

        string sContentTextSource = ((App.DataTableText.ID)dataPackRefreshData.contentTextID).GetLocalizedText();
        // Negated once here and passed to every key sprite call, so a page that uses menu input
        // bindings skips the in-game controller check for all of its keys.
        bool bUseInGameControllerCheck = !dataPackRefreshData.useMenuInputBindings;
        switch (nContentKeyTypeCount)
        {
            case 0:
                // With no key arguments, the source text is set without any formatting.
                m_detailText.SetTextBasic(sContentTextSource);
                break;
            case 1:
                // For a count of 1, only index 0 is converted. Each larger case adds the next
                // index as the next argument.
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck));
                break;
            case 2:
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck));
                break;
            case 3:
                m_detailText.SetTextFormatted(                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(2), bUseInGameControllerCheck));
                break;
            case 4:
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(2), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(3), bUseInGameControllerCheck));
                break;
            case 5:
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(2), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(3), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(4), bUseInGameControllerCheck));
                break;
            case 6:
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(2), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(3), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(4), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(5), bUseInGameControllerCheck));
                break;
            case 7:
                m_detailText.SetTextFormatted(
                    sContentTextSource,
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(0), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(1), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(2), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(3), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(4), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(5), bUseInGameControllerCheck),
                    keySpriteController.GenerateKeySpriteContentText(dataPackRefreshData.GetTutorialPageDefaultKeyTypeID(6), bUseInGameControllerCheck));
                break;
            default:
                UnityEngine.Debug.LogError($"Unsupported nContentKeyTypeCount: {nContentKeyTypeCount}!");
                break;
        }

        // Setting the type toggles which image object is visible before anything is loaded. If the
        // type is unchanged, visibility is left as it is.
        ActiveImageType = dataPackRefreshData.DoesTutorialPageShowMovie() ? ImageType.MovieImage : ImageType.BufferedImage;
        switch (ActiveImageType)
        {
            case ImageType.BufferedImage:
                // The buffered image gets the page's address on every refresh, even when the type
                // did not change.
                m_bufferedImage.LoadSpriteAtAddressBuffered(dataPackRefreshData.imageAddress);
                break;
            case ImageType.MovieImage:
                // In movie mode, the hidden buffered image is told to release its sprite before
                // the movie ID is assigned.
                m_bufferedImage.RequestRelease();
                m_movieImage.TargetMovieID = (App.DataTableMovie.ID)dataPackRefreshData.movieID;
                break;
            default:
                UnityEngine.Debug.LogError($"Unsupported m_eCachedActiveImageType: {m_eCachedActiveImageType}!");
                break;
        }
    }
    /// <summary>
    /// Starts as BufferedImage. AsyncInit applies this to the objects directly, because the setter
    /// would see no change.
    /// </summary>
    ImageType m_eCachedActiveImageType = ImageType.BufferedImage;

    /// <summary>
    /// Reports true when the buffered image reference is null, as after DoDispose, or when the
    /// buffered image is active and still loading. In movie mode it returns false without checking
    /// the movie.
    /// </summary>
    public bool IsLoadingRefresh
    {
        get
        {
            if (null == m_bufferedImage)
                return true;
            if (IsBufferedImageActive)
            {
                if (m_bufferedImage.IsLoading)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Releases both images whichever one is active; a later RequestRefresh loads again.
    /// </summary>
    public void RequestImageRelease()
    {
        m_bufferedImage.RequestRelease();
        m_movieImage.RequestRelease();
    }

    //======================================================================
    // LIFECYCLE
    //======================================================================
    protected override System.Func<CancellationToken, UniTask> AsyncInitFunc
    {
        get { return AsyncInit; }
    }

    /// <summary>
    /// Children are created in order, and only the movie image is awaited. Its GameObject is cached
    /// once IsCreated turns true, which is checked each Update.
    /// </summary>
    private async UniTask AsyncInit( CancellationToken _cancellationToken )
    {
        m_titleText.Create();
        m_detailText.Create();

        // Buffered image
        m_bufferedImage.Create();
        m_bufferedImageGO = m_bufferedImage.gameObject;

        // Movie image
        m_movieImage.Create();
        await UniTask.WaitUntil( () => { return m_movieImage.IsCreated; }, PlayerLoopTiming.Update );
        m_movieImageGO = m_movieImage.gameObject;

        // Applies the cached type now that both GameObjects are cached. The property setter would
        // skip this when the type never changed.
        ReflectActiveImageType();
    }

    /// <summary>
    /// Clears each cached GameObject, then disposes and nulls each child in the reverse of creation
    /// order, skipping any that are already null, before the base disposal runs.
    /// </summary>
    protected override void DoDispose()
    {
        m_movieImageGO = null;
        if (null != m_movieImage)
        {
            m_movieImage.Dispose();
            m_movieImage = null;
        }

        m_bufferedImageGO = null;
        if (null != m_bufferedImage)
        {
            m_bufferedImage.Dispose();
            m_bufferedImage = null;
        }

        if (null != m_detailText)
        {
            m_detailText.Dispose();
            m_detailText = null;
        }

        if (null != m_titleText)
        {
            m_titleText.Dispose();
            m_titleText = null;
        }

        base.DoDispose();
    }
}
