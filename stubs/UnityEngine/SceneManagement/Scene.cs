// Stand-in for UnityEngine.SceneManagement.Scene (a scene by name and build index).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name { get { return m_Name ?? ""; } }

        /// <summary>Position of the scene in the order the builders were registered; -1 if unknown.</summary>
        public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }
    }
}
