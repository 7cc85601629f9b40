using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using App;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

#nullable enable

/// <summary>
/// The purpose of this class is to give a single point for high-level control of Cri persistent UI dialogs.
/// </summary>
public sealed class PersistentUIController : LauncherWakeupCartridgeBase<PersistentUIController>, IUXRelocalizable, IDisposable
{
    //--------------------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// The Canvas that all persistent UI gets parented to. Holds the SortingOrder.
    /// </summary>
    Canvas? m_baseCanvas;
    AsyncLazy<Canvas>? m_baseCanvasLazy;
    /// <summary>
    /// The Transforms that CalcParentTransform returns. See comment on that function for an explanation.
    /// </summary>
    Transform[]? m_parentArray;

    PersistentUIControllerGF? m_master;

    UXAutocloseDialog? m_autoclose;
    UXAlertDialog? m_alert;
    UXConfirmDialog? m_confirm;
    UXThreeWayDialog? m_threeWay;
    UXTutorialDialog? m_tutorial;
    UXHelpBar? m_helpBar;
    bool m_bIgnoreHelpBarRequests;
    UXSubtitlePane? m_subtitlePane;
    bool m_bIgnoreSubtitleRequests;
    UXLoadingScreen? m_loadingScreen;
    AsyncLazy<UXLoadingScreen>? m_loadingScreenLazy;

    const float c_fLoadingFadeDuration = 1f;
    bool m_bIsLoadingSequenceEnter;
    bool m_bIsLoadingAutoFadeInOnExit;
    Action? m_loadingSequenceOnFinishAction;
    CancellableTask? m_loadingSequenceCancellableTask;

    UXAnimatedScreenTransition? m_animatedScreenTransition;
    AsyncLazy<UXAnimatedScreenTransition>? m_animatedScreenTransitionLazy;
    UXScreenBorder? m_horizontalScreenBorder;
    AsyncLazy<UXScreenBorder>? m_horizontalScreenBorderLazy;
    UXScreenBorder? m_verticalScreenBorder;
    AsyncLazy<UXScreenBorder>? m_verticalScreenBorderLazy;

    bool m_bUseHorizontalScreenBorder = true;
    bool m_bUseVerticalScreenBorder = true;

    /// <summary>
    /// Addressable handle list used to release addresables later in case we need to call <see cref="Dispose"/>.
    /// </summary>
    private List<AsyncOperationHandle<GameObject>>? m_addressableHandleList = new(32);

    /// <summary>
    /// Constructs an address for an addressable asset handled by this controller according to a fixed addressable name format.
    /// </summary>
    private string CalcAddressablePath(string _sAddressableName)
    {
        // Same as UXUtils.CalcCommonUiThemeAddressablePath
        Utf16ValueStringBuilder stringBuilder = m_master.WorkStringBuilder;
        stringBuilder.Clear();
        // For example, "ALERTDIALOG" becomes "RUNTIMEUI_ALERTDIALOG".
        stringBuilder.AppendFormat(@"RUNTIMEUI_{0}", _sAddressableName);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// The AsyncLazy is built once and shared by every read, so all awaits share a single load of
    /// the prefab.
    /// </summary>
    public AsyncLazy<Canvas> BaseCanvas => m_baseCanvasLazy ??= new AsyncLazy<Canvas>(async () =>
    {
        if (null == m_baseCanvas)
        {
            // This is instantiated under this cartridge's own transform. Its handle is kept so
            // that Dispose can release it.
            var (baseCanvas, handle) = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<Canvas>(
                CalcAddressablePath(@"PERSISTENTUICONTROLLER"),
                transform
            );
            m_baseCanvas = baseCanvas;
            m_addressableHandleList.Add(handle);

            // We're relying that the Canvas will have the CanvasGroup.
            Transform baseCanvasGroupTransform = m_baseCanvas.GetComponentInChildren<CanvasGroup>().transform;
            // m_parentArray holds the CanvasGroup's direct children in sibling order.
            // LoadUXCommonBase indexes this array by (int)UXElementPriority, so the child order in
            // the prefab must match the enum values. A priority value at or beyond childCount
            // throws.
            m_parentArray = new Transform[baseCanvasGroupTransform.childCount];
            for (int childIndex = 0; childIndex < baseCanvasGroupTransform.childCount; childIndex++)
            {
                m_parentArray[childIndex] = baseCanvasGroupTransform.GetChild(childIndex);
            }
        }

        return m_baseCanvas;
    });

    /// <summary>
    /// ParentArray is filled only as a side effect of loading BaseCanvas, so awaiting BaseCanvas is
    /// enough to populate it.
    /// </summary>
    public AsyncLazy<Transform[]> ParentArray => new(async () =>
        {
            if (null == m_parentArray)
            {
                await BaseCanvas;
            }

            return m_parentArray;
        }
    );

    /// <summary>Assigns success callback to a non-persistent CriWare dialog and shows the dialog. Returns the dialog.</summary>
    /// <returns>Returns <paramref name="_dialog"/>.</returns>
    public UXBaseDialog Show(UXBaseDialog _dialog, Action<object>? _onClosedCallback)
    {
        // If the dialog is null, an error is logged and null is returned, despite the non-nullable
        // return type.
        if (null == _dialog)
        {
            Debug.LogError(@"null _dialog!");
            return null!;
        }

        _dialog.Show(_onClosedCallback);
        return _dialog;
    }

    /// <summary>
    /// A dialog that is not loaded counts as closed.
    /// </summary>
    private bool IsDialogOpen(UXCommonBase _dialog)
    {
        if (null == _dialog)
        {
            return false;
        }

        return _dialog.IsOpen;
    }

    /// <summary>
    /// Sets up internals using master pointer.
    /// </summary>
    /// <remarks>Must be called prior to use.</remarks>
    public void Create(PersistentUIControllerGF _master)
    {
        m_master = _master;

        // This call does not block. IsSetUp turns true only after the base canvas task completes.
        AsyncLoadBaseCanvas(GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid AsyncLoadBaseCanvas(CancellationToken _ctoken)
    {
        await BaseCanvas;
        IsBaseLoaded = true;
    }

    private bool IsBaseLoaded { get; set; } = false;

    public bool IsFullyLoaded
    {
        get
        {
            if (!IsAutocloseLoaded)
            {
                return false;
            }

            if (!IsAlertLoaded)
            {
                return false;
            }

            if (!IsConfirmLoaded)
            {
                return false;
            }

            if (!IsThreeWayLoaded)
            {
                return false;
            }

            if (!IsTutorialLoaded)
            {
                return false;
            }

            if (!IsHelpBarLoaded)
            {
                return false;
            }

            if (!IsSubtitlePaneLoaded)
            {
                return false;
            }

            if (!IsLoadingScreenLoaded)
            {
                return false;
            }

            if (!IsAnimatedScreenTransitionLoaded)
            {
                return false;
            }

            // The border flags default to true until DoPreLoadScreenBorder runs. Before that, this
            // check requires both borders to be loaded.
            if (m_bUseHorizontalScreenBorder && !IsHorizontalScreenBorderLoaded)
            {
                return false;
            }

            if (m_bUseVerticalScreenBorder && !IsVerticalScreenBorderLoaded)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>Prepares certain high priority UI elements needed for a loading screen.</summary>
    public async UniTask DoPreLoadLoadingUI(CancellationToken _ctoken)
    {
        // Only the borders, the transition and the loading screen are loaded here. These are what
        // a loading sequence needs.
        await DoPreLoadScreenBorder(_ctoken);
        await AnimatedScreenTransitionAsync;
        await LoadingScreenAsync;
    }

    /// <summary>Requests to preload all elements managed by this cartridge. Does not block.</summary>
    public void RequestPreLoadAll()
    {
        DoPreLoadAll(GameFrame.appCancelToken).Forget();
    }

    /// <summary>Preloads all elements managed by this cartridge.</summary>
    private async UniTaskVoid DoPreLoadAll(CancellationToken _ctoken)
    {
        await DoPreLoadScreenBorder(_ctoken);
        await AutocloseAsync;
        await AlertAsync;
        await ConfirmAsync;
        await ThreeWayAsync;
        await TutorialAsync;
        await HelpBarAsync;
        await SubtitlePaneAsync;
        await LoadingScreenAsync;
        await AnimatedScreenTransitionAsync;
    }

    /// <summary>Is fully setup and is okay to use?</summary>
    public bool IsSetUp
    {
        get { return IsBaseLoaded; }
    }

    public void Dispose()
    {
        // Clear all addressable handles
        m_addressableHandleList?.ForEach(x =>
        {
            if(x.IsValid()) Addressables.Release(x);
        });
        m_addressableHandleList?.Clear();
        // Once the list is null, any later load through LoadUXCommonBase or BaseCanvas would fail
        // when it adds a handle.
        m_addressableHandleList = null;

        m_parentArray = null;

        if (null != m_verticalScreenBorder)
        {
            m_verticalScreenBorder.Dispose();
            m_verticalScreenBorder = null;
        }

        if (null != m_horizontalScreenBorder)
        {
            m_horizontalScreenBorder.Dispose();
            m_horizontalScreenBorder = null;
        }

        if (null != m_animatedScreenTransition)
        {
            m_animatedScreenTransition.Dispose();
            m_animatedScreenTransition = null;
        }

        if (null != m_loadingScreen)
        {
            m_loadingScreen.Dispose();
            m_loadingScreen = null;
        }

        if (null != m_subtitlePane)
        {
            m_subtitlePane.Dispose();
            m_subtitlePane = null;
        }

        if (null != m_helpBar)
        {
            m_helpBar.Dispose();
            m_helpBar = null;
        }

        if (null != m_tutorial)
        {
            m_tutorial.Dispose();
            m_tutorial = null;
        }

        if (null != m_threeWay)
        {
            m_threeWay.Dispose();
            m_threeWay = null;
        }

        if (null != m_confirm)
        {
            m_confirm.Dispose();
            m_confirm = null;
        }

        if (null != m_autoclose)
        {
            m_autoclose.Dispose();
            m_autoclose = null;
        }

        if (null != m_alert)
        {
            m_alert.Dispose();
            m_alert = null;
        }

        m_baseCanvas = null;
        m_master = null;

        // Dispose finishes through the base OnDestroy, after every element has been disposed.
        base.OnDestroy();
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// Returns true if any persistent UI element is open.
    /// </summary>
    public bool IsAnyDialogOpen
    {
        get
        {
            if (IsAutocloseOpen) { return true; }
            if (IsAlertOpen) { return true; }
            if (IsConfirmOpen) { return true; }
            if (IsThreeWayOpen) { return true; }
            if (IsTutorialOpen) { return true; }
            return false;
        }
    }

    /// <summary>
    /// At present, this covers dialogs only. The help bar, subtitles and loading screen do not
    /// count as open.
    /// </summary>
    public bool IsAnyPersistentUIOpen
    {
        get
        {
            if (IsAnyDialogOpen) return true;

            return false;
        }
    }

    /// <summary>Shorthand for loading a UXCommonBase controller asset from the addressable table.</summary>
    /// <typeparam name="T">The controller class to load.</typeparam>
    /// <returns>The loaded controller.</returns>
    private async UniTask<T> LoadUXCommonBase<T>(string _sAddress) where T : UXCommonBase
    {
        // Every UX element waits for the base canvas first, because its parent is chosen from the
        // children of the canvas.
        var parentArray = await ParentArray;
        var (commonBase, handle) = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<T, UXCommonBase>(
            _sAddress,
            null,
            false,
            assetT =>
            {
                // The parent is chosen from the prefab asset's Priority before instantiation. For
                // example, a priority with value 2 parents the element under the third child of
                // the CanvasGroup.
                UXElementPriority ePriority = (UXElementPriority)assetT.Priority;
                return parentArray[(int)ePriority];
            }
        );
        // Each handle is recorded so that Dispose can release every instance loaded through this
        // path.
        m_addressableHandleList.Add(handle);

        // Pass opportunity to do font overrides
        m_master.FontLanguageController.RequestApplyFontOverrideToHierarchySection(
            commonBase.transform,
            true,
            false
        );

        return commonBase;
    }

    /// <summary>Calculates the aspect ratio of the screen at UI generation time. This depends on <see cref="AppSteamManager"/>, and will return
    /// the current Screen info if it hasn't initialized yet.</summary>
    public static float CalcScreenAspectRatio()
    {
        // Once AppSteamManager has settled the aspect ratio fit, its values take precedence over
        // the live Screen size.
        if (AppSteamManager.HasDeterminedAspectRatioFit)
        {
            return AppSteamManager.CalcAspectRatio();
        }
        
        Debug.LogWarning($"Called CalcScreenAspectRatio before AppSteamManager was initialized, falling back to Screen parameters...");
        return UXUtils.CalcAspectRatio(Screen.width, Screen.height);
    }

    /// <summary>Calculates how the screen aspect ratio compares with the "preferred" aspect ratio used in design. This depends on
    /// <see cref="AppSteamManager"/>, and will return using the current Screen info if it hasn't initialized yet.</summary>
    public static UXUtils.AspectRatioFit CalcScreenAspectRatioFit()
    {
        if (AppSteamManager.HasDeterminedAspectRatioFit)
        {
            return AppSteamManager.AspectRatioFit.Value;
        }

        Debug.LogWarning($"Called CalcScreenAspectRatioFit before AppSteamManager was initialized, falling back to Screen parameters...");
        return UXUtils.DetermineAspectRatioFit(Screen.width, Screen.height);
    }

    /// <summary>Calculates a vertical FOV that's adjusted based on the relation to aspect ratio for unstretched content. This is used for
    /// screen-space root canvases since there's no camera to adjust that isn't a full screen camera.</summary>
    public static float CalcAspectRatioAdjustedVerticalFov(float _fBasisVerticalFov)
    {
        // The basis FOV is assumed to have been authored for 16:9. The horizontal FOV it implies
        // is preserved on the actual screen.
        const float kBasisAspectRatio = 16f / 9f;
        // Only screens that are taller than the design ratio need a wider vertical FOV. Every
        // other fit returns the basis FOV unchanged.
        if (UXUtils.AspectRatioFit.OutsizeHeight != CalcScreenAspectRatioFit())
        {
            // Okay there's nothing to adjust
            return _fBasisVerticalFov;
        }

        // Undo because we assumed it's VerticalToHorizontal so we could calc HorizontalToVertical again...
        return Camera.HorizontalToVerticalFieldOfView(
            Camera.VerticalToHorizontalFieldOfView(_fBasisVerticalFov, kBasisAspectRatio),
            CalcScreenAspectRatio()
        );
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// Returns whether or not an autoclose dialog has been loaded.
    /// </summary>
    public bool IsAutocloseLoaded => (null != m_autoclose);

    /// <summary>
    /// Returns the asynchronously lazy loaded autoclose dialog operation. If the dialog isn't loaded,
    /// it begins loading. This may get an already in-progress asynchronous load if it is currently loading.
    /// <para>Bull operation! Always use this!! Prevents a million race conditions ahead of time.</para>
    /// </summary>
    public AsyncLazy<UXAutocloseDialog> AutocloseAsync => new(async () =>
        {
            if (!IsAutocloseLoaded)
            {
                var autoclose = await LoadUXCommonBase<UXAutocloseDialog>(CalcAddressablePath(@"AUTOCLOSEDIALOG"));
                m_autoclose = autoclose;
                m_autoclose.SetActive(false);
            }

            return m_autoclose;
        }
   );

    /// <summary>
    /// Shows an autoclosing dialog, creating the dialog if it hasn't been created.
    /// </summary>
    public UXAutocloseDialog ShowAutoclose(char[] _cMessageContent, Action<object>? _onClosedCallback = null, float _fShowDelay = 0f)
    {
        // Autoclose is null until AutocloseAsync has completed, and null is then returned.
        var autoclose = this.Autoclose;
        if (null == autoclose) { return null!; }
        autoclose.ShowAutoclose(_cMessageContent, _onClosedCallback, _fShowDelay, UXBaseDialog.ePopUpSound.PopUp);
        return autoclose;
    }

    /// <summary>
    /// Overload that takes a managed string rather than a char array.
    /// Shows an autoclosing dialog, creating the dialog if it hasn't been created.
    /// </summary>
    public UXAutocloseDialog ShowAutoclose(string _sMessageContent, Action<object>? _onClosedCallback = null, float _fShowDelay = 0f)
    {
        var autoclose = this.Autoclose;
        if (null == autoclose) { return null!; }
        autoclose.ShowAutoclose(_sMessageContent, _onClosedCallback, _fShowDelay, UXBaseDialog.ePopUpSound.PopUp);
        return autoclose;
    }
    
    /// <summary>
    /// Returns the present autoclose dialog, or null if it hasn't been created yet.
    /// </summary>
    public UXAutocloseDialog Autoclose
    {
        get
        {
            if (!IsAutocloseLoaded)
            {
                Debug.LogError(@"Called Autoclose before loading complete!");
                return null;
            }

            return m_autoclose;
        }
    }

    public bool IsAutocloseOpen => IsDialogOpen(m_autoclose);

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsAlertLoaded => (null != m_alert);

    public AsyncLazy<UXAlertDialog> AlertAsync => new(async () =>
        {
            if (!IsAlertLoaded)
            {
                var alert = await LoadUXCommonBase<UXAlertDialog>(CalcAddressablePath(@"ALERTDIALOG"));
                m_alert = alert;
                m_alert.SetActive(false);
            }

            return m_alert;
        }
    );

    /// <summary>
    /// Shows an alert convenience function.
    /// </summary>
    public async UniTask<UXAlertDialog?> ShowAlertAsync(
        char[] _cMessageContent,
        char[] _cPositiveContent,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = await AlertAsync;
        if (null == alert) { return null; }
        alert.Show(_cMessageContent, _cPositiveContent, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    /// <summary>
    /// Shows an alert convenience function.
    /// </summary>
    public async UniTask<UXAlertDialog?> ShowAlertAsync(
        string _sMessageContent,
        string _sPositiveText,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = await AlertAsync;
        if (null == alert) { return null; }
        alert.Show(_sMessageContent, _sPositiveText, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    public UXAlertDialog? ShowAlert(
        char[] _cMessageContent,
        char[] _cPositiveContent,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = this.Alert;
        if (null == alert) { return null; }
        alert.Show(_cMessageContent, _cPositiveContent, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    public UXAlertDialog? ShowAlert(
        string _sMessageContent,
        string _sPositiveText,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = this.Alert;
        if (null == alert) { return null; }
        alert.Show(_sMessageContent, _sPositiveText, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    /// <summary>
    /// Shows an alert dialog with the given message. Uses an additional string argument that gets
    /// inserted into the<paramref name="_sMessageContent"/>. Useful for putting links in localizable text!
    /// </summary>
    public UXAlertDialog? ShowAlert<T1>(
        string _sMessageContent,
        T1 _messageContentArg1,
        string _sPositiveText,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = this.Alert;
        if (null == alert) { return null; }
        alert.Show(_sMessageContent, _messageContentArg1, _sPositiveText, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    /// <summary> Safe version of ShowAlert that doesn't let you open a new dialog while one is already open. Useful to guard against multiple
    /// of these showing at once if you don't want that. Calls the callback if something's open already because for some reason it doesn't have a default OK response. </summary>
    public UXAlertDialog? ShowAlertMultiSafe(
        char[] _cMessageContent,
        char[] _cPositiveContent,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        // When anything is already open, the callback is invoked immediately with null as its
        // result, and no dialog is shown. Callers must treat null as the outcome of this case.
        if (IsAnyPersistentUIOpen){
            _onClosedCallback?.Invoke(null);      // Assume OK, but with how many of these there is no default value...
            return null;             // Do not open another
        }
        return ShowAlert(_cMessageContent, _cPositiveContent, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
    }

    /// <summary> Safe version of ShowAlert that doesn't let you open a new dialog while one is already open. Useful to guard against multiple
    /// of these showing at once if you don't want that. Calls the callback if something's open already because for some reason it doesn't have a default OK response. </summary>
    public UXAlertDialog? ShowAlertMultiSafe(
        string _sMessageContent,
        string _sPositiveText,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        if (IsAnyPersistentUIOpen){
            _onClosedCallback?.Invoke(null);      // Assume OK, but with how many of these there is no default value...
            return null;             // Do not open another
        }
        return ShowAlert(_sMessageContent, _sPositiveText, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
    }

    public UXAlertDialog? ShowAlertAutoclose(
        char[] _cMessageContent,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = this.Alert;
        if (null == alert) { return null; }
        alert.ShowAutoclose(_cMessageContent, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }

    public UXAlertDialog? ShowAlertAutoclose(
        string _sMessageContent,
        Action<object>? _onClosedCallback = null,
        float _fShowDelay = 0f,
        UXBaseDialog.ePopUpSound _ePopUpSound = UXBaseDialog.ePopUpSound.PopUp,
        Action? _doOnStartAction = null)
    {
        var alert = this.Alert;
        if (null == alert) { return null; }
        alert.ShowAutoclose(_sMessageContent, _onClosedCallback, _fShowDelay, _ePopUpSound, _doOnStartAction);
        return alert;
    }
    
    /// <summary>
    /// Returns the present alert dialog, or null if it hasn't been created yet.
    /// <para>Bull operation! Always use ShowAlertMultiSafe instead to prevent anyone from making it weird then yanking it!</para>
    /// </summary>
    public UXAlertDialog? Alert
    {
        get
        {
            if (!IsAlertLoaded)
            {
                Debug.LogError(@"Called Alert before loading complete!");
                return null;
            }

            return m_alert;
        }
    }

    public bool IsAlertOpen => IsDialogOpen(m_alert);

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsConfirmLoaded => (null != m_confirm);

    public AsyncLazy<UXConfirmDialog> ConfirmAsync => new(async () =>
        {
            if (!IsConfirmLoaded)
            {
                var confirm = await LoadUXCommonBase<UXConfirmDialog>(CalcAddressablePath(@"CONFIRMDIALOG"));
                m_confirm = confirm;
                m_confirm.SetActive(false);
            }

            return m_confirm;
        }
    );

    /// <summary>
    /// Shows a confirm convenience function.
    /// </summary>
    public async UniTask<UXConfirmDialog?> ShowConfirmAsync(
        char[] _cMessageContent,
        char[] _cPositiveContent,
        char[] _cNegativeContent,
        bool _bInitSelectPositive = false,
        Action<object>? _onClosedCallback = null)
    {
        // ConfirmAsync always assigns m_confirm before it returns, so the field and the local
        // refer to the same dialog.
        var confirm = await ConfirmAsync;
        if (null == confirm) { return null; }
        m_confirm.Show(_cMessageContent, _cPositiveContent, _cNegativeContent, _bInitSelectPositive, _onClosedCallback);
        return m_confirm;
    }

    /// <summary>
    /// Convenience function for ShowConfirmAsync that takes string.
    /// </summary>
    public async UniTask<UXConfirmDialog?> ShowConfirmAsync(
        string _sMessageContent,
        string _sPositiveContent,
        string _sNegativeContent,
        bool _bInitSelectPositive = false,
        Action<object>? _onClosedCallback = null)
    {
        var confirm = await ConfirmAsync;
        if (null == confirm) { return null; }
        m_confirm.Show(_sMessageContent, _sPositiveContent, _sNegativeContent, _bInitSelectPositive, _onClosedCallback);
        return m_confirm;
    }

    public UXConfirmDialog? ShowConfirm(
        char[] _cMessageContent,
        char[] _cPositiveContent,
        char[] _cNegativeContent,
        bool _bInitSelectPositive = false,
        Action<object>? _onClosedCallback = null)
    {
        var confirm = this.Confirm;
        if (null == confirm) { return null; }
        m_confirm.Show(_cMessageContent, _cPositiveContent, _cNegativeContent, _bInitSelectPositive, _onClosedCallback);
        return m_confirm;
    }

    public UXConfirmDialog? ShowConfirm(
        string _sMessageContent,
        string _sPositiveContent,
        string _sNegativeContent,
        bool _bInitSelectPositive = false,
        Action<object>? _onClosedCallback = null)
    {
        var confirm = this.Confirm;
        if (null == confirm) { return null; }
        m_confirm.Show(_sMessageContent, _sPositiveContent, _sNegativeContent, _bInitSelectPositive, _onClosedCallback);
        return m_confirm;
    }

    /// <summary>
    /// Shows a confirm dialog with the given message. Uses an additional string argument that gets
    /// inserted into the<paramref name="_sMessageContent"/>. Useful for putting links in localizable text!
    /// </summary>
    public UXConfirmDialog? ShowConfirm<T1>(
        string _sMessageContent,
        T1 _messageContentArg1,
        string _sPositiveContent,
        string _sNegativeContent,
        bool _bInitSelectPositive = false,
        Action<object>? _onClosedCallback = null)
    {
        var confirm = this.Confirm;
        if (null == confirm) { return null; }
        m_confirm.Show(_sMessageContent, _messageContentArg1, _sPositiveContent, _sNegativeContent, _bInitSelectPositive, _onClosedCallback);
        return m_confirm;
    }

    /// <summary>
    /// Returns the present confirm dialog, or null if it hasn't been created yet.
    /// </summary>
    public UXConfirmDialog? Confirm
    {
        get
        {
            if (!IsConfirmLoaded)
            {
                Debug.LogError(@"Called Confirm before loading complete!");
                return null;
            }

            return m_confirm;
        }
    }

    public bool IsConfirmOpen => IsDialogOpen(m_confirm);

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsThreeWayLoaded => (null != m_threeWay);

    public AsyncLazy<UXThreeWayDialog> ThreeWayAsync => new(async () =>
        {
            if (!IsThreeWayLoaded)
            {
                var threeWay = await LoadUXCommonBase<UXThreeWayDialog>(CalcAddressablePath(@"THREEWAYDIALOG"));
                m_threeWay = threeWay;
                m_threeWay.SetActive(false);
            }

            return m_threeWay;
        }
    );

    /// <summary>
    /// Shows a 3 way convenience function.
    /// </summary>
    public async UniTask<UXThreeWayDialog?> ShowThreeWayAsync(
        char[] _cMessageContent,
        char[] _cButtonAContent,
        char[] _cButtonBContent,
        char[] _cButtonCContent,
        int _nInitSelectIdx = 0,
        Action<object>? _onClosedCallback = null)
    {
        var threeWay = await ThreeWayAsync;
        if (null == threeWay) { return null; }
        m_threeWay.Show(_cMessageContent, _cButtonAContent, _cButtonBContent, _cButtonCContent, _nInitSelectIdx, _onClosedCallback);
        return m_threeWay;
    }

    /// <summary>
    /// Convenience function for ShowThreeWayAsync that takes string.
    /// </summary>
    public async UniTask<UXThreeWayDialog?> ShowThreeWayAsync(
        string _sMessageContent,
        string _sButtonAContent,
        string _sButtonBContent,
        string _sButtonCContent,
        int _nInitSelectIdx = 0,
        Action<object>? _onClosedCallback = null)
    {
        var threeWay = await ThreeWayAsync;
        if (null == threeWay) { return null; }
        m_threeWay.Show(_sMessageContent, _sButtonAContent, _sButtonBContent, _sButtonCContent, _nInitSelectIdx, _onClosedCallback);
        return m_threeWay;
    }

    public UXThreeWayDialog? ShowThreeWay(
        char[] _cMessageContent,
        char[] _cButtonAContent,
        char[] _cButtonBContent,
        char[] _cButtonCContent,
        int _nInitSelectIdx = 0,
        Action<object>? _onClosedCallback = null)
    {
        var threeWay = this.ThreeWay;
        if (null == threeWay) { return null; }
        m_threeWay.Show(_cMessageContent, _cButtonAContent, _cButtonBContent, _cButtonCContent, _nInitSelectIdx, _onClosedCallback);
        return m_threeWay;
    }

    public UXThreeWayDialog? ShowThreeWay(
        string _sMessageContent,
        string _sButtonAContent,
        string _sButtonBContent,
        string _sButtonCContent,
        int _nInitSelectIdx = 0,
        Action<object>? _onClosedCallback = null)
    {
        var threeWay = this.ThreeWay;
        if (null == threeWay) { return null; }
        m_threeWay.Show(_sMessageContent, _sButtonAContent, _sButtonBContent, _sButtonCContent, _nInitSelectIdx, _onClosedCallback);
        return m_threeWay;
    }

    /// <summary>
    /// Returns the present three way dialog, or null if it hasn't been created yet.
    /// </summary>
    public UXThreeWayDialog? ThreeWay
    {
        get
        {
            if (!IsThreeWayLoaded)
            {
                Debug.LogError(@"Called ThreeWay before loading complete!");
                return null;
            }

            return m_threeWay;
        }
    }

    public bool IsThreeWayOpen => IsDialogOpen(m_threeWay);

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsTutorialLoaded => (null != m_tutorial);

    public AsyncLazy<UXTutorialDialog> TutorialAsync => new(async () =>
        {
            if (!IsTutorialLoaded)
            {
                var tutorial = await LoadUXCommonBase<UXTutorialDialog>(CalcAddressablePath(@"TUTORIALDIALOG"));
                m_tutorial = tutorial;
                m_tutorial.SetActive(false);
            }

            return m_tutorial;
        }
    );

    /// <summary>
    /// Convenience function for showing tutorial screen.
    /// </summary>
    public async UniTask<UXTutorialDialog?> ShowTutorialAsync(
        DataTableTutorialPage.ID _ePageID,
        Action<object>? _onClosedCallback = null)
    {
        var tutorial = await TutorialAsync;
        if (null == tutorial) { return null; }
        m_tutorial.Show(_ePageID, _onClosedCallback);
        return m_tutorial;
    }

    public UXTutorialDialog? ShowTutorial(
        DataTableTutorialPage.ID _ePageID,
        Action<object>? _onClosedCallback = null)
    {
        var tutorial = this.Tutorial;
        if (null == tutorial) { return null; }
        m_tutorial.Show(_ePageID, _onClosedCallback);
        return m_tutorial;
    }

    public UXTutorialDialog? ShowTutorialIfNew(
        DataTableTutorialPage.ID _ePageID,
        Action? _onOpenCallback = null,
        Action<object>? _onClosedCallback = null)
    {
        // If the tutorial has not been loaded, this returns null before the save data is checked,
        // so the page stays unseen.
        var tutorial = this.Tutorial;
        if (null == tutorial) { return null; }

        // Check if the user has seen this one before
        TutorialData scoTutorial = SaveDataOrganizer.Instance.saveData.tutorialData;
        // A page that has already been shown returns null and does not call _onOpenCallback.
        if (scoTutorial.IsPageShown(_ePageID)) { return null; }

        _onOpenCallback?.Invoke();
        m_tutorial.Show(_ePageID, _onClosedCallback);
        // The page is marked as shown right after Show. Closing the dialog early still counts as
        // seen.
        scoTutorial.SetPageShown(_ePageID, true);

        return m_tutorial;
    }

    /// <summary>
    /// Returns the present tutorial dialog, or null if it hasn't been created yet.
    /// </summary>
    public UXTutorialDialog? Tutorial
    {
        get
        {
            if (!IsTutorialLoaded)
            {
                Debug.LogError(@"Called Tutorial before loading complete!");
                return null;
            }

            return m_tutorial;
        }
    }

    public bool IsTutorialOpen => IsDialogOpen(m_tutorial);

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsHelpBarLoaded
    {
        get
        {
            if (null == m_helpBar) return false;

            return m_helpBar.IsCreated;
        }
    }

    public AsyncLazy<UXHelpBar> HelpBarAsync => new(async () =>
        {
            if (!IsHelpBarLoaded)
            {
                var helpBar = await LoadUXCommonBase<UXHelpBar>(CalcAddressablePath(@"HELPBAR"));

                m_helpBar = helpBar;
                m_helpBar.IsVisible = false;
                m_helpBar.Create();
                // Create may finish on a later frame. The wait at Update timing lets the element
                // enter the hierarchy before it is returned, so callers always receive a created
                // help bar.
                await UniTask.WaitUntil(
                    predicate: () => m_helpBar.IsCreated,
                    timing: PlayerLoopTiming.Update // After add into hierarchy
                );
            }

            return m_helpBar;
        }
    );

    /// <summary>
    /// If true, calls to show the helpbar do nothing.
    /// </summary>
    public bool IgnoreHelpBarRequests
    {
        get { return m_bIgnoreHelpBarRequests; }
        set { m_bIgnoreHelpBarRequests = value; }
    }


    /// <summary>
    /// Convenience function for showing the helpbar.
    /// </summary>
    public UXHelpBar? ShowHelpBar(DataTableHelpBarProfile.ID _eHelpBarProfileID)
    {
        // When requests are ignored, this returns null. Otherwise, HelpBar is null until the help
        // bar is loaded, and null is then returned as well.
        if (m_bIgnoreHelpBarRequests) { return null; }

        var helpBar = HelpBar;
        if (null == helpBar) { return null; }
        helpBar.Show(_eHelpBarProfileID);
        return helpBar;
    }

    public bool IsHelpBarVisible
    {
        get
        {
            // The getter and setter do nothing while the help bar is not loaded. This is unlike
            // ShowHelpBar.
            if (!IsHelpBarLoaded) return false;

            return HelpBar.IsVisible;
        }
        set
        {
            if (!IsHelpBarLoaded) return;

            HelpBar.IsVisible = value;
        }
    }

    /// <summary>
    /// Returns the present UXHelpBar, or null if it hasn't been created yet.
    /// </summary>
    public UXHelpBar? HelpBar
    {
        get
        {
            if (!IsHelpBarLoaded)
            {
                Debug.LogError(@"Called HelpBar before loading complete!");
                return null;
            }

            return m_helpBar;
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsSubtitlePaneLoaded
    {
        get
        {
            if (null == m_subtitlePane) return false;

            return m_subtitlePane.IsCreated;
        }
    }

    /// <summary>
    /// Returns the present subtitle pane, or null if it hasn't been created yet.
    /// </summary>
    public UXSubtitlePane? SubtitlePane
    {
        get
        {
            if (!IsSubtitlePaneLoaded)
            {
                Debug.LogError(@"Called SubtitlePane before loading complete!");
                return null;
            }

            return m_subtitlePane;
        }
    }

    public AsyncLazy<UXSubtitlePane> SubtitlePaneAsync => new(async () =>
        {
            if (!IsSubtitlePaneLoaded)
            {
                var subtitlePane = await LoadUXCommonBase<UXSubtitlePane>(CalcAddressablePath(@"COMMONSUBTITLE"));

                m_subtitlePane = subtitlePane;
                // The pane is closed before Create so that nothing is displayed from the prefab's
                // initial state.
                m_subtitlePane.ForceClose();
                m_subtitlePane.Create();
                await UniTask.WaitUntil(
                    predicate: () => m_subtitlePane.IsCreated,
                    timing: PlayerLoopTiming.Update // After add into hierarchy
                );
            }

            return m_subtitlePane;
        }
    );

    /// <summary>
    /// If true, calls to show the subtitle pane do nothing.
    /// </summary>
    public bool IgnoreSubtitleRequests
    {
        get { return m_bIgnoreSubtitleRequests; }
        set { m_bIgnoreSubtitleRequests = value; }
    }

    /// <summary>
    /// Convenience function for showing the subtitle pane.
    /// </summary>
    public UXSubtitlePane? ShowSubtitlePane(
        DataTableVoicedStatement.ID _eVoicedStatementID,
        LipSyncController? _lipSyncController = null)
    {
        // When requests are ignored, this returns null. Otherwise, SubtitlePane is null until the
        // subtitle pane is loaded, and null is then returned as well.
        if (m_bIgnoreSubtitleRequests) { return null; }

        var subtitlePane = this.SubtitlePane;
        if (null == subtitlePane) { return null; }
        subtitlePane.Show(_eVoicedStatementID, _lipSyncController);
        return subtitlePane;
    }

    public void ForceCloseSubtitlePane()
    {
        // This does nothing until the pane is loaded, so it is safe to call early without causing
        // an error log.
        if (!IsSubtitlePaneLoaded) { return; }
        this.SubtitlePane.ForceClose();
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsLoadingScreenLoaded
    {
        get
        {
            if (null == m_loadingScreen) return false;

            return m_loadingScreen.IsCreated;
        }
    }

    /// <summary>
    /// Returns the present loading screen, or null if it hasn't been created yet.
    /// </summary>
    public UXLoadingScreen? LoadingScreen
    {
        get
        {
            if (!IsLoadingScreenLoaded)
            {
                Debug.LogError(@"Called LoadingScreen before loading complete!");
                return null;
            }

            return m_loadingScreen;
        }
    }

    public AsyncLazy<UXLoadingScreen> LoadingScreenAsync => m_loadingScreenLazy ??= new AsyncLazy<UXLoadingScreen>(async () =>
        {
            if (!IsLoadingScreenLoaded)
            {
                var loadingScreen = await LoadUXCommonBase<UXLoadingScreen>(CalcAddressablePath(@"COMMONLOADINGSCREEN"));

                m_loadingScreen = loadingScreen;
                m_loadingScreen.IsActive = false;
                m_loadingScreen.Create();
                await UniTask.WaitUntil(
                    predicate: () => m_loadingScreen.IsCreated,
                    timing: PlayerLoopTiming.Update // After add into hierarchy
                );

                // The loading sequence task is created only here. StartEnterLoadingSequence and
                // StartExitLoadingSequence cannot run until the loading screen has finished
                // loading.
                m_loadingSequenceCancellableTask = new(DoAdvanceLoadingSequence);
            }

            return m_loadingScreen;
        }
    );


    /// <summary>
    /// This body is run by m_loadingSequenceCancellableTask. It reads the enter and auto-fade flags
    /// set by InitiateLoadingSequenceInternal, so those flags must be written before RestartExec.
    /// </summary>
    private async UniTask DoAdvanceLoadingSequence(CancellationToken _cancellationToken)
    {
        var fader = Fader.Instance;

        // On enter, the second clause is always false, so only an active Fader filler selects the
        // fader. On exit without auto fade-in, the fader is always used.
        bool bUseFader =
            // Use the fader if we're using Fader's fill
            fader.IsFillerActive ||

            //...or if it's not an internal fade
            (!m_bIsLoadingSequenceEnter && !m_bIsLoadingAutoFadeInOnExit);

        // Activate screen in case we're entering or if fading out...
        bool bCurrentIsLoadingScreenActive = LoadingScreen.IsActive;
        // The screen is switched only when it is not already in the requested state. The outgoing
        // transition plays first, so the swap happens while the screen is covered.
        if (m_bIsLoadingSequenceEnter != bCurrentIsLoadingScreenActive)
        {
            if (bUseFader)
            {
                await DoLoadingFade(_cancellationToken, false);
            }
            else
            {
                await DoLoadingAnimatedScreenTransition(_cancellationToken, false);
            }

            // The loading screen is shown on enter and hidden on exit, under cover of the
            // transition that just finished.
            LoadingScreen.IsActive = m_bIsLoadingSequenceEnter;
        }

        // An exit without auto fade-in leaves the screen covered, so the caller has to reveal it
        // later.
        if (m_bIsLoadingSequenceEnter || m_bIsLoadingAutoFadeInOnExit)
        {
            if (bUseFader)
            {
                await DoLoadingFade(_cancellationToken, true);
            }
            else
            {
                await DoLoadingAnimatedScreenTransition(_cancellationToken, true);
            }
        }

        // The finish action runs only when the sequence completes. If the token cancels an await,
        // it is not called.
        if (null != m_loadingSequenceOnFinishAction)
        {
            m_loadingSequenceOnFinishAction();
        }
    }


    private async UniTask DoLoadingAnimatedScreenTransition(CancellationToken _cancellationToken, bool _bFadeIn)
    {
        var animatedScreenTransition = AnimatedScreenTransition;
        var fader = Fader.Instance;

        // A fade that is still running must end before the animation starts, or the two
        // transitions would overlap on screen.
        if (fader.IsFadeExec())
        {
            // Wait until the fader has finished any ongoing fade
            await UniTask.WaitUntil(() => false == fader.IsFadeExec(), PlayerLoopTiming.Update, _cancellationToken);
        }

        // Start the animation
        animatedScreenTransition.StartAnim(
            _bFadeIn ?
            UXAnimatedScreenTransitionAnimator.AnimType.FadeIn :
            UXAnimatedScreenTransitionAnimator.AnimType.FadeOut
        );

        // Wait until it completes :3
        await UniTask.WaitUntil(() => animatedScreenTransition.IsAnimationComplete, PlayerLoopTiming.Update, _cancellationToken);

        // Done, finish off the work
        animatedScreenTransition.IsActive = false;
    }

    private async UniTask DoLoadingFade(CancellationToken _cancellationToken, bool _bFadeIn)
    {
        var fader = Fader.Instance;

        if (fader.IsFadeExec())
        {
            // Wait until the fader has finished any ongoing fade
            await UniTask.WaitUntil(() => false == fader.IsFadeExec(), PlayerLoopTiming.Update, _cancellationToken);
        }

        // A fade-in is issued only if a filler is covering the screen. A fade-out is issued only
        // if none is covering it. In any other case, no new fade starts, and the method only waits
        // for the current one.
        if (_bFadeIn && fader.IsFillerActive)
        {
            Color fillerColor = fader.FillerColor;

            // The filler's own alpha is copied into black, so the comparison tests only the colour
            // channels. For example, a filler of (0,0,0,0.5) counts as black, and any other colour
            // fades in as white.
            var blackColor = Color.black;
            blackColor.a = fillerColor.a;

            if (MathUtils.Approximately(fillerColor, blackColor))
            {
                fader.FadeInBlack(c_fLoadingFadeDuration);
            }
            else
            {
                fader.FadeInWhite(c_fLoadingFadeDuration);
            }
        }
        else if (!_bFadeIn && !fader.IsFillerActive)
        {
            // Fade durations come from c_fLoadingFadeDuration, which is one second.
            fader.FadeOutBlackWithReset(c_fLoadingFadeDuration);
        }

        // Done, finish off the work
        await UniTask.WaitUntil(() => false == fader.IsFadeExec(), PlayerLoopTiming.Update, _cancellationToken);
    }


    /// <summary>
    /// Advances from the menu to the loading screen.
    /// </summary>
    public void StartEnterLoadingSequence(Action _onFinishAction)
    {
        InitiateLoadingSequenceInternal(_onFinishAction, true);
    }

    /// <summary>
    /// Advances from the loading screen to the menu.
    /// </summary>
    public void StartExitLoadingSequence(Action _onFinishAction, bool _bAutoFadeInOnExit)
    {
        // This flag is only written here. It is read on exit only, because on enter the sequence
        // always fades back in.
        m_bIsLoadingAutoFadeInOnExit = _bAutoFadeInOnExit;
        InitiateLoadingSequenceInternal(_onFinishAction, false);
    }

    /// <summary>
    /// m_loadingSequenceCancellableTask exists only after LoadingScreenAsync has finished loading.
    /// A request made before that point is logged and dropped, and its finish action is never
    /// called.
    /// </summary>
    private void InitiateLoadingSequenceInternal(Action _onFinishAction, bool _bIsEnter)
    {
        if (null == m_loadingSequenceCancellableTask)
        {
            Debug.LogError(@"m_loadingSequenceCancellableTask not created!");
            return;
        }

        // Only one sequence can run at a time. A second request while one is running is rejected,
        // and its finish action is lost.
        if (m_loadingSequenceCancellableTask.IsRunning)
        {
            Debug.LogError(@"Already in loading sequence!");
            return;
        }

        m_bIsLoadingSequenceEnter = _bIsEnter;
        m_loadingSequenceOnFinishAction = _onFinishAction;
        m_loadingSequenceCancellableTask.RestartExec();
    }

    public bool IsInLoadingSequence
    {
        get
        {
            if (null != m_loadingSequenceCancellableTask &&
                m_loadingSequenceCancellableTask.IsRunning)
            {
                return true;
            }

            // Once the task itself has finished, an active transition or a running fader still
            // counts as being in the sequence. A transition that has not been loaded counts as
            // inactive.
            if ((IsAnimatedScreenTransitionLoaded && AnimatedScreenTransition.IsActive) ||            // These two should be exclusive; the flags suffice, but let's protect against bugs
                Fader.Instance.IsFadeExec())
            {
                return true;
            }

            return false;
        }
    }

    public bool IsLoadingScreenActive
    {
        get
        {
            // This returns false while the loading screen is not loaded, instead of logging an
            // error.
            if (!IsLoadingScreenLoaded) return false;

            return LoadingScreen.IsActive;
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    public bool IsAnimatedScreenTransitionLoaded
    {
        get
        {
            if (null == m_animatedScreenTransition) return false;

            return m_animatedScreenTransition.IsCreated;
        }
    }

    /// <summary>
    /// Returns the present animated screen transition, or null if it hasn't been created yet.
    /// </summary>
    public UXAnimatedScreenTransition AnimatedScreenTransition
    {
        get
        {
            if (!IsAnimatedScreenTransitionLoaded)
            {
                Debug.LogError(@"Called AnimatedScreenTransition before loading complete!");
                return null;
            }

            return m_animatedScreenTransition;
        }
    }

    public AsyncLazy<UXAnimatedScreenTransition> AnimatedScreenTransitionAsync => m_animatedScreenTransitionLazy ??= new AsyncLazy<UXAnimatedScreenTransition>(async () =>
        {
            if (!IsAnimatedScreenTransitionLoaded)
            {
                var animatedScreenTransition = await LoadUXCommonBase<UXAnimatedScreenTransition>(CalcAddressablePath(@"COMMONANIMATEDSCREENTRANSITION"));

                m_animatedScreenTransition = animatedScreenTransition;
                m_animatedScreenTransition.IsActive = false;
                m_animatedScreenTransition.Create();
                await UniTask.WaitUntil(
                    predicate: () => m_animatedScreenTransition.IsCreated,
                    timing: PlayerLoopTiming.Update            // After add into hierarchy
                );
            }

            return m_animatedScreenTransition;
        }
    );


    //--------------------------------------------------------------------------------------------------------------------------------

    private bool IsHorizontalScreenBorderLoaded
    {
        get
        {
            if (null == m_horizontalScreenBorder) return false;

            return m_horizontalScreenBorder.IsCreated;
        }
    }

    private UXScreenBorder HorizontalScreenBorder
    {
        get
        {
            if (!IsHorizontalScreenBorderLoaded)
            {
                Debug.LogError(@"Called HorizontalScreenBorder before loading complete!");
                return null;
            }

            return m_horizontalScreenBorder;
        }
    }

    private AsyncLazy<UXScreenBorder> HorizontalScreenBorderAsync => m_horizontalScreenBorderLazy ??= new AsyncLazy<UXScreenBorder>(async () =>
        {
            if (!IsHorizontalScreenBorderLoaded)
            {
                var horizontalScreenBorder = await LoadUXCommonBase<UXScreenBorder>(CalcAddressablePath(@"COMMONHORIZONTALSCREENBORDER"));

                m_horizontalScreenBorder = horizontalScreenBorder;
                m_horizontalScreenBorder.IsActive = false;
                m_horizontalScreenBorder.Create();
                await UniTask.WaitUntil(
                    predicate: () => m_horizontalScreenBorder.IsCreated,
                    timing: PlayerLoopTiming.Update            // After add into hierarchy
                );

                // Borders are hidden until they are created, then shown once ready. This is unlike
                // the dialogs, which stay hidden after loading.
                IsHorizontalScreenBorderActive = true;
            }

            return m_horizontalScreenBorder;
        }
    );

    private bool IsHorizontalScreenBorderActive
    {
        get
        {
            if (!IsHorizontalScreenBorderLoaded) return false;

            return HorizontalScreenBorder.IsActive;
        }
        set
        {
            if (!IsHorizontalScreenBorderLoaded) return;

            HorizontalScreenBorder.IsActive = value;
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    private bool IsVerticalScreenBorderLoaded
    {
        get
        {
            if (null == m_verticalScreenBorder) return false;

            return m_verticalScreenBorder.IsCreated;
        }
    }

    private UXScreenBorder VerticalScreenBorder
    {
        get
        {
            if (!IsVerticalScreenBorderLoaded)
            {
                Debug.LogError(@"Called VerticalScreenBorder before loading complete!");
                return null;
            }

            return m_verticalScreenBorder;
        }
    }

    private AsyncLazy<UXScreenBorder> VerticalScreenBorderAsync => m_verticalScreenBorderLazy ??= new AsyncLazy<UXScreenBorder>(async () =>
        {
            if (!IsVerticalScreenBorderLoaded)
            {
                var verticalScreenBorder = await LoadUXCommonBase<UXScreenBorder>(CalcAddressablePath(@"COMMONVERTICALSCREENBORDER"));

                m_verticalScreenBorder = verticalScreenBorder;
                m_verticalScreenBorder.IsActive = false;
                m_verticalScreenBorder.Create();
                await UniTask.WaitUntil(
                    predicate: () => m_verticalScreenBorder.IsCreated,
                    timing: PlayerLoopTiming.Update            // After add into hierarchy
                );

                IsVerticalScreenBorderActive = true;
            }

            return m_verticalScreenBorder;
        }
    );

    private bool IsVerticalScreenBorderActive
    {
        get
        {
            if (!IsVerticalScreenBorderLoaded) return false;

            return VerticalScreenBorder.IsActive;
        }
        set
        {
            if (!IsVerticalScreenBorderLoaded) return;

            VerticalScreenBorder.IsActive = value;
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------------

    private async UniTask DoPreLoadScreenBorder(CancellationToken _ctoken)
    {
        // The fit is sampled once here. Later resolution changes do not reload or deselect the
        // borders.
        UXUtils.AspectRatioFit eAspectRatioFit = CalcScreenAspectRatioFit();
        // A horizontal border is needed when the width exceeds the design ratio. A vertical border
        // is needed when the height exceeds it. CoverBothDirections needs both.
        m_bUseHorizontalScreenBorder =
               UXUtils.AspectRatioFit.OutsizeWidth == eAspectRatioFit ||
               UXUtils.AspectRatioFit.CoverBothDirections == eAspectRatioFit;

        if (m_bUseHorizontalScreenBorder)
        {
            await HorizontalScreenBorderAsync;
        }

        m_bUseVerticalScreenBorder =
            UXUtils.AspectRatioFit.OutsizeHeight == eAspectRatioFit ||
            UXUtils.AspectRatioFit.CoverBothDirections == eAspectRatioFit;

        if (m_bUseVerticalScreenBorder)
        {
            await VerticalScreenBorderAsync;
        }
    }

    /// <summary>
    /// This is a write-only property. A border that the current fit does not use is never switched
    /// on here, and one that is not yet loaded is ignored by the setters it calls.
    /// </summary>
    public bool IsScreenBorderActive
    {
        set
        {
            // Only sets the ones that should be set

            if (m_bUseHorizontalScreenBorder)
            {
                IsHorizontalScreenBorderActive = value;
            }

            if (m_bUseVerticalScreenBorder)
            {
                IsVerticalScreenBorderActive = value;
            }
        }
    }

    public bool IsLocalizationDirty { get; set; }

    public async UniTask RequestRelocalize(CancellationToken _cancellationToken)
    {
        var fontLanguageController = m_master.FontLanguageController;
        // Fonts must finish loading before overrides are applied, or the old font data would be
        // used.
        await UniTask.WaitUntil(() => false == fontLanguageController.IsFontDatumLoading);

        // Pass opportunity to do font overrides
        fontLanguageController.RequestApplyFontOverrideToHierarchySection(
            transform,
            true,
            true
        );

        // Tell underlying dialogs to do the same
        SubtitlePane?.RequestRelocalize(_cancellationToken);
    }
}
