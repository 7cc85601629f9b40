/*
 * Runs the pause popup as a small state machine: a root button list plus three sub-modes (photo
 * mode, game options and control options), switched by RequestChangeMode. Entering a sub-mode
 * starts a fire-and-forget task. The task tweens the internal button panel away and runs its own
 * per-frame input loop until Cancel. It then tweens the panel back and calls
 * RequestChangeMode(Root), which reselects the button of the mode just left. Photo mode also keeps
 * a stage (None, Capture, Edit) whose setter drives the edit panel, camera help pane and help bar.
 * Create(master) must come first, since almost every path reads m_master.
 */
using System;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.Rendering;

public sealed class UXBPauseMenu : UXControllableUpdatePopUpPanel
{
  public enum Mode
  {
    Root,
    PhotoMode,
    OptionsGame,
    OptionsControls
  }

  public enum PhotoModeStage
  {
    None,
    Capture,
    Edit
  }

  /// <summary>
  /// Starts at Root, the enum's zero value, so a request for Root on a fresh menu returns early.
  /// </summary>
  private Mode m_eMode;

  private PhotoModeStage m_ePhotoModeStage;
  /// <summary>
  /// Frames TakeScreenshotAsync waits after each fade completes before moving on.
  /// </summary>
  private const int c_nPhotoRenderFrameDelayCount = 2;
  /// <summary>
  /// Restarted on every direct screenshot; its completion listener, added in AsyncInit, clears
  /// m_bIsInTakePhotoCooldown, which gates the OK button in PhotoModeTask.
  /// </summary>
  private TimedTask m_takePhotoCooldownTimer;
  private bool m_bIsInTakePhotoCooldown;

  [SerializeField]
  private UXScreenTitle m_screenTitle;

  [SerializeField]
  private UXButtonGroupPanel m_internalPanel;

  private UXBRootUIController m_master;

  /// <summary>
  /// A request for the current mode is ignored. The previous mode is kept before the switch so that
  /// Root can restore the selection.
  /// </summary>
  public void RequestChangeMode(Mode _eMode)
  {
    if (_eMode == m_eMode)
      return;
    Mode eMode = m_eMode;
    m_eMode = _eMode;
    switch (_eMode)
    {
      case Mode.Root:
        App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar.IsVisible = true;
        this.ClearDynamicHelpBarProfileId();
        this.ReflectHelpBarProfileId();
        this.ShowInternalPanel(true);
        // Reselects the button of the sub-mode just left, matching MainButtonIndex: PhotoMode 0,
        // OptionsGame 1, OptionsControls 2. A previous mode of Root cannot reach here because of
        // the early return, so the default logs an error and falls back to 0. This runs after
        // ShowInternalPanel(true), overriding the first-selectable choice made there.
        int nSelectedIndex;
        switch (eMode)
        {
          case Mode.PhotoMode:
            nSelectedIndex = 0;
            break;
          case Mode.OptionsGame:
            nSelectedIndex = 1;
            break;
          case Mode.OptionsControls:
            nSelectedIndex = 2;
            break;
          default:
            Debug.LogError((object) string.Format("Unsupported ePreviousMode: {0}!", (object) eMode));
            nSelectedIndex = 0;
            break;
        }
        this.PauseMenuSlave.ButtonGroup.SetSelected(nSelectedIndex, false);
        break;
      case Mode.PhotoMode:
        // Not awaited; each sub-mode task returns to Root itself when it finishes.
        this.PhotoModeTask().Forget();
        break;
      case Mode.OptionsGame:
        this.GameOptionsTask().Forget();
        break;
      case Mode.OptionsControls:
        this.ControlOptionsTask().Forget();
        break;
    }
  }

  public bool IsPhotoModeVolumeInitialized => this.m_master.PhotoModeEditPanel.IsVolumeInitialized;

  /// <summary>
  /// Setting the same stage does nothing. Otherwise each stage sets up the edit panel, camera help
  /// pane and help bar profile, and ReflectHelpBarProfileId is applied once after the switch for
  /// every case.
  /// </summary>
  public PhotoModeStage PhotoStage
  {
    get => this.m_ePhotoModeStage;
    private set
    {
      if (value == this.m_ePhotoModeStage)
        return;
      this.m_ePhotoModeStage = value;
      UXBPhotoModeEditPanel photoModeEditPanel = this.m_master.PhotoModeEditPanel;
      switch (this.m_ePhotoModeStage)
      {
        case PhotoModeStage.None:
          this.PhotoModeShowUI = true;
          this.ClearDynamicHelpBarProfileId();
          photoModeEditPanel.Hide(0.0f, false);
          photoModeEditPanel.CameraHelpPane.Hide(0.0f, false);
          break;
        case PhotoModeStage.Capture:
          // Capture leaves PhotoModeShowUI as it is, while None and Edit force it back to true.
          // The help bar profile depends on whether the platform supports direct screenshots.
          this.DynamicHelpBarProfileId = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.DoesPlatformSupportDirectScreenshot ? App.DataTableHelpBarProfile.ID.InGame_PhotoModePhotography : App.DataTableHelpBarProfile.ID.InGame_PhotoModePhotography_NoDirectScreenshot;
          photoModeEditPanel.Hide(0.0f, false);
          photoModeEditPanel.CameraHelpPane.Show();
          break;
        case PhotoModeStage.Edit:
          this.PhotoModeShowUI = true;
          this.DynamicHelpBarProfileId = App.DataTableHelpBarProfile.ID.InGame_PhotoModePanel;
          photoModeEditPanel.Show();
          photoModeEditPanel.CameraHelpPane.Hide(0.0f, false);
          break;
      }
      this.ReflectHelpBarProfileId();
    }
  }

  private bool m_bPhotoModeShowUI = true;

  /// <summary>
  /// The value is mirrored to the help bar. The camera help pane follows it only in Capture,
  /// because in other stages the PhotoStage setter owns the pane's visibility.
  /// </summary>
  private bool PhotoModeShowUI
  {
    get => this.m_bPhotoModeShowUI;
    set
    {
      this.m_bPhotoModeShowUI = value;
      App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar.IsVisible = value;
      if (PhotoModeStage.Capture != this.PhotoStage)
        return;
      this.m_master.PhotoModeEditPanel.CameraHelpPane.IsActive = value;
    }
  }

  /// <summary>
  /// Order matters here. The internal pane must finish hiding before it is deactivated. The edit
  /// panel's parent and post-processing are enabled before the Capture stage shows anything. On
  /// exit, everything is undone in reverse before returning to Root.
  /// </summary>
  private async UniTaskVoid PhotoModeTask()
  {
    UXBPauseMenu panel = this;
    panel.TweenHideInternalPane();
    await UniTask.WaitUntil((Func<bool>) (() => !panel.m_internalPanel.IsAnimating));
    panel.ShowInternalPanel(false);
    // The active camera type is saved here and restored when photo mode ends.
    App.InGameCamera.CameraType preCamera = ((Component)CartridgeBase<App.Core.WorldObjects>.Instance.camera).gameObject.GetComponent<App.InGameCamera>().activeCameraType;
    CartridgeBase<App.Core.GameManager>.Instance.Send(new App.Core.GameManagerMessage.Packet(App.DataTableMessage.ID.InGame_SwitchCamera, 2));
    UXBPhotoModeEditPanel photoModePanel = panel.m_master.PhotoModeEditPanel;
    photoModePanel.IsParentActive = true;
    photoModePanel.SetPostProcessingSupportActive(true);
    panel.PhotoStage = UXBPauseMenu.PhotoModeStage.Capture;
    // Yields so tweens started by the stage change can begin before IsAnySubPanelAnimating is
    // polled; otherwise the wait could pass at once.
    await UniTask.DelayFrame(0);
    await UniTask.WaitUntil((Func<bool>) (() => !photoModePanel.IsAnySubPanelAnimating));
    GFCInput input = CartridgeBase<GFCInput>.Instance;
    PlatformSpecificManager platformManager = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;
    // One check per frame until Cancel. Only one branch runs per frame, in this priority: a direct
    // screenshot on OK, then edit mode on R3, then the UI toggle on Triangle.
    while (!input.ButtonDown(platformManager.CancelButton))
    {
      if (platformManager.DoesPlatformSupportDirectScreenshot && !panel.m_bIsInTakePhotoCooldown && input.ButtonDown(platformManager.OKButton))
      {
        // The cooldown is set before awaiting the screenshot, so OK presses during the fade
        // sequence and until the timer completes are ignored.
        panel.m_bIsInTakePhotoCooldown = true;
        panel.m_takePhotoCooldownTimer.RestartExec();
        await UXBPauseMenu.TakeScreenshotAsync(photoModePanel);
      }
      else if (input.ButtonDown(GFCInput.ButtonType.R3))
        await panel.DoEditAsync(photoModePanel);
      else if (input.ButtonDown(GFCInput.ButtonType.Triangle))
        panel.PhotoModeShowUI = !panel.PhotoModeShowUI;
      await UniTask.WaitForEndOfFrame();
    }
    photoModePanel.Hide();
    // Clears the buffered Cancel press that ended the loop, so later cancel checks do not see it
    // again.
    CartridgeBase<GFCInput>.Instance.buttonBuffer[GFCInput.ButtonTypeToInt(platformManager.CancelButton)].Reset();
    CartridgeBase<App.Core.GameManager>.Instance.Send(new App.Core.GameManagerMessage.Packet(App.DataTableMessage.ID.InGame_SwitchCamera, (int) preCamera));
    panel.PhotoStage = UXBPauseMenu.PhotoModeStage.None;
    await UniTask.WaitUntil((Func<bool>) (() => !photoModePanel.IsAnySubPanelAnimating));
    photoModePanel.SetPostProcessingSupportActive(false);
    panel.TweenShowInternalPane();
    await UniTask.WaitUntil((Func<bool>) (() => !panel.m_internalPanel.IsAnimating));
    // The edit panel's parent is deactivated only after the internal pane has finished tweening
    // back in.
    photoModePanel.IsParentActive = false;
    panel.RequestChangeMode(UXBPauseMenu.Mode.Root);
  }

  /// <summary>
  /// Hides the help bar and camera help pane, saving their prior states, then plays the OK sound,
  /// runs the white fade sequence and takes the shot.
  /// </summary>
  private static async UniTask TakeScreenshotAsync(
    UXBPhotoModeEditPanel _photoModePanel)
  {
    UXHelpBar helpBar = App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar;
    bool bBackupUIVisibility = helpBar.IsVisible;
    helpBar.IsVisible = false;
    UXBPhotoModeCameraHelpPane cameraHelpPane = _photoModePanel.CameraHelpPane;
    bool bBackupCameraHelpPaneVisibility = cameraHelpPane.IsActive;
    cameraHelpPane.IsActive = false;
    Fader faderInstance = CartridgeBase<Fader>.Instance;
    CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_UI_OK);
    // 0.2 s out to white and 0.2 s back in, on unscaled time since the pause has stopped game time;
    // the shot is taken only after the fade-in and two more frames, so neither white nor the
    // overlays are captured.
    faderInstance.FadeOutWhiteWithReset(0.2f, isTimeUnscaled: true);
    await UniTask.WaitUntil((Func<bool>) (() => !faderInstance.IsFadeExec()));
    await UniTask.DelayFrame(c_nPhotoRenderFrameDelayCount);
    faderInstance.FadeInWhite(0.2f, isTimeUnscaled: true);
    await UniTask.WaitUntil((Func<bool>) (() => !faderInstance.IsFadeExec()));
    await UniTask.DelayFrame(c_nPhotoRenderFrameDelayCount);
    PlatformSpecificManager genericManager = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;
    // Polled once per end of frame until the platform reports the capture done; only then are the
    // overlays restored.
    genericManager.TakeScreenshot();
    while (genericManager.IsTakingScreenshot)
      await UniTask.WaitForEndOfFrame();
    // Restores the saved values rather than forcing true, so a UI hidden with Triangle stays
    // hidden after the shot.
    helpBar.IsVisible = bBackupUIVisibility;
    cameraHelpPane.IsActive = bBackupCameraHelpPaneVisibility;
  }

  /// <summary>
  /// Switches to Edit, waits for Cancel, then returns to Capture. It waits out sub-panel tweens
  /// after each stage change, so PhotoModeTask resumes its loop with the panels settled.
  /// </summary>
  private async UniTask DoEditAsync(UXBPhotoModeEditPanel _photoModePanel)
  {
    this.PhotoStage = UXBPauseMenu.PhotoModeStage.Edit;
    await UniTask.WaitUntil((Func<bool>) (() => !_photoModePanel.IsAnySubPanelAnimating));
    while (!CartridgeBase<GFCInput>.Instance.ButtonDown(CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.CancelButton))
      await UniTask.WaitForEndOfFrame();
    this.PhotoStage = UXBPauseMenu.PhotoModeStage.Capture;
    await UniTask.WaitUntil((Func<bool>) (() => !_photoModePanel.IsAnySubPanelAnimating));
  }

  /// <summary>
  /// Same hide, wait and restore shape as PhotoModeTask. The flag only picks which content the
  /// options list opens on (true means game options, false means controls), and input inside the
  /// list is left to that panel.
  /// </summary>
  private async UniTask OptionsCommonTask(bool _bIsGameOptions)
  {
    UXBPauseMenu ux = this;
    ux.TweenHideInternalPane();
    await UniTask.WaitUntil((Func<bool>) (() => !ux.m_internalPanel.IsAnimating));
    ux.ShowInternalPanel(false);
    UXBOptionsListPanel optionsListPanel = ux.m_master.OptionsListPanel;
    optionsListPanel.RequestSetInitialContentTypeIsGame(_bIsGameOptions);
    optionsListPanel.Show(0.0f);
    // Yields so the Show tween has started before IsAnimating is polled.
    await UniTask.DelayFrame(0);
    await UniTask.WaitUntil((Func<bool>) (() => !optionsListPanel.IsAnimating));
    GFCInput input = CartridgeBase<GFCInput>.Instance;
    PlatformSpecificManager platformManager = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;
    while (!input.ButtonDown(platformManager.CancelButton))
      await UniTask.WaitForEndOfFrame();
    optionsListPanel.Hide(0.0f, false);
    await UniTask.WaitUntil((Func<bool>) (() => !optionsListPanel.IsAnimating));
    ux.TweenShowInternalPane();
    await UniTask.WaitUntil((Func<bool>) (() => !ux.m_internalPanel.IsAnimating));
    // The list is deactivated only after the internal pane is fully shown again.
    optionsListPanel.IsActive = false;
    ux.RequestChangeMode(UXBPauseMenu.Mode.Root);
  }

  private async UniTaskVoid GameOptionsTask() => await this.OptionsCommonTask(true);

  private async UniTaskVoid ControlOptionsTask() => await this.OptionsCommonTask(false);

  /// <summary>
  /// Null if the serialized panel is not a UXBPauseMenuInternal.
  /// </summary>
  private UXBPauseMenuInternal PauseMenuSlave => this.m_internalPanel as UXBPauseMenuInternal;

  /// <summary>
  /// Skips the tween if the panel is already active; TweenHideInternalPane mirrors this for an
  /// inactive panel.
  /// </summary>
  private void TweenShowInternalPane()
  {
    if (this.m_internalPanel.IsActive)
      return;
    this.m_internalPanel.Show();
  }

  private void TweenHideInternalPane()
  {
    if (!this.m_internalPanel.IsActive)
      return;
    this.m_internalPanel.Hide();
  }

  /// <summary>
  /// Hides the in-game UI and pops up. The close callback receives the internal panel's
  /// QueuedAction, read when the popup closes. For example, pressing Retry queues Retry, and the
  /// callback gets eEndpointAction.Retry.
  /// </summary>
  public void Show(Action<UXBPauseMenuInternal.eEndpointAction> _onClosedCallback)
  {
    this.m_master.InGameUIController.RequestSetVisible(false);
    this.PopUp((Action<object>) (obj => _onClosedCallback(this.PauseMenuSlave.QueuedAction)));
    this.ShowInternalPanel(true);
  }

  /// <summary>
  /// Showing clears any queued action so a stale one is not reported at close. It also re-enables
  /// input, navigation, interaction and sound requests and selects the first selectable. Hiding
  /// only deselects.
  /// </summary>
  private void ShowInternalPanel(bool _bShow)
  {
    this.m_internalPanel.IsActive = _bShow;
    if (_bShow)
    {
      UXBPauseMenuInternal pauseMenuSlave = this.PauseMenuSlave;
      pauseMenuSlave.ResetQueuedAction();
      pauseMenuSlave.AllowInput = true;
      pauseMenuSlave.ButtonGroup.EnableButtonNavigation = true;
      pauseMenuSlave.ButtonGroup.EnableButtonInteraction = true;
      pauseMenuSlave.SelectFirstSelectable();
      App.Core.SoundPlayerGF.EnableSERequests = true;
    }
    else
      UXUtils.TryForceDeselectAll();
  }

  /// <summary>
  /// Clears buffered OK and Cancel presses so the press that closed the menu is not read again
  /// afterwards. This is skipped if either singleton is missing.
  /// </summary>
  protected override void DoBeforeHide()
  {
    base.DoBeforeHide();
    this.PauseMenuSlave.DoOnMasterBeforeHide();
    if (CartridgeBase<GFCInput>.isInstancing && CartridgeBase<App.Core.PlatformSpecificGF>.isInstancing)
    {
      GFCInput instance = CartridgeBase<GFCInput>.Instance;
      PlatformSpecificManager genericManager = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;
      instance.buttonBuffer[GFCInput.ButtonTypeToInt(genericManager.OKButton)].Reset();
      instance.buttonBuffer[GFCInput.ButtonTypeToInt(genericManager.CancelButton)].Reset();
    }
    App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar.IsVisible = false;
  }

  /// <summary>
  /// Undoes what Show changed: the in-game UI is made visible again and sound requests are
  /// re-enabled.
  /// </summary>
  protected override void OnClosed()
  {
    base.OnClosed();
    this.m_master.InGameUIController.RequestSetVisible(true);
    App.Core.SoundPlayerGF.EnableSERequests = true;
  }

  /// <summary>
  /// Gates DoControllableUpdate on the internal panel accepting input.
  /// </summary>
  protected override bool AllowControllableUpdateAdditionalConditions => this.m_internalPanel.AllowInput;

  /// <summary>
  /// In Root, Cancel is checked before START; either one closes the menu, and its buffered press is
  /// reset first so it is not read again. The options modes handle no input here.
  /// </summary>
  protected override void DoControllableUpdate()
  {
    if (!CartridgeBase<GFCInput>.isInstancing)
      return;
    GFCInput instance = CartridgeBase<GFCInput>.Instance;
    if ((object) instance == null)
      return;

    if (!CartridgeBase<App.Core.PlatformSpecificGF>.isInstancing)
      return;
    PlatformSpecificManager genericManager = CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;
    
    switch (this.m_eMode)
    {
      case Mode.Root:
        if (instance.ButtonDown(genericManager.CancelButton))
        {
          instance.buttonBuffer[GFCInput.ButtonTypeToInt(genericManager.CancelButton)].Reset();
          this.Close();
          break;
        }
        if (!instance.ButtonDown(GFCInput.ButtonType.START))
          break;
        instance.buttonBuffer[GFCInput.ButtonTypeToInt(GFCInput.ButtonType.START)].Reset();
        this.Close();
        break;
      case Mode.PhotoMode:
        // In photo mode only the Triangle toggle is handled here; all other input is read by
        // PhotoModeTask.
        if (!instance.ButtonDown(GFCInput.ButtonType.Triangle))
          break;
        UXHelpBar helpBar = App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar;
        helpBar.IsVisible = !helpBar.IsVisible;
        break;
    }
  }

  /// <summary>
  /// m_master is set before Create() so later initialization that reads it, such as AsyncInit,
  /// finds it.
  /// </summary>
  public void Create(UXBRootUIController _master)
  {
    this.m_master = _master;
    this.Create();
  }

  protected override Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc => new Func<System.Threading.CancellationToken, UniTask>(this.AsyncInit);

  /// <summary>
  /// Runs in order: title creation, save data, internal panel, cooldown timer, photo panel volume,
  /// then a wait for the title. The retire button's availability comes from
  /// saveData.HasUnlockedCamp, and the cooldown length from the platform manager.
  /// </summary>
  private async UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
  {
    this.m_screenTitle.Create();
    // Existence is awaited before readiness, because IsReady is read through Instance.
    Func<bool> func1 = (Func<bool>) (() => CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing);
    await UniTask.WaitUntil(func1);
    func1 = (Func<bool>) (() => CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady());
    await UniTask.WaitUntil(func1);
    this.PauseMenuSlave.Create(CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.HasUnlockedCamp);
    this.m_takePhotoCooldownTimer = new TimedTask(CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.TakeScreenshotCooldown);
    this.m_takePhotoCooldownTimer.OnCompleteEvent.AddListener((UnityEngine.Events.UnityAction) (() => this.m_bIsInTakePhotoCooldown = false));
    UXBPhotoModeEditPanel photoModePanel = this.m_master.PhotoModeEditPanel;
    await UniTask.WaitUntil((Func<bool>) (() => photoModePanel.IsCreated));
    Volume volume = CartridgeBase<App.Core.GameManager>.Instance.volume;
    photoModePanel.SetupPostProcessVolume(volume);
    await UniTask.WaitUntil((Func<bool>) (() => this.m_screenTitle.IsCreated));
  }

  /// <summary>
  /// Disposes owned children and the timer and drops references. The UnityEngine.Object comparisons
  /// also treat destroyed components as null.
  /// </summary>
  protected override void DoDispose()
  {
    if ((UnityEngine.Object) null != (UnityEngine.Object) this.m_internalPanel)
    {
      this.m_internalPanel.Dispose();
      this.m_internalPanel = (UXButtonGroupPanel) null;
    }
    if ((UnityEngine.Object) null != (UnityEngine.Object) this.m_screenTitle)
    {
      this.m_screenTitle.Dispose();
      this.m_screenTitle = (UXScreenTitle) null;
    }
    if (this.m_takePhotoCooldownTimer != null)
    {
      this.m_takePhotoCooldownTimer.Dispose();
      this.m_takePhotoCooldownTimer = (TimedTask) null;
    }
    this.m_master = (UXBRootUIController) null;
    base.DoDispose();
  }
}
