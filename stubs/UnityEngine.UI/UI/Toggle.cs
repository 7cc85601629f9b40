// Stand-in for Unity's UI package: Toggle holds isOn and raises onValueChanged when it changes; a click or submit flips it.
// ToggleGroup keeps at most one of its toggles on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (var other in m_Group.m_toggles.ToArray())
                        if (other != this)
                            other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        // A group that does not allow switching off keeps its chosen toggle on.
        void Flip()
        {
            if (!IsInteractable() || (m_IsOn && m_Group != null && !m_Group.allowSwitchOff))
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Flip();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Flip();

        protected override void OnEnable() { base.OnEnable(); if (m_Group != null && !m_Group.m_toggles.Contains(this)) m_Group.m_toggles.Add(this); }
        protected override void OnDisable() { m_Group?.m_toggles.Remove(this); base.OnDisable(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
        public bool allowSwitchOff => m_AllowSwitchOff;
    }
}
