// Stand-in for Unity's UI package: EventSystem keeps the current one and the selected GameObject, and runs its input
// module each frame; BaseInputModule is the base of input modules.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        static EventSystem() { StandIn.Engine.Resetting += () => s_current = null; }
        public static EventSystem current => s_current;

        GameObject m_selected;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => m_selected;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // The old selection gets OnDeselect, the new one OnSelect; a call made from those handlers is ignored.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == m_selected)
                return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.deselectHandler);
            m_selected = selected;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        // Nothing is drawn, so no raycaster hits anything: the list comes back empty.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();

        // Each frame the first enabled input module on the object turns its input into events.
        void Update()
        {
            foreach (var module in GetComponents<BaseInputModule>())
                if (module.isActiveAndEnabled)
                {
                    module.Process();
                    break;
                }
        }

        protected override void OnEnable() { if (s_current == null) s_current = this; }
        protected override void OnDisable() { if (s_current == this) s_current = null; }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }
}
