/// <summary>
/// Sprite set asset adding nothing to UXSpriteSet except its asset-menu entry.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "TalkEventLogFaceSpriteSet", menuName = "UI/Sprite Set/Specialized/UXTalkEventLogFaceSpriteSet")]
public class UXTalkEventLogFaceSpriteSet : UXSpriteSet
{
}
