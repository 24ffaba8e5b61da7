// Stand-in for UnityEngine's LineRenderer (holds its points, widths and colours).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[] { Vector3.zero, Vector3.forward };
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        [SerializeField] private bool m_UseWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
        }

        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }

        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }

        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }

        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

        /// <summary>
        /// Only single-point setting exists here; Unity's LineRenderer also has SetPositions,
        /// GetPosition and GetPositions.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }
    }
}
