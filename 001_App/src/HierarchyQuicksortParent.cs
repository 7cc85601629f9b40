/*
 * Reorders the direct children that carry HierarchyQuicksortChild by sorting them in place with a
 * quicksort. RebuildSortChildArray gathers those children into m_sortChildArray. On its first run
 * it also records their starting order as a basis array of GameObjects. SetRipplePriority gives
 * each child a priority based on its distance from a target in that basis order. RefreshSort sorts
 * m_sortChildArray by each child's CompareTo, and Swap exchanges their SiblingIndex values along
 * with their slots. FactoryCreate and Create lead to OnCreate, which runs the rebuild; DoDispose
 * clears both arrays and disposes the children.
 */
using UnityEngine;
using System;

public class HierarchyQuicksortParent : UXFormattedTransform
{
  [SerializeField]
  [InspectorReadOnly]
  private HierarchyQuicksortChild[] m_sortChildArray;
  [SerializeField]
  [InspectorReadOnly]
  private GameObject[] m_basisOrderedSortChildArray;
  /// <summary>
  /// Set after the first rebuild and reset only in DoDispose, so the basis order is captured once;
  /// later rebuilds leave the basis array, including its length, untouched.
  /// </summary>
  private bool m_bBuiltBasisOrderedArray;

  [InspectorReadOnly]
  [SerializeField]
  private int m_sortChildCount;

  public void RebuildSortChildArray()
  {
    this.CacheReferences();

    // The true flag includes inactive children; the parent's own component, if it has one, and
    // deeper descendants are dropped below by the parent check.
    HierarchyQuicksortChild[] allChildren = this.GetComponentsInChildren<HierarchyQuicksortChild>(true);

    m_sortChildCount = 0;

    // This first pass only counts direct children, so both arrays can be sized exactly before the
    // second pass fills them in the same order.
    for(int iS = 0; iS < allChildren.Length; iS++)
    {     
      if(this.m_transform == allChildren[iS].transform.parent)
      {
        m_sortChildCount += 1;
      }
    }

    if(!m_bBuiltBasisOrderedArray)
    {
      m_basisOrderedSortChildArray = new GameObject[m_sortChildCount];
    }

    // Replaces any array stored earlier, including one handed to Create.
    m_sortChildArray = new HierarchyQuicksortChild[m_sortChildCount];

    int nSortChild = 0;

    for(int iS = 0; iS < allChildren.Length; iS++)
    {     
      if(this.m_transform == allChildren[iS].transform.parent)
      {
        m_sortChildArray[nSortChild] = allChildren[iS];
        m_sortChildArray[nSortChild].RequestCacheReferences();

        if(!m_bBuiltBasisOrderedArray)
        {
          m_basisOrderedSortChildArray[nSortChild] = m_sortChildArray[nSortChild].gameObject;
        }

        nSortChild += 1;
      }
    }

    m_bBuiltBasisOrderedArray = true;
  }

  private void QuickSort(int _nL, int _nU) 
  {
    // Ranges are inclusive; an empty or one-element range ends the recursion, such as the (0, -1)
    // that RefreshSort passes when there are no children.
    if(_nL >= _nU)
    {
      return;
    }
   
    int j = Partition(_nL, _nU);
     
    QuickSort(_nL, j-1);
    QuickSort(j+1, _nU);
  }

  private int Partition(int _nL, int _nU) 
  {
    // The pivot stays at index P; slots left of S compare at or below it, slots right of P above
    // it. Example [3,1,2]: 3 is larger, so Swap(0,2) gives [2,1,3], Swap(0,1) gives [1,2,3] and P
    // becomes 1; then 1 advances S to 1, which is returned.
    int P = _nU;
    int S = _nL;

    while( P != S)
    {
      if(m_sortChildArray[S].CompareTo(m_sortChildArray[P]) <= 0)
      {
        S = S + 1;
      }
      else
      {
        // The two swaps put the larger element in slot P and bring the pivot down to P - 1, moving
        // the element from P - 1 into slot S for the next comparison.
        Swap(S, P);
        
        Swap(S, P - 1);

        P -= 1;
      }
    }

    return S;
  }

  private void Swap(int _nP, int _nS)
  {
    // Exchanges both the array slots and the SiblingIndex values, so whatever pairing of slot to
    // sibling index held before a sort still holds after it.
    HierarchyQuicksortChild ChildToSwapPriority = m_sortChildArray[_nP];
    HierarchyQuicksortChild ChildToSwapSiblingIndex = m_sortChildArray[_nS];

    int nP = ChildToSwapPriority.SiblingIndex;
    int nS = ChildToSwapSiblingIndex.SiblingIndex;
    ChildToSwapPriority.SiblingIndex = nS;
    ChildToSwapSiblingIndex.SiblingIndex = nP;

    m_sortChildArray[_nP] = ChildToSwapSiblingIndex;
    m_sortChildArray[_nS] = ChildToSwapPriority;
  }

  public void RefreshSort()
  {
    // Relies on m_sortChildCount, which only RebuildSortChildArray sets.
    QuickSort(0, m_sortChildCount - 1);
  }

  public void SetAllHierarchyBottomPriority()
  {
    if (null == m_sortChildArray)
    {
      Debug.LogError("Tried to set element priority of empty array.");
      
      return;
    }

    // Only changes priorities; it does not call RefreshSort.
    for(int iS = 0; iS < m_sortChildArray.Length; iS ++)
    {
      m_sortChildArray[iS].SetHierarchyBottomPriority();
    }
  }

  public void SetAllBackgroundPriority()
  {
    if (null == m_sortChildArray)
    {
      Debug.LogError("Tried to set element priority of empty array.");

      return;
    }

    for (int iS = 0; iS < m_sortChildArray.Length; iS++)
    {
      m_sortChildArray[iS].SetBackgroundPriority();
    }
  }

  public void SetRipplePriority(int _nBasisTargetIdx)
  {
    // Indexes the basis order captured by the first rebuild, not the current sorted order.
    int nTop = Mathf.Max(0, m_basisOrderedSortChildArray.Length - 1);
    if (_nBasisTargetIdx < 0 || _nBasisTargetIdx > nTop)
    {
      Debug.LogError(string.Format("Index out of range: {0}/{1}!", _nBasisTargetIdx, nTop));
      return;
    }

    // Set default priority.
    m_basisOrderedSortChildArray[_nBasisTargetIdx].GetComponent<HierarchyQuicksortChild>().SiblingOrderPriority = HierarchyQuicksortChild.MinOrderPriority;

    int nP;

    // Priority grows by one per step away from the target on each side. Example with five children
    // and target 2: index 2 gets MinOrderPriority, 1 and 3 get MinOrderPriority + 1, 0 and 4 get
    // MinOrderPriority + 2.
    if (_nBasisTargetIdx > 0)
    {
      nP = HierarchyQuicksortChild.MinOrderPriority;

      for (int iS = _nBasisTargetIdx - 1; iS >= 0; iS --)
      {
        nP++;
        m_basisOrderedSortChildArray[iS].GetComponent<HierarchyQuicksortChild>().SiblingOrderPriority = nP;
      }
    }

    if (_nBasisTargetIdx < nTop)
    {
      nP = HierarchyQuicksortChild.MinOrderPriority;

      for (int iS = _nBasisTargetIdx + 1; iS < m_basisOrderedSortChildArray.Length; iS ++)
      {
        nP++;
        m_basisOrderedSortChildArray[iS].GetComponent<HierarchyQuicksortChild>().SiblingOrderPriority = nP;
      }
    }

  }

  public static HierarchyQuicksortParent FactoryCreate(Component _parent, Component[] _sortChildArray)
  {

    if (null == _parent)
    {
      Debug.LogError("null _parent!");
      return null;
    }

    // The sort parent is obtained on _parent's transform through ObtainComponent.
    HierarchyQuicksortParent sortParent = _parent.transform.ObtainComponent<HierarchyQuicksortParent>();
    sortParent.Create(_sortChildArray);
    return sortParent;
  }

  public void Create(Component[] _sortChildArray)
  {
    HierarchyQuicksortChild[] convertedArray = new HierarchyQuicksortChild[_sortChildArray.Length];

    for (int iS = 0; iS < _sortChildArray.Length; iS ++)
    {
      // A null entry is logged and left null in the converted array.
      if (null == _sortChildArray[iS])
      {
        Debug.LogError(string.Format("Missing child at index: {0}!", iS));
        continue;
      }

      convertedArray[iS] = _sortChildArray[iS].transform.ObtainComponent<HierarchyQuicksortChild>();
    }

    Create(convertedArray);
  }

  public void Create(HierarchyQuicksortChild[] _sortChildArray)
  {
    this.m_sortChildArray = _sortChildArray;
    this.Create();
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    RebuildSortChildArray();
  }

  protected override void DoDispose()
  {
    base.DoDispose();

    // Clearing the basis array and its flag lets the next rebuild capture a new basis order.
    if (null != m_basisOrderedSortChildArray)
    {
      for (int iS = 0; iS < m_basisOrderedSortChildArray.Length; iS ++)
      {
        m_basisOrderedSortChildArray[iS] = null;
      }

      m_basisOrderedSortChildArray = null;
      m_bBuiltBasisOrderedArray = false;
    }

    if(null != m_sortChildArray)
    {
      // Null entries are skipped; every other child is disposed here.
      for(int iS = 0; iS < m_sortChildArray.Length; iS ++)
      {
        if(null == m_sortChildArray[iS])
        {
          continue;
        }

        m_sortChildArray[iS].Dispose();
        m_sortChildArray[iS] = null;
      }

      m_sortChildArray = null;
    }
  }
}
