// ★メモ：CreateAssetMenuの扱いに注意

[UnityEngine.CreateAssetMenu(fileName = "SpriteSet", menuName = "UI/Sprite Set/Generic")]
[UnityEngine.ExecuteInEditMode]
public class UXSpriteSet : UnityEngine.ScriptableObject
{
    [UnityEngine.SerializeField]
    private UnityEngine.Sprite[] m_spriteArray;

    /// <summary>
    /// Serialized apart from m_spriteArray's length, and changed only by this class or a subclass
    /// through SpriteCount.
    /// </summary>
    [UnityEngine.SerializeField]
    private int m_spriteCount = 0;
    public int SpriteCount {
        get
        {
            return m_spriteCount;
        }
        protected set
        {
            m_spriteCount = value;
        }
    }

    /// <summary>
    /// Indexes the array with no range check, so an index outside the array throws.
    /// </summary>
    public UnityEngine.Sprite GetSprite(int _nIdx)
    {
        return m_spriteArray[_nIdx];
    }

    /// <summary>
    /// Returns the serialized array itself, not a copy.
    /// </summary>
    public UnityEngine.Sprite[] GetSpriteArray()
    {
        return m_spriteArray;
    }
}
