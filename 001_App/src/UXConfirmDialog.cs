/*
 * Adds a negative button to the alert dialog for yes/no questions. Each Show overload mutes the
 * negative button, records which button starts selected, writes its label, and then hands off to
 * the alert's Show for the message and positive label. OnOpenStart chooses the first selection
 * after the alert's override has cleared it, and OnOpenEnd makes both buttons usable. A negative
 * press, or a cancel, records Negative and hides the dialog.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UXConfirmDialog : UXAlertDialog
{
    [SerializeField]
    private UXTextButton m_negativeButton;

    private const bool c_bDefaultInitSelectPositive = false;

    private bool m_bInitSelectPositive;

    /// <summary>
    /// The early confirmation fixes the outcome before OnNegative runs, in the same way as the
    /// positive button.
    /// </summary>
    private void OnNegativeEarly(UXEventButton _button)
    {
        LockOutcome();
    }

    /// <summary>
    /// Unlike OnPositive, this guard checks only enabled, not the dialog state or autoclose.
    /// </summary>
    protected virtual void OnNegative(UXEventButton _button)
    {
        if (!enabled)
        {
            return;
        }

        m_negativeButton.Button.Mute(true);

        Result = UXSubmitCancelDialog.eSelection.Negative;
        Hide();

        PlayCancelSE();
    }

    public void SelectNegative()
    {
        SelectButton(m_negativeButton.Button);
    }

    /// <summary>
    /// After the alert's override turns off positive submission, negative submission is turned off
    /// too, so neither button can submit again.
    /// </summary>
    protected override void OnLockOutcome()
    {
        base.OnLockOutcome();

        m_negativeButton.Button.EnableSubmission = false;
    }

    /// <summary>
    /// The value is set by ShowCommon on every Show and read in OnOpenStart; it defaults to false,
    /// so the negative button starts selected.
    /// </summary>
    private bool InitSelectPositive
    {
        get { return m_bInitSelectPositive; }
        set { m_bInitSelectPositive = value; }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_negativeButton.Create();

        m_negativeButton.Button.OnIsSelectionConfirmedEarlyEvent.AddListener(OnNegativeEarly);
        m_negativeButton.Button.OnIsSelectionConfirmedEvent.AddListener(OnNegative);
    }

    protected override void DoDispose()
    {
        if (null != m_negativeButton)
        {
            m_negativeButton.Dispose();
            m_negativeButton = null;
        }

        base.DoDispose();
    }

    protected override void OnOpenStart()
    {
        base.OnOpenStart();

        m_negativeButton.Button.EnableSubmission = false;
        m_negativeButton.Button.SetExternalCanTransition(true);

        // The alert's OnOpenStart has just cleared the selection; because this class overrides
        // OnOpenStartUnique, which in the alert would select the positive button, the flag decides
        // here.
        if (InitSelectPositive)
        {
            SelectPositive();
        }
        else
        {
            SelectNegative();
        }
    }

    private void ShowCommon(bool _bInitSelectPositive)
    {
        m_negativeButton.Button.Mute(true);

        InitSelectPositive = _bInitSelectPositive;
    }

    /// <summary>
    /// Only the close callback is passed on, so the delay, sound and start action take the alert's
    /// defaults.
    /// </summary>
    public async UniTask Show(char[] _cMessageContent, char[] _cPositiveContent, char[] _cNegativeContent,
        bool _bInitSelectPositive = c_bDefaultInitSelectPositive, System.Action<object> _onClosedCallback = null)
    {
        ShowCommon(_bInitSelectPositive);

        m_negativeButton.Text.Text.SetCharArray(_cNegativeContent);

        await base.Show(_cMessageContent, _cPositiveContent, _onClosedCallback);
    }

    public async UniTask Show(string _sMessageContent, string _sPositiveContent, string _sNegativeContent,
        bool _bInitSelectPositive = c_bDefaultInitSelectPositive, System.Action<object> _onClosedCallback = null)
    {
        ShowCommon(_bInitSelectPositive);

        m_negativeButton.Text.SetTextBasic(_sNegativeContent);

        await base.Show(_sMessageContent, _sPositiveContent, _onClosedCallback);
    }

    public async UniTask Show<T1>(string _sMessageContent, T1 _messageContentArg1, string _sPositiveContent, string _sNegativeContent,
        bool _bInitSelectPositive = c_bDefaultInitSelectPositive, System.Action<object> _onClosedCallback = null)
    {
        ShowCommon(_bInitSelectPositive);

        m_negativeButton.Text.SetTextBasic(_sNegativeContent);

        await base.Show(_sMessageContent, _messageContentArg1, _sPositiveContent, _onClosedCallback);
    }

    /// <summary>
    /// Sealed, and does not call the alert's version, so the positive button is not force-selected
    /// here and the yes/no help-bar profile replaces the OK one.
    /// </summary>
    protected sealed override void OnOpenStartUnique()
    {
        if (IsAutoclose)
        {
            return;
        }

        InterruptHelpBar(App.DataTableHelpBarProfile.ID.UI_General_YesNoDialog);
    }

    protected override void OnOpenEnd()
    {
        base.OnOpenEnd();

        m_negativeButton.Button.Mute(false);
        m_negativeButton.Button.EnableSubmission = true;
    }

    protected sealed override void OnClosedUnique()
    {
        RevertInterruptHelpBar();
    }

    /// <summary>
    /// Cancel counts as the negative answer, matching SupportsCancel being true for this dialog.
    /// </summary>
    protected override void DoOnHideFromCancel()
    {
        Result = UXSubmitCancelDialog.eSelection.Negative;

        PlayCancelSE();
    }

    protected override bool SupportsCancel => true;
}
