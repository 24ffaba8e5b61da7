// Stand-in for UnityEngine.Input (no device here; tests feed keys, buttons, axes, pointer and touches).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<string> pendingButtons = new HashSet<string>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>The key counts as pressed down during the next frame.</summary>
        public static void SimulateKeyDown(KeyCode key) { pendingKeys.Add(key); }

        /// <summary>The virtual button counts as pressed down during the next frame.</summary>
        public static void SimulateButtonDown(string buttonName) { pendingButtons.Add(buttonName); }

        /// <summary>Holds an axis at a value until changed.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            float v = GetAxis(axisName);
            return v > 0f ? 1f : v < 0f ? -1f : 0f;
        }

        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            buttonsDown.Clear();
            buttonsDown.UnionWith(pendingButtons);
            pendingButtons.Clear();
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            keysDown.Clear();
            pendingButtons.Clear();
            buttonsDown.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }
}
