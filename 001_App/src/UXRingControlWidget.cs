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
    /// How long a timed highlight lasts before the widget goes back to normal, in unscaled seconds.
    /// </summary>
    [SerializeField]
    private float m_timedHighlightDuration = 0.15f;

    /// <summary>
    /// Counts timed highlights, so only the latest one returns the widget to normal.
    /// </summary>
    private int m_nTimedHighlightRequest = 0;

    /// <summary>
    /// Highlights the widget for a short time, as feedback for an input that moved the ring.
    /// </summary>
    public void RequestTimedHighlight()
    {
        RequestHighlight();
        EndTimedHighlight(++m_nTimedHighlightRequest).Forget();
    }

    private async UniTask EndTimedHighlight(int _nRequest)
    {
        await UniTask.Delay(System.TimeSpan.FromSeconds(m_timedHighlightDuration), true);

        if (_nRequest != m_nTimedHighlightRequest || this == null)
        {
            return;
        }

        RequestNormal();
    }
}
