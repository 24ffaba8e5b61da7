// Stand-in for UnityEngine.UI's Dropdown (a list of options, the chosen index and the caption showing it; a change raises onValueChanged).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText
        {
            get { return m_CaptionText; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        /// <summary>Kept within the option indexes; the caption then shows the chosen option; raises onValueChanged only when the index changes.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int oldValue = m_Value;
                m_Value = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                ShowValue();
                if (m_Value != oldValue)
                    m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                m_Options.Add(new OptionData { text = option });
            ShowValue();
        }

        private void ShowValue()
        {
            if (m_CaptionText != null && m_Value < m_Options.Count)
                m_CaptionText.text = m_Options[m_Value].text;
        }
    }
}
