/*
 * Shows the contents of a treasure box in a dialog. Show stores the box ID, fills the name and
 * icon from the data tables, sets Result to 0 and starts the base Show without awaiting it. The
 * per-frame update then reads OK or cancel only while the dialog is showing, plays the OK sound
 * and hides it with Result 0.
 */
using System;
using App;
using Cysharp.Threading.Tasks;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;

/// <summary>
/// 宝箱取得時に出現する獲得アイテム紹介ダイアログ。
/// Shows what a treasure box held: a buddy item's name and icon, or a talk event still's name.
/// OK or cancel closes it; the closed callback gets 0.
/// </summary>
public sealed class UXBTreasureDialog : UXBaseDialog
{
	[SerializeField]
	private UXFormattedText m_nameText;

	/// <summary>
	/// Buddy item icon; hidden for a still.
	/// </summary>
	[SerializeField]
	private UXAddressableSpriteImage m_iconImage;

	/// <summary>
	/// NONE until the first Show; kept after the dialog hides.
	/// </summary>
	private DataTableTreasureBox.ID m_eTreasureBoxID = DataTableTreasureBox.ID.NONE;

	public DataTableTreasureBox.ID TreasureBoxID => m_eTreasureBoxID;

	public void Show(DataTableTreasureBox.ID _eTreasureBoxID, Action<object> _onClosedCallback)
	{
		m_eTreasureBoxID = _eTreasureBoxID;
		RefreshContent();

		Result = 0;
		// Forget starts the show task without awaiting it, so Show returns at once and the caller
		// hears back only through _onClosedCallback.
		Show(_onClosedCallback).Forget();
	}

	private void RefreshContent()
	{
		DataTable dataTable = CartridgeBase<DataTable>.Instance;
		DataTableTreasureBox.DataPack treasureBoxDatum = dataTable.GetTable<DataTableTreasureBox>().Data(m_eTreasureBoxID);

		// A buddy item wins: the still ID is read only when the item ID is NONE. Example: item
		// NONE and a still set gives the still's name with no icon; both NONE gives an empty name
		// with no icon.
		DataTableBuddyItem.ID eBuddyItemID = (DataTableBuddyItem.ID)treasureBoxDatum.itemId;
		if (DataTableBuddyItem.ID.NONE != eBuddyItemID)
		{
			DataTableBuddyItem.DataPack buddyItemDatum = dataTable.GetTable<DataTableBuddyItem>().Data(eBuddyItemID);
			m_nameText.SetTextBasic(((DataTableText.ID)buddyItemDatum.name).GetLocalizedText());

			m_iconImage.IsActive = true;
			m_iconImage.LoadSpriteAtAddress(buddyItemDatum.iconImageAddress);
			return;
		}

		DataTableTalkEventStill.ID eStillID = (DataTableTalkEventStill.ID)treasureBoxDatum.stillId;
		if (DataTableTalkEventStill.ID.NONE != eStillID)
		{
			DataTableTalkEventStill.DataPack stillDatum = dataTable.GetTable<DataTableTalkEventStill>().Data(eStillID);
			m_nameText.SetTextBasic(((DataTableText.ID)stillDatum.nameTextID).GetLocalizedText());
		}
		else
		{
			// Cleared so a name from an earlier Show does not remain.
			m_nameText.SetTextBasic(string.Empty);
		}

		// Reached for both the still and the empty case.
		m_iconImage.IsActive = false;
	}

	protected override void PlayPopUpSE()
	{
		// The item-get sound is played by the mission when the box opens.
	}

	protected override Action<float> UpdateAction
	{
		get
		{
			return _update;
		}
	}

	private void _update(float _fDeltaTime)
	{
		// Input is read only in the Showing state.
		if (eState.Showing != State)
		{
			return;
		}

		var input = CartridgeBase<GFCInput>.Instance;
		var manager = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager;
		// OK and cancel end the dialog the same way, with Result 0.
		if (input.ButtonDown(manager.OKButton) || input.ButtonDown(manager.CancelButton))
		{
			UXSEPlayer.Play(UXSEPlayer.eSE.OK);
			Result = 0;
			Hide();
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		m_nameText.Create();
		m_iconImage.Create();
	}

	protected override void DoDispose()
	{
		if (null != m_iconImage)
		{
			m_iconImage.Dispose();
			m_iconImage = null;
		}

		if (null != m_nameText)
		{
			m_nameText.Dispose();
			m_nameText = null;
		}

		base.DoDispose();
	}
}
