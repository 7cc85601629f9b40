/*
 * Holds the talk event ID to play and a one-shot completion callback. The setter refuses to
 * overwrite a pending callback, and invoking it runs the callback once and then clears it.
 */
using UnityEngine;


namespace App.Core
{
    public sealed class TalkEventGameManager
    {
        public DataTableTalkEvent.ID PlayID { get; set; } = DataTableTalkEvent.ID.NONE;
        private System.Action m_overrideOnCompleteAction = null;
        public System.Action OverrideOnCompleteAction
        {
            set
            {
                // Assigning anything, null included, while a callback is pending only logs; call
                // ClearOverrideOnCompleteAction first.
                if (m_overrideOnCompleteAction != null)
                {
                    Debug.LogError("Tried to overwrite OverrideOnCompleteAction before it was executed!");
                    return;
                }
                m_overrideOnCompleteAction = value;
            }
        }
        public bool HasOverrideOnCompleteAction { get => m_overrideOnCompleteAction != null; }
        public void InvokeOverrideOnCompleteAction()
        {
            if (m_overrideOnCompleteAction != null)
            {
                m_overrideOnCompleteAction();
                // The callback is cleared only after it returns, so a new one set during the call
                // is refused.
                ClearOverrideOnCompleteAction();
            }
        }
        public void ClearOverrideOnCompleteAction()
        {
            m_overrideOnCompleteAction = null;
        }

        ~TalkEventGameManager()
        {
            ClearOverrideOnCompleteAction();
        }
    }
}
