// Stand-in for UnityEngine's Renderer (holds its enabled flag, materials and shadow settings).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private bool m_ReceiveShadows = true;
        [SerializeField] private UnityEngine.Rendering.ShadowCastingMode m_ShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

        // The per-renderer copy made by the first read of `material`.
        [System.NonSerialized] private Material m_Instance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode
        {
            get { return m_ShadowCastingMode; }
            set { m_ShadowCastingMode = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
        }

        // Reading gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null)
                    return null;
                if (!ReferenceEquals(shared, m_Instance))
                {
                    m_Instance = new Material(shared);
                    m_Materials[0] = m_Instance;
                }
                return m_Instance;
            }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
    }
}
