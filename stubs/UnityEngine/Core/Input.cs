// Stand-in for UnityEngine.Input (no device here: buttons, axes and pointer stay at rest; tests feed keys and touches).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>The key counts as pressed down during the next frame.</summary>
        public static void SimulateKeyDown(KeyCode key) { pendingKeys.Add(key); }

        private static readonly List<Touch> pendingTouches = new List<Touch>();

        /// <summary>A finger at this screen position is in touches during the next frame.</summary>
        public static void SimulateTouch(Vector2 position) { pendingTouches.Add(new Touch { position = position }); }


        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetButtonDown(string buttonName) { return false; }

        public static float GetAxis(string axisName) { return 0f; }

        public static float GetAxisRaw(string axisName) { return 0f; }

        public static Vector3 mousePosition { get; }

        public static Touch[] touches { get; private set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            touches = pendingTouches.ToArray();
            pendingTouches.Clear();
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            keysDown.Clear();
            pendingTouches.Clear();
            touches = new Touch[0];
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
