/*
 * Abstract base for a fixed pool of display elements cloned through a CloneList. OnCreate clones
 * ElementCount elements, creates each one, builds a HierarchyQuicksortParent over them, and then
 * has each element acquire its sort child. StartDisplay takes the lowest-index element not in use,
 * starts it with a sibling priority one lower than the previous call's, and re-sorts the
 * hierarchy. The controller never marks elements free; availability is read from each element's
 * IsInUse.
 */
using UnityEngine;

public abstract class UXDisplayClonelistController<T>
    : UXFormattedComponent
    where T : UXFormattedComponent, IUXCloneListDisplayElement
{
    /// <summary>
    /// 동시에 감당 가능한 표시 개체 갯수.
    /// </summary>
    [SerializeField]
    private int m_elementPoolCount = 30;

    /// <remarks>디자이너에게 인스펙터로 다중 클론과 배열을 보여줄 방법이 없음!</remarks>
    [SerializeField]
    private CloneList<T> m_elementList = new CloneList<T>();

    /// <summary>
    /// 멤버 풀의 크기.
    /// </summary>
    protected int ElementCount
    {
        get { return m_elementPoolCount; }
    }

    protected CloneList<T> ElementList
    {
        get { return m_elementList; }
    }

    private T[] m_elementArray;

    protected T[] ElementArray
    {
        get { return m_elementArray; }
    }

    /// <summary>
    /// Returns the first pooled element, or null before creation.
    /// </summary>
    protected T ArbitraryElement
    {
        get
        {
            if (m_elementArray == null)
                return null;

            return m_elementArray[0];
        }
    }

    private HierarchyQuicksortParent m_elementQuicksortParent;

    /// <summary>
    /// Begins at int.MaxValue and drops by one per StartDisplay without reset: the first display
    /// gets int.MaxValue, the second int.MaxValue - 1.
    /// </summary>
    private int m_nNextDisplaySiblingOrderIndex = int.MaxValue;

    /// <summary>
    /// 날아다니는 판정 하나를 가져오면서, 널인 경우 에러를 띄웁니다.
    /// </summary>
    /// <remarks>
    /// null을 반환할 경우 거의 반드시 어디선가 누수가 발생한 것이므로 디버깅 수행할 것.
    /// </remarks>
    protected T StartDisplay()
    {
        T resultElement = null;
        // Scans up to ElementCount, and the first free element found is used.
        for (int i = 0; i < ElementCount; i++)
        {
            if (m_elementArray[i].IsInUse)
                continue;

            resultElement = m_elementArray[i];
            break;
        }

        // With every element busy, callers get null and must check for it.
        if (null == resultElement)
        {
            Debug.LogWarning("Requested StartDisplay with all elements in use!");
            return null;
        }

        // Priority is assigned before the re-sort so the new element is placed by it.
        resultElement.RequestStartUsage(m_nNextDisplaySiblingOrderIndex);
        --m_nNextDisplaySiblingOrderIndex;
        m_elementQuicksortParent.RefreshSort();

        return resultElement;
    }

    /// <summary>
    /// 그릇에 사용 중인 규격서 개수를 반환합니다.
    /// </summary>
    public int CalcInUseElementCount()
    {
        // Counts by the same IsInUse test that StartDisplay uses to find a free element.
        int nInUseCount = 0;
        for (int i = 0; i < ElementCount; i++)
        {
            if (m_elementArray[i].IsInUse)
                ++nInUseCount;
        }

        return nInUseCount;
    }

    #region Override : UXFormattedComponent

    protected override bool RunCreateOnAwake
    {
        get { return false; }
    }

    #endregion Override : UXFormattedComponent

    #region 라이프사이클

    protected override void OnCreate()
    {
        base.OnCreate();

        // The clone array is read only after the list has created its clones.
        m_elementList.Create(ElementCount);
        m_elementArray = m_elementList.CloneArray;

        for (int i = 0; i < m_elementArray.Length; i++)
            m_elementArray[i].Create();

        // The sort parent is built only after every element is created, and the elements acquire
        // their sort children after that.
        m_elementQuicksortParent = HierarchyQuicksortParent.FactoryCreate(this, m_elementArray);

        for (int i = 0; i < m_elementArray.Length; i++)
            m_elementArray[i].AcquireHierarchyQuicksortChild();
    }

    protected override void DoDispose()
    {
        // The sort parent is disposed before the elements it sorts, and the clone list is cleared
        // after them.
        if (null != m_elementQuicksortParent)
        {
            m_elementQuicksortParent.Dispose();
            m_elementQuicksortParent = null;
        }

        if (m_elementArray != null)
        {
            for (int i = 0; i < m_elementArray.Length; i++)
            {
                if (null == m_elementArray[i])
                    continue;

                m_elementArray[i].Dispose();
                m_elementArray[i] = null;
            }

            m_elementArray = null;
        }

        if (m_elementList != null)
        {
            m_elementList.RequestClearMemory();
            m_elementList = null;
        }

        base.DoDispose();
    }

    #endregion 라이프사이클
}
