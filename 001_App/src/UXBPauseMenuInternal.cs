/*
 * Builds the pause menu's five-button list, wiring each button's submit to record an endpoint
 * action. Photo mode and the two options entries ask the owning UXBPauseMenu to change mode and
 * keep it open; the other actions close it. The recorded action reaches the master's close
 * callback and is cleared whenever the master shows this panel again. Retire is counted as usable
 * only when Create received true.
 */
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class UXBPauseMenuInternal : UXMutableButtonGroupPanel
{
  /// <summary>
  /// Slot indices into m_mutableButtonArray as filled by CreateTopStructure; Count matches
  /// ExpectedButtonCount.
  /// </summary>
  public static class MainButtonIndex
  {
    public const int PhotoMode = 0;
    public const int OptionsGame = 1;
    public const int OptionsControls = 2;
    public const int Retry = 3;
    public const int Retire = 4;
    public const int Count = 5;
    public const int Undefined = -1;
  }

  public enum eEndpointAction
  {
    Nothing = 0,
    Retire = 1,
    Retry = 2,
    Unpause = 3,
    PhotoMode = 4,
    OptionsGame = 5,
    OptionsControls = 6,
  }

  /// <summary>
  /// Starts at Nothing, the same value ResetQueuedAction restores.
  /// </summary>
  private eEndpointAction m_eQueuedAction = DefaultEndpointAction;
  private bool m_bSupportRetire;

  private UXBPauseMenu PauseMenuMaster => this.m_masterPopUpPanel as UXBPauseMenu;

  [SerializeField]
  private UXPopUpPanel m_masterPopUpPanel;

  protected override int ExpectedButtonCount => 5;

  /// <summary>
  /// Retire sits at the last slot, index 4, so without retire support 4 of the 5 buttons count as
  /// usable.
  /// </summary>
  protected override int UsableButtonCount => this.m_bSupportRetire ? 5 : 4;

  /// <summary>
  /// Each slot gets an Endpoint value whose submit calls CloseAndQueueEndpointAction with that
  /// slot's action.
  /// </summary>
  protected override void CreateTopStructure()
  {
    UXMutableValue uxMutableValue1 = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
    uxMutableValue1.onSubmit.AddListener((UnityAction) (() =>
    {
      // Photo mode needs an initialized post-process volume; otherwise an error is logged and the
      // menu only closes.
      if (!this.PauseMenuMaster.IsPhotoModeVolumeInitialized)
      {
        UnityEngine.Debug.LogError((object) "Cannot start Photo Mode: IsVolumeInitialized is false!");
        this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.Nothing);
      }
      else
        this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.PhotoMode);
    }));
    this.m_mutableButtonArray[0].MutableValue = uxMutableValue1;
    UXMutableValue uxMutableValue2 = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
    uxMutableValue2.onSubmit.AddListener((UnityAction) (() => this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.OptionsGame)));
    this.m_mutableButtonArray[1].MutableValue = uxMutableValue2;
    UXMutableValue uxMutableValue3 = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
    uxMutableValue3.onSubmit.AddListener((UnityAction) (() => this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.OptionsControls)));
    this.m_mutableButtonArray[2].MutableValue = uxMutableValue3;
    UXMutableValue uxMutableValue4 = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
    uxMutableValue4.onSubmit.AddListener((UnityAction) (() => this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.Retry)));
    this.m_mutableButtonArray[3].MutableValue = uxMutableValue4;
    UXMutableValue uxMutableValue5 = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
    uxMutableValue5.onSubmit.AddListener((UnityAction) (() => this.CloseAndQueueEndpointAction(UXBPauseMenuInternal.eEndpointAction.Retire)));
    this.m_mutableButtonArray[4].MutableValue = uxMutableValue5;
  }

  private static UXBPauseMenuInternal.eEndpointAction DefaultEndpointAction => UXBPauseMenuInternal.eEndpointAction.Nothing;

  public UXBPauseMenuInternal.eEndpointAction QueuedAction
  {
    get => this.m_eQueuedAction;
    private set => this.m_eQueuedAction = value;
  }

  public void ResetQueuedAction()
  {
    this.m_eQueuedAction = UXBPauseMenuInternal.DefaultEndpointAction;
  }

  /// <summary>
  /// The action is stored before dispatch so the master's close callback can read it. Sub-mode
  /// actions leave the popup open and start that mode. Nothing, Retry and Retire (the default
  /// branch) close the master.
  /// </summary>
  private void CloseAndQueueEndpointAction(
    UXBPauseMenuInternal.eEndpointAction _eQueuedAction)
  {
    this.m_eQueuedAction = _eQueuedAction;
    switch (_eQueuedAction)
    {
      case UXBPauseMenuInternal.eEndpointAction.PhotoMode:
        this.PauseMenuMaster.RequestChangeMode(UXBPauseMenu.Mode.PhotoMode);
        break;
      case UXBPauseMenuInternal.eEndpointAction.OptionsGame:
        this.PauseMenuMaster.RequestChangeMode(UXBPauseMenu.Mode.OptionsGame);
        break;
      case UXBPauseMenuInternal.eEndpointAction.OptionsControls:
        this.PauseMenuMaster.RequestChangeMode(UXBPauseMenu.Mode.OptionsControls);
        break;
      default:
        this.PauseMenuMaster.Close();
        break;
    }
  }

  /// <summary>
  /// Lets the master run this panel's protected DoBeforeHide as part of its own hide.
  /// </summary>
  public void DoOnMasterBeforeHide() => this.DoBeforeHide();

  /// <summary>
  /// The flag is set before Create() so UsableButtonCount reflects it during creation.
  /// </summary>
  public void Create(bool _bSupportRetire)
  {
    this.m_bSupportRetire = _bSupportRetire;
    this.Create();
  }

  protected override void DoDispose()
  {
    base.DoDispose();
    this.m_masterPopUpPanel = (UXPopUpPanel) null;
  }
}
