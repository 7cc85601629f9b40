/// <summary>
/// A text ID paired with an array of default key types, for a help cell showing several keys. The
/// array is stored by reference.
/// </summary>
public class UXHelpCellDatum : UXTextDatum
{
	private App.DataTableHelpBarDefaultKeyType.ID[] m_eDefaultKeyTypeIDArray;

	public App.DataTableHelpBarDefaultKeyType.ID[] DefaultKeyTypeIDArray => m_eDefaultKeyTypeIDArray;

	public UXHelpCellDatum(App.DataTableText.ID _eTextID, App.DataTableHelpBarDefaultKeyType.ID[] _eDefaultKeyTypeIDArray)
		: base(_eTextID)
	{
		m_eDefaultKeyTypeIDArray = _eDefaultKeyTypeIDArray;
	}
}
