/*
 * Builds text out of key sprite entries. Each key sprite type's character table index is formatted
 * with the shared sprite template into the string builder, and the result is written to the text.
 * The key sprite table is fetched in OnCreate, so SetKeyTextContent works only after creation.
 */
using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

public sealed class UXTextKeySprite : UXFormattedText
{
	private DataTableKeySpriteType m_keySpriteTypeTable;

	public void SetKeyTextContent(DataTableKeySpriteType.ID[] _contentArray)
	{
		// Clearing first makes each call replace the earlier content instead of appending to it.
		ClearStringBuilder();
		foreach (DataTableKeySpriteType.ID _eKeySpriteType in _contentArray)
		{
			AppendKeyTextContent(_eKeySpriteType);
		}
		FillTextFromStringBuilder();
	}

	public void SetKeyTextContent(DataTableKeySpriteType.ID _eKeySpriteType)
	{
		ClearStringBuilder();
		AppendKeyTextContent(_eKeySpriteType);
		FillTextFromStringBuilder();
	}

	private void AppendKeyTextContent(DataTableKeySpriteType.ID _eKeySpriteType)
	{
		AppendTextFormatted(KeySpriteController.SpriteIndexTemplate, m_keySpriteTypeTable.Data(_eKeySpriteType).characterTableIndex);
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		m_keySpriteTypeTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableKeySpriteType>();
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		m_keySpriteTypeTable = null;
	}
}
