/// <summary>
/// Sprite set asset adding nothing to UXSpriteSet except its asset-menu entry.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "PerBuddySpriteSet", menuName = "UI/Sprite Set/Specialized/UXPerBuddySpriteSet")]
public class UXPerBuddySpriteSet : UXSpriteSet
{

}
