// Stand-in for UnityEngine.AI's NavMeshAgent (moves straight toward its destination at its speed).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_BaseOffset;
        [SerializeField] private bool m_IsStopped;

        // Where the agent stands on the walkable surface; the transform sits baseOffset above it.
        [System.NonSerialized] private Vector3 m_SurfacePosition;
        [System.NonSerialized] private Vector3 m_LastPlaced;
        [System.NonSerialized] private Vector3 m_Destination;
        [System.NonSerialized] private bool m_HasPath;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public float baseOffset { get { return m_BaseOffset; } set { m_BaseOffset = value; } }

        public bool isStopped { get { return m_IsStopped; } set { m_IsStopped = value; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        // Enabling (re)attaches the agent where its transform is now, without a path.
        private void OnEnable()
        {
            m_SurfacePosition = transform.position - Vector3.up * m_BaseOffset;
            m_LastPlaced = transform.position;
            m_HasPath = false;
        }

        private void OnDisable()
        {
            m_HasPath = false;
        }

        private void Update()
        {
            Vector3 position = transform.position;
            // A transform moved by code keeps the agent on its surface, as Unity keeps it on the NavMesh.
            if (position != m_LastPlaced)
                m_SurfacePosition = new Vector3(position.x, m_SurfacePosition.y, position.z);
            if (m_HasPath && !m_IsStopped)
            {
                Vector3 toTarget = m_Destination - m_SurfacePosition;
                float step = m_Speed * Time.deltaTime;
                if (toTarget.magnitude <= step)
                {
                    m_SurfacePosition = m_Destination;
                    m_HasPath = false;
                }
                else
                {
                    m_SurfacePosition += toTarget.normalized * step;
                }
                Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z);
                if (flat.sqrMagnitude > 1e-8f)
                    transform.rotation = Quaternion.LookRotation(flat);
            }
            m_LastPlaced = m_SurfacePosition + Vector3.up * m_BaseOffset;
            transform.position = m_LastPlaced;
        }
    }
}
