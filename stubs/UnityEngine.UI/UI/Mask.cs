// Stand-in for Unity's UI package: Mask, which clips its children's drawing; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
