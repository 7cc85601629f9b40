/*
 * Abstract detail section that shows one weapon's name, category icon and category text, plus a
 * common group that compares the weapon's current level with a target level. Assigning a new
 * TargetWeaponID reflects that weapon's rows and resets the target level to the subclass default
 * from CurrentLevelIDToDefaultTargetID. Callers can then overwrite the target level or revert it
 * to that default. The tables and widgets are set up in OnCreate, so the target setters are meant
 * to be used only after creation.
 */
using Cysharp.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace App
{
	public abstract class UXHEquipmentDetailWeaponBaseSection :
		UXHEquipmentDetailSectionBase
	{
		#region Section Specific

		protected DataTableWeaponLevel DataTableWeaponLevel { get { return m_dataTableWeaponLevel; } }

		#endregion // Section Specific

		#region Target

		/// <summary>
		/// Resets only the cached ID and leaves the display as it is, so assigning the same weapon
		/// again is no longer skipped and is reflected anew.
		/// </summary>
		public void ClearCache()
		{
			m_eCachedTargetWeaponID = DataTableWeapon.ID.NONE;
		}

		/// <summary>
		/// NONE doubles as the value for "no weapon cached".
		/// </summary>
		private const DataTableWeapon.ID c_eUncachedTargetWeaponID = DataTableWeapon.ID.NONE;
		public DataTableWeapon.ID TargetWeaponID
		{
			get
			{
				return m_eCachedTargetWeaponID;
			}
			set
			{
				// An equal ID is ignored, so the display and the target level are reset only when
				// the weapon changes; call ClearCache first to force a refresh.
				if (m_eCachedTargetWeaponID == value)
				{
					return;
				}

				m_eCachedTargetWeaponID = value;
				ReflectCachedTargetWeaponID();
			}
		}
		private DataTableWeapon.ID m_eCachedTargetWeaponID = c_eUncachedTargetWeaponID;

		private void ReflectCachedTargetWeaponID()
		{
			// Assigning NONE stores it but logs an error and leaves the previous weapon on screen.
			if (DataTableWeapon.ID.NONE == m_eCachedTargetWeaponID)
			{
				Debug.LogError("m_eCachedTargetCharacterID is NONE!");
				return;
			}

			DataTableWeapon.DataPack target = m_dataTableWeapon.Data(m_eCachedTargetWeaponID);

			m_nameText.DataTableTextIDAsInt = target.nameTextID;

			// Weapon rows hold the category as an int; it is cast to the enum to look up both the
			// category row and its icon.
			DataTableEquipableItemCategory.ID eEquipableItemCategoryID = EnumUtils.IntCast<DataTableEquipableItemCategory.ID>(target.equipableItemCategoryID);
			DataTableEquipableItemCategory.DataPack equipableItemCategory = m_dataTableEquipableItemCategory.Data(eEquipableItemCategoryID);
			m_categoryIcon.Sprite = Master.EquippableItemCategorySpriteManager.GetAsset(eEquipableItemCategoryID);
			m_categoryText.DataTableTextIDAsInt = equipableItemCategory.nameTextID;

			// OnReflect

			OverwriteTargetLevelWithDefault();

			// The subclass hook runs after the name, category and default target level are shown.
			DoOnReflectCachedTargetWeaponID(m_eCachedTargetWeaponID);
		}

		protected virtual void DoOnReflectCachedTargetWeaponID(DataTableWeapon.ID _eCachedTargetWeaponID)
		{ }

		#endregion // Target

		#region Target Level

		/// <summary>
		/// Maps the weapon's current level to the level used as the target when a weapon is set or
		/// reverted; returning NONE falls back to the current level.
		/// </summary>
		protected abstract DataTableWeaponLevel.ID CurrentLevelIDToDefaultTargetID(DataTableWeaponLevel.ID _eCurrentLevelID);

		/// <summary>
		/// Public entry that rejects calls made before any weapon is set; OverwriteTargetLevel
		/// itself does not check.
		/// </summary>
		public void RequestOverwriteTargetLevel(DataTableWeaponLevel.ID _eTargetLevelID)
		{
			if (DataTableWeapon.ID.NONE == m_eCachedTargetWeaponID)
			{
				Debug.LogError("m_eCachedTargetCharacterID is NONE!");
				return;
			}

			OverwriteTargetLevel(_eTargetLevelID);
		}

		private void OverwriteTargetLevel(DataTableWeaponLevel.ID _eTargetLevelID)
		{
			DataTableWeapon.DataPack targetWeaponDataPack = m_dataTableWeapon.Data(m_eCachedTargetWeaponID);

			// The current level comes from the weapon ID through GetCurrentLevelID, so between
			// calls only the target level varies.
			DataTableWeaponLevel.ID eCurrentLevelID = m_eCachedTargetWeaponID.GetCurrentLevelID();
			DataTableWeaponLevel.DataPack currentDataPack = m_dataTableWeaponLevel.Data(eCurrentLevelID);
			DataTableWeaponLevel.DataPack targetDataPack = m_dataTableWeaponLevel.Data(_eTargetLevelID);

			// The common group gets the weapon row and both level rows, each passed by ref.
			m_commonGroup.Refresh(ref targetWeaponDataPack, ref currentDataPack, ref targetDataPack);
		}

		public void RequestRevertTargetLevelToDefault()
		{
			OverwriteTargetLevelWithDefault();
		}

		private void OverwriteTargetLevelWithDefault()
		{
			DataTableWeaponLevel.ID eCurrentLevelID = m_eCachedTargetWeaponID.GetCurrentLevelID();
			DataTableWeaponLevel.ID eTargetLevelID = CurrentLevelIDToDefaultTargetID(eCurrentLevelID);
			// A NONE default is logged and replaced by the current level, making the target equal
			// to the current level.
			if (DataTableWeaponLevel.ID.NONE == eTargetLevelID)
			{
				Debug.LogWarning($"eTargetLevelID from eCurrentLevelID: {eCurrentLevelID} is NONE!");
				eTargetLevelID = eCurrentLevelID;
			}

			OverwriteTargetLevel(eTargetLevelID);
		}

		#endregion // Target Level

		#region Immutable

		[SerializeField]
		private UXDataTableText m_nameText = null;
		[SerializeField]
		private UXFormattedImage m_categoryIcon = null;
		[SerializeField]
		private UXDataTableText m_categoryText = null;
		[SerializeField]
		private UXHEquipmentDetailWeaponCommonGroupSection m_commonGroup = null;

		#endregion // Immutable

		#region Cache

		/// <summary>
		/// Fetched from the DataTable cartridge in OnCreate and cleared in DoDispose.
		/// </summary>
		private DataTableWeapon m_dataTableWeapon;
		private DataTableWeaponLevel m_dataTableWeaponLevel;
		private DataTableEquipableItemCategory m_dataTableEquipableItemCategory;

		#endregion // Cache

		#region UGUIWidget

		protected override void OnCreate()
		{
			base.OnCreate();

			App.Core.DataTable dataTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance;
			m_dataTableWeapon = dataTable.GetTable<DataTableWeapon>();
			m_dataTableWeaponLevel = dataTable.GetTable<DataTableWeaponLevel>();
			m_dataTableEquipableItemCategory = dataTable.GetTable<DataTableEquipableItemCategory>();

			m_nameText.Create();
			m_categoryIcon.Create();
			m_categoryText.Create();
			// Unlike the other widgets, the common group is created with the Master.
			m_commonGroup.Create(Master);
		}

		/// <summary>
		/// Disposes the widgets in reverse of their creation order, then drops the table
		/// references.
		/// </summary>
		protected override void DoDispose()
		{
			if (null != m_commonGroup)
			{
				m_commonGroup.Dispose();
				m_commonGroup = null;
			}

			if (null != m_categoryText)
			{
				m_categoryText.Dispose();
				m_categoryText = null;
			}

			if (null != m_categoryIcon)
			{
				m_categoryIcon.Dispose();
				m_categoryIcon = null;
			}

			if (null != m_nameText)
			{
				m_nameText.Dispose();
				m_nameText = null;
			}

			m_dataTableEquipableItemCategory = null;
			m_dataTableWeaponLevel = null;
			m_dataTableWeapon = null;

			base.DoDispose();
		}

		#endregion // UGUIWidget
	}
}
