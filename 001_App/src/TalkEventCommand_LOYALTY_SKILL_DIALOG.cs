/*
 * Shows a localized alert with its text from parameter A and a General_Check button, and holds the
 * talk event until the persistent UI reports no alert open.
 */
using App;
using App.Core;
using UnityEngine;

public sealed class TalkEventCommand_LOYALTY_SKILL_DIALOG : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.DataTableTextID;

    public DataTableText.ID DialogTextID
    {
        get { return GetParameter<DataTableText.ID>(TalkEventCommandBase.ParameterIndex.A); }
    }

    public override void StartExecution()
    {
        var ui = PersistentUIControllerGF.Instance.PersistentUIController;

        // When another dialog is already open, no alert is shown, and completion then only checks
        // whether some alert happens to be open.
        if (ui.IsAnyDialogOpen)
        {
            Debug.LogWarning("Tried to start LOYALTY_SKILL_DIALOG with dialog open!");
            return;
        }

        ui.ShowAlert(
            DialogTextID.GetLocalizedText(),
            DataTableText.ID.General_Check.GetLocalizedText(),
            (System.Action<object>)null,
            0f,
            UXBaseDialog.ePopUpSound.PopUp,
            (System.Action)null);
    }

    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete => !PersistentUIControllerGF.Instance.PersistentUIController.IsAlertOpen;
}
