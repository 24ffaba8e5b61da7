// Stand-in for UnityEngine's Mesh (vertices and triangles; CombineMeshes merges them).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];

        public Mesh() { }

        // One mesh from the given ones, each moved by its matrix when useMatrices is set; a missing
        // mesh is reported and skipped.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            for (int i = 0; i < combine.Length; i++)
            {
                Mesh mesh = combine[i].mesh;
                if (mesh == null)
                {
                    Debug.LogError("Combine mesh instance " + i + " is null.");
                    continue;
                }
                int offset = vertices.Count;
                foreach (Vector3 v in mesh.m_Vertices)
                    vertices.Add(useMatrices ? combine[i].transform.MultiplyPoint3x4(v) : v);
                foreach (int t in mesh.m_Triangles)
                    triangles.Add(t + offset);
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
        }
    }
}
