// Stand-in for UnityEngine's UI module (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility), kept with the UI
// package's stand-in: plain components holding their values; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public sealed class RectTransformUtility
    {
    }
}
