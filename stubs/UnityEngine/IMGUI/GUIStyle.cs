// Stand-in for UnityEngine's GUIStyle (how IMGUI text looks).
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
}
