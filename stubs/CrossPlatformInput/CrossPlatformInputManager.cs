// Stand-in for Standard Assets' CrossPlatformInputManager: a static registry of named virtual axes.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        static CrossPlatformInputManager()
        {
            Engine.OnReset += () => axes.Clear();
        }

        public static bool AxisExists(string name)
        {
            return axes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        /// <summary>The axis value as the touch controls set it; 0 for an axis nobody registered.</summary>
        public static float GetAxisRaw(string name)
        {
            VirtualAxis axis;
            // Reads only virtual axes, as the real manager does in mobile-input builds; in other
            // builds the real one reads Unity's Input axes instead.
            return axes.TryGetValue(name, out axis) ? axis.value : 0f;
        }

        public class VirtualAxis
        {
            public string name { get; }
            internal float value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                this.value = value;
            }
        }
    }
}
