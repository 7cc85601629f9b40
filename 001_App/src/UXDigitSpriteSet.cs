// ★メモ：CreateAssetMenuの扱いに注意

[UnityEngine.CreateAssetMenu(fileName = "DigitSpriteSet", menuName = "UI/Sprite Set/Specialized/UXDigitSpriteSet")]
public class UXDigitSpriteSet : UXSpriteSet
{
}
