/*
 * Boots chapter 001 by running a startup sequence once the base launcher calls the callback passed
 * to Entry. The sequence fades the splash in, creates AppSteamManager, and waits until it is fully
 * initialized and the persistent UI has finished its minimal boot load. It then fades the splash
 * out, shows the loading screen, waits for every frame to be ready and hands off to the next
 * scene. OnDestroy disposes the fader before the base teardown runs.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UniRx;



using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;




using Rensaren.Tool.DataTable;

using App.Core;

using Object = UnityEngine.Object;
using App;


/// <summary>
///     チャプター001のLauncherCartridge
///     
///     オーケストレーター
/// </summary>
internal sealed class ChapterBoot : LauncherCartridgeBase<ChapterBoot> {

    [SerializeField]
    private UXSplashImageFader m_splashImageFader;

    [SerializeField]
    private AssetReference     m_NextChapter;



    /// <summary>
    /// このゲームフレームＬａｕｎｃｈｅｒの登録
    /// </summary>
    public override void Register() {

        base.Entry(_firstTimeInitialize);
    }


    /// <summary>
    ///     商品０１シーンの準備中処理
    /// </summary>
    private void _firstTimeInitialize(Unit a) {
        // Forget runs the sequence without awaiting it, so this callback returns at once.
        StartingTask(GameFrame.appCancelToken).Forget();
    }


    /// <summary>
    ///     起動シーケンス本体
    /// </summary>
    private async UniTaskVoid StartingTask(CancellationToken token) {


        m_splashImageFader.Create();
        m_splashImageFader.StartFadeIn();

        AppSteamManager.CreateInstance();


        // WaitUntil checks the condition once per frame, so the fade-in keeps playing while this
        // waits.
        await UniTask.WaitUntil(()=> AppSteamManager.IsInstancedAndFullyInitialized());
    
        //永続UIは初回シーンロードが各森の処理がまだ
        await UniTask.WaitUntil(()=> App.Core.PersistentUIControllerGF.IsBootMinimalLoadComplete);


        if (m_splashImageFader != null) {
            // Waits for the fade-in to end so the fade-out does not start partway through it.
            await UniTask.WaitUntil(()=>!m_splashImageFader.IsFading());
        }


        //場面が始まって、
        m_splashImageFader.StartFadeOut();

        if (m_splashImageFader != null) {
            await UniTask.WaitUntil(()=>!m_splashImageFader.IsFading());
        }




        App.Core.PersistentUIControllerGF.ObjectInstance.LoadingScreen.IsActive = true;


        // If the app cancel token fires, this await throws and the scene request below never runs.
        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

        await UniTask.DelayFrame(0);

        OnNextButton();



    }


    public void OnNextButton() {
        SceneOrganizer sceneOrganizer = CartridgeBase<SceneOrganizer>.Instance;

        // A pending activity intent takes priority, and m_NextChapter is then not requested.
        if (CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.HasStartFromActivityGameIntent) {
            CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.RequestStartFromActivityGameIntent();
           
        } else {

            sceneOrganizer.RequestChapterScene(m_NextChapter);
        }


    }


    protected override void OnDestroy() {
        //  UniRxの処理はLauncherの破棄の前に処理する
        m_splashImageFader.Dispose();
        m_splashImageFader = null;
        m_NextChapter = null;
       
        
        base.OnDestroy();
    }

}
