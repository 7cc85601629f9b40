/// <summary>
/// Holds one text table ID, set by the constructor and exposed read-only.
/// </summary>
public class UXTextDatum
{
	private App.DataTableText.ID m_eTextID = App.DataTableText.ID.NONE;

	public App.DataTableText.ID TextID => m_eTextID;

	public UXTextDatum(App.DataTableText.ID _eTextID)
	{
		m_eTextID = _eTextID;
	}
}
