/*
 * Shows a localized license text that the player scrolls with the right stick, and goes back to
 * the options top panel on cancel. The text is set once at creation, and the scrollbar returns to
 * its default value each time showing starts. Cancel stores Back as the queued action, asks the
 * ChapterHome master to defer a change to OptionsTop, and then closes. When the close finishes,
 * the deferred change is executed, so the switch happens only after this panel is fully closed.
 */
#define MALICE

using System;

using UnityEngine;

using Rensaren.GameFrame;

using Rensaren.GameFrame.Cartridge;


using App;
using App.Core;

public sealed class UXHOptionsLicensePanel : UXSlavePanel {

    public enum eEndpointAction {
        Nothing = 0,

        Back    = 1
    }

    [SerializeField] UXDataTableText m_titleText;

    [SerializeField] UXFormattedText m_messageText;

    [SerializeField] UnityEngine.UI.Scrollbar m_scrollbar;

    /// <summary>
    /// Scroll speed in scrollbar units (0 to 1) per second, multiplied by frame time; at 0.15 and
    /// 60 fps each frame moves about 0.0025, so the whole range takes about 6.7 seconds.
    /// </summary>
    [SerializeField] float m_inputMaxScrollSpeed = 0.15f;

    /// <summary>
    /// Scrollbar position applied on every show start.
    /// </summary>
    const float c_fDefaultScrollbarValue = 1.0f;

    private ChapterHome ChapterHomeMaster {
        get {
            // The master panel must be a ChapterHome; any other master makes this cast throw.
            return (ChapterHome)MasterPanel;
        }
    }

    #region Scrollbar

    private float ScrollbarValue {
        get {
            return m_scrollbar.value;
        }

        set {
            // Clamping stops the per-frame additions from pushing past the 0 to 1 range of the
            // scrollbar.
            m_scrollbar.value = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }

    private void ResetScrollbarValue() {
        ScrollbarValue = c_fDefaultScrollbarValue;
    }

    #endregion Scrollbar

    #region UXFullscreenPanel

    /// <summary>
    /// Set just before Close and read in OnCloseCompleted, which is how the close completion knows
    /// which follow-up to run.
    /// </summary>
    private eEndpointAction QueuedAction {
        get;
        set;
    }

    protected override Action OnCancelInputAction {
        get {
            return OnCancelInput;
        }
    }

    private void OnCancelInput() {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    protected override void DoOnShowStart() {
        base.DoOnShowStart();

        // Runs after the base show logic so every visit starts from the same scroll position.
        ResetScrollbarValue();
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction) {
        QueuedAction = _eQueuedAction;

        // The deferred change is registered before Close, so it is already pending when
        // OnCloseCompleted executes it.
        if (QueuedAction == eEndpointAction.Back) {
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsTop);
        }

        Close();
    }

    protected override void OnCloseCompleted() {
        base.OnCloseCompleted();

        // Only Back is handled; any other value, including Nothing, logs an error and leaves the
        // panel change unexecuted.
        if (QueuedAction == eEndpointAction.Back) {
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
        } else {
            Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
        }
    }

    protected override void RefreshAllowInput(bool _value) {
        base.RefreshAllowInput(_value);
    }

    #endregion UXFullscreenPanel

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        m_titleText  .Create();
        m_messageText.Create();

        // Content is written once here and is not rewritten on later shows.
        m_messageText.SetTextBasic(DataTableText.ID.OptionsLicense_Content.GetLocalizedText());
    }

    protected override void _lateUpdate(float _fDeltaTime) {
        base._lateUpdate(_fDeltaTime);

        // No scrolling until the text elements exist and input is allowed.
        if (!IsCreated) {
            return;
        }

        if (!CanUseInput) {
            return;
        }

        GFCInput inputCartridge = GFCInput.Instance;

        // This frame's step; at 0.15 speed and 0.02 s frame time it is 0.003.
        float fScroll = Time.deltaTime * m_inputMaxScrollSpeed;

        // AxisRightYMinus raises the value, and the return makes it win when both directions are
        // held, so only one direction applies per frame.
        if (inputCartridge.Button(GFCInput.ButtonType.AxisRightYMinus)) {
            ScrollbarValue += fScroll;
            return;
        }

        if (inputCartridge.Button(GFCInput.ButtonType.AxisRightYPlus)) {
            ScrollbarValue -= fScroll;
        }
    }

    protected override void DoDispose() {
        m_scrollbar = null;

        // Child texts are disposed and cleared before the base dispose runs.
        if (null != m_messageText) { m_messageText.Dispose(); m_messageText = null; }
        if (null != m_titleText  ) { m_titleText  .Dispose(); m_titleText   = null; }

        base.DoDispose();
    }

    #endregion UXPanel

}
