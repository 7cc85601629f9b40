/*
 * Base class for a panel that belongs to a master panel. Its focus is true only while the master's
 * CurrentPanel is this panel, and its input hijack flag is copied up to the master.
 * Create(UXMasterPanel) links the master and then runs creation, which does not run on Awake. On
 * each tick where CanUseInput holds, at most one input is dispatched. An overridden custom action
 * takes over completely; otherwise buttons are checked in a fixed order, and the first pressed one
 * whose action a subclass has overridden to be non-null runs.
 */
using UnityEngine;

#pragma warning disable 649

/// <summary>
/// 基底となる UXPanel の子パネル継承基底.
/// </summary>
/// <remarks>
/// 1.親パネルを持つ
/// </remarks>
public class UXSlavePanel : UXPanel {
#region Serialize

    /// <summary>UXPanel 継承時はここから派生させる</summary>
    [SerializeField] private UXMasterPanel m_masterPanel;
    /// <summary>
    /// Set either in the inspector or by Create(UXMasterPanel).
    /// </summary>
    public UXMasterPanel MasterPanel { get { return m_masterPanel; } }

#region Helper

    protected bool HasMasterPanel {
        get { return (null != m_masterPanel); }
    }

    protected void RefreshHelpBarIfActive() {
        // Without a master, the help bar is always refreshed; with one, only while this panel is
        // the master's current panel.
        if (HasMasterPanel) {
            //サブ階層ユニットはこの動的変更専用なのでだめ
            if (MasterPanel.CurrentPanel != this) return;
        }

        RefreshHelpBarProfile();
    }

#endregion //Helper

    /// <summary>
    /// 初期化処理中のフラグ.
    /// <para>このパネルの初期設定中は常に true て返す事.</para>
    /// </summary>
    /// <returns>
    /// true:初期化処理中
    /// false:初期化完了
    /// </returns>
    public virtual bool IsDoingDynamicInit { get { return false; } }

#region External View Title

    /// <summary>
    /// NONE means there is no external title, which is exactly what HasExternalScreenTitleID tests.
    /// </summary>
    [SerializeField] private App.DataTableScreenTitle.ID m_externalScreenTitleID = App.DataTableScreenTitle.ID.NONE;
    public App.DataTableScreenTitle.ID ExternalScreenTitleID { get { return m_externalScreenTitleID; } }
    public bool HasExternalScreenTitleID { get { return (App.DataTableScreenTitle.ID.NONE != ExternalScreenTitleID); } }

#endregion //External View Title

#endregion //Serialize

#region UI Management

    public override bool HasFocus {
        get {
            // A panel without a master never has focus, so CanUseInput is false and OnDeltaTick
            // dispatches nothing.
            if (!HasMasterPanel) return false;
            return (this == m_masterPanel.CurrentPanel);
        }
    }

#region Hijack

    protected override void OnInputHijackStatusChanged() {
        base.OnInputHijackStatusChanged();
        // Copying the flag up keeps the master's hijack state matching this panel's.
        if (HasMasterPanel) {
            //UXN.v.44 スレーブの応答が一切返らないのは変。UXN.v.42 のように互換はあったほうがいいのでそのままスレーブから呼ぶ
            m_masterPanel.InputHijacked = m_bInputHijacked;
        }
    }

#endregion //Hijack

    /// <summary>初期選択を情報なしで設定調整する</summary>
    public void SetInitialSelection() {
        // Delegates to the overridable hook; the base hook does nothing.
        DoOnSetInitialSelectionExclusive();
    }

    protected virtual void DoOnSetInitialSelectionExclusive() { }

#region Flags to Control

    /// <summary>
    /// 初期化完了時に実行される、サブクラスでの処理は、ここで抑止する
    /// <para>初期化中（=Create中）のフォーカス管理は、常にWindowが握る</para>
    /// </summary>
    public virtual bool AllowInputOnInitComplete { get { return true; } }

/// Submit系
    private bool CanExecuteSubmitInput { get { return (null == OnSubmitInputAction) ? false : true; } }
    /// <summary>
    /// Returning a non-null action from an override enables that input, since each CanExecute
    /// property only tests its action for null.
    /// </summary>
    protected virtual System.Action OnSubmitInputAction { get { return null; } }

/// Cancel系
    private bool CanExecuteCancelInput { get { return (null == OnCancelInputAction || BlockOnCancelAdditional) ? false : true; } }
    /// <summary>
    /// Cancel is also suppressed while BlockOnCancelAdditional is true, even when an action exists.
    /// </summary>
    protected virtual System.Action OnCancelInputAction { get { return null; } }

/// Square系
    private bool CanExecuteSquareInput { get { return (null == OnSquareInputAction) ? false : true; } }
    protected virtual System.Action OnSquareInputAction { get { return null; } }

/// Triangle系
    private bool CanExecuteTriangleInput { get { return (null == OnTriangleInputAction) ? false : true; } }
    protected virtual System.Action OnTriangleInputAction { get { return null; } }

/// Options系
    private bool CanExecuteOptionsInput { get { return (null == OnOptionsInputAction) ? false : true; } }
    protected virtual System.Action OnOptionsInputAction { get { return null; } }

/// TouchPad系
    private bool CanExecuteTouchPadInput { get { return (null == OnTouchPadInputAction) ? false : true; } }
    protected virtual System.Action OnTouchPadInputAction { get { return null; } }

/// L1,R1,L2,R2系
    private bool CanExecuteL1Input { get { return (null == OnL1InputAction) ? false : true; } }
    protected virtual System.Action OnL1InputAction { get { return null; } }
    private bool CanExecuteR1Input { get { return (null == OnR1InputAction) ? false : true; } }
    protected virtual System.Action OnR1InputAction { get { return null; } }
    private bool CanExecuteL2Input { get { return (null == OnL2InputAction) ? false : true; } }
    protected virtual System.Action OnL2InputAction { get { return null; } }
    private bool CanExecuteR2Input { get { return (null == OnR2InputAction) ? false : true; } }
    protected virtual System.Action OnR2InputAction { get { return null; } }
    private bool CanExecuteL3Input { get { return (null == OnL3InputAction) ? false : true; } }
    protected virtual System.Action OnL3InputAction { get { return null; } }
    private bool CanExecuteR3Input { get { return (null == OnR3InputAction) ? false : true; } }
    protected virtual System.Action OnR3InputAction { get { return null; } }

/// MouseButtonLeftInput系
    private bool CanExecuteMouseButtonLeftInput { get { return (null == OnMouseButtonLeftInputAction) ? false : true; } }
    protected virtual System.Action OnMouseButtonLeftInputAction { get { return null; } }

/// カスタムの入力設定
    private bool UseCustomInputAction { get { return (null == OnCustomInputAction) ? false : true; } }
    /// <summary>
    /// When non-null, this replaces all built-in button handling.
    /// </summary>
    protected virtual System.Action OnCustomInputAction { get { return null; } }

    /// <summary>
    /// Every check must pass. An open dialog anywhere in the persistent UI controller also blocks
    /// input to this panel.
    /// </summary>
    protected bool CanUseInput {
        get {
            if (!HasFocus) return false;
            if (InputHijacked) return false;
            if (LockoutControl) return false;
            if (!AllowInput) return false;
            if (Tweening) return false;
            if (Rensaren.GameFrame.CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.IsAnyDialogOpen) return false;

            return true;
        }
    }

#endregion //Flags to Control

    protected override void OnDeltaTick(float _fDeltaTick) {
        base.OnDeltaTick(_fDeltaTick);
        //入力許可されているかどうかを調べる
        if (!CanUseInput) return;

        // Custom handling returns before any button is polled, so the per-button actions are
        // ignored while it is set.
        if (UseCustomInputAction) {
            OnCustomInputAction(); //カスタムは全部実体側に任せるので、無条件で実行する
            return;
        }

        // The logical OK and cancel buttons come from the platform manager; the other inputs use
        // fixed button types.
        var input = Rensaren.GameFrame.CartridgeBase<Rensaren.GameFrame.Cartridge.GFCInput>.Instance;
        var manager = Rensaren.GameFrame.CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;

        //submit input
        if (CanExecuteSubmitInput && input.ButtonDown(manager.OKButton)) {
            OnSubmitInputAction();
            return;
        }

        //cancel input
        if (CanExecuteCancelInput && input.ButtonDown(manager.CancelButton)) {
            // The cancel sound plays before the action, and only for cancel.
            PlayCancelledSE();
            OnCancelInputAction();
            return;
        }

        //square input
        if (CanExecuteSquareInput && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Square)) {
            OnSquareInputAction();
            return;
        }

        //triangle input
        if (CanExecuteTriangleInput && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Triangle)) {
            OnTriangleInputAction();
            return;
        }

        //options input
        if (CanExecuteOptionsInput && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Options)) {
            OnOptionsInputAction();
            return;
        }

        //touchpad input
        if (CanExecuteTouchPadInput && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.TouchpadClick)) {
            OnTouchPadInputAction();
            return;
        }

        //L1 input
        if (CanExecuteL1Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.L1)) {
            OnL1InputAction();
            return;
        }

        //R1 input
        if (CanExecuteR1Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.R1)) {
            OnR1InputAction();
            return;
        }

        //L2 input
        if (CanExecuteL2Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.L2)) {
            OnL2InputAction();
            return;
        }

        //R2 input
        if (CanExecuteR2Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.R2)) {
            OnR2InputAction();
            return;
        }

        //L3 input
        if (CanExecuteL3Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.L3)) {
            OnL3InputAction();
            return;
        }

        //R3 input
        if (CanExecuteR3Input && input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.R3)) {
            OnR3InputAction();
            return;
        }

        //MouseButtonLeft input
        if (CanExecuteMouseButtonLeftInput && input.MouseButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.MouseButtonType.Left)) {
            OnMouseButtonLeftInputAction();
            return;
        }
    }

    /// <summary>
    /// Creation is deferred to Create, so the master can be set before it runs.
    /// </summary>
    protected override bool RunCreateOnAwake { get { return false; } }

    public void Create(UXMasterPanel _masterPanel) {
        // The master is stored before Create runs, so code running during creation can already
        // reach it.
        m_masterPanel = _masterPanel;
        Create();
    }

#endregion //UI Management
}
