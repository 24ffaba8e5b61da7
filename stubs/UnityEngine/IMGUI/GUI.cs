// Stand-in for UnityEngine's GUI (immediate-mode debug drawing: nothing is drawn here).
namespace UnityEngine
{
    public static class GUI
    {
        static GUISkin current;
        static GUISkin builtin;

        // Falls back to a built-in skin when none is set or the set one was destroyed.
        public static GUISkin skin
        {
            get
            {
                if (current != null) return current;
                if (builtin == null) builtin = ScriptableObject.CreateInstance<GUISkin>();
                return builtin;
            }
            set { current = value; }
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
