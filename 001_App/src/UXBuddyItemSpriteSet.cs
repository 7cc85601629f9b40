/// <summary>
/// Sprite set asset adding nothing to UXSpriteSet except its asset-menu entry.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "BuddyItemSpriteSet", menuName = "UI/Sprite Set/Specialized/UXBuddyItemSpriteSet")]
public class UXBuddyItemSpriteSet : UXSpriteSet
{
}
