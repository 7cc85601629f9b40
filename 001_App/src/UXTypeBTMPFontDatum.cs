/// <summary>
/// Concrete type B font datum asset whose behavior all comes from UXBaseTMPFontDatum.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "TypeBTMPFontDatum", menuName = "UI/Font/UXTypeBTMPFontDatum")]
public sealed class UXTypeBTMPFontDatum : UXBaseTMPFontDatum
{
}
