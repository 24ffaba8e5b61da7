// Stand-in for UnityEngine.UI's InputField (holds the typed text; ending an edit is onEndEdit.Invoke(text)).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        /// <summary>Setting null leaves the field empty.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }
    }
}
