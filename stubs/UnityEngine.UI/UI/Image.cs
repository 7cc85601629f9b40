// Stand-in for Unity's UI package: Image, a graphic holding its color; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }
}
