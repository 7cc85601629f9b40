/// <summary>
/// Asset holding one language's type A and type B TextMeshPro font data, tagged with that language.
/// GetFontDatumForType returns the type B data only for the TypeB ID. TypeA and any other ID get
/// the type A data, and an ID other than TypeA also logs an error.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "TMPLanguageFontDatum", menuName = "UI/Font/UXTMPLanguageFontDatum")]
public sealed class UXTMPLanguageFontDatum : UnityEngine.ScriptableObject, System.IDisposable
{

    // | Core Elements |
    [UnityEngine.SerializeField]
    private UXTypeATMPFontDatum m_typeAFontDatum;

    [UnityEngine.SerializeField]
    private UXTypeBTMPFontDatum m_typeBFontDatum;

    /// <summary>
    /// The language these fonts belong to, exposed read-only through Language.
    /// </summary>
    [UnityEngine.SerializeField]
    private AppConsts.Options.Language m_language;

    // | Element Accessors |
    public UXTypeATMPFontDatum TypeAFontDatum => m_typeAFontDatum;
    public UXTypeBTMPFontDatum TypeBFontDatum => m_typeBFontDatum;

    // | Font Management |
    public UXBaseTMPFontDatum GetFontDatumForType(App.DataTableFontType.ID _eFontTypeID)
    {
        if (App.DataTableFontType.ID.TypeB == _eFontTypeID)
        {
            return TypeBFontDatum;
        }
        else
        {
            if (App.DataTableFontType.ID.TypeA != _eFontTypeID)
            {
                UnityEngine.Debug.LogError($"Unsupported _eFontTypeID: {_eFontTypeID}!");
            }
            return TypeAFontDatum;
        }

    }

    public AppConsts.Options.Language Language => m_language;

    // | System.IDisposable |
    public void Dispose()
    {
        DoDispose();
    }

    private void DoDispose()
    {

    }
}
