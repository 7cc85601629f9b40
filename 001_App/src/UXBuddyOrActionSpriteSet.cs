// ★メモ：CreateAssetMenuの扱いに注意

[UnityEngine.CreateAssetMenu(fileName = "BuddyOrActionSpriteSet", menuName = "UI/Sprite Set/Specialized/UXBuddyOrActionSpriteSet")]
public sealed class UXBuddyOrActionSpriteSet : UXSpriteSet
{
}
