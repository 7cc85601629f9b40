/*
 * Drives the logo slideshow scene. Async init waits for the save, game and platform singletons,
 * applies the platform default language on a first run, then picks a slideshow address, loads and
 * instantiates that prefab and creates the movie window. Once init completes the slideshow plays.
 * A small state machine in each update watches it, and when it stops playing the scene requests
 * the next chapter and moves to Loading. Advancing raises a white fader filler before the generic
 * teardown and the next chapter scene request.
 */
using CriWare;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using App.Core;
using Rensaren.GameFrame.Cartridge;

public sealed class ChapterLogos : MenuSceneController, IUXLogoSlideshowMaster
{
    //役割＝＞外部に見せる
    public UXFullscreenManaWindow ManaWindow => m_manaWindow;

    //
    //  private
    //

    //変数
    private eSceneState m_eSceneState = eSceneState.Slideshow;
    private UXLogoSlideshowController m_logoSlideshow = null;
    private SingleAssetLoader<GameObject> m_logoSlideshowLoader = null;

    //参照
    [SerializeField] private UXFullscreenManaWindow m_manaWindow;

    //メソッド
    private void TryToAdvanceChapter()
    {
        //ロード中なら意味ないわ、処理しない
        if (eSceneState.Loading == m_eSceneState)
        {
            return;
        }

        //管理役に登録する
        if (RequestAdvanceChapter())
        {
            //ローディング状態に進む

            m_eSceneState = eSceneState.Loading;
        }
    }

    protected override void DoAdvanceChapter()
    {
        //これだけ解放処理を出来る限り食い込んで、目に見えない位置でやる
        Fader fader = Fader.Instance;
        // The white filler is raised before DoOnSceneChangeGeneric, so the teardown that follows
        // happens under a filled screen.
        fader.FillerColor = Color.white;
        fader.IsFillerActive = true;

        //シーン破棄要求を渡して
        DoOnSceneChangeGeneric();

        //シーン遷移の要求を出す
        SceneOrganizer.Instance.RequestChapterScene(NextChapter);
    }

    public override int SubPanelCount => 0;

    //
    //  シーン動作
    //  自分のシーンで行われる初期化・終了処理などを記入
    //

    protected sealed override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        await UniTask.WaitUntil(() =>
        {
            return SaveDataOrganizer.isInstancing &&
                   GameManager.isInstancing &&
                   PlatformSpecificGF.isInstancing;
        });

        //
        //  Adjust logo slideshow based on if CLE or western internation platform
        //

        var platformManager = PlatformSpecificGF.Instance.GenericManager;
        var gameManager = GameManager.Instance;
        var organizer = SaveDataOrganizer.Instance;

        // This runs only on the first run. It sets the platform default language, marks the save
        // as played, flushes common data and awaits relocalization, so the address choice below
        // already sees the new language.
        if (false == organizer.HasPlayedBefore)
        {
            gameManager.ActiveLanguage = platformManager.DefaultLanguage;

            Debug.Log($"Setting initial language to {platformManager.DefaultLanguage} for region: {platformManager.Region}...");

            organizer.HasPlayedBefore = true;
            organizer.RequestFlushCommonData();

            await PersistentUIControllerGF.Instance.RequestRelocalize(_cancellationToken);
        }

        //*****************************************************************
        string targetSlideshowAddress;
        //*****************************************************************
        if (platformManager.IsCLEPublishedBuild)
        {
            targetSlideshowAddress = "RUNTIMEUI_LOGOSLIDESHOW_ASIA";
        }
        else if (platformManager.ShouldNeverShowWarningLogo)
        {
            targetSlideshowAddress = "RUNTIMEUI_LOGOSLIDESHOW_WESTERNINTERNATIONAL";
        }
        else
        {
            targetSlideshowAddress = gameManager.ActiveLanguage == AppConsts.Options.Language.Japanese
                                     ? "RUNTIMEUI_LOGOSLIDESHOW_JAPAN"
                                     : "RUNTIMEUI_LOGOSLIDESHOW_WESTERNINTERNATIONAL";
        }

        //ロード開始
        m_logoSlideshowLoader = new SingleAssetLoader<GameObject>();
        m_logoSlideshowLoader.LoadAssetAtAddress(targetSlideshowAddress);
        //*****************************************************************

        //ロードが終わるまで待機
        await UniTask.WaitUntil(() => { return !m_logoSlideshowLoader.IsLoading; });

        // GetAsset is read only after IsLoading turns false. The slideshow gets this scene as its
        // master through Create, and init does not finish until the movie window reports created.
        m_logoSlideshow = m_logoSlideshowLoader.GetAsset().InstantiatePrefabWithComponent<UXLogoSlideshowController>(transform, false, true);
        m_logoSlideshow.Create(this);
        m_manaWindow.Create();

        await UniTask.WaitUntil(() => { return m_manaWindow.IsCreated; });
    }

    protected sealed override void OnAsyncInitComplete()
    {
        base.OnAsyncInitComplete();

        m_logoSlideshow.Play();
    }

    protected override void OnUpdate(float _fDeltaTime)
    {
        base.OnUpdate(_fDeltaTime);

        switch (m_eSceneState)
        {
            case eSceneState.Slideshow:
                // The switch to SlideshowFadeOut does not end this case early: IsPlaying is still
                // checked in the same frame, so a slideshow that stopped in that frame advances
                // without waiting one more update.
                if (m_logoSlideshow.IsFadingOut)
                {
                    m_eSceneState = eSceneState.SlideshowFadeOut;
                }
                if (!m_logoSlideshow.IsPlaying)
                {
                    TryToAdvanceChapter();
                }
                break;
            case eSceneState.SlideshowFadeOut:
                if (!m_logoSlideshow.IsPlaying)
                {
                    TryToAdvanceChapter();
                }
                break;
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        // Each owned object is disposed and nulled after the base dispose. The null checks let
        // dispose run even when init never created one of them.
        if (null != m_manaWindow)
        {
            m_manaWindow.Dispose();
            m_manaWindow = null;
        }

        if (null != m_logoSlideshow)
        {
            m_logoSlideshow.Dispose();
            m_logoSlideshow = null;
        }

        if (null != m_logoSlideshowLoader)
        {
            m_logoSlideshowLoader.Dispose();
            m_logoSlideshowLoader = null;
        }
    }

    private enum eSceneState
    {
        Slideshow,
        SlideshowFadeOut,
        Loading,
    }
}
