/// <summary>
/// Sprite set asset adding nothing to UXSpriteSet except its asset-menu entry.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "BuddyFaceSpriteSet", menuName = "UI/Sprite Set/Specialized/UXBuddyFaceSpriteSet")]
public class UXBuddyFaceSpriteSet : UXSpriteSet
{
}
