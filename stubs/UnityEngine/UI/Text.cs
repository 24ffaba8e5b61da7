// Stand-in for UnityEngine.UI's Text (holds the shown string).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private bool m_RichText = true;

        /// <summary>Setting null shows an empty string.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }
    }
}
