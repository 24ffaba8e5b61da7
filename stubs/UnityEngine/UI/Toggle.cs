// Stand-in for UnityEngine.UI's Toggle (holds its on/off state).
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { m_IsOn = value; }
        }
    }
}
