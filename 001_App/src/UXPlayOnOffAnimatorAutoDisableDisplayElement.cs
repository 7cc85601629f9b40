using UnityEngine;

/// <summary>
/// Pooled display element. "In use" equals the animator being switched on, so the element frees
/// itself when its end state is reached or it is skipped.
/// </summary>
public abstract class UXPlayOnOffAnimatorAutoDisableDisplayElement
    : UXPlayOnOffAnimatorAutoDisable
    , IUXCloneListDisplayElement
{
    #region 인터페이스 : IDisplayableCloneListElement

    private int m_nIndex;
    public int Index
    {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }

    /// <summary>
    /// Elements do not create themselves on Awake, so the owner must call this or Create before
    /// use.
    /// </summary>
    public void Init()
    {
        Create();
    }

    public void ResetClone()
    {
        // 사용은 강제됩니다. 이 메서드는 지워서는 안 됩니다.
    }

    public void RequestClearMemory()
    {
        Dispose();
    }

    #endregion 인터페이스 : IDisplayableCloneListElement

    #region 인터페이스 : IUXCloneListDisplayElement

    private HierarchyQuicksortChild m_hierarchyQuicksortChild;

    /// <summary>
    /// <see cref="HierarchyQuicksortParent"/>가 자식들에게 <see cref="HierarchyQuicksortChild"/>를 수집받는 메서드.
    /// </summary>
    public void AcquireHierarchyQuicksortChild()
    {
        // This must run after the HierarchyQuicksortParent exists. RequestStartUsage dereferences
        // the cached child.
        m_hierarchyQuicksortChild = GetComponent<HierarchyQuicksortChild>();
    }

    #region 미사용 판정

    /// <remarks>
    /// 사용하는 곳의 구현이 IsPlaying를 사용한 코드와 유사하게 보이지만,
    /// 실제로는 달라서 문제가 발생했음..
    /// </remarks>
    public bool IsInUse
    {
        // This is tied to IsAnimatorEnabled, not IsPlaying. IsPlaying also turns false whenever
        // the Animator is inactive, so the two can disagree.
        get { return IsAnimatorEnabled; }
        private set { IsAnimatorEnabled = value; }
    }

    #endregion 미사용 판정

    #region 사용 시작

    /// <summary>애니메이션 재생 시 사용</summary>
    /// <remarks>
    /// 이펙트는 강제로 주도권을 뺏습니다.
    /// 사용하는 곳의 구현이 IsPlaying를 사용한 코드와 유사하게 보이지만,
    /// 실제로는 달라서 문제가 발생했음.
    /// </remarks>
    public void RequestStartUsage(int _nSiblingOrderPriority)
    {
        // The priority is set before switching on, and the controller re-sorts afterwards.
        m_hierarchyQuicksortChild.SiblingOrderPriority = _nSiblingOrderPriority;

        IsInUse = true;
    }

    #endregion 사용 시작

    #endregion 인터페이스 : IUXCloneListDisplayElement

    #region Override : UXFormattedComponent

    protected override bool RunCreateOnAwake
    {
        get { return false; }
    }

    #endregion Override : UXFormattedComponent

    #region 라이프 사이클

    protected override void OnCreate()
    {
        base.OnCreate();

        // Every element starts out free in the pool.
        IsInUse = false;
    }

    protected override void DoDispose()
    {
        m_hierarchyQuicksortChild = null;

        base.DoDispose();
    }

    #endregion 라이프 사이클
}
