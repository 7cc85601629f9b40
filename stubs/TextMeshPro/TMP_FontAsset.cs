// Stand-in for TextMesh Pro (TMPro): TMP_FontAsset, a font asset that text components name; it draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
