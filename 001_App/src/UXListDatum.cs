using System;

using UnityEngine;

//
// Base class for individual items inserted into a UXDataComponent.
//

public abstract class UXListDatum
    : IDisposable
{
    //
    // A concrete subclass gets to decide how much of its contents get applied to the UXListItem that it's passed.
    //
    public abstract void Apply( UXListItem _target );

    //
    // The dynamic index tracks the item's current position within the ListDatum array.
    // The ListDatum array may be sorted at various points to facilitate different sorts of input navigation experience.
    // The FixedIndex doesn't change once it's set in a constructor.
    //
    public int DynamicIndex { get { return m_nDynamicIndex; } }
    public void SetDynamicIndexForSort( int _nDynamicIndex ) { m_nDynamicIndex = _nDynamicIndex; }

    public int FixedIndex {  get { return m_nFixedIndex; } }

    /// <summary>
    /// Both indices start equal; only the dynamic one moves when the datum array is re-sorted, so
    /// the fixed index keeps identifying the original slot.
    /// </summary>
    public UXListDatum( int _nIndex )
    {
        m_nDynamicIndex = _nIndex;
        m_nFixedIndex = _nIndex;
    }

    //
    // Some items may be set unselectable if, for example, they represent an unreachable state.
    //
    public virtual bool IsSelectable { get { return true; } }
    public virtual void OnSelected() { }

    //
    // IDisposable interface.
    // Idempotent.
    //
    public void Dispose()
    {
        DoDispose();
    }
    /// <summary>
    /// Runs on every Dispose call, so overrides must tolerate being called more than once.
    /// </summary>
    protected virtual void DoDispose() { }

    private int m_nDynamicIndex;
    private int m_nFixedIndex;
}
