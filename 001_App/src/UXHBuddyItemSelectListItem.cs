/*
 * One row of the buddy item selection list, showing an item's name, its icon and the equip slot it
 * occupies. OnCreate caches the game manager and the item table, creates the child UI and caches
 * the localized slot template. RefreshForBuddyItemID then fills the row for one item, taking the
 * icon from the master panel's sprite manager and scanning every equip slot.
 */
using System.Collections.Generic;
using App.Core;
using App;
using Rensaren.GameFrame;
using UnityEngine;

public class UXHBuddyItemSelectListItem : UXListItem
{
	private GameManager m_gameManager;
	private DataTableBuddyItem m_dataTableBuddyItem;

	#region Simple Data

	[SerializeField]
	private UXDataTableText m_nameText;

	[SerializeField]
	private UXFormattedImage m_itemIcon;

	// defined per Equipped Slot
	private int m_nCachedEquippedSlotIndex = -1;

	#endregion Simple Data

	#region Equipped Slot

	private const DataTableText.ID c_eEquippedSlotTemplateTextID = DataTableText.ID.BuddyItem_EquippedSlot;

	[SerializeField]
	private GameObject m_equippedPaneParent;

	[SerializeField]
	private UXFormattedText m_equippedSlotText;
	private string m_sEquippedSlotTextTemplate;

	#endregion Equipped Slot

	#region Access Helpers

	/// <summary>
	/// Hard cast, so the owning panel must be a UXHBuddyItemSelectPanel.
	/// </summary>
	public UXHBuddyItemSelectPanel BuddyItemSelectMaster => (UXHBuddyItemSelectPanel)MasterPanel;

	private bool IsEquippedPaneVisible
	{
		get => this.m_equippedPaneParent.activeSelf;
		set => this.m_equippedPaneParent.SetActive(value);
	}

	private void RefreshForEquippedSlot()
	{
		bool bToBeEquipped = -1 != m_nCachedEquippedSlotIndex;
		IsEquippedPaneVisible = bToBeEquipped;
		// Slots are shown 1-based, so index 0 displays as 1. The text is formatted even while
		// hidden, using 0 when unequipped.
		m_equippedSlotText.SetTextFormatted(m_sEquippedSlotTextTemplate, m_nCachedEquippedSlotIndex + 1);
	}

	#endregion Access Helpers

	#region List Management

	public void RefreshForBuddyItemID(DataTableBuddyItem.ID _eBuddyItemID)
	{
		var dataPack = m_dataTableBuddyItem.Data(_eBuddyItemID);

		m_nameText.DataTableTextID = (DataTableText.ID)dataPack.name;
		m_itemIcon.Sprite = BuddyItemSelectMaster.BuddyItemIconSpriteManager.GetAsset(_eBuddyItemID);

		// Reset before each scan so a reused row does not keep the previous item's slot.
		m_nCachedEquippedSlotIndex = -1;
		for (int nJ = 0; nJ < Constants.BuddyMaxEquippableItemCount; nJ++)
		{
			// There is no break, so the last matching slot wins. An item in slots 0 and 2 shows
			// slot 3.
			var shouldBeEquippedID = m_gameManager.GetEquippedBuddyItem(nJ);
			if (_eBuddyItemID == shouldBeEquippedID)
			{
				m_nCachedEquippedSlotIndex = nJ;
			}
		}

		RefreshForEquippedSlot();
	}

	#endregion List Management

	#region Init & Dispose

	protected override void OnCreate()
	{
		base.OnCreate();

		m_gameManager = GameFrame.GetCartridge<GameManager>();
		var dataTableSingleton = CartridgeBase<DataTable>.Instance;
		m_dataTableBuddyItem = dataTableSingleton.GetTable<DataTableBuddyItem>();

		m_nameText.Create();
		m_itemIcon.Create();

		m_equippedSlotText.Create();

		//
		// Cache Static Localization so we don't recalc on most Applies
		//
		m_sEquippedSlotTextTemplate    = DataTableText.ID.BuddyItem_EquippedSlot.GetLocalizedText();
	}

	protected override void DoDispose()
	{
		// Calls the base first, then disposes the child UI and clears the cached references.
		base.DoDispose();

		m_gameManager = null;
		m_dataTableBuddyItem = null;

		if (null != m_nameText)
		{
			m_nameText.Dispose();
			m_nameText = null;
		}

		if (null != m_itemIcon)
		{
			m_itemIcon.Dispose();
			m_itemIcon = null;
		}

		m_equippedPaneParent = null;

		if (null != m_equippedSlotText)
		{
			m_equippedSlotText.Dispose();
			m_equippedSlotText = null;
		}

		m_sEquippedSlotTextTemplate                     = null;
	}

	#endregion Init & Dispose
}
