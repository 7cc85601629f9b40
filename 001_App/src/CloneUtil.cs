/*
 * Keeps a row of copies of one serialized template component. Create puts the template itself in
 * slot 0 and instantiates the other copies under the template's parent. Destroy removes every copy
 * but leaves the template in place for the next Create. DisableFromIndex and SetActiveAll switch
 * elements on or off, and ActiveLength holds the count left on by the last DisableFromIndex.
 * CloneList adds an element protocol: after creation each element gets its index and Init, and on
 * teardown the copies are detached and asked to release memory before they are destroyed, then the
 * template is reset.
 */
using System;
using UnityEngine;

[Serializable]
public class CloneList<T> : SimpleCloneList<T> where T : MonoBehaviour, ICloneListElement
{
    //--------------------------------------------------------------------------
    // 복제 배열 생성, 삭제
    //--------------------------------------------------------------------------
    #region 복제 배열 생성, 삭제

    public override void Create(int _nLength)
    {
        // base.Create first calls the virtual Destroy, so an existing list goes through this
        // class's teardown before any new copies are made.
        base.Create(_nLength);

        for (int i = 0; i < Length; i++)
        {
            // Index matches the array slot, so the template is element 0 and the copies are
            // numbered from 1.
            m_cloneArray[i].Index = i;
            m_cloneArray[i].Init();
        }
    }

    public override void Destroy()
    {
        if (m_cloneArray == null)
            return;

        // 생성 클론 부모 제거
        for (int i = 1; i < Length; i++)
        {
            // Copies are detached before base.Destroy so they leave the layout at once, and release
            // their memory before it destroys them; the template at slot 0 keeps its parent and is
            // kept for the next Create and only reset.
            if ((null != m_cloneArray[i]))
            {
                m_cloneArray[i].transform.SetParent(null, false);
                m_cloneArray[i].RequestClearMemory();
            }
        }
        base.Destroy();

        // The template survives base.Destroy, so it is reset here instead of being destroyed.
        CloneTarget.ResetClone();

        RequestClearMemory();
    }

    public void Recreate(int _nLength)
    {
        // Create calls Destroy again, but that call returns at once because the array is already
        // null.
        Destroy();
        Create(_nLength);
    }

    #endregion

    //--------------------------------------------------------------------------
    // 메모리 반환 요청
    //--------------------------------------------------------------------------
    #region 메모리 반환 요청

    public void RequestClearMemory()
    {
        ClearMemory();
    }

    private void ClearMemory()
    {
        if (m_cloneArray != null)
        {
            for (int i = 0; i < Length; i++)
            {
                if ((null != m_cloneArray[i]))
                {
                    m_cloneArray[i].RequestClearMemory();
                    // Only references are dropped here; this method destroys no GameObject.
                    m_cloneArray[i] = null;
                }
            }

            m_cloneArray = null;
        }
    }

    #endregion
}

[Serializable]
public class SimpleCloneList<T> : SimpleCloneListBase where T : Component
{
    //--------------------------------------------------------------------------
    // 변수
    //--------------------------------------------------------------------------
    #region 변수

    [SerializeField] private T m_cloneTarget;

    protected T[] m_cloneArray;

    private int m_length;
    private int m_activeLength;

    #endregion

    //--------------------------------------------------------------------------
    // SimpleCloneListBase
    //--------------------------------------------------------------------------
    #region SimpleCloneListBase

    public override Component CloneTargetComponent { get { return m_cloneTarget; } }

    public override void SetActiveAll(bool _bActive)
    {
        for (int i = 0; i < Length; i++)
            m_cloneArray[i].SetActive(_bActive);
    }

    #endregion

    //--------------------------------------------------------------------------
    // 복제 배열 생성, 삭제
    //--------------------------------------------------------------------------
    #region 복제 배열 생성, 삭제

    public T CloneTarget { get { return m_cloneTarget; } set { m_cloneTarget = value; } }
    public T[] CloneArray { get { return m_cloneArray; } }

    public int Length { get { return m_length; } private set { m_length = value; } }
    public T GetClone(int _nIdx)
    {
        return m_cloneArray[_nIdx];
    }

    public virtual void Create(int _nLength)
    {
        Destroy();

        Length = _nLength;
        // A length of 0 gives an empty array, which leaves the template out of the list; a
        // negative length throws when the array is allocated.
        m_cloneArray = new T[Length];

        for (int i = 0; i < Length; i++)
        {
            if (i == 0)
                m_cloneArray[i] = m_cloneTarget;
            else
                m_cloneArray[i] = GameObject.Instantiate(m_cloneTarget, m_cloneTarget.transform.parent);
        }
    }

    public virtual void Destroy()
    {
        if (m_cloneArray == null)
            return;

        // 생성한 클론 제거
        for (int i = 0; i < Length; i++)
        {
            // Comparing against the template keeps slot 0 alive, so only instantiated copies are
            // destroyed.
            if (CloneTarget != m_cloneArray[i])
            {
                GameObject.Destroy(m_cloneArray[i].gameObject);
                m_cloneArray[i] = null;
            }
        }

        m_cloneArray = null;
        m_length = 0;
    }

    #endregion

    //--------------------------------------------------------------------------
    // 활성화
    //--------------------------------------------------------------------------
    #region 활성화

    /// <summary> 활성화된 개체 수 </summary>
    public int ActiveLength { get { return m_activeLength; } }

    /// <summary> 비활성화 객체 시작 인덱스 </summary>
    public void DisableFromIndex(int _nIdx)
    {
        // Example: with Length 5, index 3 leaves elements 0 to 2 active and elements 3 and 4
        // inactive, so ActiveLength is 3. Index 9 clamps to 5 and leaves all active, and -1 clamps
        // to 0.
        _nIdx = Mathf.Clamp(_nIdx, 0, Length);

        for (int i = 0; i < Length; i ++)
        {
            bool bActive = i < _nIdx;
            m_cloneArray[i].SetActive(bActive);
        }

        m_activeLength = _nIdx;
    }

    #endregion
}

[Serializable]
public abstract class SimpleCloneListBase
{
    public abstract Component CloneTargetComponent { get; }

    public abstract void SetActiveAll(bool _bActive);
}
