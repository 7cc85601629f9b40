/*
 * An image area that raises OnClickEvent when the left pointer button is pressed on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using App;

public class UXClickableArea : UXFormattedImage, IPointerDownHandler
{
    private UnityEvent m_onClickEvent = new UnityEvent();
    public UnityEvent OnClickEvent
    {
        get
        {
            return m_onClickEvent;
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // This fires on press, not on release; right and middle presses are ignored.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        m_onClickEvent.Invoke();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        // Listeners are removed and the event is dropped, so OnClickEvent returns null after
        // dispose.
        if (m_onClickEvent != null)
        {
            m_onClickEvent.RemoveAllListeners();
            m_onClickEvent = null;
        }
    }
}
