// Stand-in for Unity's UI package: Graphic and MaskableGraphic hold their color and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        [SerializeField] protected Material m_Material;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual Material material { get => m_Material; set => m_Material = value; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
