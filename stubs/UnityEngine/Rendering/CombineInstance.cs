// Stand-in for UnityEngine's CombineInstance (a mesh and its matrix for Mesh.CombineMeshes).
namespace UnityEngine
{
    public struct CombineInstance
    {
        private Mesh m_Mesh;
        private Matrix4x4 m_Transform;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Matrix4x4 transform { get { return m_Transform; } set { m_Transform = value; } }
    }
}
