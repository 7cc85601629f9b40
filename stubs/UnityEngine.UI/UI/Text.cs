// Stand-in for Unity's UI package: Text, a graphic holding its string; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
    }
}
