// Stand-in for Unity's UI package: ScrollRect and Scrollbar hold their settings and positions; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
    }

    public class Scrollbar : Selectable
    {
    }
}
