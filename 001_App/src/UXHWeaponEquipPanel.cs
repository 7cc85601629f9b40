/*
 * Equip-mode weapon panel. Confirming a weapon row sets it as the target character's active weapon
 * and requests a model update. It then refreshes the list, plays a random completion line and
 * shows a result alert. Closing that alert restores input and scroll.
 */
using App;
using App.Core;
using Rensaren.GameFrame;

public sealed class UXHWeaponEquipPanel : UXHBaseWeaponEquipPanel
{
	protected override bool IsStrengthen => false;

	protected override bool IsVoicedStatementMatch(ref DataTableVoicedStatement.DataPack _statementDatum)
	{
		return _statementDatum.isEquipWeaponSelectable;
	}

	protected override void DoOnItemConfirmed(UXListDatum _listDatum)
	{
		UXHBaseWeaponEquipPanel.ListDatum listDatum = _listDatum as UXHBaseWeaponEquipPanel.ListDatum;
		if (listDatum == null)
		{
			return;
		}
		GameManager.SetBattleCharacterActiveWeapon(TargetBattleCharacterType, listDatum.WeaponID);
		base.ChapterHomeMaster.ActiveCharacterController.RequestModelUpdate();
		ForceRefreshListContentNoSelectionChange();
		PlayRandomActionCompleteStatement(true);
		// The selection is captured before the alert so the close callback re-scrolls to that same
		// row.
		int nReselectDatumIdx = SelectedIndex;
		PersistentUIController persistentUIController = CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController;
		persistentUIController.ShowAlert(DataTableExtensions.GetLocalizedText(DataTableText.ID.Equipment_EquipWeaponResultDialog), DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check), delegate
		{
			AllowInput = true;
			SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
		});
	}
}
