// Stand-in for UnityEngine's Collision (what OnCollisionEnter receives: the other collider).
namespace UnityEngine
{
    public class Collision
    {
        private readonly Collider m_Collider;

        internal Collision(Collider other) { m_Collider = other; }

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
    }
}
