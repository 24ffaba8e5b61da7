// Stand-in for UnityEngine's GUISkin (a set of IMGUI styles).
namespace UnityEngine
{
    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[] { new GUIStyle() };
    }
}
