// Stand-in for UnityEngine.AI's NavMeshHit (result of NavMesh.SamplePosition).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        private Vector3 m_Position;

        internal NavMeshHit(Vector3 position) { m_Position = position; }

        public Vector3 position { get { return m_Position; } }
    }
}
