// Stand-in for UnityEngine's GUILayoutOption (layout hint passed to GUILayout calls).
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
