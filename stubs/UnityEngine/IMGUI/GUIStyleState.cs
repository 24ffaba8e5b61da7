// Stand-in for UnityEngine's GUIStyleState (style colours for one state).
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
    }
}
