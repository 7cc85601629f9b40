/*
 * Shows a message dialog that the player can confirm or that closes itself. The message text is
 * disabled while it is written and while the text base opens, and it is enabled again when the
 * opening animation or OnOpenEnd finishes. ShowAutoclose passes true and an optional display
 * duration to the base Show, and it returns UniTaskVoid, so callers cannot await it. A positive
 * press sets the result and hides the dialog only when the dialog is enabled, at least Showing,
 * and not autoclosing. Subclasses hook into DoOnPositive and SetUpMessageCommon and reuse the
 * static selection helpers.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UXAutocloseDialog : UXSubmitCancelDialog
{
    [SerializeField]
    private UXFormattedText m_messageText;
    [SerializeField]
    private RectTransform m_textBase;

    private const float c_fOpeningScaleTweenDuration = 0.2f;

    protected void PlayOKSE()
    {
    }

    private bool HasMessageText => null != m_messageText;
    private bool HasTextBase => null != m_textBase;

    /// <summary>
    /// The button is muted for the forced selection and unmuted afterward, so it is left selected
    /// and unmuted.
    /// </summary>
    protected static void SelectButton(Selectable _button)
    {
        _button.Mute(true);

        _button.TryForceSelectSelectable();

        _button.Mute(false);
    }

    protected static void ClearSelectable()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// The default null argument lets the method be called with no button as well as from a button
    /// event.
    /// </summary>
    protected virtual void OnPositive(UXEventButton _button = null)
    {
        // Ignores presses while disabled, before the dialog is showing, or when autoclosing,
        // where the player has no input to give.
        if (!enabled || State < eState.Showing || IsAutoclose)
        {
            return;
        }

        // DoOnPositive runs before Result and Hide, so a subclass can react while the dialog is
        // still open.
        DoOnPositive();

        Result = UXSubmitCancelDialog.eSelection.Positive;
        Hide();

        PlayOKSE();
    }

    protected virtual void DoOnPositive() { /*do nothing*/ }

    public virtual async UniTaskVoid ShowAutoclose(
        char[] _cMessageContent, Action<object> _onClosedCallback = null, float _fShowDelay = 0f,
        ePopUpSound _ePopUpSound = ePopUpSound.PopUp, Action _doOnStartAction = null, float? _fDisplayDuration = null)
    {
        PopUpSound = _ePopUpSound;
        DoOnStartAction = _doOnStartAction;

        SetUpMessage(_cMessageContent);

        await base.Show(_onClosedCallback, _fShowDelay, true, _fDisplayDuration);
    }

    public virtual async UniTaskVoid ShowAutoclose(
        string _sMessageContent, Action<object> _onClosedCallback = null, float _fShowDelay = 0f,
        ePopUpSound _ePopUpSound = ePopUpSound.PopUp, Action _doOnStartAction = null, float? _fDisplayDuration = null)
    {
        PopUpSound = _ePopUpSound;
        DoOnStartAction = _doOnStartAction;

        SetUpMessage(_sMessageContent);

        await base.Show(_onClosedCallback, _fShowDelay, true, _fDisplayDuration);
    }

    /// <summary>
    /// A null message returns before SetUpMessageCommon, so the text and any subclass setup stay as
    /// they were. An empty array still goes through.
    /// </summary>
    protected void SetUpMessage(char[] _cMessageContent)
    {
        if (_cMessageContent == null)
        {
            return;
        }

        SetUpMessageCommon();

        if (HasMessageText)
        {
            m_messageText.Text.SetCharArray(_cMessageContent);
        }
    }

    protected void SetUpMessage(string _sMessageContent)
    {
        if (_sMessageContent == null)
        {
            return;
        }

        SetUpMessageCommon();

        if (HasMessageText)
        {
            m_messageText.SetTextBasic(_sMessageContent);
        }
    }

    /// <summary>
    /// _arg1 is formatted into _sMessageContent by the formatted text component rather than
    /// appended.
    /// </summary>
    protected void SetUpMessage<T1>(string _sMessageContent, T1 _arg1)
    {
        if (_sMessageContent == null)
        {
            return;
        }

        SetUpMessageCommon();

        if (HasMessageText)
        {
            m_messageText.SetTextFormatted(_sMessageContent, _arg1);
        }
    }

    /// <summary>
    /// The text stays disabled until OnOpening finishes its scale tween or OnOpenEnd runs, so the
    /// message does not appear while its base is still at zero width.
    /// </summary>
    protected virtual void SetUpMessageCommon()
    {
        if (HasMessageText)
        {
            m_messageText.enabled = false;
        }
    }

    protected override async UniTask OnOpening()
    {
        // The scale is (0, 1, 1): only the width collapses, and it is applied before the base
        // opening starts.
        var scale = Vector3.one;
        scale.x = 0f;

        if (HasTextBase)
        {
            m_textBase.localScale = scale;
        }

        await base.OnOpening();

        float fT = 0f;

        // The getter and setter share fT. Each step copies the tweened value into scale.x, so the
        // width grows from 0 to 1 over 0.2 seconds while height stays 1. SetUpdate(true) makes the
        // tween ignore Time.timeScale, so it still runs while the game is paused.
        await DOTween.To(() => fT, x =>
        {
            fT = x;
            scale.x = x;

            if (HasTextBase)
            {
                m_textBase.localScale = scale;
            }
        }, 1f, c_fOpeningScaleTweenDuration).SetUpdate(true);

        // The text is enabled only after the width tween has been awaited.
        if (HasMessageText)
        {
            m_messageText.enabled = true;
        }
    }

    protected override void OnOpenEnd()
    {
        base.OnOpenEnd();

        if (HasMessageText)
        {
            m_messageText.enabled = true;
        }
    }

    /// <summary>
    /// Closing by cancel records 0 here; UXAlertDialog and UXConfirmDialog replace this with their
    /// own selections.
    /// </summary>
    protected override void DoOnHideFromCancel()
    {
        Result = 0;
    }

    /// <summary>
    /// The autoclose speed is reset before base.OnClosed, so the next showing starts from the
    /// default speed.
    /// </summary>
    protected override void OnClosed()
    {
        SetDefaultAutoCloseSpeed();

        base.OnClosed();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        if (HasMessageText)
        {
            m_messageText.Create();
        }
    }

    protected override void DoDispose()
    {
        if (null != m_messageText)
        {
            m_messageText.Dispose();
            m_messageText = null;
        }

        // The text base is only released, not disposed, because it is a plain RectTransform
        // reference.
        m_textBase = null;

        base.DoDispose();
    }
}
