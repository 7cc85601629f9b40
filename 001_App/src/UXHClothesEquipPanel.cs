/*
 * Lists, per character, the clothes that are either owned or sold in game. Owned clothes can be
 * equipped, and sold ones can be bought with in-game money. A row is locked when it is sold but
 * not owned. Confirming owned clothes sets them as active, then asynchronously reloads the
 * character in a pose taken from a voiced statement, refreshes the list and plays that statement.
 * The purchase, failure and equip paths end in RecoverListControl, which re-enables input and
 * restores the scroll position.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

public sealed class UXHClothesEquipPanel : UXHBaseEquipPanel
{
	/// <summary>
	/// Row for one clothes entry. Ownership is read from save data on every access, so a purchase
	/// is reflected as soon as AddClothes runs.
	/// </summary>
	public sealed class ListDatum : BaseListDatum<UXHClothesEquipPanel>
	{
		private DataTableClothes.ID m_eClothesID = DataTableClothes.ID.NONE;

		private DataTableClothes.DataPack m_clothesDatum;

		public DataTableClothes.ID ClothesID
		{
			get
			{
				return m_eClothesID;
			}
		}

		public override DataTableText.ID NameTextID
		{
			get
			{
				return (DataTableText.ID)m_clothesDatum.nameTextID;
			}
		}

		protected override DataTableEquipableItemCategory.ID EquipableItemCategory
		{
			get
			{
				return DataTableEquipableItemCategory.ID.Clothes;
			}
		}

		protected override bool ShowEquippedState
		{
			get
			{
				return true;
			}
		}

		protected override bool IsEquipped
		{
			get
			{
				return ClothesID == base.Master.ActiveCharacterEquippedClothesID;
			}
		}

		/// <summary>
		/// Owned clothes are never locked; only sold but unowned ones are.
		/// </summary>
		protected override bool IsLocked
		{
			get
			{
				return IsSoldInGame && !HasClothes;
			}
		}

		protected override bool ShowPrice => false;

		protected override int PriceValue => -1;

		protected override bool ShowUnusableExplanation => false;

		protected override DataTableText.ID UnusableExplanationTextID => DataTableText.ID.NONE;

		public bool HasClothes => CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.HasClothes(ClothesID);

		public bool IsSoldInGame => m_clothesDatum.IsSoldInGame();

		/// <summary>
		/// Purchase cost is the table's unlockMoney, shown in the confirm dialog.
		/// </summary>
		public int Price => m_clothesDatum.unlockMoney;

		public ListDatum(int _nIndex, UXHClothesEquipPanel _master, DataTableClothes.ID _eClothesID)
			: base(_nIndex, _master)
		{
			m_eClothesID = _eClothesID;
			m_clothesDatum = base.Master.ClothesTable.Data(_eClothesID);
		}
	}

	private DataTableClothes m_clothesTable;

	/// <summary>
	/// Union of the sold-in-game IDs and the unlocked IDs, without duplicates; built in
	/// DoCreateEquipPanel.
	/// </summary>
	private ReadOnlyCollection<DataTableClothes.ID> m_unlockedOrSoldInGameClothesIDCollection;

	public DataTableClothes ClothesTable => m_clothesTable;

	public DataTableClothes.ID ActiveCharacterEquippedClothesID => GameManager.GetBattleCharacterActiveClothes(TargetBattleCharacterType);

	/// <summary>
	/// Limits voiced statements to those flagged as selectable for clothes.
	/// </summary>
	protected override bool IsVoicedStatementMatch(ref DataTableVoicedStatement.DataPack _statementDatum)
	{
		return _statementDatum.isEquipClothesSelectable;
	}

	/// <summary>
	/// Uses the same filter as the weapon list, checked against the sold-or-unlocked union. Rows
	/// are numbered from 0 in table-index order.
	/// </summary>
	protected override void BuildRowDataForContentType(BattleCharacterType _eBattleCharacterType, System.Collections.Generic.List<UXListDatum> _contentTypeRowData)
	{
		DataTableBattleCharacter.ID eBattleCharacterID = ChapterHomeMaster.BattleCharacterTypeToID(_eBattleCharacterType);
		System.Collections.Generic.List<DataTableClothes.ID> clothesIDs = (from eID in EnumUtils.GetValues<DataTableClothes.ID>()
			where eBattleCharacterID == EnumUtils.IntCast<DataTableBattleCharacter.ID>(m_clothesTable.Data(eID).equipCharacter) && DataTableClothes.ID.NONE != eID && m_unlockedOrSoldInGameClothesIDCollection.Contains(eID)
			orderby m_clothesTable.Data(eID).index
			select eID).ToList();
		int rowIndex = 0;
		foreach (DataTableClothes.ID clothesID in clothesIDs)
		{
			_contentTypeRowData.Add(new ListDatum(rowIndex++, this, clothesID));
		}
	}

	protected override int SelectSetContentTypeScrollIndex(BattleCharacterType _eBattleCharacterType)
	{
		DataTableClothes.ID eEquippedClothesID = GameManager.GetBattleCharacterActiveClothes(_eBattleCharacterType);
		// Non-clothes rows cast to null and never match.
		return SearchListDynamicIndex(_eBattleCharacterType, (UXListDatum datum) => (datum as ListDatum)?.ClothesID == eEquippedClothesID);
	}

	/// <summary>
	/// Owned clothes are equipped at once. Sold, unowned clothes open a confirm dialog. Anything
	/// else is logged and control is restored. A null or wrong-typed datum returns without
	/// restoring input.
	/// </summary>
	protected override void DoOnItemConfirmed(UXListDatum _listDatum)
	{
		ListDatum datum = _listDatum as ListDatum;
		if (datum == null)
		{
			return;
		}
		if (datum.HasClothes)
		{
			ChangeIntoClothes(ref datum);
		}
		else if (datum.IsSoldInGame)
		{
			PersistentUIController persistentUIController = CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController;
			// Captured before the dialog, so the check and the deduction use the same price.
			int nPrice = datum.Price;
			persistentUIController.ShowConfirm(DataTableExtensions.GetLocalizedText(DataTableText.ID.BuyClothes_CheckDialog), nPrice, DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Yes), DataTableExtensions.GetLocalizedText(DataTableText.ID.General_No), true, delegate(object _eConfirmSelection)
			{
				UXSubmitCancelDialog.eSelection eSelection = (UXSubmitCancelDialog.eSelection)_eConfirmSelection;
				// Any selection other than Negative counts as a purchase.
				if (eSelection != UXSubmitCancelDialog.eSelection.Negative)
				{
					// Not enough money: for example, 400 held against a price of 500 shows the
					// failure alert and changes nothing.
					if (GameManager.Money < nPrice)
					{
						persistentUIController.ShowAlert(DataTableExtensions.GetLocalizedText(DataTableText.ID.BuyClothes_FailedDialog), DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check), delegate
						{
							RecoverListControl();
						});
					}
					else
					{
						// Ownership is saved before the money is deducted. For example, 1200 held
						// less a price of 500 leaves 700. The purchase does not equip the clothes;
						// a second confirm does that.
						CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.AddClothes(datum.ClothesID);
						GameManager.Money -= nPrice;
						persistentUIController.ShowAlert(DataTableExtensions.GetLocalizedText(DataTableText.ID.BuyClothes_SucceededDialog), DataTableExtensions.GetLocalizedText(datum.NameTextID), DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check), delegate
						{
							RecoverListControl();
						});
					}
				}
				else
				{
					RecoverListControl();
				}
			});
		}
		else
		{
			Debug.LogError($"Selected unobtainable clothes with ID: {datum.ClothesID}");
			RecoverListControl();
		}
	}

	/// <summary>
	/// Re-checks ownership before equipping. The reload is fire-and-forget and bound to the
	/// app-wide cancel token.
	/// </summary>
	private void ChangeIntoClothes(ref ListDatum _clothesDatum)
	{
		if (!_clothesDatum.HasClothes)
		{
			Debug.LogError($"Tried to equip unowned clothes with ID: {_clothesDatum.ClothesID}");
			RecoverListControl();
		}
		else
		{
			GameManager.SetBattleCharacterActiveClothes(TargetBattleCharacterType, _clothesDatum.ClothesID);
			ApplyCharacterClothesChange(GameFrame.appCancelToken).Forget();
		}
	}

	/// <summary>
	/// The statement is chosen first so the reload pose and the spoken line match. The reload is
	/// awaited before the list refresh and the statement, and input is restored last.
	/// </summary>
	private async UniTaskVoid ApplyCharacterClothesChange(System.Threading.CancellationToken _cancellationToken)
	{
		DataTableVoicedStatement.ID eActionCompleteStatementID = SelectActionCompleteStatement();
		DataTableAct.ID eChangeClothesActID = EnumUtils.IntCast<DataTableAct.ID>(CartridgeBase<DataTable>.Instance.GetTable<DataTableVoicedStatement>().Data(eActionCompleteStatementID).poseActID);
		await base.ChapterHomeMaster.ActiveCharacterController.RequestReloadCharacter(_cancellationToken, eChangeClothesActID);
		ForceRefreshListContentNoSelectionChange();
		PlayActionCompleteStatement(eActionCompleteStatementID, false);
		RecoverListControl();
	}

	/// <summary>
	/// Re-enables input and re-scrolls to the current selection through
	/// SetScrollIndexWithoutSelectionSE.
	/// </summary>
	private void RecoverListControl()
	{
		AllowInput = true;
		SetScrollIndexWithoutSelectionSE(SelectedIndex);
	}

	/// <summary>
	/// Builds the union from sold IDs followed by unlocked IDs; Distinct keeps the first
	/// occurrence. For example, sold {A, B} plus unlocked {B, C} gives {A, B, C}. The result is
	/// copied by ToList, so clearing the temporary list afterwards leaves the collection intact.
	/// </summary>
	protected override void DoCreateEquipPanel()
	{
		m_clothesTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableClothes>();
		System.Collections.Generic.List<DataTableClothes.ID> list = (from eID in EnumUtils.GetValues<DataTableClothes.ID>()
			where DataTableClothes.ID.NONE != eID && m_clothesTable.Data(eID).IsSoldInGame()
			select eID).ToList();
		list.AddRange(GameManager.GetUnlockedClothesIDs());
		m_unlockedOrSoldInGameClothesIDCollection = list.Distinct().ToList().AsReadOnly();
		list?.Clear();
	}

	protected override void DoDispose()
	{
		m_unlockedOrSoldInGameClothesIDCollection = null;
		m_clothesTable = null;
		base.DoDispose();
	}
}
