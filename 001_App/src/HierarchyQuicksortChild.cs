using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// There are 3 kinds of this children object:
/// 	1. Normal (Bottom, default)
/// 	2. Interactively On Top (Mouse Down on) --> Once get to '0' again, get back to bottom
/// 	3. Background Element (Highest Priority) --> always at the top of the elements
/// </summary>
public class HierarchyQuicksortChild : UXFormattedTransform
{
	private const int c_nMinOrderPriority = 0;
	/// <summary>
	/// Background uses int.MaxValue, so no other priority can compare above it.
	/// </summary>
	private const int c_nMaxOrderPriority = int.MaxValue;
  public static int MinOrderPriority
  {
    get { return c_nMinOrderPriority; }
  }
  public static int MaxOrderPriority
  {
    get { return c_nMaxOrderPriority; }
	}

	[SerializeField]
	private int m_siblingOrderPriority;
  public int SiblingOrderPriority
  {
    get { return m_siblingOrderPriority; }
    set { m_siblingOrderPriority = value; }
  }

	
  public int SiblingIndex // writabe
  {
    get { return m_transform.GetSiblingIndex(); }
    // Moves the transform directly, without regard to SiblingOrderPriority.
    set { m_transform.SetSiblingIndex(value); }
  }


	public void SetHierarchyBottomPriority() => SiblingOrderPriority = c_nMinOrderPriority;
	public void SetBackgroundPriority() => SiblingOrderPriority = c_nMaxOrderPriority;
	

  // (HQC that is) Smaller -> in front
  public int CompareTo(HierarchyQuicksortChild _hqc)
  {
    // Returns 1 only when the other child's priority is strictly higher, and 0 otherwise. It never
    // returns a negative value, so equal and lower priorities compare alike.
    if (_hqc.SiblingOrderPriority <= SiblingOrderPriority)
      return 0;
    else
      return 1;
  }
}
