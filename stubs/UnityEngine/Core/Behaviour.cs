// Stand-in for UnityEngine.Behaviour (a component that can be enabled and disabled).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        /// <summary>Switching fires OnEnable/OnDisable when the GameObject is active in the hierarchy.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (destroyed || m_GameObject == null || !m_GameObject.IsLive || !awoken) return;
                if (value && !enabledState) Engine.Enable(this);
                else if (!value && enabledState) Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && enabledState; }
        }

        internal override bool IsEnabledForMessages { get { return m_Enabled; } }
    }
}
