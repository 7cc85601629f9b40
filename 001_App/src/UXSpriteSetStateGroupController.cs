/*
 * Holds an ordered array of UXSpriteSetStateImage. It creates every element in OnCreate and
 * disposes them in DoDispose. The image count is cached during OnCreate and is 0 before that, so
 * any loop over the count touches no elements until then.
 */
using UnityEngine;
using App;

public class UXSpriteSetStateGroupController : UXFormattedComponent 
{
    [SerializeField] protected UXSpriteSetStateImage[] m_stateImageArray;
    protected int m_nImageCount;

    bool m_bReflectSilent;
    /// <summary>
    /// リフレクト自動化をしないかどうかのフラグ。
    /// </summary>
    public bool ReflectSilent
    {
        get { return m_bReflectSilent; }
        set
        {
            for(int i = 0; i < m_nImageCount; i++)
            {
                // Before OnCreate, m_nImageCount is 0, so only the group flag is stored and the
                // images keep their own value.
                m_stateImageArray[i].ReflectSilent = value;
            }
            m_bReflectSilent = value;
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_nImageCount = m_stateImageArray.Length;

        for(int i = 0; i < m_nImageCount; i++)
        {
            m_stateImageArray[i].Create();
        }
    }

    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        if (null != m_stateImageArray)
        {
            for (int i = 0; i < m_stateImageArray.Length; i++)
            {
                // Null elements are skipped, so a partly filled array is disposed without touching
                // the empty slots.
                if (null == m_stateImageArray[i]) { continue; }

                m_stateImageArray[i].Dispose();
                m_stateImageArray[i] = null;
            }
            m_stateImageArray = null;
        }
    }
}
