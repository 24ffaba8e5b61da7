// Stand-in for UnityEngine.UI's Toggle (holds its on/off state; a change raises onValueChanged).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // There is no ToggleGroup handling here, unlike Unity, where a group turns its
                // other toggles off.
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
