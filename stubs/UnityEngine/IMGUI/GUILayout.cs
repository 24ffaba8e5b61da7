// Stand-in for UnityEngine's GUILayout (automatic-layout debug drawing: nothing is drawn here).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    }
}
