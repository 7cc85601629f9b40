// Stand-in for CRIWARE's Unity plugin (CriWare), lip sync (Lips): plain. With no sound analysed, the mouth stays closed (every vowel 0).
using UnityEngine;

namespace CriWare
{
    public class CriLipsMouth
    {
        public struct MorphTargetBlendAmountAsJapanese
        {
            public float a, i, u, e, o;
        }
    }

    public class CriLipsAtomAnalyzer
    {
        public void GetMorphTargetBlendAmountAsJapanese(out CriLipsMouth.MorphTargetBlendAmountAsJapanese info) { info = default; }
        public void DetachFromAtomExPlayer(bool stopPlayer) { }
        public void Dispose() { }
    }

    public class CriLipsDeformerForAtomSource : MonoBehaviour
    {
        public CriLipsAtomAnalyzer atomAnalyzer { get; } = new CriLipsAtomAnalyzer();
        public bool AttachToAtomSource(CriAtomSource atomSource) => atomSource != null;
    }
}
