// Stand-in for UnityEngine's Material (holds the float and colour properties and texture offset set on it).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [System.NonSerialized] private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [System.NonSerialized] private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        [SerializeField] private Vector2 m_MainTextureOffset;

        internal Material() { }

        // The copy a renderer makes of its shared material.
        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
            m_MainTextureOffset = source.m_MainTextureOffset;
        }

        public Vector2 mainTextureOffset { get { return m_MainTextureOffset; } set { m_MainTextureOffset = value; } }

        public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }

        public float GetFloat(int nameID)
        {
            float value;
            return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
        }

        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }

        public Color GetColor(int nameID)
        {
            Color value;
            return m_Colors.TryGetValue(nameID, out value) ? value : default(Color);
        }

        // A property exists once a value has been set for it.
        public bool HasProperty(string name)
        {
            int id = Shader.PropertyToID(name);
            return m_Floats.ContainsKey(id) || m_Colors.ContainsKey(id);
        }
    }
}
