// Stand-in for UnityEngine's CanvasGroup (group alpha and interactable flag).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;

        /// <summary>Kept within 0..1.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}
