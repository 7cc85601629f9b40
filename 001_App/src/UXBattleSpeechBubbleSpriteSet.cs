/// <summary>
/// Sprite set asset keyed by the battle speech bubble table's ID enum.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "BattleSpeechBubbleSpriteSet", menuName = "UI/Sprite Set/Specialized/UXBattleSpeechBubbleSpriteSet")]
public class UXBattleSpeechBubbleSpriteSet : UXDataTableSpriteSet<App.DataTableBattleSpeechBubble.ID>
{

}
