/// <summary>
/// Concrete type A font datum asset whose behavior all comes from UXBaseTMPFontDatum.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "TypeATMPFontDatum", menuName = "UI/Font/UXTypeATMPFontDatum")]
public sealed class UXTypeATMPFontDatum : UXBaseTMPFontDatum
{
}
