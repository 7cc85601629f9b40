/*
 * Shows a modal message with one confirming button on top of the auto-closing message dialog. Each
 * Show overload stores the pop-up sound and start action, writes the message and button label,
 * then awaits the base Show with the close callback and delay. During opening the button starts
 * muted with submission off and is selected without a sound; at the end of opening it is unmuted
 * and can submit. An early confirmation locks the outcome, and the full confirmation goes through
 * the inherited OnPositive. Cancelling counts as the positive choice.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.Events;

public class UXAlertDialog : UXAutocloseDialog
{
    [SerializeField]
    private UXTextButton m_positiveButton;
    protected UXTextButton PositiveButton => m_positiveButton;

    /// <summary>
    /// Runs on the button's early confirmation event, before the full confirmation reaches
    /// OnPositive, so the outcome is fixed as soon as the press starts.
    /// </summary>
    private void OnPositiveEarly(UXEventButton _button)
    {
        LockOutcome();
    }

    /// <summary>
    /// Called by the inherited OnPositive before Result is set and Hide runs, so the button is
    /// muted before the dialog starts closing.
    /// </summary>
    protected override void DoOnPositive()
    {
        base.DoOnPositive();

        m_positiveButton.Button.Mute(true);
    }

    public void SelectPositive()
    {
        SelectButton(m_positiveButton.Button);
    }

    /// <summary>
    /// Turning submission off on this button after the outcome is locked stops a second press from
    /// submitting again.
    /// </summary>
    protected override void OnLockOutcome()
    {
        base.OnLockOutcome();

        m_positiveButton.Button.EnableSubmission = false;
    }

    /// <summary>
    /// Unlike the string overload, there is no default label, so the caller must supply the button
    /// text.
    /// </summary>
    public virtual async UniTask Show(
        char[] _cMessageContent, char[] _cPositiveContent,
        Action<object> _onClosedCallback = null, float _fShowDelay = 0f,
        ePopUpSound _ePopUpSound = ePopUpSound.PopUp, Action _doOnStartAction = null)
    {
        PopUpSound = _ePopUpSound;
        DoOnStartAction = _doOnStartAction;

        SetUpMessageWithPositive(_cMessageContent, _cPositiveContent);

        await base.Show(_onClosedCallback, _fShowDelay);
    }

    public virtual async UniTask Show(
        string _sMessageContent, string _sPositiveText = "OK",
        Action<object> _onClosedCallback = null, float _fShowDelay = 0f,
        ePopUpSound _ePopUpSound = ePopUpSound.PopUp, Action _doOnStartAction = null)
    {
        PopUpSound = _ePopUpSound;
        DoOnStartAction = _doOnStartAction;

        SetUpMessageWithPositive(_sMessageContent, _sPositiveText);

        await base.Show(_onClosedCallback, _fShowDelay);
    }

    /// <summary>
    /// The message is a format string, and _messageContentArg1 is filled into it by the formatted
    /// text setter.
    /// </summary>
    public virtual async UniTask Show<T1>(
        string _sMessageContent, T1 _messageContentArg1, string _sPositiveText = "OK",
        Action<object> _onClosedCallback = null, float _fShowDelay = 0f,
        ePopUpSound _ePopUpSound = ePopUpSound.PopUp, Action _doOnStartAction = null)
    {
        PopUpSound = _ePopUpSound;
        DoOnStartAction = _doOnStartAction;

        SetUpMessageWithPositive(_sMessageContent, _messageContentArg1, _sPositiveText);

        await base.Show(_onClosedCallback, _fShowDelay);
    }

    /// <summary>
    /// base.OnCreate must run first because it creates the message text; each listener is added
    /// here once per created dialog.
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        m_positiveButton.Create();

        m_positiveButton.Button.Mute(true);

        m_positiveButton.Button.OnIsSelectionConfirmedEarlyEvent.AddListener(OnPositiveEarly);
        m_positiveButton.Button.OnIsSelectionConfirmedEvent.AddListener(OnPositive);
    }

    /// <summary>
    /// The null check and clearing the field make a second dispose skip the button and go straight
    /// to the base.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_positiveButton)
        {
            m_positiveButton.Dispose();
            m_positiveButton = null;
        }

        base.DoDispose();
    }

    protected override void OnOpenStart()
    {
        base.OnOpenStart();

        // Submission stays off for the opening animation and is turned back on in OnOpenEnd.
        m_positiveButton.Button.EnableSubmission = false;
        m_positiveButton.Button.SetExternalCanTransition(true);

        ClearSelectable();
    }

    /// <summary>
    /// Runs only when SetUpMessage receives a non-null message, so a null message also leaves the
    /// button's active state and mute unchanged, although its label is still written.
    /// </summary>
    protected override void SetUpMessageCommon()
    {
        base.SetUpMessageCommon();

        m_positiveButton.SetActive(true);
        m_positiveButton.Button.Mute(true);
    }

    protected void SetUpMessageWithPositive(char[] _cMessageContent, char[] _cPositiveContent)
    {
        SetUpMessage(_cMessageContent);

        m_positiveButton.Text.Text.SetCharArray(_cPositiveContent);
    }

    protected void SetUpMessageWithPositive(string _sMessageContent, string _sPositiveText)
    {
        SetUpMessage(_sMessageContent);

        m_positiveButton.Text.SetTextBasic(_sPositiveText);
    }

    protected void SetUpMessageWithPositive<T1>(string _sMessageContent, T1 _messageContentArg1, string _sPositiveText)
    {
        SetUpMessage(_sMessageContent, _messageContentArg1);

        m_positiveButton.Text.SetTextBasic(_sPositiveText);
    }

    /// <summary>
    /// The positive button becomes the selection here, and the OK help-bar profile is shown only
    /// for dialogs the player must close; OnClosedUnique reverts it.
    /// </summary>
    protected override void OnOpenStartUnique()
    {
        SelectPositive();

        if (IsAutoclose)
        {
            return;
        }

        InterruptHelpBar(App.DataTableHelpBarProfile.ID.UI_General_OKDialogue);
    }

    protected override void OnOpenEnd()
    {
        base.OnOpenEnd();

        m_positiveButton.Button.Mute(false);
        m_positiveButton.Button.EnableSubmission = true;
    }

    protected override void OnClosedUnique()
    {
        RevertInterruptHelpBar();
    }

    /// <summary>
    /// Because this dialog offers one choice, closing it by cancel records Positive, the same
    /// result as pressing the button.
    /// </summary>
    protected override void DoOnHideFromCancel()
    {
        Result = UXSubmitCancelDialog.eSelection.Positive;

        PlayOKSE();
    }

    protected override bool SupportsCancel => false;
}
