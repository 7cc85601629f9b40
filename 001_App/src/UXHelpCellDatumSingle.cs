/// <summary>
/// A text ID paired with one default key type for a help cell. The constructor always replaces the
/// NONE default.
/// </summary>
public class UXHelpCellDatumSingle : UXTextDatum
{
	private App.DataTableHelpBarDefaultKeyType.ID m_eDefaultKeyTypeID = App.DataTableHelpBarDefaultKeyType.ID.NONE;

	public App.DataTableHelpBarDefaultKeyType.ID DefaultKeyTypeID => m_eDefaultKeyTypeID;

	public UXHelpCellDatumSingle(App.DataTableText.ID _eTextID, App.DataTableHelpBarDefaultKeyType.ID _eDefaultKeyTypeID)
		: base(_eTextID)
	{
		m_eDefaultKeyTypeID = _eDefaultKeyTypeID;
	}
}
