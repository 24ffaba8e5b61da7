// Stand-in for UnityEngine's Rigidbody (velocity, gravity, drag and impulses; stepped by Physics.Simulate).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] private Vector3 m_Velocity;
        [SerializeField] private Vector3 m_AngularVelocity;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private float m_Drag;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private float m_Mass = 1f;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // Radians per second around the axis, as in Unity.
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        public float drag { get { return m_Drag; } }

        internal bool IsLive { get { return !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        internal bool IsDynamic { get { return IsLive && !m_IsKinematic; } }

        private void Awake() { Physics.Register(this); }

        private void OnEnable() { Physics.Register(this); }

        // Forces on a kinematic body are ignored, as in Unity.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Impulse:
                    m_Velocity += force / (m_Mass > 0f ? m_Mass : 1f);
                    break;
                case ForceMode.Acceleration:
                    m_Velocity += force * Time.fixedDeltaTime;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }

        // One physics step: gravity, then drag as a per-step factor (1 - dt * drag), then motion.
        internal void Integrate(float dt)
        {
            if (!IsDynamic)
                return;
            if (m_UseGravity)
                m_Velocity += Physics.gravity * dt;
            m_Velocity *= Mathf.Clamp01(1f - dt * m_Drag);
            m_AngularVelocity *= Mathf.Clamp01(1f - dt * m_AngularDrag);
            transform.position += m_Velocity * dt;
            float angle = m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                transform.rotation = Quaternion.AngleAxis(angle, m_AngularVelocity.normalized) * transform.rotation;
        }

        // Moves the body out of a static contact and removes the velocity into it.
        internal void ResolveContact(Vector3 push)
        {
            transform.position += push;
            Vector3 n = push.normalized;
            float into = Vector3.Dot(m_Velocity, n);
            if (into < 0f)
                m_Velocity -= n * into;
        }
    }
}
