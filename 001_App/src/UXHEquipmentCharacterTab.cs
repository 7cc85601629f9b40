using Cysharp.Threading.Tasks;

/// <summary>Tab for direct access to characters in equipment panel.</summary>
public sealed class UXHEquipmentCharacterTab : UXBadgedAnimatorTab
{
}
