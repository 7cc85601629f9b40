/// <summary>
/// Abstract asset pairing a TextMeshPro font asset with a serialized array of materials that
/// callers read by index. MaterialCount is serialized separately from the array length, and only
/// subclasses can set it. GetMaterial checks the index against that count and not against the
/// array, and Dispose forwards to a private DoDispose.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public abstract class UXBaseTMPFontDatum: UnityEngine.ScriptableObject, System.IDisposable
{

    // | Core Elements |
    [UnityEngine.SerializeField]
    private TMPro.TMP_FontAsset m_fontAsset;

    [UnityEngine.SerializeField]
    private UnityEngine.Material[] m_materialArray;

    // | Transient Control |
    [UnityEngine.SerializeField]
    private int m_materialCount = 0;

    // | Element Accessors |
    public TMPro.TMP_FontAsset FontAsset => m_fontAsset;

    // | Material Management |
    public UnityEngine.Material GetMaterial(int _nIdx)
    {
        // Example: with MaterialCount 3, index 3 or -1 logs the range "0~2" and returns element 0.
        if(_nIdx < 0 || _nIdx >= MaterialCount) 
        {
            UnityEngine.Debug.LogError($"_nIdx: {_nIdx} out of range: {0}~{MaterialCount - 1}!");
            return m_materialArray[0];
        }
        return m_materialArray[_nIdx];
    }

    public int MaterialCount {
        get
        {
            return m_materialCount;
        }
        protected set
        {
            m_materialCount = value;
        }
    }


    // | System.IDisposable |
    public void Dispose()
    {
        DoDispose();
    }

    private void DoDispose()
    {

    }
}
