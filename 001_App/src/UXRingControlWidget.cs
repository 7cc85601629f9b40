using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;
using UnityEngine;


/// <summary>
/// Represents a widget that highlights, and can be used to choose something from a list of 
/// members of an enum.
/// 
/// Can be three states: normal, highlighted, and down.  This allows for some rings to be
/// highlighted, but not selected.  The third state allows for some distinction between a highlight
/// color and a selection color.
/// </summary>

public abstract class UXRingControlWidget : UXFormattedComponent
{
    /// <summary>
    /// Hooks for subclasses; the base class does nothing in any state.
    /// </summary>
    protected virtual void MakeHighlight()
    { }

    protected virtual void MakeNormal()
    { }

    protected virtual void MakeDown()
    { }

    protected virtual void MakeUp()
    { }

    /// <summary>
    /// Request methods are the public entry points and can be overridden to filter or add to the
    /// state change before the hook runs.
    /// </summary>
    public virtual void RequestHighlight()
    {
        MakeHighlight();
    }

    public virtual void RequestNormal()
    {
        MakeNormal();
    }

    public virtual void RequestDown()
    {
        MakeDown();
    }

    public virtual void RequestUp()
    {
        MakeUp();
    }

    /// <summary>
    /// Does nothing as written.
    /// </summary>
    public void RequestTimedHighlight()
    {
    }
}
