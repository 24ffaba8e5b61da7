// Stand-in for UnityEngine's MeshFilter (holds the mesh of its object).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }
}
