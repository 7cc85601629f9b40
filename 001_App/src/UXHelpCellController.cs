/*
 * Fills a help bar cell from two inspector IDs: key sprites and a button type for a default key
 * type, plus an explanation text. It then sizes the cell's collider to end where the text ends.
 * Content is built in OnCreate and rebuilt whenever RequestKeySpriteRefresh is called. Both the
 * DataTable and PersistentUIControllerGF instances must exist when references are cached,
 * otherwise the cell is never looked up.
 */
using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

[RequireComponent(typeof(UXHelpBarCell))]
public class UXHelpCellController : UXFormattedComponent, IUXKeySpriteRefreshable
{
	[SerializeField]
	private DataTableHelpBarDefaultKeyType.ID m_defaultKeyTypeID = DataTableHelpBarDefaultKeyType.ID.NONE;

	[SerializeField]
	private DataTableText.ID m_explanationTextID = DataTableText.ID.NONE;

	private UXHelpBarCell m_helpBarCell;

	private void RefreshContent()
	{
		// With no text ID set, it returns before touching the cell, so the cell keeps whatever it
		// showed before.
		if (DataTableText.ID.NONE == m_explanationTextID)
		{
			Debug.LogError("m_explanationTextID is null!");
			return;
		}
		// The cell reference is ensured here as well, because refreshes can arrive from outside
		// the create path.
		CacheReferences();
		KeySpriteController keySpriteController = CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController;
		m_helpBarCell.SetKeyTextContent(keySpriteController.GenerateKeySpriteContent(m_defaultKeyTypeID));
		m_helpBarCell.SetExplanationTextContent(m_explanationTextID);
		m_helpBarCell.SetClickableButton(keySpriteController.GetGFCButtonTypeForDefaultKeyType(m_defaultKeyTypeID));
		// Example: text anchored at x 40 with a preferred width of 120 gives a collider width of
		// 160.
		m_helpBarCell.SetColliderWidth(m_helpBarCell.ExplanationTextRectTransform.anchoredPosition.x + m_helpBarCell.ExplanationTextPreferredWidth);
	}

	public void RequestKeySpriteRefresh()
	{
		RefreshContent();
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCacheReferences()
	{
		base.OnCacheReferences();
		if (!CartridgeBase<DataTable>.isInstancing)
		{
			Debug.LogError("DataTable is necessary!");
		}
		else if (!CartridgeBase<PersistentUIControllerGF>.isInstancing)
		{
			Debug.LogError("PersistentUIControllerGF is necessary!");
		}
		else if (null == m_helpBarCell)
		{
			m_helpBarCell = GetComponent<UXHelpBarCell>();
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		m_helpBarCell.Create();
		RefreshContent();
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		if (null != m_helpBarCell)
		{
			m_helpBarCell.RequestClearMemory();
			m_helpBarCell = null;
		}
	}
}
