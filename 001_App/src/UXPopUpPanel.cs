/*
 * Dialog that saves the help-bar visibility, and optionally the selected UI object, when it pops
 * up. It shows its help-bar profile and activates itself, and its hide restores what it saved.
 * While a loading screen is up, its per-frame update hides it unless m_displayThroughLoading is
 * set.
 */
using System;
using UnityEngine;
using App;
using App.Core;
using App.UI;

public class UXPopUpPanel : UXBaseDialog {
    [SerializeField]
    private DataTableHelpBarProfile.ID m_helpBarProfileID = DataTableHelpBarProfile.ID.NONE;
    [SerializeField]
    private bool m_displayThroughLoading = false;

    [SerializeField]
    protected bool m_stealSelectionFocus = false;
    /// <summary>
    /// Set by StealSelectionFocus and restored and cleared on hide; used only when
    /// m_stealSelectionFocus is true.
    /// </summary>
    private GameObject m_backupSelectedGameObject = null;

    private void StealSelectionFocus() {
        if (!m_stealSelectionFocus) {
            return;
        }

        m_backupSelectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    private void RevertStealSelectionFocus() {
        if (!m_stealSelectionFocus) {
            return;
        }

        // If nothing was selected at pop-up, the current selection is left alone on hide.
        if (null != m_backupSelectedGameObject) {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_backupSelectedGameObject);
            m_backupSelectedGameObject = null;
        }
    }

    protected virtual DataTableHelpBarProfile.ID BaseHelpBarProfileId { get { return m_helpBarProfileID;  } }
    private DataTableHelpBarProfile.ID m_dynamicHelpBarProfileId = DataTableHelpBarProfile.ID.NONE;
    public DataTableHelpBarProfile.ID DynamicHelpBarProfileId { get { return m_dynamicHelpBarProfileId; } set { m_dynamicHelpBarProfileId = value; } }
    public void ClearDynamicHelpBarProfileId() {
        DynamicHelpBarProfileId = DataTableHelpBarProfile.ID.NONE;
    }
    /// <summary>
    /// A dynamic ID other than NONE wins. If the dynamic ID is NONE, the base ID is used, which can
    /// also be NONE, and then no profile is shown.
    /// </summary>
    public DataTableHelpBarProfile.ID HelpBarProfileId {
        get {
            if (DataTableHelpBarProfile.ID.NONE != m_dynamicHelpBarProfileId) { return m_dynamicHelpBarProfileId;  }
            return BaseHelpBarProfileId;
        }
    }
    public bool HasHelpBarProfileId { get { return !(DataTableHelpBarProfile.ID.NONE == HelpBarProfileId); } }
    protected void ReflectHelpBarProfileId() {
        if (HasHelpBarProfileId) {
            App.Core.PersistentUIControllerGF.ObjectInstance.HelpBar.Show(HelpBarProfileId);
        }
    }

    protected bool IsShowingHelpBar {
        get{ return PersistentUIControllerGF.ObjectInstance.HelpBar.IsVisible; }
        set{ PersistentUIControllerGF.ObjectInstance.HelpBar.IsVisible = value; }
    }
    private bool m_bBackupWasShowingHelpBarOnPopUp = false;
    public virtual void PopUp(Action<object> _callback = null) {

        // Captured before any profile is shown, so the hide restores the visibility from before
        // the pop-up.
        m_bBackupWasShowingHelpBarOnPopUp = IsShowingHelpBar;

        StealSelectionFocus();

        if (HasHelpBarProfileId) {
            PersistentUIController persistentUIController = App.Core.PersistentUIControllerGF.ObjectInstance;
            // If the bar is already visible, the profile is set as an interrupt, which the hide
            // reverts; otherwise the bar is shown with it.
            if (persistentUIController.IsHelpBarVisible) {
                persistentUIController.HelpBar.SetInterruptHelpBarProfileID(HelpBarProfileId);
            } else {
                persistentUIController.HelpBar.Show(HelpBarProfileId);
            }
        }

        this.SetActive(true);

        Show(_callback);
    }
    /// <summary>
    /// Writing true calls PopUp with no callback; writing false calls Hide.
    /// </summary>
    public bool Display {
        set{
            if (value) {
                PopUp();
                return;
            }

            Hide();
        }
    }

    protected override void DoOnHide() {
        base.DoOnHide();

        RevertStealSelectionFocus();

        IsShowingHelpBar = m_bBackupWasShowingHelpBarOnPopUp;

        PersistentUIController persistentUIController = App.Core.PersistentUIControllerGF.ObjectInstance;
        // The interrupt profile is reverted only when the help bar is loaded.
        if (persistentUIController.IsHelpBarLoaded) {
            persistentUIController.HelpBar.RevertInterruptHelpBarProfileID();
        }
    }

    protected override Action<float> UpdateAction { get { return _update; } }
    protected virtual void _update(float _fDeltaTime) {
        // Checked every frame while this update runs.
        if (!m_displayThroughLoading && App.Core.PersistentUIControllerGF.ObjectInstance.IsLoadingScreenActive) {
            Display = false;
        }
    }

    protected override bool RunCreateOnAwake { get { return false; } }
}
