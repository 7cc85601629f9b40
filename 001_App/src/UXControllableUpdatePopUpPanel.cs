/*
 * Adds per-frame controller handling to a pop-up panel. Each _update runs the base update and then
 * checks input, but only while the panel is Showing, no persistent dialog is open and the subclass
 * condition allows it. A cancel-button press plays the cancel sound, records a Negative result and
 * closes; otherwise subclasses get UpdateAdditional. Close runs the DoBeforeHide hook before Hide,
 * and one replaceable action runs after the panel reports it has closed.
 */
using System;

using GFCInput = Rensaren.GameFrame.Cartridge.GFCInput;
using PlatformSpecificGF = App.Core.PlatformSpecificGF;

public class UXControllableUpdatePopUpPanel : UXPopUpPanel
{
    #region Update
    private void ControllableUpdate()
    {
        if (false == AllowControllableUpdate)
        {
            return;
        }
        DoControllableUpdate();
    }
    protected virtual void DoControllableUpdate()
    {
        // Input is skipped on any frame where the input or platform cartridge is not yet
        // instancing, so this is safe to run before those systems start.
        if (false == Rensaren.GameFrame.CartridgeBase<GFCInput>.isInstancing)
        {
            return;
        }

        var input = GFCInput.Instance;
        if (null == input)
        {
            return;
        }

        if (false == Rensaren.GameFrame.CartridgeBase<PlatformSpecificGF>.isInstancing)
        {
            return;
        }

        // ========================================
        //  Cancel
        // ========================================
        if (input.ButtonDown(Rensaren.GameFrame.CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.CancelButton))
        {
            UXSEPlayer.Play(UXSEPlayer.eSE.Cancel);
            // The Negative result is set before Close, so it is already in place when the panel
            // hides.
            Result = UXSubmitCancelDialog.eSelection.Negative;
            Close();
            // Returning here means UpdateAdditional does not run on the frame the panel closes.
            return;
        }

        // end
        UpdateAdditional();
    }
    protected virtual void UpdateAdditional()
    {
    }

    public void Close()
    {
        DoBeforeHide();
        Hide();
    }
    protected virtual void DoBeforeHide()
    {
    }

    /// <summary>
    /// Subclasses override this to add their own blocking condition; it is checked last, after the
    /// state and dialog checks.
    /// </summary>
    protected virtual bool AllowControllableUpdateAdditionalConditions { get { return true; } }
    protected bool AllowControllableUpdate
    {
        get
        {
            if (State != UXCommonBase.eState.Showing)
            {
                return false;
            }

            // 시스템이 우선
            if (App.Core.PersistentUIControllerGF.ObjectInstance.IsAnyDialogOpen)
            {
                return false;
            }

            // 따로 정해둔 조건 평가
            if (false == AllowControllableUpdateAdditionalConditions)
            {
                return false;
            }

            return true;
        }
    }
    protected override void _update(float _fDeltaTime)
    {
        base._update(_fDeltaTime);
        ControllableUpdate();
    }
    #endregion

    private Action m_onClosedAction;
    /// <summary>
    /// Replaces any earlier action rather than adding to it, so only the last request runs.
    /// </summary>
    public void RequestReplaceOnClosedAction(Action _newOnClosedAction)
    {
        m_onClosedAction = _newOnClosedAction;
    }
    protected override void OnClosed()
    {
        base.OnClosed();
        // The action is cleared after it runs, so one request fires at most once.
        if (null != m_onClosedAction)
        {
            m_onClosedAction();
            m_onClosedAction = null;
        }
    }
}
