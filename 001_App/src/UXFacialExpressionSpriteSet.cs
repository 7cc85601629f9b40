/// <summary>
/// Sprite set asset adding nothing to UXSpriteSet except its asset-menu entry.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "FacialExpressionSpriteSet", menuName = "UI/Sprite Set/Specialized/UXFacialExpressionSpriteSet")]
public class UXFacialExpressionSpriteSet : UXSpriteSet
{
}
