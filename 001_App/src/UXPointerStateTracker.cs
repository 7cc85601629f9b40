/*
 * Reports pointer presses to listeners: a press with any button raises the event with true and its
 * release raises it with false. There is no deduplication, so listeners see every down and up the
 * event system delivers.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;

public class UXPointerStateTracker : UXFormattedComponent,
    UnityEngine.EventSystems.IPointerDownHandler,
    UnityEngine.EventSystems.IPointerUpHandler
{
    public CommonEvents.BoolChangedEvent IsPointerDownChangedEvent => m_isPointerDownChangedEvent;
    private CommonEvents.BoolChangedEvent m_isPointerDownChangedEvent = new CommonEvents.BoolChangedEvent();


    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        m_isPointerDownChangedEvent.Invoke(true);
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        m_isPointerDownChangedEvent.Invoke(false);
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        // Listeners are removed after the base dispose runs, and the null check lets repeated
        // dispose calls pass.
        if (m_isPointerDownChangedEvent != null)
        {
            m_isPointerDownChangedEvent.RemoveAllListeners();
            m_isPointerDownChangedEvent = null;
        }
    }
}
