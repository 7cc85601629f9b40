/*
 * Lists the target character's unlocked weapons as rows and drives the shared weapon detail pane.
 * Concrete panels choose, through IsStrengthen, between equip mode and strengthen mode.
 * DoCreateEquipPanel loads the weapon and weapon-level tables and snapshots the unlocked IDs.
 * BuildRowDataForContentType and each ListDatum constructor read these fields, so they depend on
 * it having run first. Showing the panel configures and opens the detail pane, selecting a row
 * retargets the pane, and hiding the panel closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;

public abstract class UXHBaseWeaponEquipPanel : UXHBaseEquipPanel
{
	/// <summary>
	/// Row for one weapon. Its table entry and its Weapon object are fetched once, in the
	/// constructor, and then kept.
	/// </summary>
	public sealed class ListDatum : BaseListDatum<UXHBaseWeaponEquipPanel>
	{
		private DataTableWeapon.ID m_eWeaponID = DataTableWeapon.ID.NONE;

		private DataTableWeapon.DataPack m_weaponDatum;

		private Weapon m_weapon;

		public DataTableWeapon.ID WeaponID
		{
			get
			{
				return m_eWeaponID;
			}
		}

		public override DataTableText.ID NameTextID
		{
			get
			{
				return (DataTableText.ID)m_weaponDatum.nameTextID;
			}
		}

		protected override DataTableEquipableItemCategory.ID EquipableItemCategory
		{
			get
			{
				return (DataTableEquipableItemCategory.ID)m_weaponDatum.equipableItemCategoryID;
			}
		}

		/// <summary>
		/// The equipped marker appears only outside strengthen mode.
		/// </summary>
		protected override bool ShowEquippedState
		{
			get
			{
				return !base.Master.IsStrengthen;
			}
		}

		protected override bool IsEquipped
		{
			get
			{
				return WeaponID == base.Master.ActiveCharacterEquippedWeaponID;
			}
		}

		protected override bool IsLocked => false;

		/// <summary>
		/// Together with ShowUnusableExplanation, this makes strengthen mode show exactly one of
		/// two things: the level-up price below the cap, or the max-level text at the cap. Outside
		/// strengthen mode it shows neither.
		/// </summary>
		protected override bool ShowPrice
		{
			get
			{
				if (!IsStrengthen)
				{
					return false;
				}
				return !IsAtCurrentMaxLevel;
			}
		}

		/// <summary>
		/// Reads the level-up cost from the level-table row for the weapon's current level. For
		/// example, a weapon at currentLevel 3 shows Data(3).levelUpMoney. This needs m_weapon,
		/// which DoDispose clears.
		/// </summary>
		protected override int PriceValue => base.Master.WeaponLevelTable.Data(m_weapon.currentLevel).levelUpMoney;

		protected override bool ShowUnusableExplanation
		{
			get
			{
				if (!IsStrengthen)
				{
					return false;
				}
				return IsAtCurrentMaxLevel;
			}
		}

		protected override DataTableText.ID UnusableExplanationTextID => DataTableText.ID.Equipment_AtMaxLevel;

		private bool IsStrengthen => base.Master.IsStrengthen;

		/// <summary>
		/// The cap comes from the equipment top panel, not from the level table.
		/// </summary>
		public bool IsAtCurrentMaxLevel => base.Master.ChapterHomeMaster.EquipmentTopPanel.IsWeaponAtLevelCap(WeaponID);

		public ListDatum(int _nIndex, UXHBaseWeaponEquipPanel _master, DataTableWeapon.ID _eWeaponID)
			: base(_nIndex, _master)
		{
			m_eWeaponID = _eWeaponID;
			m_weaponDatum = base.Master.WeaponTable.Data(_eWeaponID);
			m_weapon = _master.GameManager.GetWeapon(_eWeaponID);
		}

		public override void OnSelected()
		{
			base.Master.ChapterHomeMaster.WeaponDetailPane.TargetWeaponID = WeaponID;
		}

		/// <summary>
		/// Drops the cached Weapon before the base class disposes.
		/// </summary>
		protected override void DoDispose()
		{
			m_weapon = null;
			base.DoDispose();
		}
	}

	private DataTableWeapon m_weaponTable;

	private DataTableWeaponLevel m_weaponLevelTable;

	/// <summary>
	/// Assigned only in DoCreateEquipPanel, so rows reflect the unlock state at creation time.
	/// </summary>
	private ReadOnlyCollection<DataTableWeapon.ID> m_unlockedWeaponIDCollection;

	protected abstract bool IsStrengthen { get; }

	public DataTableWeapon WeaponTable => m_weaponTable;

	public DataTableWeaponLevel WeaponLevelTable => m_weaponLevelTable;

	public ReadOnlyCollection<DataTableWeapon.ID> UnlockedWeaponIDCollection => m_unlockedWeaponIDCollection;

	/// <summary>
	/// Read from GameManager on each access, so IsEquipped follows equip changes without rebuilding
	/// rows.
	/// </summary>
	public DataTableWeapon.ID ActiveCharacterEquippedWeaponID => GameManager.GetBattleCharacterActiveWeapon(TargetBattleCharacterType);

	/// <summary>
	/// Keeps weapons whose equipCharacter matches the character, excludes NONE, and requires an
	/// unlocked ID. Rows are numbered from 0 in table-index order. For example, unlocked weapons
	/// with index 5 and 2 become rows 1 and 0.
	/// </summary>
	protected override void BuildRowDataForContentType(BattleCharacterType _eBattleCharacterType, System.Collections.Generic.List<UXListDatum> _contentTypeRowData)
	{
		DataTableBattleCharacter.ID eBattleCharacterID = ChapterHomeMaster.BattleCharacterTypeToID(_eBattleCharacterType);
		System.Collections.Generic.List<DataTableWeapon.ID> weaponIDs = (from eID in EnumUtils.GetValues<DataTableWeapon.ID>()
			where eBattleCharacterID == EnumUtils.IntCast<DataTableBattleCharacter.ID>(m_weaponTable.Data(eID).equipCharacter) && DataTableWeapon.ID.NONE != eID && m_unlockedWeaponIDCollection.Contains(eID)
			orderby m_weaponTable.Data(eID).index
			select eID).ToList();
		int rowIndex = 0;
		foreach (DataTableWeapon.ID weaponID in weaponIDs)
		{
			_contentTypeRowData.Add(new ListDatum(rowIndex++, this, weaponID));
		}
	}

	protected override int SelectSetContentTypeScrollIndex(BattleCharacterType _eBattleCharacterType)
	{
		DataTableWeapon.ID eEquippedWeaponID = GameManager.GetBattleCharacterActiveWeapon(_eBattleCharacterType);
		// Non-weapon rows cast to null and never match the equipped ID.
		return SearchListDynamicIndex(_eBattleCharacterType, (UXListDatum datum) => (datum as ListDatum)?.WeaponID == eEquippedWeaponID);
	}

	/// <summary>
	/// The pane's cache and delta mode are set before the base show logic runs. The pane is made
	/// visible only afterwards, with IsShowingInstant false.
	/// </summary>
	protected override void DoOnShowStart()
	{
		UXHEquipmentWeaponDetailPane weaponDetailPane = base.ChapterHomeMaster.WeaponDetailPane;
		weaponDetailPane.ClearCache();
		weaponDetailPane.IsDefaultDeltaMode = IsStrengthen;
		base.DoOnShowStart();
		weaponDetailPane.IsShowingInstant = false;
		weaponDetailPane.IsShowing = true;
	}

	protected override void DoOnHide()
	{
		base.DoOnHide();
		base.ChapterHomeMaster.WeaponDetailPane.IsShowing = false;
	}

	protected override void DoCreateEquipPanel()
	{
		DataTable instance = CartridgeBase<DataTable>.Instance;
		m_weaponTable = instance.GetTable<DataTableWeapon>();
		m_weaponLevelTable = instance.GetTable<DataTableWeaponLevel>();
		// ToList materialises the unlocked IDs at this moment into a read-only snapshot.
		m_unlockedWeaponIDCollection = GameManager.GetUnlockedWeaponIDs().ToList().AsReadOnly();
	}

	protected override async UniTask DoAdditionalAsyncInit(System.Threading.CancellationToken _cancellationToken)
	{
		await base.DoAdditionalAsyncInit(_cancellationToken);
		// Polls once per Update frame until the chapter home reports the detail pane attached.
		await UniTask.WaitUntil(() => base.ChapterHomeMaster.IsWeaponDetailPaneAttached, PlayerLoopTiming.Update);
	}

	/// <summary>
	/// Releases the fields in reverse order of creation, then defers to the base class.
	/// </summary>
	protected override void DoDispose()
	{
		m_unlockedWeaponIDCollection = null;
		m_weaponLevelTable = null;
		m_weaponTable = null;
		base.DoDispose();
	}
}
